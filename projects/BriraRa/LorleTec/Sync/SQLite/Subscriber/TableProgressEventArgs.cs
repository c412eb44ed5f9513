using System;

namespace LorleTec.Sync.SQLite.Subscriber
{
    /// <summary>
    /// Avanzamento dell'elaborazione di una tabella, come frazione da 0 a 1.
    /// </summary>
    public class TableProgressEventArgs : EventArgs
    {
        public TableProgressEventArgs(string tableName, double progress)
        {
            TableName = tableName;
            Progress = progress;
        }

        public string TableName { get; private set; }

        public double Progress { get; private set; }
    }
}
