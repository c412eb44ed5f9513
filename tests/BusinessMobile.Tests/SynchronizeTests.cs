/*
 * Runs the device's sync client end to end against a separate server process on a loopback port,
 * each test in its own temporary folder. Server starts that process, reads its port from standard
 * output and gives the tests direct SQL access to its database. Device builds the client options
 * for agent A1 with a database file in the same folder, and Sync runs a full sync on a given
 * client. The tests cover a first sync followed by changes in both directions and a conflict, the
 * connection test and keep-alive, and the fetching again of a downloaded part that arrives
 * damaged.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using BriraRa;
using BriraRa.Sync;
using LorleTec.Core.Net.SocketServer;
using One.Common.SyncActions;
using Xunit;

namespace BusinessMobile.Tests
{
    public class SynchronizeTests
    {
        /// <summary>
        /// The head office stand-in (stubs/OneSyncServer) with a new database, on a free loopback port.
        /// </summary>
        internal sealed class Server : IDisposable
        {
            public readonly string Db;
            public readonly int Port;
            readonly Process process;

            public Server(string dir)
            {
                Db = Path.Combine(dir, "hq.db");
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OneSyncServer.exe");
                // Port 0 lets the server pick a free port. That port is learned from the output
                // below, so several servers can run at once.
                process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --db \"{1}\" --port 0", exe, Db))
                    { UseShellExecute = false, RedirectStandardOutput = true });
                string line;
                // Output lines are read until one shows the loopback address with a port. If the
                // process ends first, the loop stops with Port still 0 and the assertion below
                // fails the test.
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    Match m = Regex.Match(line, @"127\.0\.0\.1:(\d+)");
                    if (m.Success)
                    {
                        Port = int.Parse(m.Groups[1].Value);
                        break;
                    }
                }
                Assert.NotEqual(0, Port);
                // The rest of the output is drained on a background thread so the server never
                // blocks writing to a full pipe. Being a background thread, it does not keep the
                // test process alive.
                new Thread(() => { while (process.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
            }

            public object Scalar(string sql)
            {
                // Each query opens a new connection. Default Timeout=30 gives statements up to 30
                // seconds, and BinaryGUID=False keeps GUIDs as text so tests can match them with
                // quoted strings.
                using (SQLiteConnection cn = new SQLiteConnection("Data Source=" + Db + ";BinaryGUID=False;Default Timeout=30"))
                using (SQLiteCommand cmd = new SQLiteCommand(sql, cn))
                {
                    cn.Open();
                    return cmd.ExecuteScalar();
                }
            }

            public void Dispose()
            {
                // WaitForExit makes sure the killed server has ended before its folder and
                // database are touched again.
                process.Kill();
                process.WaitForExit();
            }
        }

        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bm-sync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Agent A1's device with an empty database, as Shared.CreateSyncOptions makes it but syncing both ways.
        /// </summary>
        internal static SyncOptions Device(string dir, int port)
        {
            // The device database is One.db in the given folder. The 32 uppercase hex digits are
            // new on each call.
            SyncOptions o = new SyncOptions(new LocalStorage(Path.Combine(dir, "One.db")), "Mobile", "A1", "OneMob01",
                Guid.NewGuid().ToString("N").ToUpper(), 1, 0, new LorleTec.Sync.One.PublicationMetadata());
            o.ServerAddress = "127.0.0.1:" + port;
            // Both directions, so one SyncAll sends device changes and receives server ones.
            o.SyncDirection = One.Common.Constants.SyncMode.Both;
            o.SyncTmpPath = Path.Combine(dir, "tmp");
            o.ResourceFilesPath = Path.Combine(dir, "ResourceFiles");
            o.SyncFilesDestinationPath = Path.Combine(dir, "Catalogo");
            o.CodAge = "A1";
            o.CodMag = 11;
            return o;
        }

        /// <summary>
        /// SyncAll as frmSync runs it: the device's own tables are made with the sync system tables.
        /// </summary>
        internal static void Sync(SyncBriraRaClient client, SyncOptions o)
        {
            // Each new client gets the handler once. Whenever it raises SyncSysTableCreated, all
            // application tables are created in the device storage.
            client.SyncSysTableCreated += (s, e) => OneData.CreateAllTables(o.Storage);
            client.SyncAll();
        }

        [Fact]
        public void FirstSyncInitsThenADocumentGoesUpAndAServerChangeComesDown()
        {
            string dir = NewDir();
            using (Server server = new Server(dir))
            {
                SyncOptions o = Device(dir, server.Port);
                Sync(new SyncBriraRaClient(o), o);
                // the payment terms visible on mobile came down; the other one did not
                Assert.Equal("B30,RD", o.Storage.ExecuteScalarString("select group_concat(Cod) from (select Cod from TbPaga order by Cod)"));
                Assert.Equal(1, o.Storage.ExecuteScalarInt("select count(*) from TbAgenti where Cod = 'A1'"));
                // the progressives of the agent's customers came down; customer 3 is A2's
                Assert.Equal("1,2", o.Storage.ExecuteScalarString("select group_concat(AnaCod) from (select AnaCod from ProgrAnag order by AnaCod)"));

                Guid doc = Guid.NewGuid();
                // The document is written straight into the device database with a new Guid, so
                // the next sync must send it up. The server then changes RD's description, which
                // must travel the other way.
                o.Storage.ExecuteNonQuery(string.Format("insert into DocTes (Az, Tipo, Anno, Serie, Nr, Guid, StaRec, DocTipo, AnaTipo, AnaCod, Data, CodAge, ReplUid) " +
                    "values (1, 'OV', 2024, 'A', 901, '{0}', 0, 'OV', 'C', 1, '2024-05-02 00:00:00', 'A1', 'A1')", doc));
                server.Scalar("update TbPaga set Des = 'Rimessa diretta alla consegna' where Az = 1 and Cod = 'RD'");

                // A new client is used for each sync, on the same options and storage.
                Sync(new SyncBriraRaClient(o), o);
                Assert.Equal(901, Convert.ToInt32(server.Scalar(string.Format("select Nr from DocTes where Guid = '{0}'", doc))));
                Assert.Equal("Rimessa diretta alla consegna", o.Storage.ExecuteScalarString("select Des from TbPaga where Cod = 'RD'"));
                // what was sent is no longer pending on the device
                Assert.Equal(0, o.Storage.ExecuteScalarInt("select count(*) from SysSyncData"));

                // A document with two rows and an option, changed again before the next sync: one row
                // changed, the other deleted, the option's value changed. The server and the device
                // change customer 2's Tel: the one real conflict, the server's value stays.
                Guid doc2 = Guid.NewGuid();
                o.Storage.ExecuteNonQuery(string.Format("insert into DocTes (Az, Tipo, Anno, Serie, Nr, Guid, StaRec, DocTipo, AnaTipo, AnaCod, Data, CodAge, ReplUid) " +
                    "values (1, 'OV', 2024, 'A', 902, '{0}', 0, 'OV', 'C', 2, '2024-05-03 00:00:00', 'A1', 'A1')", doc2));
                o.Storage.ExecuteNonQuery(string.Format("insert into DocRig (Az, Tipo, Anno, Serie, Nr, Riga, Guid, StaRec, DocTipo, CodArt, Qta) values " +
                    "(1, 'OV', 2024, 'A', 902, 1, '{0}', 0, 'OV', 'ART002', 10), (1, 'OV', 2024, 'A', 902, 2, '{1}', 0, 'OV', 'ART004', 1)", Guid.NewGuid(), Guid.NewGuid()));
                o.Storage.ExecuteNonQuery(string.Format("insert into Opzioni (Id, Guid, StaRec, Nome, Azienda, Dispositivo, Ambito, Tipo, Val) " +
                    "values (9001, '{0}', 0, 'BriraRa.Globali.Report engine', 1, '', '<tbagenti.cod>A1</tbagenti.cod>', 2, '1')", Guid.NewGuid()));
                // These changes come after the inserts but before the sync. The server must
                // receive only the final state: row 1 with Qta 6, row 2 gone, Totale 12 and option
                // value 3.
                o.Storage.ExecuteNonQuery("update DocRig set Qta = 6 where Nr = 902 and Riga = 1");
                o.Storage.ExecuteNonQuery("delete from DocRig where Nr = 902 and Riga = 2");
                o.Storage.ExecuteNonQuery("update DocTes set Totale = 12 where Nr = 902");
                o.Storage.ExecuteNonQuery("update Opzioni set Val = '3' where Id = 9001");
                // The server changes customer 2's Tel first, then the device changes the same
                // field.
                server.Scalar("update Anag set Tel = '039 111111' where Az = 1 and Tipo = 'C' and Cod = 2");
                o.Storage.ExecuteNonQuery("update Anag set Tel = '039 222222' where Az = 1 and Tipo = 'C' and Cod = 2");

                Sync(new SyncBriraRaClient(o), o);
                Assert.Equal("1|ART002|6", server.Scalar("select group_concat(Riga || '|' || CodArt || '|' || Qta) from DocRig where Nr = 902"));
                // Convert.ToString lets the total compare as text whatever numeric type the server
                // column returns.
                Assert.Equal("12", Convert.ToString(server.Scalar("select Totale from DocTes where Nr = 902")));
                Assert.Equal("3", server.Scalar("select Val from Opzioni where Id = 9001"));
                Assert.Equal(0L, server.Scalar("select count(*) from DocRig where Nr = 0 or Guid = '00000000-0000-0000-0000-000000000000'"));
                // Only one conflict is logged, on Anag with code 200; the document and option
                // changes raised none.
                Assert.Equal("200|Anag", server.Scalar("select group_concat(ErrCod || '|' || Tabella) from SysSyncConflict"));
                Assert.Equal("039 111111", server.Scalar("select Tel from Anag where Az = 1 and Tipo = 'C' and Cod = 2"));
                // The server's value is kept there and is also written back to the device.
                Assert.Equal("039 111111", o.Storage.ExecuteScalarString("select Tel from Anag where Az = 1 and Tipo = 'C' and Cod = 2"));
            }
        }

        [Fact]
        public void TestConnectionAveragesThreeEchoesAndFailsWithoutServer()
        {
            string dir = NewDir();
            using (Server server = new Server(dir))
            {
                Assert.InRange(new SyncBriraRaClient(Device(dir, server.Port)).MessagePing(), 0, 5000);
                // a keep-alive carries the session id
                SyncBriraRaClient sync = new SyncBriraRaClient(Device(dir, server.Port));
                // The reply joins the session id and the text, so "S1" and "T1 50%" come back as
                // "S1T1 50%" inside data tags.
                using (MessageClient client = new MessageClient(sync.ServerAddress, sync.ServerPort))
                    Assert.Equal("<data>S1T1 50%</data>", sync.KeepAlive(client, "S1", "T1 50%"));
            }
            // A listener bound to port 0 gets a free loopback port. Stopping it at once leaves
            // nothing listening there, so the ping must throw.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.ThrowsAny<Exception>(() => new SyncBriraRaClient(Device(dir, port)).MessagePing());
        }

        /// <summary>
        /// The first copy of the first downloaded part comes cut short.
        /// </summary>
        class InterruptedDownloadClient : SyncBriraRaClient
        {
            public readonly List<string> Downloads = new List<string>();

            public InterruptedDownloadClient(SyncOptions o) : base(o) { }

            /// <summary>
            /// Every download request is recorded by its parameters. Only the first response is cut
            /// to half its bytes with integer division, so 1001 bytes would become 500.
            /// </summary>
            protected override ActionResponseBinary SendBinaryAction(MessageClient client, string actionId, string parameters, int responseTimeout)
            {
                ActionResponseBinary response = base.SendBinaryAction(client, actionId, parameters, responseTimeout);
                if (actionId == "sync-download-file")
                {
                    Downloads.Add(parameters);
                    if (Downloads.Count == 1)
                    {
                        response.Data = response.Data.Take(response.Data.Length / 2).ToArray();
                    }
                }
                return response;
            }
        }

        [Fact]
        public void APartWithAWrongMD5IsFetchedAgain()
        {
            string dir = NewDir();
            using (Server server = new Server(dir))
            {
                SyncOptions o = Device(dir, server.Port);
                InterruptedDownloadClient client = new InterruptedDownloadClient(o);
                Sync(client, o);
                // The second download request has the same parameters as the first, so the damaged
                // part is requested again at once. The sync still ends with the full TbPaga data.
                Assert.Equal(client.Downloads[0], client.Downloads[1]);
                Assert.Equal("B30,RD", o.Storage.ExecuteScalarString("select group_concat(Cod) from (select Cod from TbPaga order by Cod)"));
            }
        }
    }
}
