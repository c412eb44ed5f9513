using System;
using LorleTec.Internal.Core.Data.Serializer;
using LorleTec.Internal.Core.Data.Virtual;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Conflitto su una riga durante la riconciliazione: Code è il codice scritto in
    /// SysSyncConflict.ErrCod, RawData la riga, Data la riga come testo (una riga di file dati).
    /// </summary>
    public class SyncReconcileDataException : SyncCommandException
    {
        public SyncReconcileDataException(int code, string message, Row rawData)
            : this(code, message, rawData, null)
        {
        }

        public SyncReconcileDataException(int code, string message, Row rawData, Exception innerException)
            : base(message, innerException)
        {
            Code = code;
            RawData = rawData;
        }

        public int Code { get; private set; }

        public Row RawData { get; private set; }

        public new string Data
        {
            get
            {
                return RawData == null ? null : TextFileSerializer.SerializaData(RawData.Table.Schema, RawData);
            }
        }
    }
}
