/*
 * Adds no members; its constructors pass the message and inner exception on to Exception.
 */
using System;

namespace Bible.Data.Common
{
    public class SourceReadingException : Exception
    {
        public SourceReadingException() { }
        public SourceReadingException(string message) : base(message) { }
        public SourceReadingException(string message, Exception inner) : base(message, inner) { }
    }
}
