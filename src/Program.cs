namespace SureShot
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (SureShot game = new SureShot())
            {
                game.Run();
            }
        }
    }
#endif
}
