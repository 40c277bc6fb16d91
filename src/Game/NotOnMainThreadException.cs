/*
 * Exception with no stored data; its Message override always returns one fixed text about being
 * called off the main thread.
 */
using System;

namespace Game
{
    public class NotOnMainThreadException : Exception
    {
        public NotOnMainThreadException()
        { }

        public override string Message
        {
            get
            {
                return "This method is not thread-safe and cannot be used outside of the main thread.";
            }
        }
    }
}
