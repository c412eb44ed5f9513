// Stand-in for the head office "One" sync server (stubs/OneSyncServer), the server that
// synchronize.exe and BusMobile (INIT database, Licenza) reach at ConSettings.IISServer. It listens
// on 127.0.0.1 and hosts the project's own publisher side of the sync engine (008, 009) over a
// SQLite database of its own, made from schema.sql and seed.sql (copied beside the program as
// OneSyncServer.schema.sql and OneSyncServer.seed.sql) on the first start.
//
//   mono OneSyncServer.exe [--db <file>] [--port <n>] [--files <folder>] [--work <folder>]
//
//   --db     the database (default OneSyncServer.db in the current folder); created when missing
//   --port   the TCP port on 127.0.0.1 (default 1177; 0 takes a free one), printed on start
//   --files  the served files (default "files" beside the database): resources/ goes to the
//            devices as the resource package (download-resource-files), articoli/ holds the
//            article files (FilesTes.Path)
//   --work   the folder of the sync sessions' files (default <db>.sessions beside the database)
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;

namespace OneSyncServer
{
    static class Program
    {
        static readonly object logLock = new object();

        public static void Log(string format, params object[] args)
        {
            lock (logLock)
            {
                Console.WriteLine("{0:HH:mm:ss.fff} {1}", DateTime.Now, string.Format(format, args));
                Console.Out.Flush();
            }
        }

        static int Main(string[] args)
        {
            string db = "OneSyncServer.db";
            int port = 1177;
            string files = null;
            string work = null;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--db": db = value; i++; break;
                    case "--port": port = int.Parse(value, CultureInfo.InvariantCulture); i++; break;
                    case "--files": files = value; i++; break;
                    case "--work": work = value; i++; break;
                    default:
                        Console.Error.WriteLine("uso: OneSyncServer.exe [--db <file>] [--port <n>] [--files <folder>] [--work <folder>]");
                        return 2;
                }
            }
            db = Path.GetFullPath(db);
            string dbFolder = Path.GetDirectoryName(db);
            files = Path.GetFullPath(files ?? Path.Combine(dbFolder, "files"));
            work = Path.GetFullPath(work ?? Path.Combine(dbFolder, Path.GetFileNameWithoutExtension(db) + ".sessions"));

            PublisherSession.RegisterFunctions();
            // BinaryGUID=False: Guids stand as text, as the engine's SQL compares them with text
            // literals; MapIsolationLevels: the publisher's transactions ask SQL Server's
            // ReadUncommitted, which SQLite takes as its own level
            string connectionString = string.Format("Data Source={0};BinaryGUID=False;Journal Mode=Wal;Default Timeout=30;Flags=Default, MapIsolationLevels", db);
            PrepareDatabase(db, connectionString, Path.Combine(files, "articoli"));
            Directory.CreateDirectory(work);

            MessageServer server = new MessageServer(port, new SyncServer(connectionString, work, Path.Combine(files, "resources")));
            server.Start();
            Log("OneSyncServer in ascolto su 127.0.0.1:{0} (database {1}, file {2})", server.Port, db, files);
            server.Run();
            return 0;
        }

        /// <summary>
        /// A missing database is made from schema.sql and seed.sql (beside the program); the
        /// article files' folder is written into FilesTes.Path.
        /// </summary>
        static void PrepareDatabase(string db, string connectionString, string articleFiles)
        {
            bool create = !File.Exists(db);
            using (SQLiteConnection cn = new SQLiteConnection(connectionString))
            {
                cn.Open();
                if (create)
                {
                    string folder = AppDomain.CurrentDomain.BaseDirectory;
                    using (SQLiteTransaction tr = cn.BeginTransaction())
                    {
                        foreach (string script in new[] { "OneSyncServer.schema.sql", "OneSyncServer.seed.sql" })
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(File.ReadAllText(Path.Combine(folder, script)), cn, tr))
                            {
                                cmd.ExecuteNonQuery();
                            }
                        }
                        tr.Commit();
                    }
                    Log("database {0} creato (schema.sql, seed.sql)", db);
                }
                Directory.CreateDirectory(articleFiles);
                using (SQLiteCommand cmd = new SQLiteCommand("update FilesTes set Path = @Path where Cod = '' and coalesce(Path, '') <> @Path", cn))
                {
                    cmd.Parameters.AddWithValue("@Path", articleFiles);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
