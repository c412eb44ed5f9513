/*
 * Builds the options for a download-only synchronization of the current company's local database
 * against the given server address. The local schema version comes from a stored preference and
 * falls back to 0 when it cannot be read. The remaining values come from the current company
 * parameters, the device identifier and the current agent. The temporary and resource folders sit
 * beside the database file, while the sync-files destination is under the catalogue path.
 */
using System;

namespace BriraRa
{
    // The part of Shared that needs the sync engine (LorleTec.Sync, 008/009).
    public partial class Shared
    {
        static public BriraRa.Sync.SyncOptions CreateSyncOptions(string serverAddress)
        {
            int localSchemaVersion;
            string path = System.IO.Path.GetDirectoryName(Shared.GetCurrentParamAz.PathDb);
            try
            {
                // Any exception while reading or converting the preference leaves the version at
                // 0, so a missing setting does not stop the options from being built.
                localSchemaVersion = Shared.Options.ReadValue("LocalSchemaVer", 0, "BriraRa", new string[] { "Preference" }).AsInt;
            }
            catch { localSchemaVersion = 0; }
            // The device identifier is the GUID in "N" format, which is 32 hex digits with no
            // hyphens, upper-cased.
            BriraRa.Sync.SyncOptions syncOptions = new BriraRa.Sync.SyncOptions(Shared.GetLocalStorage(Shared.GetCurrentParamAz.PathDb),
                "Mobile",
                Shared.GetCurrentParamAz.CodAge,
                "OneMob01",
                Device.GetDeviceGuid().ToString("N").ToUpper(),
                (short)Shared.GetCurrentParamAz.Cod,
                localSchemaVersion,
                new LorleTec.Sync.One.PublicationMetadata());

            syncOptions.ServerAddress = serverAddress;
            // The sync downloads only, with file synchronization and resource-file download
            // switched off. The path settings below are still filled in.
            syncOptions.SyncDirection = One.Common.Constants.SyncMode.Download;
            syncOptions.SyncFiles = One.Common.Constants.SyncFilesMode.SyncDisabled;
            syncOptions.RequestInit = false;

            //Params
            syncOptions.DownloadResourceFiles = false;
            syncOptions.SyncTmpPath = System.IO.Path.Combine(path, "tmp");
            syncOptions.ResourceFilesPath = System.IO.Path.Combine(path, "ResourceFiles");
            syncOptions.SyncFilesDestinationPath = System.IO.Path.Combine(Shared.GetCurrentParamAz.PathCat, "Catalogo");

            One.Core.Try.Execute(delegate()
                    {
                        syncOptions.CodAge = Shared.GetCurrentParamAz.CodAge;
                    }
                    );

            try
            {
                syncOptions.CodMag = Shared.Agenti.CodMag;
            }
            catch (One.Core.WarningException)
            {
                //Magazzino inesistente: non aggiornarlo e continuare
            }

            return syncOptions;
        }
    }
}
