/*
 * Exception type that the print methods log and handle apart from other errors.
 */
using System;

namespace BriraRa
{
	public class PrintEngineException : Exception
	{
		public PrintEngineException() : base()
		{
		}

		public PrintEngineException(string message)
			: base(message)
		{
		}
	}
}
