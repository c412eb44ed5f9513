/*
 * Groups the identifiers and options of a synchronisation into one object. The public constructor
 * first runs the private one, which sets the defaults, then stores the identity values; their
 * setters are private, so they stay fixed once constructed. The remaining options keep those
 * defaults, or the language defaults, until a caller assigns them.
 */
namespace BriraRa.Sync
{
    using System;
    using System.Data.SqlClient;

    using LorleTec.Sync.Common;
    using Constants = One.Common.Constants;

    public class SyncOptions
    {
        public String PartId { get; private set; }
        public String PubbId { get; private set; }
        public String ProductLine { get; private set; }
        public String DeviceId { get; private set; }
        public Int16 Azienda { get; private set; }
        public String CodAge { get; set; }
        public Int32 CodMag { get; set; }
        public LocalStorage Storage { get; private set; }

        public Constants.SyncMode SyncDirection { get; set; }
        public Constants.SyncFilesMode SyncFiles { get; set; }
        public Constants.SyncFilesMode SyncStatistics { get; set; }
        public String SyncFilesDestinationPath { get; set; }
        public Boolean DownloadResourceFiles { get; set; }
        public String ResourceFilesPath { get; set; }

        public Boolean CreateXEDocument { get; set; }
        public Constants.DocXETipo XEType { get; set; }
        public DateTime XEDocumentDate { get; set; }

        public Boolean CloseWorkShift { get; set; }
        public Boolean RequestInit { get; set; }

        public String Credentials { get; set; }
        public String SyncTmpPath { get; set; }

        /// <summary>
        /// Fixed at construction, unlike PublisherSchemaVer, which stays 0 until assigned.
        /// </summary>
        public Int32 SubscriberSchemaVer { get; private set; }
        public PublicationMetadata SubscriberPublicationMetadata { get; private set; }
        
        public Int32 PublisherSchemaVer { get; set; }

        public string ServerAddress { get; set; }

        public Int32 CommandTimeout { get; set; }

        public Int32 Proto { get; set; }

        /// <summary>
        /// Defaults: both sync directions, file and statistics sync disabled, every flag false and
        /// Proto 3.
        /// </summary>
        SyncOptions ()
        {
            SyncDirection = Constants.SyncMode.Both;
            SyncFiles = Constants.SyncFilesMode.SyncDisabled;
            SyncStatistics = Constants.SyncFilesMode.SyncDisabled;
            RequestInit = false;
            CloseWorkShift = false;
            CreateXEDocument = false;
            DownloadResourceFiles = false;
            Proto = 3;
        }

        /// <summary>
        /// CodAge, CodMag, the paths, Credentials, ServerAddress, CommandTimeout and XEDocumentDate
        /// are not set here, so they stay null, 0 or DateTime.MinValue until assigned.
        /// </summary>
        public SyncOptions (LocalStorage storage, String productLine, String partId, String pubbId, String deviceId, 
            Int16 codAz, Int32 subscriberSchemaVer, PublicationMetadata meta):
            this ()
        {
            ProductLine = productLine;
            Storage = storage;
            PartId = partId;
            PubbId = pubbId;
            DeviceId = deviceId;
            Azienda = codAz;
            SubscriberSchemaVer = subscriberSchemaVer;
            SubscriberPublicationMetadata = meta;
        }
    }
}
