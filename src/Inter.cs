/*
 * Describes one board cell: its world position, its owner code p, and the panel and stone models
 * with the bone transforms and translations used to draw it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bedone3D
{
    public class Inter
    {
        public float x;
        public float y;
        public int p;
        public Vector3 pos;
        public Model panel;
        public Model stone;
        public Matrix[] ptransforms;
        public Matrix[] stransforms;
        public Matrix ppos;
        public Matrix spos;
        public Inter(Vector3 v)
        {
            p = 0;
            pos = v;
        }
    }
}
