/*
 * Creates the game, runs it until it returns, then disposes it.
 */
namespace SkyBurner
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var game = new SkyBurnerGame())
                game.Run();
        }
    }
}
