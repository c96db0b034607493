/*
 * Declares an exception type whose constructors only forward to the matching Exception
 * constructors and add no fields.
 */
using System;

namespace VeldaRen.htmlParser
{
    public class ErrorPreParserException : Exception
    {
        public ErrorPreParserException() : base() { }
        public ErrorPreParserException(string message) : base(message) { }
        /// <summary>
        /// The inner exception keeps the lower-level failure for logging or unwrapping.
        /// </summary>
        public ErrorPreParserException(string message, Exception innerException) : base(message, innerException) { }
    }
}
