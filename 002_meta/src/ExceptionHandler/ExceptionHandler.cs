using System;
using Microsoft.Xna.Framework;

namespace ExceptionHandler
{
    /// <summary>
    /// The crash screen: a small game of its own that shows an exception that escaped the game.
    /// </summary>
    public class ExceptionHandler : Game
    {
        readonly Exception _exception;

        public ExceptionHandler(Exception exception)
        {
            _exception = exception;
        }
    }
}
