using LorleTec.Core.Modules;


namespace One.Common.SyncActions
{
	/// <summary>
	/// Derived class, it is used by actions that needs to return a text response.
	/// </summary>
	public class ActionResponseText : ActionResponse
	{
		/// <summary>
		/// Response data.
		/// </summary>
		public string Data { get; set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="ActionResponseText" /> class.
		/// </summary>
		public ActionResponseText()
		{ }
	}
}
