/*
 * Holds the state of one sync session: the session id and license data, record counters, and start
 * and end times. Setters are internal to the assembly, so callers outside it can only read them.
 */
using System;

namespace One.Sync
{
    public class SyncSessionInfo
    {
        public string SessionId { get; internal set; }
        public bool Licensed { get; internal set; }
        public int LicenseModules { get; internal set; }
        public bool ReadOnly { get; internal set; }
        public string ServerMessage { get; internal set; }
        public int PublisherSchemaVer { get; internal set; }
        public bool IsInit { get; internal set; }
        public int Count { get; internal set; }
        public int RecordSent { get; internal set; }
        public int RecordReceived { get; internal set; }
        public int RecordConflict { get; internal set; }
        /// <summary>
        /// The private setter means this is fixed when the object is constructed.
        /// </summary>
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; internal set; }
        /// <summary>
        /// EndTime minus StartTime. Both get the same DateTime.Now in the constructor, so this is
        /// zero until EndTime is set; for example, 10:00:00 to 10:00:05 gives 5 seconds.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get
            {
                return EndTime - StartTime;
            }
        }

        public SyncSessionInfo()
        {
            SessionId = null;
            ReadOnly = false;
            Licensed = false;
            ServerMessage = String.Empty;
            LicenseModules = 0;
            IsInit = false;
            Count = 0;
            RecordSent = 0;
            RecordReceived = 0;
            RecordConflict = 0;
            EndTime = StartTime = DateTime.Now;
        }
    }
}
