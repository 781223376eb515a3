/*
 * Holds one record that pairs a player and a level counter with a board cell (x, y).
 */
namespace Bedone3D
{
    class Done
    {
        public int player;
        public int level;
        public int x;
        public int y;
        
        public Done(int p,int l,int xx,int yy)
        {
            player = p;
            level = l;
            x = xx;
            y = yy;
        }
    }
}
