/*
 * Declares a distinct exception type whose constructors only forward to the matching Exception
 * constructors, so handlers can filter on this type.
 */
using System;

namespace VeldaRen.htmlParser
{

    public class ErrorParserException : Exception
    {
        public ErrorParserException() : base() { }
        public ErrorParserException(string message) : base(message) { }
        /// <summary>
        /// Keeps the wrapped exception reachable through InnerException.
        /// </summary>
        public ErrorParserException(string message, Exception innerException) : base(message, innerException) { }
    }
}
