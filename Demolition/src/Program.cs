namespace Demolition
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns.
            using (GameMain game = new GameMain())
            {
                game.Run();
            }
        }
    }
}
