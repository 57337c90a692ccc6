/*
 * Runs the crash screen for one frame on the game thread with its console output captured, and
 * checks that the exception's type, message and stack trace were written.
 */
using System;
using System.IO;
using Xunit;

namespace tests
{
    public class ExceptionHandlerTests
    {
        [Fact]
        public void CrashScreenWritesTheExceptionAndCloses()
        {
            Exception crash;
            // Throwing puts this test method in the stack trace that the later Contains check
            // looks for.
            try { throw new InvalidOperationException("the ball fell out of the world"); }
            catch (Exception e) { crash = e; }

            StringWriter console = new StringWriter();
            TextWriter out_writer = Console.Out, error_writer = Console.Error;
            Console.SetOut(console);
            Console.SetError(console);
            try
            {
                GameHarness.OnGameThread(() =>
                {
                    using (ExceptionHandler.ExceptionHandler handler = new ExceptionHandler.ExceptionHandler(crash))
                    {
                        handler.RunOneFrame();
                        handler.Exit();
                    }
                });
            }
            finally
            {
                // Restored in finally so a failure on the game thread does not leave the console
                // captured for later tests.
                Console.SetOut(out_writer);
                Console.SetError(error_writer);
            }

            string written = console.ToString();
            Assert.Contains("InvalidOperationException: the ball fell out of the world", written);
            Assert.Contains(nameof(CrashScreenWritesTheExceptionAndCloses), written);
            Assert.DoesNotContain("could not load its font", written);
        }
    }
}
