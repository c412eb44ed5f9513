/*
 * Exercises the sync library's lower layers directly on SQLite files and folders. The nested
 * Session subclass supplies SQLite connections and commands to the shared session base and reports
 * whatever SQL type it is given, so one class serves either side. The tests write a table in the
 * text format and read it back. They split an archive into compressed parts on one side and
 * rebuild it on the other, including a corrupted part. They also run a reconcile step that records
 * a version conflict instead of applying the update.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Serializer;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Commands;
using LorleTec.Sync.Common.Enums;
using Xunit;
using VirtualTable = LorleTec.Internal.Core.Data.Virtual.DataTable;

namespace BusinessMobile.Tests
{
    public class SyncEngineTests
    {
        /// <summary>
        /// A sync session on a SQLite file; the publisher side is the one that is not SQLite.
        /// </summary>
        class Session : SyncSessionBase
        {
            /// <summary>
            /// Returned unchanged by SQLType; connections and commands stay SQLite whichever value
            /// is passed.
            /// </summary>
            readonly SQLTypeEnum type;

            public Session(string root, string connectionString, SQLTypeEnum type)
                : base(0, "S1", root, connectionString, new LorleTec.Sync.One.PublicationMetadata(), new LorleTec.Sync.One.NamesResolver())
            {
                this.type = type;
                // Company 1 and part A1 are set on every session, matching the Az value written in
                // the conflict test.
                Az = 1;
                DataPartId = "A1";
            }

            public override DbConnection CreateConnection(string connectionString) { return new SQLiteConnection(connectionString); }
            public override DbCommand CreateCommand(string sql, DbConnection cn) { return new SQLiteCommand(sql, (SQLiteConnection)cn); }
            protected override DbCommand CreateCommand(string sql, DbConnection cn, DbTransaction trans) { return new SQLiteCommand(sql, (SQLiteConnection)cn, (SQLiteTransaction)trans); }
            public override SQLTypeEnum SQLType { get { return type; } }
            /// <summary>
            /// Any SQLite constraint failure counts as a duplicate key. For an exception that is
            /// not a SQLiteException, the null-conditional yields null, which compares unequal, so
            /// the answer is false.
            /// </summary>
            public override bool IsDuplicateKeyException(Exception dbex) { return (dbex as SQLiteException)?.ResultCode == SQLiteErrorCode.Constraint; }
            public override bool IsInvalidColumnNameException(Exception dbex) { return false; }
        }

        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Runs one statement through the base class's single-argument CreateCommand and returns
        /// the first column of the first row. The tests also use it for CREATE and INSERT, where
        /// the result is ignored.
        /// </summary>
        static object Scalar(SyncSessionBase s, string sql)
        {
            using (DbCommand cmd = s.CreateCommand(sql))
            {
                return cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void TableWrittenAsTextReadsBack()
        {
            string dir = NewDir();
            Guid g = Guid.NewGuid();
            string file = Path.Combine(dir, "T.dat");
            using (Session s = new Session(dir, "Data Source=" + Path.Combine(dir, "t.db"), SyncSessionBase.SQLTypeEnum.SQLite))
            {
                Scalar(s, "CREATE TABLE T (Cod varchar(5), Des varchar(50), Qta decimal(18, 6), Data datetime, Guid uniqueidentifier, Vis bit)");
                // Row A,1 puts a comma inside the key. Row B has an empty Des, NULL Qta, Data and
                // Guid, and a false Vis.
                using (DbCommand cmd = s.CreateCommand("INSERT INTO T VALUES ('A,1', @des, 1.5, '2024-03-01 10:30:00.250', @g, 1), ('B', '', NULL, NULL, NULL, 0)"))
                {
                    // The description holds double quotes, a comma and a newline, all of which
                    // must survive the text format unchanged.
                    cmd.Parameters.Add(new SQLiteParameter("@des", "il \"grande\",\nsu due righe"));
                    cmd.Parameters.Add(new SQLiteParameter("@g", g));
                    cmd.ExecuteNonQuery();
                }

                // The schema is given by hand. Its name and its primary key on Cod are expected
                // back from the file along with the rows.
                TableSchema schema = new TableSchema() { Name = "T" };
                foreach (var c in new[] { Tuple.Create("Cod", StorageType.String), Tuple.Create("Des", StorageType.String), Tuple.Create("Qta", StorageType.Decimal),
                                          Tuple.Create("Data", StorageType.DateTime), Tuple.Create("Guid", StorageType.Guid), Tuple.Create("Vis", StorageType.Boolean) })
                {
                    schema.Columns.Add(new Column(c.Item1, c.Item2));
                }
                schema.PrimaryKey.Columns.Add(new IndexColumn(schema.Columns["Cod"]));
                using (DbCommand cmd = s.CreateCommand("SELECT * FROM T ORDER BY Cod"))
                using (DbDataReader reader = cmd.ExecuteReader())
                using (StreamWriter writer = new StreamWriter(file))
                {
                    // Serialize returns the number of rows written. ORDER BY Cod makes A,1 the
                    // first row and B the second.
                    Assert.Equal(2, TextFileSerializer.Serialize(schema, reader, writer));
                }
            }

            // The provider reads only the file, so the schema name, key and values asserted below
            // must all come from what Serialize wrote.
            using (TextReaderDataProvider provider = new TextReaderDataProvider(file))
            {
                VirtualTable table = new VirtualTable(provider);
                Row[] rows = table.Rows.ToArray();
                Assert.Equal("T", table.Schema.Name);
                Assert.Equal("Cod", table.Schema.PrimaryKey.Columns.Single().Name);
                Assert.Equal(2, rows.Length);
                Assert.Equal("A,1", rows[0].Field<string>("Cod"));
                Assert.Equal("il \"grande\",\nsu due righe", rows[0].Field<string>("Des"));
                Assert.Equal(1.5m, rows[0].Field<decimal>("Qta"));
                Assert.Equal(new DateTime(2024, 3, 1, 10, 30, 0, 250), rows[0].Field<DateTime>("Data"));
                Assert.Equal(g, rows[0].Field<Guid>("Guid"));
                Assert.True(rows[0].Field<bool>("Vis"));
                Assert.Equal("", rows[1].Field<string>("Des"));
                // A NULL decimal reads back as a null decimal?, while the empty Des stays an empty
                // string.
                Assert.Null(rows[1].Field<decimal?>("Qta"));
                Assert.False(rows[1].Field<bool>("Vis"));
            }
        }

        /// <summary>
        /// The device stores each part as "&lt;its transaction&gt;_&lt;MD5&gt;.compress_NN".
        /// </summary>
        static void Receive(Session sub, string transactionId, string[] parts)
        {
            Assert.True(new PrepareFolderInCommand(sub, transactionId).Execute());
            foreach (string part in parts)
            {
                // The publisher names each part "T1_<MD5>.compress_NN". Dropping the first two
                // characters removes "T1", so with transactionId "R1" the copy is named
                // "R1_<MD5>.compress_NN". The publisher's transaction id must be two characters
                // long for this cut to be right.
                File.Copy(part, Path.Combine(sub.SessionPathIn, transactionId + Path.GetFileName(part).Substring(2)));
            }
        }

        [Fact]
        public void PublishedPartsComeBackAsTheSameFilesAndABadPartIsRefused()
        {
            string dir = NewDir();
            Session pub = new Session(Path.Combine(dir, "pub"), "", SyncSessionBase.SQLTypeEnum.SQLServer);
            Session sub = new Session(Path.Combine(dir, "sub"), "", SyncSessionBase.SQLTypeEnum.SQLite);
            // A Random seeded with 1 gives the same 1,500,000 bytes on every run. The test expects
            // the published archive as two parts.
            byte[] data = new byte[1500000];
            new Random(1).NextBytes(data);

            // The folder for transaction T1 must exist before the two archive files are written
            // into it and published.
            Assert.True(new PrepareFolderOutCommand(pub, "T1").Execute());
            string tmpOut = Path.Combine(pub.SessionTmpPathOut, "T1");
            File.WriteAllBytes(Path.Combine(tmpOut, "Articoli.data.archive"), data);
            File.WriteAllText(Path.Combine(tmpOut, "TbPaga.data.archive"), "ver:1");
            Assert.True(new PublishArchiveCommand(pub, "T1").Execute());
            // Sorting by the last two characters, the part number, passes the parts on in order.
            string[] parts = Directory.GetFiles(pub.SessionPathOut).OrderBy(f => f.Substring(f.Length - 2)).ToArray();
            Assert.Equal(2, parts.Length);

            Receive(sub, "R1", parts);
            // The received parts are joined and unpacked into the temporary input folder, where
            // both files must match byte for byte.
            Assert.True(new PrepareArchiveCommand(sub, "R1").Execute());
            string tmpIn = Path.Combine(sub.SessionTmpPathIn, "R1");
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(tmpIn, "Articoli.data.archive")));
            Assert.Equal("ver:1", File.ReadAllText(Path.Combine(tmpIn, "TbPaga.data.archive")));

            Receive(sub, "R2", parts);
            string bad = Directory.GetFiles(sub.SessionPathIn, "R2_*.compress_01").Single();
            byte[] content = File.ReadAllBytes(bad);
            // XOR with 0xFF inverts every bit of byte 10 in part 01, so its content no longer
            // matches the MD5 in its name.
            content[10] ^= 0xFF;
            File.WriteAllBytes(bad, content);
            // With a bad part the command reports failure and leaves no joined R2.compress file in
            // the input folder.
            Assert.False(new PrepareArchiveCommand(sub, "R2").Execute());
            Assert.False(File.Exists(Path.Combine(sub.SessionPathIn, "R2.compress")));
        }

        [Fact]
        public void UpdateOnAnOlderVersionIsLoggedAsConflictAndNotApplied()
        {
            string dir = NewDir();
            Guid g = Guid.NewGuid();
            // BinaryGUID=False stores GUIDs as text, so the GUID inserted as a quoted string below
            // matches the one the reconcile looks up. The SQLServer type puts this session on the
            // publisher side.
            using (Session s = new Session(dir, "Data Source=" + Path.Combine(dir, "pub.db") + ";BinaryGUID=False", SyncSessionBase.SQLTypeEnum.SQLServer))
            {
                LorleTec.Sync.One.Tables.TbPaga paga = new LorleTec.Sync.One.Tables.TbPaga(s, null);
                // TbPaga is created from the SQL in the sync table's own schema, so its columns
                // match what the reconcile writes. SysSyncConflict is made by hand to receive the
                // conflict record.
                Scalar(s, paga.DataSchemas["TbPaga"].Table.Sql);
                Scalar(s, "CREATE TABLE SysSyncConflict (Id INTEGER PRIMARY KEY AUTOINCREMENT, SessionId varchar(50), SyncDataId bigint, PartId varchar(32), Tabella varchar(20), DataIns datetime, ErrCod int, ErrMes varchar(100), Dati text)");
                Scalar(s, "INSERT INTO TbPaga (Az, Cod, Guid, VerRec, Des) VALUES (1, 'RD', '" + g + "', 5, 'Rimessa diretta')");

                // The device changed version 3 into 4, but the publisher is already at 5.
                DataSelect ds = paga.DataHolder.DataSelects["TbPaga"];
                // The incoming changes live in memory, in a virtual table built on the schema that
                // the data select reports for this session.
                ds.DataTable = new VirtualTable(new MemoryDataProvider(ds.GetTableSchema(s, paga)));
                Row row = ds.DataTable.Rows.New();
                // SyncPrecVerRec 3 is the version the device started from and SyncVerRec 4 its
                // result. The publisher holds 5, not 3, so the update is a conflict. SyncId 7
                // shows up later as SyncDataId.
                row["SyncId"] = 7L; row["SyncGuidRec"] = g; row["SyncPrecVerRec"] = 3L; row["SyncVerRec"] = 4L;
                row["SyncOper"] = (byte)ReconcileDataOperation.Update;
                row["Az"] = (short)1; row["Cod"] = "RD"; row["Guid"] = g; row["VerRec"] = 4L; row["Des"] = "Bonifico";
                ds.DataTable.Rows.Add(row);

                // Execute still returns true, because a logged conflict does not fail the command.
                Assert.True(paga.ReceiveCommand(s, "T1", ReceivePhase.Reconcile).Execute());
                // The publisher row keeps its own description and version 5; the incoming values
                // are discarded.
                Assert.Equal("Rimessa diretta|5", Scalar(s, "SELECT Des || '|' || VerRec FROM TbPaga"));
                // The conflict row carries code 200, the incoming SyncId 7 and the table name.
                Assert.Equal("200|7|TbPaga", Scalar(s, "SELECT ErrCod || '|' || SyncDataId || '|' || Tabella FROM SysSyncConflict"));
            }
        }
    }
}
