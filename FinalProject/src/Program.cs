namespace FinalProject
{
    /// The main class.
    static class Program
    {
        /// The main entry point for the application.
        static void Main(string[] args)
        {
            // Disposing the game releases the graphics device, content manager and loaded sounds
            // when the window closes.
            using (Game1 game = new Game1())
            {               
                game.Run();
            }
        }
    }
}
