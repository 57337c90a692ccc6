using System;

namespace meta.game
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                using (BaseGameComponent game = new BaseGameComponent())
                {
                    game.Run();
                }
            }
            catch (Exception e)
            {
                using (var eh = new ExceptionHandler.ExceptionHandler(e))
                {
                    eh.Run();
                }
            }
        }
    }
#endif
}
