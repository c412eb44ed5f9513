using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace LorleTec.Core.Archive
{
    /// <summary>
    /// Archivio zip con i soli membri usati dal motore di sync e dai client; la lettura e la
    /// scrittura passano a System.IO.Compression.
    /// </summary>
    public class ZipStorer : IDisposable
    {
        /// <summary>
        /// Metodo di compressione di un elemento.
        /// </summary>
        public enum Compression : ushort
        {
            Store = 0,
            Deflate = 8
        }

        /// <summary>
        /// Descrizione di un elemento dell'archivio, come letta dalla directory centrale.
        /// </summary>
        public struct ZipFileEntry
        {
            public Compression Method;
            public string FilenameInZip;
            public long FileSize;
            public long CompressedSize;
            public DateTime ModifyTime;

            public override string ToString()
            {
                return FilenameInZip;
            }
        }

        private FileStream stream;
        private ZipArchive archive;

        private ZipStorer(string filename, FileMode mode, FileAccess access, ZipArchiveMode zipMode)
        {
            stream = new FileStream(filename, mode, access, access == FileAccess.Read ? FileShare.Read : FileShare.None);
            archive = new ZipArchive(stream, zipMode, false);
        }

        /// <summary>
        /// Crea un nuovo archivio, sovrascrivendo un file esistente. Il commento non viene scritto.
        /// </summary>
        public static ZipStorer Create(string filename, string comment)
        {
            return new ZipStorer(filename, FileMode.Create, FileAccess.ReadWrite, ZipArchiveMode.Create);
        }

        /// <summary>
        /// Apre un archivio esistente: in sola lettura con FileAccess.Read, altrimenti in modifica.
        /// </summary>
        public static ZipStorer Open(string filename, FileAccess access)
        {
            if (access == FileAccess.Read)
            {
                return new ZipStorer(filename, FileMode.Open, FileAccess.Read, ZipArchiveMode.Read);
            }
            return new ZipStorer(filename, FileMode.Open, FileAccess.ReadWrite, ZipArchiveMode.Update);
        }

        /// <summary>
        /// Aggiunge il file pathname con il nome filenameInZip (i separatori diventano '/').
        /// </summary>
        public void AddFile(Compression method, string pathname, string filenameInZip, string comment)
        {
            ZipArchiveEntry entry = archive.CreateEntry(filenameInZip.Replace('\\', '/'),
                method == Compression.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal);
            entry.LastWriteTime = File.GetLastWriteTime(pathname);
            using (Stream source = File.OpenRead(pathname))
            using (Stream target = entry.Open())
            {
                source.CopyTo(target);
            }
        }

        /// <summary>
        /// Elenco degli elementi dell'archivio (le cartelle, che non hanno contenuto, sono escluse).
        /// </summary>
        public List<ZipFileEntry> ReadCentralDir()
        {
            List<ZipFileEntry> result = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                if (entry.FullName.EndsWith("/"))
                {
                    continue;
                }
                ZipFileEntry zfe = new ZipFileEntry();
                zfe.FilenameInZip = entry.FullName;
                zfe.FileSize = entry.Length;
                zfe.CompressedSize = entry.CompressedLength;
                zfe.Method = entry.CompressedLength == entry.Length ? Compression.Store : Compression.Deflate;
                zfe.ModifyTime = entry.LastWriteTime.DateTime;
                result.Add(zfe);
            }
            return result;
        }

        /// <summary>
        /// Estrae l'elemento nel file indicato, creando la cartella se manca e sovrascrivendo il file.
        /// </summary>
        public bool ExtractFile(ZipFileEntry zfe, string filename)
        {
            ZipArchiveEntry entry = archive.GetEntry(zfe.FilenameInZip);
            if (entry == null)
            {
                return false;
            }
            string dir = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (Stream source = entry.Open())
            using (Stream target = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                source.CopyTo(target);
            }
            File.SetLastWriteTime(filename, zfe.ModifyTime);
            return true;
        }

        public void Close()
        {
            if (archive != null)
            {
                archive.Dispose();
                archive = null;
            }
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
