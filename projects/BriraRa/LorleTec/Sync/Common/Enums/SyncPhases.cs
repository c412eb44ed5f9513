namespace LorleTec.Sync.Common.Enums
{
    /// <summary>
    /// Fasi dell'invio di una tabella: per ognuna TableFile.SendCommand dà il comando da eseguire
    /// (o null se la tabella non ha niente da fare in quella fase).
    /// </summary>
    public enum SendPhase
    {
        /// <summary>
        /// Lettura dei dati da inviare e loro archiviazione nella cartella temporanea di uscita.
        /// </summary>
        Archive = 0,
        /// <summary>
        /// Dopo che i dati di tutte le tabelle sono stati archiviati, prima della pubblicazione.
        /// </summary>
        AfterCommit = 1
    }

    /// <summary>
    /// Fasi della ricezione di una tabella: per ognuna TableFile.ReceiveCommand dà il comando da
    /// eseguire (o null).
    /// </summary>
    public enum ReceivePhase
    {
        /// <summary>
        /// Estrazione e lettura dei dati ricevuti dalla cartella temporanea di entrata.
        /// </summary>
        UnArchive = 0,
        /// <summary>
        /// Applicazione dei dati ricevuti al database.
        /// </summary>
        Reconcile = 1,
        /// <summary>
        /// Dopo l'applicazione dei dati, prima del commit della transazione sul database.
        /// </summary>
        AfterCommit = 2
    }

    /// <summary>
    /// Operazione di sincronizzazione su un file di articolo: sono i valori di SysSyncData.Oper.
    /// </summary>
    public enum FileSyncOper : byte
    {
        New = 1,
        Modify = 2,
        Delete = 3
    }
}
