/*
 * Exception for parse failures that keeps the underlying cause as its inner exception.
 */
using System;

namespace LorleTec.Core.Errors
{
    public class ParseException : Exception
    {
        public ParseException(string message, Exception ex) : 
            base(message, ex)
        {
        }
    }
}
