using System;

namespace One.Common.SyncActions
{
	/// <summary>
	/// Response of an action with column 'Status' with 'OK' and raw data
	/// </summary>
    public class ActionResponseBinary : ActionResponse
    {
		/// <summary>
		/// Raw payload carried with the inherited status fields. It stays null until set.
		/// </summary>
		public Byte[] Data { get; set; }
    }
}
