/*
 * Exception that carries only a message, passed to the base class.
 */
using System;

namespace velridex.ObjectStubs
{
    public class StubException : Exception
    {
        public StubException(string msg)
        : base(msg)
        {
            
        }
    }
}
