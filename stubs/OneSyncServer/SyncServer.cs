// Stand-in for the head office "One" sync server (stubs/OneSyncServer): the actions of the XML
// protocol that the device's client sends (One/Common/SyncActions/OneClient.cs,
// BriraRa/Sync/SyncOneClient.cs, SyncBriraRaClient.cs). A request is
// <action><name>…</name><data>…</data></action>; a reply is
// <response><result><name>…</name><data>…</data><status><code>OK|ERR</code>…</status></result></response>,
// or the bare bytes of a file for sync-download-file and download-resource-files. No licence is
// ever granted: license-info answers not active, sync-open licensed false with no modules.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using LorleTec.Core.Archive;

namespace OneSyncServer
{
    /// <summary>
    /// What a TCP connection waits for: after sync-upload-file has answered &lt;startnow /&gt;, the
    /// next message is the content of that file.
    /// </summary>
    public class Connection
    {
        public int Number;
        public ServerSession UploadSession;
        public SyncTransact UploadTransact;
        public string UploadFileName;
        public long UploadFileLength;
    }

    /// <summary>
    /// A device's sync session, from sync-open to sync-close.
    /// </summary>
    public class ServerSession
    {
        public PublisherSession Session;
        public Dictionary<string, SyncTransact> Transacts = new Dictionary<string, SyncTransact>();
    }

    public class SyncServer
    {
        readonly string connectionString;
        readonly string workPath;
        readonly string resourcesPath;
        readonly Dictionary<string, ServerSession> sessions = new Dictionary<string, ServerSession>();
        readonly object sync = new object();

        public SyncServer(string connectionString, string workPath, string resourcesPath)
        {
            this.connectionString = connectionString;
            this.workPath = workPath;
            this.resourcesPath = resourcesPath;
        }

        class ActionException : Exception
        {
            public string Type;

            public ActionException(string type, string message) : base(message)
            {
                Type = type;
            }
        }

        /// <summary>
        /// Answers one message of a connection. Actions run one at a time, as they share the
        /// database and the sessions.
        /// </summary>
        public byte[] Handle(Connection conn, byte[] message)
        {
            lock (sync)
            {
                if (conn.UploadTransact != null)
                {
                    return ReceiveUploadFile(conn, message);
                }

                string action = "";
                try
                {
                    XmlDocument request = new XmlDocument();
                    request.XmlResolver = null;
                    try
                    {
                        request.LoadXml(Encoding.Unicode.GetString(message));
                    }
                    catch (XmlException ex)
                    {
                        throw new ActionException("InvalidCommandSyntax", "richiesta non valida: " + ex.Message);
                    }
                    XmlNode name = request.SelectSingleNode("/action/name");
                    XmlNode data = request.SelectSingleNode("/action/data");
                    if (name == null || data == null)
                    {
                        throw new ActionException("InvalidCommandSyntax", "richiesta senza <name> o <data>");
                    }
                    action = name.InnerText;
                    Program.Log("#{0} {1}", conn.Number, action);
                    return Dispatch(conn, action, data);
                }
                catch (Exception ex)
                {
                    ActionException aex = ex as ActionException;
                    Program.Log("#{0} {1}: ERR {2}", conn.Number, action, Describe(ex));
                    return Error(action, aex != null ? aex.Type : "generic", ex);
                }
            }
        }

        byte[] Dispatch(Connection conn, string action, XmlNode data)
        {
            Dictionary<string, string> p = data.SelectNodes("parameters/*").Cast<XmlNode>()
                .GroupBy(n => n.Name).ToDictionary(g => g.Key, g => g.First().InnerText);
            switch (action)
            {
                case "echo":
                case "keep-alive":
                    // the text itself, as the client sent it
                    return Reply(action, SecurityElement.Escape(data.InnerText));
                case "license-info":
                    return Reply(action, "<active>false</active>");
                case "sync-open":
                    return SyncOpen(action, p);
                case "sync-begin-download":
                    return SyncBeginDownload(action, p);
                case "sync-download-file":
                    return SyncDownloadFile(action, p);
                case "sync-begin-upload":
                    return SyncBeginUpload(action, p);
                case "sync-upload-file":
                    return SyncUploadFile(conn, action, p);
                case "sync-commit":
                    return SyncCommit(action, p);
                case "sync-close":
                    return SyncClose(action, p);
                case "close-work-shift":
                    return CloseWorkShift(action, p);
                case "create-xedocument":
                    return CreateXEDocument(action, p);
                case "download-resource-files":
                    return DownloadResourceFiles(action, p);
                default:
                    throw new ActionException("generic", string.Format("azione '{0}' non supportata", action));
            }
        }

        #region replies

        static byte[] Reply(string action, string dataXml)
        {
            return Encoding.Unicode.GetBytes(string.Format("<response><result><name>{0}</name><data>{1}</data><status><code>OK</code></status></result></response>",
                SecurityElement.Escape(action), dataXml));
        }

        /// <summary>
        /// The client shows the text between the first ':' and "---", and looks in the message for
        /// "Session not found".
        /// </summary>
        static byte[] Error(string action, string type, Exception ex)
        {
            string message = string.Format("OneSyncServer: {0} --- {1}", ex.Message, Describe(ex));
            return Encoding.Unicode.GetBytes(string.Format("<response><result><name>{0}</name><data /><status><code>ERR</code><type>{1}</type><message>{2}</message></status></result></response>",
                SecurityElement.Escape(action), type, SecurityElement.Escape(message)));
        }

        static string Describe(Exception ex)
        {
            List<string> texts = new List<string>();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                texts.Add(e.GetType().Name + ": " + e.Message);
            }
            return string.Join(" / ", texts);
        }

        static string Param(Dictionary<string, string> p, string name)
        {
            string value;
            return p.TryGetValue(name, out value) ? value : "";
        }

        static long ParamLong(Dictionary<string, string> p, string name)
        {
            string value = Param(p, name);
            return value == "" ? 0 : long.Parse(value, CultureInfo.InvariantCulture);
        }

        ServerSession GetSession(Dictionary<string, string> p)
        {
            ServerSession s;
            if (!sessions.TryGetValue(Param(p, "session-id"), out s))
            {
                throw new ActionException("generic", string.Format("Session not found ({0})", Param(p, "session-id")));
            }
            return s;
        }

        static SyncTransact GetTransact(ServerSession s, Dictionary<string, string> p)
        {
            SyncTransact t;
            if (!s.Transacts.TryGetValue(Param(p, "transaction-id"), out t))
            {
                throw new ActionException("generic", string.Format("transazione {0} inesistente nella sessione", Param(p, "transaction-id")));
            }
            return t;
        }

        #endregion

        #region database

        SQLiteConnection OpenDatabase()
        {
            SQLiteConnection cn = new SQLiteConnection(connectionString);
            cn.Open();
            return cn;
        }

        static SQLiteCommand Command(SQLiteConnection cn, string sql, params object[] nameValues)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, cn);
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
            }
            return cmd;
        }

        static object Scalar(SQLiteConnection cn, string sql, params object[] nameValues)
        {
            using (SQLiteCommand cmd = Command(cn, sql, nameValues))
            {
                object value = cmd.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        #endregion

        #region sync session

        byte[] SyncOpen(string action, Dictionary<string, string> p)
        {
            short az = short.Parse(Param(p, "az"), CultureInfo.InvariantCulture);
            string partId = Param(p, "partid");
            string deviceId = Param(p, "deviceid");
            if (deviceId == "")
            {
                throw new ActionException("generic", "identificativo del dispositivo mancante");
            }
            using (SQLiteConnection cn = OpenDatabase())
            {
                if (Scalar(cn, "select Cod from TbAziende where Cod = @Az and coalesce(StaRec, 0) = 0", "@Az", az) == null)
                {
                    throw new ActionException("warning", string.Format("Azienda {0} inesistente sul server", az));
                }
                if (Scalar(cn, "select Cod from TbAgenti where Az = @Az and Cod = @Cod and coalesce(StaRec, 0) = 0", "@Az", az, "@Cod", partId) == null)
                {
                    throw new ActionException("warning", string.Format("Agente '{0}' inesistente sul server per l'azienda {1}", partId, az));
                }
            }

            string id = Guid.NewGuid().ToString("N");
            string proto = Param(p, "proto");
            PublisherSession session = new PublisherSession(proto == "" ? 0 : int.Parse(proto, CultureInfo.InvariantCulture), id, workPath, connectionString);
            session.Az = az;
            session.PubId = Param(p, "pubid");
            session.DataPartId = partId;
            session.SubscriberPartId = deviceId;
            session.DeviceId = deviceId;
            session.Credentials = Param(p, "credential");
            session.UserAgent = Param(p, "useragent");
            string subscriberSchemaVer = Param(p, "subscriberschemaver");
            session.SubscriberSchemaVer = subscriberSchemaVer == "" ? 0 : int.Parse(subscriberSchemaVer, CultureInfo.InvariantCulture);
            session.PublisherSchemaVer = session.PublicationMetadata.SchemaVer;
            session.DiagnosticMessageEvent += (sender, e) => Program.Log("  {0}", e.Message);
            sessions.Add(id, new ServerSession() { Session = session });
            Program.Log("  sessione {0}: azienda {1}, agente {2}, dispositivo {3}, schema {4}", id, az, partId, deviceId, session.SubscriberSchemaVer);

            return Reply(action, string.Format("<session-id>{0}</session-id><licensed>false</licensed><read-only>false</read-only><message></message><publisherschemaver>{1}</publisherschemaver>",
                id, session.PublisherSchemaVer));
        }

        byte[] SyncBeginDownload(string action, Dictionary<string, string> p)
        {
            ServerSession s = GetSession(p);
            List<string> files;
            SyncTransact t = Publisher.BeginDownload(s.Session, Param(p, "group-name"), Param(p, "table-name"),
                bool.Parse(Param(p, "is-init")), ParamLong(p, "from-sync-data-id"), out files);
            s.Transacts.Add(t.Id, t);
            return Reply(action, string.Format("<transaction-id>{0}</transaction-id><is-init>{1}</is-init><files>{2}</files><to-sync-data-id>{3}</to-sync-data-id>",
                t.Id, t.IsInit, string.Concat(files.Select(f => "<file-name>" + SecurityElement.Escape(f) + "</file-name>")), t.MaxSyncDataId));
        }

        byte[] SyncDownloadFile(string action, Dictionary<string, string> p)
        {
            ServerSession s = GetSession(p);
            SyncTransact t = GetTransact(s, p);
            string path = Publisher.DownloadFilePath(s.Session, t, Param(p, "file-name"));
            if (path == null)
            {
                throw new ActionException("generic", string.Format("file {0} inesistente nella transazione", Param(p, "file-name")));
            }
            return File.ReadAllBytes(path);
        }

        byte[] SyncBeginUpload(string action, Dictionary<string, string> p)
        {
            ServerSession s = GetSession(p);
            long from;
            SyncTransact t = Publisher.BeginUpload(s.Session, Param(p, "group-name"), Param(p, "table-name"), ParamLong(p, "to-sync-data-id"), out from);
            s.Transacts.Add(t.Id, t);
            return Reply(action, string.Format("<transaction-id>{0}</transaction-id><from-sync-data-id>{1}</from-sync-data-id>", t.Id, from));
        }

        byte[] SyncUploadFile(Connection conn, string action, Dictionary<string, string> p)
        {
            ServerSession s = GetSession(p);
            SyncTransact t = GetTransact(s, p);
            if (!t.Upload || t.Committed)
            {
                throw new ActionException("generic", string.Format("la transazione {0} non riceve file", t.Id));
            }
            conn.UploadSession = s;
            conn.UploadTransact = t;
            conn.UploadFileName = Param(p, "file-name");
            conn.UploadFileLength = ParamLong(p, "file-length");
            return Reply(action, "<startnow />");
        }

        /// <summary>
        /// The content of the file announced by sync-upload-file; the client checks the length
        /// echoed in &lt;received&gt; and sends the file again on an error.
        /// </summary>
        byte[] ReceiveUploadFile(Connection conn, byte[] content)
        {
            const string action = "sync-upload-file";
            SyncTransact t = conn.UploadTransact;
            string fileName = conn.UploadFileName;
            long length = conn.UploadFileLength;
            conn.UploadTransact = null;
            try
            {
                if (content.Length != length || !Publisher.SaveUploadFile(conn.UploadSession.Session, t, fileName, content))
                {
                    throw new ActionException("generic", string.Format("file {0} non valido ({1} byte ricevuti di {2})", fileName, content.Length, length));
                }
                Program.Log("#{0} {1}: {2} ({3} byte)", conn.Number, action, fileName, content.Length);
                return Reply(action, string.Format("<received>{0}</received>", content.Length));
            }
            catch (Exception ex)
            {
                Program.Log("#{0} {1}: ERR {2}", conn.Number, action, Describe(ex));
                return Error(action, "generic", ex);
            }
        }

        byte[] SyncCommit(string action, Dictionary<string, string> p)
        {
            ServerSession s = GetSession(p);
            SyncTransact t = GetTransact(s, p);
            Publisher.Commit(s.Session, t);
            return Reply(action, string.Format("<transaction-id>{0}</transaction-id>", t.Id));
        }

        byte[] SyncClose(string action, Dictionary<string, string> p)
        {
            ServerSession s = GetSession(p);
            sessions.Remove(s.Session.Id);
            s.Session.ReleaseDatabase();
            if (Directory.Exists(s.Session.SessionPath))
            {
                Directory.Delete(s.Session.SessionPath, true);
            }
            s.Session.Dispose();
            return Reply(action, "");
        }

        #endregion

        #region special actions

        /// <summary>
        /// Records the end of the agent's work shift.
        /// </summary>
        byte[] CloseWorkShift(string action, Dictionary<string, string> p)
        {
            using (SQLiteConnection cn = OpenDatabase())
            using (SQLiteCommand cmd = Command(cn, "insert into FineTurno (Az, CodAge, CodMag, PartId, OraPalmare, DataIns, Printer, ReportParameters) values (@Az, @CodAge, @CodMag, @PartId, @OraPalmare, @DataIns, @Printer, @ReportParameters); select last_insert_rowid()",
                "@Az", short.Parse(Param(p, "az"), CultureInfo.InvariantCulture),
                "@CodAge", Param(p, "codage"),
                "@CodMag", ParamLong(p, "codmag"),
                "@PartId", Param(p, "partid"),
                "@OraPalmare", DateTime.ParseExact(Param(p, "orapalmare"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                "@DataIns", DateTime.Now,
                "@Printer", Param(p, "printer"),
                "@ReportParameters", Param(p, "report-parameters")))
            {
                long id = Convert.ToInt64(cmd.ExecuteScalar());
                Program.Log("  fine turno {0}: agente {1}, magazzino {2}", id, Param(p, "codage"), Param(p, "codmag"));
                return Reply(action, string.Format("<id>{0}</id>", id));
            }
        }

        /// <summary>
        /// Makes a van load (tipo 0) or unload (tipo 1) document for the agent's warehouse: the
        /// document types XEC and XES of the seed give its causale and numbering (TbNume of their
        /// CodNume, year of the date, series of the warehouse, else of the agent). An unload carries
        /// the van's stock back to the head office warehouse, one line per article in stock.
        /// </summary>
        byte[] CreateXEDocument(string action, Dictionary<string, string> p)
        {
            short az = short.Parse(Param(p, "az"), CultureInfo.InvariantCulture);
            int tipo = int.Parse(Param(p, "tipo"), CultureInfo.InvariantCulture);
            if (tipo != 0 && tipo != 1)
            {
                throw new ActionException("warning", string.Format("Tipo documento XE non supportato: {0}", tipo));
            }
            string codDocTipo = tipo == 0 ? "XEC" : "XES";
            long codMag = ParamLong(p, "codmag");
            string codAge = Param(p, "codage");
            DateTime data = DateTime.ParseExact(Param(p, "data"), "yyyyMMdd", CultureInfo.InvariantCulture);
            short anno = (short)data.Year;
            string uid = "Mobile-" + Param(p, "partid");

            using (SQLiteConnection cn = OpenDatabase())
            using (SQLiteTransaction tr = cn.BeginTransaction())
            {
                string docTipo, codNume, codCau;
                object codMagSede;
                using (SQLiteCommand cmd = Command(cn, "select DocTipo, CodNume, CodCau, CodMag from TbDocTipo where Az = @Az and Cod = @Cod", "@Az", az, "@Cod", codDocTipo))
                using (SQLiteDataReader rd = cmd.ExecuteReader())
                {
                    if (!rd.Read())
                    {
                        throw new ActionException("warning", string.Format("Tipo documento {0} inesistente sul server", codDocTipo));
                    }
                    docTipo = rd.IsDBNull(0) ? null : rd.GetString(0);
                    codNume = rd.IsDBNull(1) ? codDocTipo : rd.GetString(1);
                    codCau = rd.IsDBNull(2) ? null : rd.GetString(2);
                    codMagSede = rd.IsDBNull(3) ? null : (object)rd.GetInt32(3);
                }
                string targa = null, serie = null;
                using (SQLiteCommand cmd = Command(cn, "select m.Targa, coalesce(nullif(m.PropSerie, ''), a.PropSerie, '') from TbMag m left join TbAgenti a on a.Az = m.Az and a.Cod = @CodAge where m.Az = @Az and m.Cod = @CodMag", "@Az", az, "@CodMag", codMag, "@CodAge", codAge))
                using (SQLiteDataReader rd = cmd.ExecuteReader())
                {
                    if (!rd.Read())
                    {
                        throw new ActionException("warning", string.Format("Magazzino {0} inesistente sul server", codMag));
                    }
                    targa = rd.IsDBNull(0) ? null : rd.GetString(0);
                    serie = rd.GetString(1);
                }

                int nr;
                object last = Scalar(cn, "select Nr from TbNume where Az = @Az and Cod = @Cod and Anno = @Anno and Serie = @Serie", "@Az", az, "@Cod", codNume, "@Anno", anno, "@Serie", serie);
                if (last == null)
                {
                    nr = 1;
                    using (SQLiteCommand cmd = Command(cn, "insert into TbNume (Az, Cod, Anno, Serie, StaRec, VerRec, DataIns, UidIns, Nr, Data) values (@Az, @Cod, @Anno, @Serie, 0, 1, @Now, @Uid, @Nr, @Data)",
                        "@Az", az, "@Cod", codNume, "@Anno", anno, "@Serie", serie, "@Now", DateTime.Now, "@Uid", uid, "@Nr", nr, "@Data", data))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    nr = Convert.ToInt32(last) + 1;
                    using (SQLiteCommand cmd = Command(cn, "update TbNume set Nr = @Nr, Data = @Data, DataMod = @Now, UidMod = @Uid where Az = @Az and Cod = @Cod and Anno = @Anno and Serie = @Serie",
                        "@Az", az, "@Cod", codNume, "@Anno", anno, "@Serie", serie, "@Now", DateTime.Now, "@Uid", uid, "@Nr", nr, "@Data", data))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }

                using (SQLiteCommand cmd = Command(cn, "insert into DocTes (Az, Tipo, Anno, Serie, Nr, Guid, StaRec, VerRec, DataIns, UidIns, DocTipo, Data, CodAge, Targa, Note, SyncSta, StaDoc) values (@Az, @Tipo, @Anno, @Serie, @Nr, @Guid, 0, 1, @Now, @Uid, @DocTipo, @Data, @CodAge, @Targa, @Note, 0, 0)",
                    "@Az", az, "@Tipo", codDocTipo, "@Anno", anno, "@Serie", serie, "@Nr", nr, "@Guid", Guid.NewGuid(), "@Now", DateTime.Now, "@Uid", uid,
                    "@DocTipo", docTipo, "@Data", data, "@CodAge", codAge, "@Targa", targa,
                    "@Note", string.Format("Richiesto dal palmare alle {0}", Param(p, "orapalmare"))))
                {
                    cmd.ExecuteNonQuery();
                }

                int righe = 0;
                if (tipo == 1)
                {
                    using (SQLiteCommand cmd = Command(cn, "insert into DocRig (Az, Tipo, Anno, Serie, Nr, Riga, Guid, StaRec, VerRec, DataIns, UidIns, DocTipo, CodArt, DesArt, CodUm, Qta, CodUmMag, QtaMag, CodCau, CodMag, CodMagContr) " +
                        "select s.Az, @Tipo, @Anno, @Serie, @Nr, row_number() over (order by s.CodArt), lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6))), 0, 1, @Now, @Uid, @DocTipo, s.CodArt, a.Des, a.CodUm, s.Esis, a.CodUm, s.Esis, @CodCau, @CodMag, @CodMagContr " +
                        "from ProgrSta s inner join Articoli a on a.Az = s.Az and a.Cod = s.CodArt where s.Az = @Az and s.CodMag = @CodMag and s.Esis > 0 order by s.CodArt",
                        "@Az", az, "@Tipo", codDocTipo, "@Anno", anno, "@Serie", serie, "@Nr", nr, "@Now", DateTime.Now, "@Uid", uid, "@DocTipo", docTipo,
                        "@CodCau", codCau, "@CodMag", codMag, "@CodMagContr", codMagSede))
                    {
                        righe = cmd.ExecuteNonQuery();
                    }
                }
                tr.Commit();
                Program.Log("  documento {0} {1} nr {2}/{3} per l'agente {4}, magazzino {5}: {6} righe", codDocTipo, anno, nr, serie, codAge, codMag, righe);
                return Reply(action, string.Format("<anno>{0}</anno><nr>{1}</nr><serie>{2}</serie>", anno, nr, SecurityElement.Escape(serie)));
            }
        }

        /// <summary>
        /// The files of the resources folder as one zip, entry names relative to the folder; an
        /// empty reply when the folder holds none, which the client takes as nothing to unpack.
        /// </summary>
        byte[] DownloadResourceFiles(string action, Dictionary<string, string> p)
        {
            string[] files = Directory.Exists(resourcesPath) ? Directory.GetFiles(resourcesPath, "*", SearchOption.AllDirectories) : new string[0];
            if (files.Length == 0)
            {
                return new byte[0];
            }
            string zip = Path.GetTempFileName();
            try
            {
                string basePath = Path.GetFullPath(resourcesPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                using (ZipStorer zipStorer = ZipStorer.Create(zip, ""))
                {
                    foreach (string file in files)
                    {
                        zipStorer.AddFile(ZipStorer.Compression.Deflate, file, Path.GetFullPath(file).Substring(basePath.Length).Replace(Path.DirectorySeparatorChar, '/'), "");
                    }
                }
                Program.Log("  {0} file di supporto per il dispositivo {1}", files.Length, Param(p, "device-id"));
                return File.ReadAllBytes(zip);
            }
            finally
            {
                File.Delete(zip);
            }
        }

        #endregion
    }
}
