/*
 * Client side of an XML request and reply protocol over a socket MessageClient. Each call wraps an
 * action name and an XML parameter block in an <action> envelope, sends it and waits for a reply
 * within a timeout in milliseconds. Replies are written to a temporary file and parsed by
 * UnPacketDataResults. The status code, error type and message it extracts decide whether an
 * ActionResponseText is returned or a WarningException, InvalidCommandSyntaxException or
 * SyncServerException is thrown. GetData, GetScalar, ExecuteNonQuery and PutData build parameter
 * XML from credentials, data source and serialized parameters and go through SendTextAction;
 * GetData streams the returned rows to a callback via ImportTable. Progress text reaches callers
 * through the StatusMessage event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.IO;
using LorleTec.Sync.SQLite;
using System.Xml;
using LorleTec.Core.Net.SocketServer;
using LorleTec.Core.Data;
using LorleTec.Sync.Common;

using One.Core;
using One.Common;


using LorleTec.Core.Utils;
using LorleTec.Internal.Core.Data.Virtual;
using One.Common.SyncActions;
using System.Globalization;
using One.Core.Exceptions;

namespace One.Common.SyncActions
{
    /// <summary>
    /// Holds no connection of its own: every action takes the MessageClient to use, so one instance
    /// can serve several connections; its only state is the Disposed flag and the StatusMessage
    /// subscribers.
    /// </summary>
    public class OneClient : IDisposable 
    {
        /// <summary>
        /// Raised by OnUpdateStatus with already formatted progress text; with no subscribers the
        /// text is simply dropped.
        /// </summary>
        public event EventHandler<MessageEventArgs> StatusMessage;

        /// <summary>
        /// Sent inside the &lt;proto&gt; element that SerializeStandardParamenters puts at the
        /// start of every query and put-data request.
        /// </summary>
        public const int ProtocolVersion = 1;

        #region LorleTec.Sync.Client Members

        /// <summary>
        /// Compared case-insensitively with the reply's status code; SendBinaryAction looks for the
        /// error code literally inside the decoded reply.
        /// </summary>
        protected const string STATUS_CODE_ERR = "ERR";
        protected const string STATUS_CODE_OK = "OK";
        protected const int DEFAULT_SERVER_PORT = 1177;

        /// <summary>
        /// The message is XML-escaped before being placed in the &lt;data&gt; element; the call
        /// waits up to 15 seconds and is quiet, so no status event is raised.
        /// </summary>
        public virtual string Echo(LorleTec.Core.Net.SocketServer.MessageClient client, string message)
        {
            return SendTextAction(client, "echo", Xml.EscapeString(message), 15 * 1000, true).Data;
        }

#region keep Alive
        /// <summary>
        /// Keep-alive without a session id, so the request carries only the optional message.
        /// </summary>
        public virtual string KeepAlive(LorleTec.Core.Net.SocketServer.MessageClient client, string message)
        {
            return this.KeepAlive(client, "", message);
        }        
        
        /// <summary>
        /// Builds a &lt;parameters&gt; block with optional &lt;session-id&gt; and &lt;message&gt;
        /// children; empty or null values are left out, so both empty gives
        /// "&lt;parameters&gt;&lt;/parameters&gt;". The session id is inserted as is, the message
        /// is XML-escaped.
        /// </summary>
        public virtual string KeepAlive(LorleTec.Core.Net.SocketServer.MessageClient client, string sessionId, string message)
        {
            string parameters = "<parameters>";

            if (!string.IsNullOrEmpty(sessionId))
            {
                parameters += string.Format("<session-id>{0}</session-id>", sessionId);
            }

            if (!string.IsNullOrEmpty(message))
            {
                parameters += string.Format("<message>{0}</message>", Xml.EscapeString(message));
            }

            parameters += "</parameters>";

            // A quiet, 15 second send with no retry; the reply's <data> content is returned as
            // text.
            try
            {
                return SendTextAction(client, "keep-alive", parameters, 15 * 1000, true).Data;
            }
            catch (SyncServerException e){
                // SendTextAction builds the SyncServerException's inner exception from the raw
                // server error text, so a failure reported with an empty error text is turned into
                // an empty reply instead of an exception.
                if (e.InnerException.Message == "")
                    return "";
                else
                    throw;
            }
        } 
#endregion

        /// <summary>
        /// Single attempt with status reporting on; exceptions from the send or the reply parsing
        /// reach the caller unchanged.
        /// </summary>
        public ActionResponseText SendTextAction(LorleTec.Core.Net.SocketServer.MessageClient client, string actionId, string parameters, int responseTimeout)
        {
            return this.SendTextAction(client, actionId, parameters, responseTimeout, false);
        }

        public ActionResponseText SendTextAction(LorleTec.Core.Net.SocketServer.MessageClient client, string actionId, string parameters, int responseTimeout, int maxRetry)
        {
            return SendTextAction(client, actionId, parameters, responseTimeout, maxRetry, false);
        }

        /// <summary>
        /// Retries only on no reply, timeout or an InvalidCommandSyntax reply; with maxRetry 2 the
        /// action is tried at most three times and the third failure is rethrown. Warnings, server
        /// errors and any other exception end the loop at the first attempt.
        /// </summary>
        public ActionResponseText SendTextAction(LorleTec.Core.Net.SocketServer.MessageClient client, string actionId, string parameters, int responseTimeout, int maxRetry, bool beQuiet)
        {
            ActionResponseText result = null;
            int retry = 0;

            // A successful attempt never returns null, so the loop ends on the first success;
            // retry only grows inside the catch blocks, keeping it at most maxRetry.
            while (result == null && retry <= maxRetry){
                try
                {
                    result = SendTextAction(client, actionId, parameters, responseTimeout, beQuiet);
                }
                catch (SyncNoDataException)
                {
                    if (retry < maxRetry)
                        retry++;
                    else
                        throw;
                }
                catch (TimeoutException)
                {
                    if (retry < maxRetry)
                        retry++;
                    else
                        throw;
                }
                catch (InvalidCommandSyntaxException)
                {
                    if (retry < maxRetry)
                        retry++;
                    else
                        throw;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // Null is returned only when maxRetry is negative, because then the loop body never
            // runs.
            return result;
        }
        
        /// <summary>
        /// Sends the text action.
        /// </summary>
        public virtual ActionResponseText SendTextAction(LorleTec.Core.Net.SocketServer.MessageClient client, string actionId, string parameters, int responseTimeout, bool beQuiet)
        {
            // beQuiet suppresses the "invio comando" status event; keep-alive and echo use it so
            // they do not flood the progress display.
            if (!beQuiet)
            {
                string actionIdText = GetActionIdTextForUser(actionId);
                OnUpdateStatus("invio comando '{0}'...", actionIdText);
            }

            string actionRequest = FormatActionRequest (actionId, parameters);
            
            // The reply arrives as raw bytes; UnPacketDataResults later reads them as UTF-16 text
            // with byte order mark detection.
            byte[] response = client.Send(actionRequest, responseTimeout);

            // A missing or empty reply is reported as SyncNoDataException, which the retrying
            // overload treats as retryable.
            if (response == null || response.Length == 0)
            {
                throw new SyncNoDataException("Nessuna risposta ricevuta");
            }


            ActionResponseText packetData;
            string status = "";
            string error = ""; ;
            string data = "";
            string errType = "";

            // The reply is parsed from a temporary file rather than from memory, so the XML reader
            // works on a file stream.
            string sPacketFileName = Path.GetTempFileName();

            FileStream fs = File.Create(sPacketFileName);
            try
            {
                fs.Write(response, 0, response.Length);
                fs.Flush();
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }

            // Dropping the reference and forcing a collection lets a large reply buffer be
            // reclaimed before the file is parsed; the buffer is not used again on this path.
            response = null;
            GC.Collect();

            // Fills status, error type, error text and the outer XML of <data>; it can itself
            // throw SyncNoDataException or WarningException, in which case the temporary file is
            // not deleted here.
            UnPacketDataResults(actionId, sPacketFileName, out status, out errType, out error, out data);
            
            // E Cancello
            try
            {
                // A failed delete is ignored so that a locked or vanished temporary file cannot
                // hide the action result.
                File.Delete(sPacketFileName);
            }
            catch { }

            // Any status other than OK, including an empty one when no matching <status> was read,
            // is treated as a failure and ends in an exception.
            if (string.Compare(status, STATUS_CODE_OK, true) != 0)
            {
                // The "warning" match is case-sensitive, while "InvalidCommandSyntax" is matched
                // ignoring case; a warning carries the server text followed by the action name.
                if (string.Compare(errType, "warning") == 0)
                {
                    // Errore del server, di tipo warning, gestibile lato client come "warning"
                    throw new WarningException(string.Format("{1}\n\n(azione '{0}')", actionId, error));
                }
                else if (string.Compare(errType, "InvalidCommandSyntax", true) == 0)
                {
                    // Errore della richiesta, non viene interpretato il protollo.
                    throw new InvalidCommandSyntaxException(string.Format("Connessione con il server persa ('{0}' - comando non valido)", actionId));
                }

                // Known server phrases are searched in the error text ignoring case and mapped to
                // fixed Italian user messages: lost session, invalid licence and wrong or missing
                // credentials.
                if (error != null && error.IndexOf("Session not found", StringComparison.CurrentCultureIgnoreCase) > 0)
                {
                    throw new WarningException(string.Format("Connessione con il server persa ('{0}' - sessione non trovata)", actionId));
                }
                else if (error != null && error.IndexOf("Licenza non valida", StringComparison.CurrentCultureIgnoreCase) > 0)
                {
                    throw new WarningException("Licenza non presente o non valida, la sincronizzazione è disabilitata.");
                }
                else if (error != null)
                {
                    if (error.IndexOf("Username o Password non validi", StringComparison.CurrentCultureIgnoreCase) > 0
                     || error.IndexOf("Username o Password mancanti", StringComparison.CurrentCultureIgnoreCase) > 0)
                        throw new WarningException("Nome utente o password non validi");

                }

                // Errore generico, ho restituito la richiesta, ma l'azione non è andata a buon fine
                string userMessage = error ?? "";
                { 
                    // Keeps only the text between the first colon and the next "---" when both
                    // exist; for example "Errore: riga non valida --- dettagli" becomes " riga non
                    // valida ". Without both markers the whole error text is kept.
                    int iPos = userMessage.IndexOf(":");
                    if (iPos > 0)
                    { 
                        int iPos2 = userMessage.IndexOf("---" ,iPos + 1);
                        if (iPos2 > 0)
                            userMessage = userMessage.Substring(iPos + 1, iPos2 - iPos - 1);
                    }
                }
                // The full, unshortened server text is kept as the inner exception; KeepAlive
                // relies on that inner message.
                throw new SyncServerException(string.Format("Esecuzione dell'azione '{0}' non riuscita", actionId)
                    , string.Format("Stato Errore {0}, Tipo Errore {1}: {2}", status, errType, userMessage)
                    , new Exception(error));
            }
            else
            {
                response = null;

                // The text response carries status, error type and error text as parsed, and Data
                // is the outer XML of <data>, still wrapped in its element.
                packetData = new ActionResponseText();
                packetData.ActionId = actionId;
                packetData.Data = data;
                packetData.Error = error;
                packetData.ErrorType = errType;
                packetData.Status = status;

                return packetData;
            }
        }

        /// <summary>
        /// Same retry rule as the text version: only no reply, timeouts and InvalidCommandSyntax
        /// replies are retried, up to maxRetry extra attempts.
        /// </summary>
        protected virtual ActionResponseBinary SendBinaryAction(LorleTec.Core.Net.SocketServer.MessageClient client, string actionId, string parameters, int responseTimeout, int maxRetry)
        {
            ActionResponseBinary result = null;
            int retry = 0;

            while (result == null && retry <= maxRetry)
            {
                try
                {
                    result = SendBinaryAction(client, actionId, parameters, responseTimeout);
                }
                catch (SyncNoDataException)
                {
                    if (retry < maxRetry)
                        retry++;
                    else
                        throw;
                }
                catch (TimeoutException)
                {
                    if (retry < maxRetry)
                        retry++;
                    else
                        throw;
                }
                catch (InvalidCommandSyntaxException)
                {
                    if (retry < maxRetry)
                        retry++;
                    else
                        throw;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the binary action.
        /// </summary>
        protected virtual ActionResponseBinary SendBinaryAction(LorleTec.Core.Net.SocketServer.MessageClient client, string actionId, string parameters, int responseTimeout)
        {
            // Unlike the text version there is no quiet flag, so each binary action raises a
            // status event.
            OnUpdateStatus("invio comando '{0}'...", GetActionIdTextForUser (actionId));

            string actionRequest = FormatActionRequest(actionId, parameters);

            byte[] response = client.Send(actionRequest, responseTimeout);

            if (response == null || response.Length == 0)
            {
                throw new SyncNoDataException("Nessuna risposta ricevuta");
            }

            ActionResponseBinary packetData;
            {
                // The whole reply is decoded as UTF-16 only to look for the error marker; on
                // success the original bytes are returned untouched.
                string sTemp = System.Text.Encoding.Unicode.GetString(response, 0, response.Length);
                // Only a reply containing "<status><code>ERR</code>" exactly is parsed as XML; any
                // other reply, even an unreadable one, counts as success.
                if (sTemp.IndexOf(string.Format("<status><code>{0}</code>", STATUS_CODE_ERR)) > -1)
                {
                    { // Errore di altro tipo
                        string status = "";
                        string error = ""; ;
                        string data = "";
                        string errType = "";

                        // On the error path the bytes go through the same temporary file parsing
                        // as SendTextAction.
                        string sPacketFileName = Path.GetTempFileName();

                        FileStream fs = File.Create(sPacketFileName);
                        try
                        {
                            fs.Write(response, 0, response.Length);
                            fs.Flush();
                        }
                        finally
                        {
                            if (fs != null)
                                fs.Dispose();
                        }

                        response = null;
                        GC.Collect();

                        UnPacketDataResults(actionId, sPacketFileName, out status, out errType, out error, out data);

                        // E Cancello
                        try
                        {
                            File.Delete(sPacketFileName);
                        }
                        catch { }

                        {
                            // The mapping matches the text version, except that the credential
                            // phrases are not checked here, so those end as SyncServerException.
                            if (string.Compare(errType, "warning") == 0)
                            {
                                // Errore del server, di tipo warning, gestibile lato client come "warning"
                                throw new WarningException(string.Format("{1}\n\n(azione '{0}')", actionId, error));
                            }
                            else if (string.Compare(errType, "InvalidCommandSyntax", true) == 0)
                            {
                                // Errore della richiesta, non viene interpretato il protollo.
                                throw new InvalidCommandSyntaxException(string.Format("Connessione con il server persa ('{0}' - comando non valido)", actionId));
                            }

                            if (error != null && error.IndexOf("Session not found", StringComparison.CurrentCultureIgnoreCase) > 0)
                            {
                                throw new WarningException(string.Format("Connessione con il server persa ('{0}' - sessione non trovata)", actionId));
                            }
                            else if (error != null && error.IndexOf("Licenza non valida", StringComparison.CurrentCultureIgnoreCase) > 0)
                            {
                                throw new WarningException("Licenza non presente o non valida, la sincronizzazione è disabilitata.");
                            }

                            // Errore generico, ho restituito la richiesta, ma l'azione non è andata a buon fine
                            string userMessage = error ?? "";
                            {
                                int iPos = userMessage.IndexOf(":");
                                if (iPos > 0)
                                {
                                    int iPos2 = userMessage.IndexOf("---", iPos + 1);
                                    if (iPos2 > 0)
                                        userMessage = userMessage.Substring(iPos + 1, iPos2 - iPos - 1);
                                }
                            }
                            throw new SyncServerException(string.Format("Esecuzione dell'azione '{0}' non riuscita", actionId)
                                , string.Format("Stato Errore {0}, Tipo Errore {1}: {2}", status, errType, userMessage)
                                , new Exception(error));
                        }
                    }
                }
            }

            {
                // The binary response holds only the action id and the raw reply bytes; status and
                // error fields are not filled.
                packetData = new ActionResponseBinary();
                packetData.ActionId = actionId;
                packetData.Data = response;

                return packetData;
            }
        }

        /// <summary>
        /// Turns protocol action names into Italian labels for status messages; names not listed,
        /// such as "echo" or "execute-non-query", are shown as they are.
        /// </summary>
        protected virtual string GetActionIdTextForUser(string actionId)
        {
            switch (actionId)
            {
                case "datetime":
                    return "richiesta data e ora server";

                case "keep-alive":
                    return "operazione in corso";

                case "get-data":
                    return "ricezione dati";

                case "put-data":
                    return "invio dati";

                case "get-scalar":
                    return "lettura dato";

                default:
                    return actionId;
            }
        }

        /// <summary>
        /// Parameter text is inserted without escaping, so callers must pass well-formed XML; the
        /// query helpers use CDATA sections and Xml.EscapeString for that reason.
        /// </summary>
        protected string FormatActionRequest(string actionId, string data)
        {
            return string.Format("<action><name>{0}</name><data>{1}</data></action>", actionId, data);
        }

#endregion

#region raise event helpers
        /// <summary>
        /// The format string is always run through string.Format, even with no parameters, so
        /// literal braces in it would make the call throw.
        /// </summary>
        protected virtual void OnUpdateStatus(string mesFormat, params string[] mesParams)
        {
            if (StatusMessage != null)
            {
                StatusMessage(this, new MessageEventArgs(string.Format(mesFormat, mesParams)));
            }
        }

        /// <summary>
        /// Produces one element named after the parameter, with the .NET type name as attribute;
        /// for example name "id" and value 5 give &lt;id type="Int32"&gt;5&lt;/id&gt;, and null
        /// gives an empty element with type "null".
        /// </summary>
        protected virtual string SerializeParameter(string name, object parValue)
        {

            string result = "";
            string parVal;
            string parType;
            if (parValue == null)
            {
                parVal = "";
                parType = "null";
            }
            else if (parValue is DateTime)
            {
                // The ':' in a .NET format string is the culture's time separator; the Replace
                // maps a '.' separator back to ':', giving eight date digits, a space and
                // HH:mm:ss.
                parVal = ((DateTime)parValue).ToString(@"yyyyMMdd HH:mm:ss" ).Replace ('.', ':');
                parType = typeof(DateTime).Name;
            }
            else
            {
                // Other values use their ToString text, XML-escaped, so numbers follow the current
                // culture's formatting.
                parVal = Xml.EscapeString(parValue.ToString());
                parType = parValue.GetType().Name;
            }
            result = string.Format("<{0} type=\"{1}\">{2}</{0}>", name, parType, parVal);
            return result;
        }
        /// <summary>
        /// Common prefix for query and put-data requests: protocol version, credentials and data
        /// source, inserted without escaping.
        /// </summary>
        private string SerializeStandardParamenters(string credentials, string datasource)
        {
            return string.Format("<proto>{0}</proto><credential>{1}</credential><datasource>{2}</datasource>", ProtocolVersion, credentials, datasource);
        }

        /// <summary>
        /// Reads the table XML file written by GetData, offers the schema to processSchema first,
        /// then calls action for each row with its zero-based index and the total row count. It
        /// returns the number of rows handled.
        /// </summary>
        private int ImportTable(LorleTec.Core.Net.SocketServer.MessageClient client, string fileName, Action<Row, int, int> action, Action<DataTable> processSchema)
        {
            int i = 0;
            // Tengo traccia di quando inviare il segnale di "keep-alive", per impedire che il server
            //   mi disconnetta in canto di importazione di dati
            DateTime resentKeepAlive = DateTime.Now;


            OnUpdateStatus("aggiornamento database locale");
            using (TextReaderDataProvider dp = new TextReaderDataProvider (fileName))
            {
                // The schema callback runs before any row, so a caller can prepare a local table
                // from it.
                DataTable dt = new DataTable(dp);

                if (processSchema != null)
                    processSchema(dt);

                foreach (Row row in dt.Rows)
                {
                    action(row, i, dt.Rows.Count);

                    i++;

                    // A progress event every 100 rows, naming the table through the overridable
                    // GetImportTableUserMessage.
                    if (i % 100 == 0)
                    {
                        OnUpdateStatus(string.Format("aggiornamento {0}: {1}", GetImportTableUserMessage(row.Table.Schema.Name), i));
                    }
                    // resentKeepAlive starts at the import start time, so the first row normally
                    // triggers a keep-alive; after that one is sent at most every five minutes so
                    // the server does not drop the connection during a long import.
                    if (resentKeepAlive < DateTime.Now)
                    {
                        resentKeepAlive = DateTime.Now.AddMinutes(5);
                        // Mando il keep Alive:
                        {
                            try
                            {
                                // Keep-alive failures are swallowed so that a lost ping cannot
                                // stop a local import already in progress.
                                this.KeepAlive(client, string.Format("IMP: {0}", i));
                            }
                            catch { }
                        }

                    }
                }
            }
            return i;
        }
        
        /// <summary>
        /// Hook for subclasses to show a friendlier table name in import progress; by default the
        /// schema name is shown.
        /// </summary>
        protected virtual string GetImportTableUserMessage(string tableName)
        {
            return tableName;
        }
#endregion


        /// <summary>
        /// Flag: Has Dispose already been called? 
        /// </summary>
        protected bool Disposed;

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern. 
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the flag is set; the class holds no unmanaged resources, and a second call
            // returns early.
            if (Disposed)
                return;

            Disposed = true;
        }


        /// <summary>
        /// Concatenates the serialized elements in enumeration order with no wrapper; callers add
        /// &lt;query-parameters&gt; themselves. An empty sequence gives an empty string.
        /// </summary>
        protected string SerializeParameters(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            string result = "";
            foreach (KeyValuePair<string, object> p in parameters)
            {
                result += SerializeParameter(p.Key, p.Value);
            }
            return result;
        }
        
        /// <summary>
        /// Runs a free SQL query without a schema callback.
        /// </summary>
        public int GetData(LorleTec.Core.Net.SocketServer.MessageClient client, string credentials, string dataSource, string query, Action<Row, int, int> processRow, int timeout)
        {
            return this.GetData(client, credentials, dataSource, query, processRow, null, timeout);
        }

        /// <summary>
        /// processRow is checked here because ImportTable calls it for every row without a null
        /// check.
        /// </summary>
        public int GetData(LorleTec.Core.Net.SocketServer.MessageClient client, string credentials, string dataSource, string query, Action<Row, int, int> processRow, Action<DataTable> processSchema, int timeout)
        {
            if (processRow == null)
                throw new ArgumentNullException("processRow");

            // The query text goes inside CDATA, so it needs no escaping as long as it does not
            // contain "]]>".
            string parameters = string.Format("<parameters>{0}<sql-query><![CDATA[{1}]]></sql-query></parameters>", SerializeStandardParamenters(credentials, dataSource), query);

            return this.GetData(client, parameters, processRow, processSchema, timeout);
        }

        /// <summary>
        /// Note the parameter order: dataSource comes before credentials here, unlike the SQL
        /// overload; the named query name is inserted unescaped.
        /// </summary>
        public int GetData(LorleTec.Core.Net.SocketServer.MessageClient client, string dataSource, string credentials, string namedQuery, IEnumerable<KeyValuePair<string, object>> queryParameters, Action<Row, int, int> processRow, int timeout)
        {

            string parameters = string.Format("<parameters>{0}<named-query>{1}</named-query><query-parameters>{2}</query-parameters></parameters>"
                , SerializeStandardParamenters(credentials, dataSource), namedQuery, SerializeParameters(queryParameters));

            return this.GetData(client, parameters, processRow, null, timeout);
        }


        /// <summary>
        /// Core of GetData: sends "get-data" with no retry and status reporting on, strips the
        /// &lt;data&gt; wrapper from the reply and imports the rows from a temporary file.
        /// </summary>
        public int GetData(LorleTec.Core.Net.SocketServer.MessageClient client, string parameters, Action<Row, int, int> processRow, Action<DataTable> processSchema, int timeout)
        {
            ActionResponseText packet = SendTextAction(client, "get-data", parameters, timeout);
            
            string response = packet.Data;

            int startIndex = 0;
            int lenght = 0;
            // Removes the wrapper that the reply parsing keeps: with CDATA, 15 leading characters
            // ("<data><![CDATA[") and 10 trailing ("]]></data>") are cut, since the length passed
            // is Length minus 25; a plain "<data>" wrapper cuts 6 leading and 7 trailing
            // characters ("</data>"), i.e. Length minus 13.
            if (packet.Data.StartsWith("<data><![CDATA["))
            {
                startIndex = 15;
                lenght = startIndex + 10 ;
            }
            else if (packet.Data.StartsWith("<data>"))
            {
                startIndex = 6;
                lenght = 13;
            }

            // Copio l'XML su file, più comodo per la succesiva importazione
            string sFileName = System.IO.Path.GetTempFileName();

            // Any other reply text, for example an empty one, is written to the file unchanged.
            using (StreamWriter sw = File.CreateText(sFileName))
            {
                if (startIndex == 0 && lenght == 0)
                    sw.Write(packet.Data);
                else
                    sw.Write(packet.Data.Substring(startIndex, packet.Data.Length - lenght));
                sw.Flush();
            }
            // Clears the reply text and forces a collection so the string can be reclaimed while
            // rows are imported from the file.
            packet.Data = null;
            GC.Collect();

            // An exception from the import or a row callback leaves the temporary file in place,
            // since the delete below only runs on success.
            int records = ImportTable(client, sFileName, processRow, processSchema);

            // Non ho bisogno più di quel file XML, cancello se non ci sono stati errori
            try 
            {
                File.Delete(sFileName);
            }
            catch 
            { }
            
            return records;
        }


        /// <summary>
        /// The query is wrapped in CDATA, as in GetData. Query parameters are added only
        /// when given.
        /// </summary>
        public T GetScalar<T>(LorleTec.Core.Net.SocketServer.MessageClient client, string credentials, string dataSource, string query, IEnumerable<KeyValuePair<string, object>> parameters,  int timeout)
        {
            // Parameters are wrapped in <query-parameters> only when the sequence is not null; an
            // empty sequence still yields an empty wrapper element.
            string sparameters = "";
            if (parameters != null)
                sparameters = "<query-parameters>" + SerializeParameters(parameters) + "</query-parameters>";

            string sparameters2 = string.Format("<parameters>{0}<sql-query><![CDATA[{1}]]></sql-query>{2}</parameters>", SerializeStandardParamenters(credentials, dataSource), query, sparameters);

            return GetScalar<T>(client, sparameters2, timeout);
        }

        /// <summary>
        /// Sends "get-scalar" once with status reporting on and reads &lt;value-type&gt; and
        /// &lt;value&gt; from the reply data by plain text search; value-type is read but not used
        /// for the conversion.
        /// </summary>
        public T GetScalar<T>(LorleTec.Core.Net.SocketServer.MessageClient client, string parameters, int timeout)
        {
            ActionResponseText packet = SendTextAction(client, "get-scalar", parameters, timeout);
            
            string response =  packet.Data;

            string valueType = ExtractTag(response, "value-type");
            string value = ExtractTag(response, "value");

            // A missing or empty value becomes default(T) in text form: "0" for int, "False" for
            // bool, null for reference types, which Convert.ChangeType then returns as null.
            if (string.IsNullOrEmpty(value))
                value = default(T) == null ? null : default(T).ToString();

            // Conversion uses the invariant culture, so a numeric value such as "3.5" is read with
            // '.' as decimal separator whatever the client culture.
            return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        public int ExecuteNonQuery(LorleTec.Core.Net.SocketServer.MessageClient client, string credentials, string dataSource, string sqlQuery)
        {
            // Overloads without a timeout use 10000 ms.
            return this.ExecuteNonQuery(client, credentials, dataSource, sqlQuery, 10000);
        }
        /// <summary>
        /// Wraps the SQL in CDATA, the same way GetData does.
        /// </summary>
        public int ExecuteNonQuery(LorleTec.Core.Net.SocketServer.MessageClient client, string credentials, string dataSource, string sqlQuery, int timeout)
        {
            string parameters = string.Format("<parameters>{0}<sql-query><![CDATA[{1}]]></sql-query></parameters>",
                                              SerializeStandardParamenters(credentials, dataSource), sqlQuery);

            return this.ExecuteNonQuery(client, parameters, timeout);
        }

        public int ExecuteNonQuery(LorleTec.Core.Net.SocketServer.MessageClient client, string credentials, string dataSource, string namedQuery,
                                IEnumerable<KeyValuePair<string, object>> queryParameters)
        {
            return this.ExecuteNonQuery(client, credentials, dataSource, namedQuery, queryParameters, 10000);
        }

        public int ExecuteNonQuery(LorleTec.Core.Net.SocketServer.MessageClient client, string credentials, string dataSource, string namedQuery,
                                IEnumerable<KeyValuePair<string, object>> queryParameters, int timeout)
        {
            string parameters = string.Format("<parameters>{0}<named-query>{1}</named-query><query-parameters>{2}</query-parameters></parameters>"
                , SerializeStandardParamenters(credentials, dataSource), namedQuery, SerializeParameters(queryParameters));

            return this.ExecuteNonQuery(client, parameters, timeout);
        }

        private int ExecuteNonQuery(LorleTec.Core.Net.SocketServer.MessageClient client, string parameters, int timeout)
        {
            ActionResponseText packet = SendTextAction(client, "execute-non-query", parameters, timeout);
            
            string response = packet.Data;

            int startIndex;
            if (packet.Data.StartsWith("<data><![CDATA["))
            {
                startIndex = 15;
            }
            else 
            {
                startIndex = 6 ;
            }

            int records = 0;

            return records;
        }
        /// <summary>
        /// Estrae il valore contenuto tra due tag (solo se '&lt;'+tag+'&gt;' e '&lt;/'+tag+'&gt;' esistono nella stringa data)
        /// </summary>
        /// <param name="data">Stringa dati da cui estrarre i dati</param>
        /// <param name="tag">Tag da cercare dentro la stringa data</param>
        private static string ExtractTag(string data, string tag)
        {
            string result = "";
            int iStartPos = data.IndexOf(string.Format("<{0}>", tag));
            if (iStartPos >= 0)
            {
                iStartPos = iStartPos + tag.Length + 2;

                int iEndPos = data.IndexOf(string.Format("</{0}>", tag), iStartPos);
                if (iEndPos >= iStartPos)
                {
                    result = data.Substring(iStartPos, iEndPos - iStartPos);
                }
            }
            return result;
        }


        /// <summary>
        /// Streams the reply file and runs a small state machine: 0 outside &lt;result&gt;, 1
        /// inside it, 2 inside its &lt;status&gt;. It stops after the first &lt;result&gt; whose
        /// &lt;name&gt; matches actionId or is empty, and fills the out values from that result.
        /// </summary>
        protected virtual void UnPacketDataResults ( string actionId, string fileName, out string status, out string errType, out string error, out string data)
        {
            // Defaults are returned when the file has no matching result; the error type starts as
            // "generic", so failures without a <type> are reported with that type.
            status = "";
            error = "";
            errType = "generic";
            data = "";

            try
            {
                // A missing or empty file is reported as no data, the same as an empty reply, so
                // the retrying senders try again.
                if (!File.Exists(fileName) || new FileInfo(fileName).Length == 0)
                { // Se c'è problema, considero come se non ci fossero i dati
                    throw new SyncNoDataException();
                }
                
                // Read as UTF-16 unless a byte order mark says otherwise; the XmlReader is created
                // on the text reader, so the encoding comes from the StreamReader.
                using (FileStream fs = File.OpenRead(fileName))
                using (StreamReader response = new StreamReader(fs, Encoding.Unicode, true))
                using (XmlReader reader = XmlReader.Create(response))
                {
                    reader.MoveToContent();

                    // The state goes back to 0 at the end of each <result>, so a reply with
                    // several results is scanned result by result.
                    int currentTag = 0; // <result>

                    bool actualResponse = false;

                    while (reader.Read())
                    {
                        

                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (currentTag == 0 && reader.Name == "result")
                            {
                                // nient'altro
                                currentTag = 1;
                            }
                            else if (currentTag == 1)
                            { // sotto <result>
                                if (reader.Name == "name")
                                {// </result><name>blabla</name>
                                    // Read moves to the element's text node; an empty <name>
                                    // element yields an empty value, which is also accepted as a
                                    // match.
                                    if (reader.Read())
                                        {
                                            string sActionId = reader.Value;
                                            if (sActionId == actionId || string.IsNullOrEmpty(sActionId))
                                            {
                                                // E' l'actionId che interessa a me
                                                actualResponse = true;
                                            }
                                        }
                                }
                                else if (reader.Name == "data")
                                { // Salvo qui se ci sono dati, per scorciatoia
                                    // ReadOuterXml keeps the <data> element itself, which is why
                                    // GetData strips the wrapper later. It leaves the reader on
                                    // the next node, so when that is <status> the state must
                                    // change here, because the loop's next Read would move past it
                                    // unseen.
                                    if (reader.IsEmptyElement)
                                        data = "";
                                    else
                                        data = reader.ReadOuterXml();
                                        
                                        // Sono qui perchè in questa versione i dati sono sempre prima dello status
                                        if (reader.Name == "status")
                                        {
                                            // sono su <status>
                                            currentTag = 2;
                                        }
                                }
                                else if (reader.Name == "status")
                                {
                                    // sono su <status>
                                    currentTag = 2;
                                }
                            }
                            else if (currentTag == 2)
                            { // sotto <status>
                                // Status children are only read after a matching <name>; in a
                                // result with no name, or whose <status> comes before <name>, they
                                // stay at their defaults.
                                if (actualResponse)
                                { // Sola verifico la response corretta
                                    if (reader.Name == "code")
                                    {
                                        // Each field takes the value of the first text node after
                                        // the element; an empty element would yield the value of
                                        // whatever node follows it.
                                        if (reader.Read())
                                        {
                                            status = reader.Value;
                                        }
                                    }
                                    else if (reader.Name == "message")
                                    {
                                        if (reader.Read())
                                        {
                                            error = reader.Value;
                                        }
                                    }
                                    else if (reader.Name == "type")
                                    {
                                        if (reader.Read())
                                        {
                                            errType = reader.Value;
                                        }
                                    }
                                }
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            // A non-matching result resets the state and scanning goes on; a
                            // matching one ends parsing, so later results are ignored.
                            if (currentTag == 1 && reader.Name == "result")
                            {
                                currentTag = 0;
                                if (!actualResponse)
                                {
                                    // Non è il <result> corretto, facciamo continuare il while
                                    continue;
                                }
                                else
                                {
                                    // Non serve fare il parsing dell'intero file, termino.
                                    break;
                                }
                            }
                            else if (currentTag == 2 && reader.Name == "status")
                            {
                                // Back in the <result> scope so that a later <name> or <data>
                                // element is still handled.
                                currentTag = 1;
                            }
                        }
                    }
                }
            }
            catch (XmlException ex)
            {
                // Malformed XML becomes a retry-later WarningException; SyncNoDataException and
                // other exceptions pass through unchanged.
                throw new WarningException("Risposta del server non valida, riprovare.", ex);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Plain upload with no extra parameters, using the "put-data" action name.
        /// </summary>
        public virtual string PutData(LorleTec.Core.Net.SocketServer.MessageClient client, string credentials, string dataSource, string[] tablesData)
        {
            return this.PutData(client, credentials, dataSource, null, tablesData, "put-data");
        }

        /// <summary>
        /// Each string in tablesData becomes its own &lt;table&gt; element, in array order, after
        /// the standard parameters and any serialized extra parameters; the action name is chosen
        /// by the caller.
        /// </summary>
        public virtual string PutData(LorleTec.Core.Net.SocketServer.MessageClient client, string credentials, string dataSource, IEnumerable<KeyValuePair<string, object>> parameters, string[] tablesData, string putDataCommandName)
        {
            string data = "";
            foreach (string dataTable in tablesData)
            {
                // Table text goes inside CDATA unescaped, so it must not contain "]]>".
                data += string.Format("<table><data><![CDATA[{0}]]></data></table>", dataTable);
            }

            string parametersa = "";
            if (parameters != null)
            {
                parametersa = SerializeParameters(parameters);
            }
            string parameters2 =
                string.Format("<parameters>{0}{1}<tables>{2}</tables></parameters>", SerializeStandardParamenters(credentials, dataSource), parametersa, data);

            // Quiet send with a 60 second timeout and no retry; a failing status throws before
            // anything is returned.
            ActionResponseText packet = SendTextAction(client, putDataCommandName, parameters2, 60000, true);
            // Only the status code is returned, the reply data is discarded; since failures throw,
            // the value returned is the server's code for success.
            return packet.Status;
        }
    }
}
