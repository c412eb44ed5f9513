/*
 * Exception type whose only constructor sets the message to "No Data".
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
	public class NoDataException : System.Exception
	{
		public NoDataException()
		: base("No Data") { }
	}
}
