/*
 * A plain data holder for one event log entry: a timestamp, codes, an event number, version and
 * text fields. Only SyncDis is set in the constructor, to false.
 */
using System;

namespace LorleTec.Sync.Common
{
    public class EventLogMessage
    {
        public DateTime DataOraMessage { get; set; }

        public string Cod { get; set; }

        public long NrEvento { get; set; }

        public bool SyncDis { get; set; }

        public string PartId { get; set; }

        public string Prov { get; set; }

        public string Classe { get; set; }

        public string Categoria { get; set; }

        public string Messaggio { get; set; }

        public string Dettaglio { get; set; }

        public byte Vers { get; set; }

        public string Dati { get; set; }

        public EventLogMessage()
            : base()
        {
            SyncDis = false;
        }
    }
}
