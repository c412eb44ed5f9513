namespace LorleTec.Sync.Common
{
	/// ---------------------------------------------------------------------------------
	/// <summary>
	/// Classe astratta per avere un componente di assegnazione dei nomi in grado di assegnare il corretto nome ai gruppi di
	/// file e ai file, in base alla definizione del database in uso e alla tabella richiesta
	/// </summary>
	/// ---------------------------------------------------------------------------------
	public abstract class NamesResolverBase
	{
		/// <summary>
		/// Ritorna il file della tabella a partire dal nome della tabella. E' utilizzato principalmente dalla proprietà Source
		/// del framework di sync
		/// </summary>
		/// <param name="session">la sessione di sincronizzazione</param>
		/// <param name="name">il nome della tabella</param>
		/// <returns>il file richiesto</returns>
		public abstract TableFile ResolveTableFile(SyncSessionBase session, string name);
		

		/// <summary>
		/// Ritorna il file della tabella a partire dal nome della tabella per un certo gruppo di nomi. E' utilizzato principalmente dalla proprietà Source
		/// del framework di sync in alcuni casi particolari
		/// </summary>
		/// <param name="session">la sessione di sincronizzazione</param>
		/// <param name="name">il nome della tabella</param>
		/// <param name="parentGroup">il gruppo a cui l'oggetto appartiene</param>
		/// <returns>il file richiesto</returns>
		public abstract TableFile ResolveTableFile(SyncSessionBase session, string name, TableFilesGroup parentGroup);

		/// <summary>
		/// Ritorna il gruppo dei file di una tabella a partire dal nome della tabella
		/// </summary>
		/// <param name="session">la sessione di sincronizzazione</param>
		/// <param name="name">il nome della tabella</param>
		/// <returns>il gruppo dei file della tabella richiesta</returns>
		public abstract TableFilesGroup ResolveTableFilesGroup(SyncSessionBase session, string name);
	}	

}
