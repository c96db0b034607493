/*
 * Declares a catchable exception type that carries only what Exception already holds: message and
 * optional inner exception.
 */
using System;

namespace VeldaRen.htmlParser
{
    public class ErrorPreLexerException : Exception
    {
        /// <summary>
        /// Without arguments the message is left to the base class's default text.
        /// </summary>
        public ErrorPreLexerException() : base() { }
        public ErrorPreLexerException(string message) : base(message) { }
        public ErrorPreLexerException(string message, Exception innerException) : base(message, innerException) { }
    }
}
