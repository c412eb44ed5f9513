/*
 * Declares an exception type with the three usual constructors, each passing its arguments
 * unchanged to System.Exception; it adds no members.
 */
namespace One.Core.Exceptions
{
    using System;

    public class InvalidCommandSyntaxException : Exception
    {
        public InvalidCommandSyntaxException()
            : base()
        {

        }

        public InvalidCommandSyntaxException(String message)
            : base(message)
        {

        }

        public InvalidCommandSyntaxException(String message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
