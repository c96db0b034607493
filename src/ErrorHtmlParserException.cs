/*
 * Declares an exception subclass that adds no state or behaviour, so a catch clause can single out
 * this type from other exceptions.
 */
using System;

namespace VeldaRen.htmlParser
{
    public class ErrorHtmlParserException : Exception
    {
        public ErrorHtmlParserException() : base() { }
        public ErrorHtmlParserException(string message) : base(message) { }
        /// <summary>
        /// Passes the underlying cause on as InnerException so its stack trace is kept.
        /// </summary>
        public ErrorHtmlParserException(string message, Exception innerException) : base(message, innerException) { }
    }
}
