/*
 * Carries the parameters of one synchronization run: who is syncing (product line, part,
 * publication, device, company), where local data lives, and which optional steps to perform.
 * Identity values and the subscriber schema data are fixed by the only public constructor; the
 * remaining options are set afterwards by the caller.
 */
namespace BriraRa.Sync
{
    using System;
    using One.Common;
    using LorleTec.Core.Config;
    using LorleTec.Core.Log;
    using LorleTec.Sync.Common;

    public class SyncOptions
    {
        /// <summary>
        /// CodAge and CodMag are not set here and start as null and 0 until assigned.
        /// </summary>
        public SyncOptions(LocalStorage storage, string productLine, string partId, string pubbId, string deviceId, short codAz, int subscriberSchemaVer, PublicationMetadata meta)
            : this()
        {
            this.ProductLine = productLine;
            this.Storage = storage;
            this.PartId = partId;
            this.PubbId = pubbId;
            this.DeviceId = deviceId;
            this.Azienda = codAz;
            this.SubscriberSchemaVer = subscriberSchemaVer;
            this.SubscriberPublicationMetadata = meta;
        }

        /// <summary>
        /// Private, so every instance gets these defaults through the public constructor: sync in
        /// both directions, file and statistics sync off, no init request, no shift closing, no XE
        /// document and no resource download.
        /// </summary>
        private SyncOptions()
        {
            this.SyncDirection = Constants.SyncMode.Both;
            this.SyncFiles = Constants.SyncFilesMode.SyncDisabled;
            this.SyncStatistics = Constants.SyncFilesMode.SyncDisabled;
            this.RequestInit = false;
            this.CloseWorkShift = false;
            this.CreateXEDocument = false;
            this.DownloadResourceFiles = false;
            this.Proto = 3;
        }

		public string PartId { get; private set; }

		public string PubbId { get; private set; }

		public string ProductLine { get; private set; }

		public string DeviceId { get; private set; }

		public short Azienda { get; private set; }

		public string CodAge { get; set; }

		public int CodMag { get; set; }

		public LocalStorage Storage { get; private set; }

        public Constants.SyncMode SyncDirection { get; set; }

        public Constants.SyncFilesMode SyncFiles { get; set; }

        public Constants.SyncFilesMode SyncStatistics { get; set; }

        public string SyncFilesDestinationPath { get; set; }

        public bool DownloadResourceFiles { get; set; }

        public string ResourceFilesPath { get; set; }

        public bool CreateXEDocument { get; set; }
        public Constants.DocXETipo XEType { get; set; }
        public DateTime XEDocumentDate { get; set; }
        public bool CloseWorkShift { get; set; }
        public bool RequestInit { get; set; }

        public string Credentials { get; set; }

        public string SyncTmpPath { get; set; }

        public int SubscriberSchemaVer { get; private set; }

        public PublicationMetadata SubscriberPublicationMetadata { get; private set; }

        /// <summary>
        /// Unlike SubscriberSchemaVer, this is not set by the constructor and stays 0 until
        /// assigned.
        /// </summary>
        public int PublisherSchemaVer { get; set; }

        public string ServerAddress { get; set; }

        public int CommandTimeout { get; set; }

        public int Proto { get; set; }
    }
}
