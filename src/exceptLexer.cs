/*
 * Declares two unrelated exception types, both directly under Exception, so a handler catching one
 * does not also catch the other.
 */
using System;

namespace VeldaRen.htmlParser
{

    /// <summary>
    /// Carries only a message and optional inner exception; it adds no members of its own.
    /// </summary>
    public class ErrorLexerException : Exception
    {
        public ErrorLexerException() : base() { }
        public ErrorLexerException(string message) : base(message) { }
        public ErrorLexerException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Not derived from ErrorLexerException, so catching that type will not intercept this one.
    /// </summary>
    public class EOFLexerException : Exception
    {
        public EOFLexerException() : base() { }
        public EOFLexerException(string message) : base(message) { }
        public EOFLexerException(string message, Exception innerException) : base(message, innerException) { }
    }
}
