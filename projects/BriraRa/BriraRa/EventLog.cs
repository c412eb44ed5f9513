/*
 * Writes audit rows to the EventLog table through a positional-parameter INSERT, but only when
 * Shared.Agenti.EnableEventLog is set. Every row gets the current company, the agent code, a new
 * Guid, current timestamps, the SyncUidIns of the current company parameters, and the fixed
 * source, class and version constants. The two shorter overloads forward to the four-argument one;
 * the key/value overload first builds a readable detail line and an XML-like data fragment from
 * its pairs.
 */
namespace BriraRa;

using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using static BriraRa.OneData;
using BriraRa.Extensions;

/// <summary>
/// Logging utilities
/// </summary>
public static class EventLog
{
    const short EVENT_VER = 0;
    const string EVENT_PROV = "MOB";
    const string EVENT_CLASSE = "AUDIT";

    public static void Audit(string categoria, string messaggio, string dettaglio, string dati)
    {
        // When logging is off the method returns before any command is created, so nothing is
        // written.
        if (!Shared.Agenti.EnableEventLog)
        {
            return;
        }

        string sql =
              "INSERT INTO EventLog (Az, Cod, Guid, DataIns, DataMod, UidIns, UidMod, DataOra, Prov, Classe, Categoria, Vers, Messaggio, Dettaglio, Dati)";
        // The ? placeholders are bound by position, so the parameters added below must stay in the
        // same order as the column list; their names only serve SetParameterValue.
        sql += " VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

        System.Data.Common.DbCommand cmd = Data.GetCommand();

        // @p1, @p2, ...
        cmd.AddParameter("@p1", DbType.Int16);                        // Az
        cmd.AddParameter("@p2", DbType.String, 5);                    // Cod
        cmd.AddParameter("@p3", DbType.Guid);                         // Guid
        cmd.AddParameter("@p4", DbType.DateTime);                     // DataIns
        cmd.AddParameter("@p5", DbType.DateTime);                     // DataMod
        cmd.AddParameter("@p6", DbType.String, 20);                   // UidIns
        cmd.AddParameter("@p7", DbType.String, 20);                   // UidMod
        cmd.AddParameter("@p8", DbType.DateTime);                     // DataOra
        cmd.AddParameter("@p9", DbType.String, 3);                    // Prov
        cmd.AddParameter("@p10", DbType.String, 10);                  // Classe
        cmd.AddParameter("@p11", DbType.String, 20);                  // Categoria
        cmd.AddParameter("@p12", DbType.Byte);                        // Vers
        cmd.AddParameter("@p13", DbType.String, 50);                  // Messaggio
        cmd.AddParameter("@p14", DbType.String);                      // Dettaglio
        cmd.AddParameter("@p15", DbType.String);                      // Dati

        // @p1, @p2, ...
        cmd.SetParameterValue("@p1", Shared.AZIENDA);                 // Az
        cmd.SetParameterValue("@p2", Shared.Agenti.Cod);              // Cod
        cmd.SetParameterValue("@p3", Guid.NewGuid());                 // Guid
        // DateTime.Now is read separately for DataIns, DataMod and DataOra, so the three can
        // differ slightly.
        cmd.SetParameterValue("@p4", DateTime.Now);                   // DataIns
        cmd.SetParameterValue("@p5", DateTime.Now);                   // DataMod
        cmd.SetParameterValue("@p6", Shared.GetCurrentParamAz.SyncUidIns);     // UidIns
        cmd.SetParameterValue("@p7", Shared.GetCurrentParamAz.SyncUidIns);     // UidMod
        cmd.SetParameterValue("@p8", DateTime.Now);                   // DataOra
        cmd.SetParameterValue("@p9", EVENT_PROV);                     // Prov
        cmd.SetParameterValue("@p10", EVENT_CLASSE);                  // Classe
        // Categories are stored upper-case; a null categoria throws at ToUpper before the insert
        // runs.
        cmd.SetParameterValue("@p11", categoria.ToUpper());           // Categoria
        cmd.SetParameterValue("@p12", EVENT_VER);                     // Vers
        cmd.SetParameterValue("@p13", messaggio);                     // Messaggio
        cmd.SetParameterValue("@p14", dettaglio);                     // Dettaglio
        cmd.SetParameterValue("@p15", dati);                          // Dati

        // Esecuzione
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    public static void Audit(string categoria, string messaggio, string dettaglio)
    {
        EventLog.Audit(categoria, messaggio, dettaglio, "");
    }

    public static void Audit(string categoria, string messaggio, params KeyValuePair<string, object>[] parameters)
    {
        string detail = "";
        string data = "";
        foreach (KeyValuePair<string, object> p in parameters)
        {
            // The pairs ("Cliente", 12) and ("Importo", 5.5) give the detail "12 - 5.5 - " and the
            // data "<Cliente>12</Cliente><Importo>5.5</Importo>".
            detail += string.Format("{0} - ", p.Value);
            data += string.Format("<{0}>{1}</{0}>", p.Key, p.Value);
        }
        if (detail != "")
        {
            // The trailing " - " is cut off and the message put in front, giving e.g. "msg: 12 -
            // 5.5"; with no pairs, detail and data both stay empty.
            detail = messaggio + ": " + detail.Remove(detail.Length - 3, 3);
        }

        EventLog.Audit(categoria, messaggio, detail, data);
    }
}
