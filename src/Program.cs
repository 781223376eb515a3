/*
 * Entry point that creates the game, runs it, then disposes it.
 */
namespace Bedone3D
{
    static class Program
    {
        static void Main()
        {
            using (Map game = new Map())
                game.Run();
        }
    }
}
