using System;
using System.Collections.Generic;
using System.Linq;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Gruppo di tabelle sincronizzate insieme. TableFiles contiene anche le tabelle dei
    /// sottogruppi, nell'ordine in cui sono aggiunte; SyncSubTabella è il nome con cui il gruppo
    /// registra lo stato della sottoscrizione (un sottogruppo usa quello del gruppo padre).
    /// </summary>
    public class TableFilesGroup
    {
        protected SyncSessionBase session;

        /// <summary>
        /// Sottogruppo: senza padre il gruppo registra lo stato con il proprio nome.
        /// </summary>
        public TableFilesGroup(SyncSessionBase session, TableFilesGroup parentGroup, string name)
            : this(session, name, parentGroup == null ? name : parentGroup.SyncSubTabella)
        {
            ParentGroup = parentGroup;
        }

        public TableFilesGroup(SyncSessionBase session, string name, string syncSubTabella)
        {
            this.session = session;
            Name = name;
            SyncSubTabella = syncSubTabella;
            TableFiles = new Dictionary<string, TableFile>(StringComparer.OrdinalIgnoreCase);
            TableFilesGroups = new Dictionary<string, TableFilesGroup>(StringComparer.OrdinalIgnoreCase);
        }

        public string Name { get; private set; }

        public string SyncSubTabella { get; private set; }

        public TableFilesGroup ParentGroup { get; private set; }

        public Dictionary<string, TableFile> TableFiles { get; private set; }

        public Dictionary<string, TableFilesGroup> TableFilesGroups { get; private set; }

        /// <summary>
        /// La tabella entra anche nei gruppi padre.
        /// </summary>
        public void AddTableFile(TableFile tableFile)
        {
            for (TableFilesGroup g = this; g != null; g = g.ParentGroup)
            {
                g.TableFiles[tableFile.Name] = tableFile;
            }
        }

        public void AddTableFilesGroup(TableFilesGroup tableFilesGroup)
        {
            TableFilesGroups[tableFilesGroup.Name] = tableFilesGroup;
        }

        /// <summary>
        /// Il gruppo richiede l'inizializzazione se una delle sue tabelle la richiede.
        /// </summary>
        public virtual bool IsInitRequired(SyncSessionBase session, string transactionId)
        {
            return TableFiles.Values.Any(t => t.IsInitRequired(session, transactionId));
        }
    }
}
