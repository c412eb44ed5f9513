using System;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Avanzamento di un comando, come frazione da 0 a 1.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(double progress)
        {
            Progress = progress;
        }

        public double Progress { get; private set; }
    }
}
