/*
 * Holds a player's score and a flag set at construction.
 */
namespace Bedone3D
{
    class Player
    {
        public int score;
        public bool type;
        public Player(bool t)
        {
            score = 0;
            type = t;

        }
    }
}
