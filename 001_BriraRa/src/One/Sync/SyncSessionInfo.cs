/*
 * Holds the outcome and counters of one sync session. The constructor sets the defaults, and code
 * in the same assembly fills the values in through the internal setters. StartTime is fixed at
 * construction, so the session's duration depends only on when EndTime is set.
 */
using System;

namespace One.Sync
{
    public class SyncSessionInfo
    {
        public SyncSessionInfo()
        {
            this.SessionId = null;
            this.ReadOnly = false;
            this.Licensed = false;
            this.ServerMessage = "";
            this.LicenseModules = 0;
            this.IsInit = false;
            this.Count = 0;
            this.RecordSent = 0;
            this.RecordReceived = 0;
            this.RecordConflict = 0;
            // Both timestamps come from one DateTime.Now reading, so ElapsedTime is exactly zero
            // until EndTime is assigned. StartTime has a private setter, so only this constructor
            // sets it.
            this.EndTime = this.StartTime = DateTime.Now;
        }

        public string SessionId { get; internal set; }
        /// <summary>
        /// licenza
        /// </summary>
        public bool Licensed { get; internal set; }        
        public int LicenseModules { get; internal set; }        
        public bool ReadOnly { get; internal set; }        
        public string ServerMessage { get; internal set; }        
        /// <summary>
        /// Not set in the constructor, so it stays at the int default of 0 until assigned.
        /// </summary>
        public int PublisherSchemaVer { get; internal set; }        
        public bool IsInit { get; internal set; }        
        public int Count { get; internal set; }        
        public int RecordSent { get; internal set; }
        public int RecordReceived { get; internal set; }
        public int RecordConflict { get; internal set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; internal set; }        
        public TimeSpan ElapsedTime
        {
            get
            {
                // For example, a start at 10:00:00 and an end at 10:00:45 give 45 seconds. If
                // EndTime is earlier than StartTime, the result is negative.
                return this.EndTime - this.StartTime;
            }
        }
    }
}
