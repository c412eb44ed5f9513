using System;


namespace One.Core.Exceptions
{
	/// <summary>
	/// Eccezione generica per errori occorsi durante le operazioni di allineamento.
	/// </summary>
	public class SyncServerException : Exception
	{
		/// <summary>
		/// ServerMessage keeps the server's own text apart from Message, which holds the local
		/// description.
		/// </summary>
		public string ServerMessage { get; private set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="SyncServerException" /> class.
		/// </summary>
		/// <param name="message">Messaggio di errore.</param>
		/// <param name="serverMessage">Messaggio restituito dal server.</param>
		public SyncServerException(string message, string serverMessage) : base(message)
		{
			this.ServerMessage = serverMessage;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SyncServerException" /> class.
		/// </summary>
		/// <param name="message">Messaggio di errore.</param>
		/// <param name="serverMessage">Messaggio restituito dal server.</param>
		/// <param name="innerException">Innerexception dell'errore.</param>
		public SyncServerException(string message, string serverMessage, Exception innerException) : base(message, innerException)
		{
			this.ServerMessage = serverMessage;
		}


		/// <summary>
		/// Crea una stringa rappresentativa dell'oggetto corrente.
		/// </summary>
		/// <returns>
		/// Stringa rappresentante il messaggio di errore contenuto nell'oggetto corrente.
		/// </returns>
		public override string ToString()
		{
			string s = this.Message;
			// Message is written first, then the server text, then the full base ToString, which
			// repeats the message along with the type and stack trace.
			s += "\r\nMessaggio Server:\r\n" + this.ServerMessage + "\r\n\r\nUlteriori dettagli:\r\n";
			return s + base.ToString();
		}
	}
}
