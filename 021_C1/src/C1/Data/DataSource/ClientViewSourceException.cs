/*
 * Defines an exception type that adds no members to Exception; its three constructors forward an
 * optional message and inner exception to the base class.
 */
using System;
using SmartAssembly.Attributes;

namespace C1.Data.DataSource
{
    public class ClientViewSourceException : Exception
    {
        public ClientViewSourceException()
        {
        }

        public ClientViewSourceException(string message)
            : base(message)
        {
        }

        public ClientViewSourceException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
