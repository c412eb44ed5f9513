/*
 * Builds once per process, and then reuses, one DbCommand for each lookup query over articles,
 * price lists, discounts, commissions, stock progressives, units of measure, attached files and
 * related tables. Each static property checks its backing field. On the first call it creates a
 * command through OneData.Data.CreateCommand(), sets its SQL and declares typed parameters. Every
 * later call returns that same instance. Callers share the object and must set every parameter
 * value before each execution. Some queries also embed the company code, a decimal count or
 * engine-specific SQL while the command is built, so those values stay fixed once the command
 * exists.
 */
using System.Data.Common;

using BriraRa;
using BriraRa.Extensions;

using LorleTec.Core.Config;

/// <summary>
/// Exposes only static properties; the private constructor below keeps the class from being
/// instantiated.
/// </summary>
public class CommandCache
{
    /// <summary>
    /// Every field stays null until its property is first read and then holds one command shared by
    /// all callers. The getters create commands without passing a connection.
    /// </summary>
    static DbCommand commandArticoli;
    static DbCommand commandBarcode;
    static DbCommand commandListini;
    static DbCommand commandListiniGrp;
    static DbCommand commandSconti;
    static DbCommand commandScontiGrp;
    static DbCommand commandProvv;
    static DbCommand commandArticoliUmList;
    static DbCommand commandArticoliUm;
    static DbCommand commandArticoliUmConv;
    static DbCommand commandArticoliUmConvFromTipo;
    static DbCommand commandArticoliRiass;
    static DbCommand commandAnagAbb;
    static DbCommand commandProgrMag;
    static DbCommand commandProgrMagTmp;
    static DbCommand commandProgrArt;
    static DbCommand commandFilesRig;

    /*----------------------------------------------*/

    private CommandCache()
    { }

    /*----------------------------------------------*/

    public static DbCommand CommandListini
    {
        get
        {
            // This null check is the whole caching rule: the SQL and parameters are built only on
            // the first read, and any later change to this code's inputs has no effect on a
            // command that already exists.
            if (commandListini == null)
            {
                commandListini = OneData.Data.CreateCommand();

                // Uses named @ markers, so each value binds by parameter name and the order of
                // AddParameter calls does not matter here.
                string sql = "SELECT Prz,Netto,CodPromo FROM Listini WHERE ";
                sql += "Az = @Az AND ";
                sql += "Cod = @Cod AND ";
                sql += "CodArt = @CodArt AND ";
                sql += "AnaTipo = @AnaTipo AND ";
                sql += "AnaCod = @AnaCod AND ";
                // Keeps only rows whose validity range [DaData, AData] contains @Data, with both
                // ends inclusive.
                sql += "(DaData <= @Data AND AData >= @Data) AND ";
                // AQta is the row's upper quantity bound. With @Qta = 12 and rows at AQta 10, 50
                // and 100, the row at 10 is excluded, and the ascending AQta sort below puts the
                // row at 50 first.
                sql += "AQta >= @Qta AND ";
                sql += "CodClsAna = @CodClsAna AND ";
                sql += "CodClsArt = @CodClsArt AND ";
                // An empty @CodUm disables the unit filter, so rows for every unit match. A
                // non-empty value keeps only that unit.
                sql += "(CodUm = @CodUm OR @CodUm = '') ";
                // Sort priority is promo code first (descending), then the latest start date, then
                // the earliest end date, then the smallest quantity bound. A caller reading only
                // the first row gets the most specific match under this order.
                sql += "ORDER BY CodPromo DESC, DaData DESC, AData, AQta ASC, CodUM Desc";

                commandListini.CommandText = sql;
                commandListini.Parameters.Clear();
                commandListini.AddParameter("@Az", System.Data.DbType.Int16);
                commandListini.AddParameter("@Cod", System.Data.DbType.String, 3);
                commandListini.AddParameter("@CodArt", System.Data.DbType.String, 20);
                commandListini.AddParameter("@AnaTipo", System.Data.DbType.String, 1);
                commandListini.AddParameter("@AnaCod", System.Data.DbType.Int32);
                commandListini.AddParameter("@Data", System.Data.DbType.DateTime);
                commandListini.AddParameter("@Qta", System.Data.DbType.Decimal);
                commandListini.AddParameter("@CodClsAna", System.Data.DbType.String, 3);
                commandListini.AddParameter("@CodClsArt", System.Data.DbType.String, 3);
                // The sizes 3, 20 and 1 fix the declared length of each string parameter and must
                // agree with the columns they compare to.
                commandListini.AddParameter("@CodUm", System.Data.DbType.String, 3);
            }
            return commandListini;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandListiniGrp
    {
        get
        {
            if (commandListiniGrp == null)
            {
                commandListiniGrp = OneData.Data.CreateCommand();
                string sql = "SELECT Prz FROM ListiniGrp WHERE ";
                // The positional ? markers bind by the order in which parameters are added. The
                // names @p1…@p9 appear nowhere in the SQL, so the AddParameter order must follow
                // the markers exactly.
                sql += "Az = ? AND ";
                sql += "Cod = ? AND ";
                // Each ? needs its own parameter. To test one date against the row's range, the
                // caller sets the same value on both @p3 and @p4.
                sql += "(DaData <= ? AND AData >= ?) AND ";
                // The merchandise group and subgroup codes are checked against string ranges. With
                // DaCodGMerc 'A' and ACodGMerc 'C', a group 'B' matches because the strings
                // compare in character order.
                sql += "(DaCodGMerc <= ? AND ACodGMerc >= ?) AND ";
                sql += "(DaCodSGMerc <= ? AND ACodSGMerc >= ?) AND ";
                sql += "AQta >= ? ";
                sql += "ORDER BY AData, AQta ASC";
                commandListiniGrp.CommandText = sql;
                commandListiniGrp.Parameters.Clear();
                commandListiniGrp.AddParameter("@p1", System.Data.DbType.Int16);
                commandListiniGrp.AddParameter("@p2", System.Data.DbType.String, 3);
                commandListiniGrp.AddParameter("@p3", System.Data.DbType.DateTime);
                commandListiniGrp.AddParameter("@p4", System.Data.DbType.DateTime);
                commandListiniGrp.AddParameter("@p5", System.Data.DbType.String, 5);
                commandListiniGrp.AddParameter("@p6", System.Data.DbType.String, 5);
                commandListiniGrp.AddParameter("@p7", System.Data.DbType.String, 5);
                commandListiniGrp.AddParameter("@p8", System.Data.DbType.String, 5);
                commandListiniGrp.AddParameter("@p9", System.Data.DbType.Decimal);
            }
            return commandListiniGrp;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandSconti
    {
        get
        {
            if (commandSconti == null)
            {
                commandSconti = OneData.Data.CreateCommand();
                // Returns the six discount columns. The filter order here is Az, CodArt, AnaTipo,
                // AnaCod, Cod, CodClsAna, CodClsArt, so Cod comes after the customer fields,
                // unlike the price-list query.
                string sql = "SELECT Sco1, Sco2, Sco3, Sco4, Sco5, Sco6 FROM Sconti WHERE ";
                sql += "Az = ? AND ";
                sql += "CodArt = ? AND ";
                sql += "AnaTipo = ? AND ";
                sql += "AnaCod = ? AND ";
                sql += "Cod = ? AND ";
                sql += "CodClsAna = ? AND ";
                sql += "CodClsArt = ? AND ";
                sql += "(DaData <= ? AND AData >= ?) AND ";
                sql += "AQta >= ? ORDER BY AData, AQta ASC";
                commandSconti.CommandText = sql;

                // @p1..@p10 follow the ten ? markers in order. @p2 (20 characters) is the article
                // code and @p5 (3 characters) is the discount-list code.
                commandSconti.AddParameter("@p1", System.Data.DbType.Int16);
                commandSconti.AddParameter("@p2", System.Data.DbType.String, 20);
                commandSconti.AddParameter("@p3", System.Data.DbType.String, 1);
                commandSconti.AddParameter("@p4", System.Data.DbType.Int32);
                commandSconti.AddParameter("@p5", System.Data.DbType.String, 3);
                commandSconti.AddParameter("@p6", System.Data.DbType.String, 3);
                commandSconti.AddParameter("@p7", System.Data.DbType.String, 3);
                commandSconti.AddParameter("@p8", System.Data.DbType.DateTime);
                commandSconti.AddParameter("@p9", System.Data.DbType.DateTime);
                commandSconti.AddParameter("@p10", System.Data.DbType.Decimal);
            }
            return commandSconti;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandScontiGrp
    {
        get
        {
            if (commandScontiGrp == null)
            {
                commandScontiGrp = OneData.Data.CreateCommand();
                // Has the same filter shape and parameter layout as CommandListiniGrp, so callers
                // can fill both commands with the same nine values in the same order.
                string sql = "SELECT Sco1, Sco2, Sco3, Sco4, Sco5, Sco6 FROM ScontiGrp WHERE ";
                sql += "Az = ? AND ";
                sql += "Cod = ? AND ";
                sql += "(DaData <= ? AND AData >= ?) AND ";
                sql += "(DaCodGMerc <= ? AND ACodGMerc >= ?) AND ";
                sql += "(DaCodSGMerc <= ? AND ACodSGMerc >= ?) AND ";
                sql += "AQta >= ? ";
                sql += "ORDER BY AData, AQta ASC";
                commandScontiGrp.CommandText = sql;
                commandScontiGrp.AddParameter("@p1", System.Data.DbType.Int16);
                commandScontiGrp.AddParameter("@p2", System.Data.DbType.String, 3);
                commandScontiGrp.AddParameter("@p3", System.Data.DbType.DateTime);
                commandScontiGrp.AddParameter("@p4", System.Data.DbType.DateTime);
                commandScontiGrp.AddParameter("@p5", System.Data.DbType.String, 5);
                commandScontiGrp.AddParameter("@p6", System.Data.DbType.String, 5);
                commandScontiGrp.AddParameter("@p7", System.Data.DbType.String, 5);
                commandScontiGrp.AddParameter("@p8", System.Data.DbType.String, 5);
                commandScontiGrp.AddParameter("@p9", System.Data.DbType.Decimal);
            }
            return commandScontiGrp;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandProvv
    {
        get
        {
            if (commandProvv == null)
            {
                commandProvv = OneData.Data.CreateCommand();
                string sql = "SELECT Perc, Valore FROM Provv WHERE ";
                sql += "Az = ? AND ";
                // Two agent codes are accepted. With 'A01' and '' passed, a row for 'A01' sorts
                // before a row for '' because of the CodAge DESC ordering below.
                sql += "(CodAge = ? OR CodAge = ?) AND ";
                sql += "CodArt = ? AND ";
                sql += "AnaTipo = ? AND ";
                sql += "AnaCod = ? AND ";
                sql += "CodClsAna = ? AND ";
                sql += "CodClsArt = ? AND ";
                sql += "(DaData <= ? AND AData >= ?) ";
                // After the agent code, rows with a promo code sort first (descending), then the
                // most recent start date.
                sql += "ORDER BY CodAge DESC, CodPromo DESC, DaData DESC";
                // Rewrites the SQL through the engine-specific provider so the query returns at
                // most one row, the first under the ORDER BY. The limit syntax differs between
                // engines, which is why the wording is left to the provider.
                sql = BriraRa.Shared.DataProvider.AddClauseLimit(1, sql);
                commandProvv.CommandText = sql;
                commandProvv.AddParameter("@p1", System.Data.DbType.Int16);
                // @p2 and @p3 fill the two CodAge markers, and @p9 and @p10 fill the start and end
                // of the date range, in that order.
                commandProvv.AddParameter("@p2", System.Data.DbType.String, 5);
                commandProvv.AddParameter("@p3", System.Data.DbType.String, 5);
                commandProvv.AddParameter("@p4", System.Data.DbType.String, 20);
                commandProvv.AddParameter("@p5", System.Data.DbType.String, 1);
                commandProvv.AddParameter("@p6", System.Data.DbType.Int32);
                commandProvv.AddParameter("@p7", System.Data.DbType.String, 3);
                commandProvv.AddParameter("@p8", System.Data.DbType.String, 3);
                commandProvv.AddParameter("@p9", System.Data.DbType.DateTime);
                commandProvv.AddParameter("@p10", System.Data.DbType.DateTime);
            }
            return commandProvv;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandArticoli
    {
        get
        {
            if (commandArticoli == null)
            {
                commandArticoli = OneData.Data.CreateCommand();

                // Reads one article row by company and article code. The column list fixes the
                // order a reader gets by ordinal.
                string sql = "SELECT Az, Cod, Des, DesAna, CodUm, CodUmVen, CodUmAcq, CodUmPrzVen, CodUmPrzAcq, QtaConf, CodIva, CodClsSco, StaRec, Esaur, GesLotti, GesKit, GesMatr, CodGMerc, CodSGMerc, CodRagr1, QtaMinOrd, DepAli, Starec FROM Articoli";
                sql += " WHERE Az = ? AND Cod = ?";
                commandArticoli.CommandText = sql;
                commandArticoli.AddParameter("@p1", System.Data.DbType.Int16);
                commandArticoli.AddParameter("@p2", System.Data.DbType.String, 20);
            }

            return commandArticoli;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandProgrMag
    {
        get {
            if (commandProgrMag == null) {
                int decQta;
                string selectClause;

                // The decimal count is read only once, when the command is first built. For
                // example, decQta = 3 yields numeric(18,3) on SqlCE or round(x, 3) on other
                // engines.
                decQta = OptionGlobal.ReadDecQta();
                commandProgrMag = OneData.Data.CreateCommand();
                selectClause = "";

                // SqlCE gets CONVERT with COALESCE, and other engines get round with ifnull.
                // Either way a null progressive reads back as 0, rounded to decQta decimals.
                if (Shared.DataProvider.EngineType == BriraRa.Shared.DbEngine.SqlCE) {
                    selectClause = "CONVERT(numeric(18," + decQta.ToString() + "), COALESCE(p.Esis, 0)) AS Esis, " +
                                   "CONVERT(numeric(18," + decQta.ToString() + "), COALESCE(p.ArtEsisDisp, 0)) AS ArtEsisDisp, " +
                                   "CONVERT(numeric(18," + decQta.ToString() + "), COALESCE(p.TotOrdVen, 0)) AS TotOrdVen, " +
                                   "CONVERT(numeric(18," + decQta.ToString() + "), COALESCE(p.TotOrdAcq, 0)) AS TotOrdAcq";
                } else {
                    selectClause = "round(ifnull(p.Esis, 0), " + decQta.ToString() + ") AS Esis, " +
                                   "round(ifnull(p.ArtEsisDisp, 0), " + decQta.ToString() + ") AS ArtEsisDisp, " +
                                   "round(ifnull(p.TotOrdVen, 0), " + decQta.ToString() + ") AS TotOrdVen, " +
                                   "round(ifnull(p.TotOrdAcq, 0), " + decQta.ToString() + ") AS TotOrdAcq";
                }

                string sql = "SELECT " + selectClause + " FROM ProgrSta p ";
                // The company is written into the SQL as a literal through Conversions.ToSql. It
                // is taken from Shared.AZIENDA at build time, so this command keeps filtering on
                // that value afterwards.
                sql = sql + " WHERE p.Az = " + LorleTec.Core.Conversions.ToSql(BriraRa.Shared.AZIENDA);
                sql += " AND (p.CodMag = ?)";
                sql += " AND (p.CodArt = ?)";

                commandProgrMag.CommandText = sql;
                // @p1 is the warehouse code as Int32 and @p2 is the article code. They bind by the
                // order of the two ? markers.
                commandProgrMag.AddParameter("@p1", System.Data.DbType.Int32);
                commandProgrMag.AddParameter("@p2", System.Data.DbType.String, 20);
            }

            return commandProgrMag;
        }

    }

    /*----------------------------------------------*/

    public static DbCommand CommandProgrMagTmp {
        get {
            if (commandProgrMagTmp == null) {
                int decQta;
                string selectClause;

                decQta = OptionGlobal.ReadDecQta();
                commandProgrMagTmp = OneData.Data.CreateCommand();
                selectClause = "";

                // Uses the same engine switch and rounding as CommandProgrMag. The ProgrMagTmp
                // table returns only Esis and TotOrdVen.
                if (Shared.DataProvider.EngineType == BriraRa.Shared.DbEngine.SqlCE) {
                    selectClause = "CONVERT(numeric(18," + decQta.ToString() + "), COALESCE(p.Esis, 0)) AS Esis, " +
                                   "CONVERT(numeric(18," + decQta.ToString() + "), COALESCE(p.TotOrdVen, 0)) AS TotOrdVen";
                } else {
                    selectClause = "round(ifnull(p.Esis, 0), " + decQta.ToString() + ") AS Esis, " +
                                   "round(ifnull(p.TotOrdVen, 0), " + decQta.ToString() + ") AS TotOrdVen";
                }

                string sql = "SELECT " + selectClause + " FROM ProgrMagTmp p ";
                // Embeds the company as a literal once, the same way as CommandProgrMag.
                sql = sql + " WHERE p.Az = " + LorleTec.Core.Conversions.ToSql(BriraRa.Shared.AZIENDA);
                sql += " AND (p.CodMag = ?)";
                sql += " AND (p.CodArt = ?)";

                commandProgrMagTmp.CommandText = sql;
                commandProgrMagTmp.AddParameter("@p1", System.Data.DbType.Int32);
                commandProgrMagTmp.AddParameter("@p2", System.Data.DbType.String, 20);
            }

            return commandProgrMagTmp;
        }

    }

    /*----------------------------------------------*/

    public static DbCommand CommandProgrArt
    {
        get {
            if (commandProgrArt == null) {
                commandProgrArt = OneData.Data.CreateCommand();

                // Returns last cost, average cost and a date for one article. The company is fixed
                // in the SQL and only the article code is bound.
                string sql = "SELECT CostUlt, CostMed, OAPDataCons FROM ProgrArt p ";
                sql = sql + " WHERE p.Az = " + LorleTec.Core.Conversions.ToSql(BriraRa.Shared.AZIENDA);
                sql += " AND (p.CodArt = ?)";

                commandProgrArt.CommandText = sql;
                commandProgrArt.AddParameter("@p1", System.Data.DbType.String, 20);
            }

            return commandProgrArt;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandFilesRig
    {
        get
        {
            if (commandFilesRig == null)
            {
                commandFilesRig = OneData.Data.CreateCommand();

                string sql = "SELECT Url FROM FilesRig f ";
                // The company is embedded as a literal, and the file code, type and article code
                // bind positionally.
                sql = sql + " WHERE f.Az = " + LorleTec.Core.Conversions.ToSql(BriraRa.Shared.AZIENDA);
                sql += " AND f.Cod = ?";
                sql += " AND f.Tipo = ?";
                sql += " AND f.CodArt = ?";

                commandFilesRig.CommandText = sql;
                commandFilesRig.AddParameter("@p1", System.Data.DbType.String, 5);
                // Tipo is bound as a single byte, so the caller's value must fit in 0–255.
                commandFilesRig.AddParameter("@p2", System.Data.DbType.Byte); /* Tipo */
                commandFilesRig.AddParameter("@p3", System.Data.DbType.String, 20);
            }

            return commandFilesRig;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandBarcode
    {
        get
        {
            if (commandBarcode == null)
            {
                commandBarcode = OneData.Data.CreateCommand();

                // Resolves a barcode to its article code for one company.
                string sql = "SELECT CodArt FROM Barcode";
                sql += " WHERE Az = ? AND Code = ?";
                commandBarcode.CommandText = sql;
                commandBarcode.AddParameter("@p1", System.Data.DbType.Int16);
                commandBarcode.AddParameter("@p2", System.Data.DbType.String, 20);

            }

            return commandBarcode;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandArticoliUmList
    {
        get
        {
            if (commandArticoliUmList == null)
            {
                commandArticoliUmList = OneData.Data.CreateCommand();

                // Lists every unit row of an article with no unit-type filter. This differs from
                // CommandArticoliUm below.
                string sql = "SELECT CodUm FROM ArticoliUm ";
                sql += "WHERE Az = ? AND CodArt = ?";
                commandArticoliUmList.CommandText = sql;
                commandArticoliUmList.AddParameter("@p1", System.Data.DbType.Int16);
                commandArticoliUmList.AddParameter("@p2", System.Data.DbType.String, 20);
            }

            return commandArticoliUmList;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandArticoliUm
    {
        get
        {
            if (commandArticoliUm == null)
            {
                commandArticoliUm = OneData.Data.CreateCommand();

                // Named markers bind by name, as in CommandListini.
                string sql = "SELECT CodUm FROM ArticoliUm ";
                sql += "WHERE Az = @Az AND CodArt = @CodArt AND ";
                // coalesce(Tipo, 0) makes rows with a null Tipo match when @Tipo is 0.
                sql += "coalesce(Tipo, 0) = @Tipo";
                commandArticoliUm.CommandText = sql;
                commandArticoliUm.AddParameter("@Az", System.Data.DbType.Int16);
                commandArticoliUm.AddParameter("@CodArt", System.Data.DbType.String, 20);
                commandArticoliUm.AddParameter("@Tipo", System.Data.DbType.Byte);
            }

            return commandArticoliUm;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandArticoliUmConv
    {
        get
        {
            if (commandArticoliUmConv == null)
            {
                commandArticoliUmConv = OneData.Data.CreateCommand();

                // Returns the conversion factor stored for one specific unit of an article.
                string sql = "SELECT Conv FROM ArticoliUm";
                sql += " WHERE Az = ? AND CodArt = ? AND CodUm = ?";
                commandArticoliUmConv.CommandText = sql;
                commandArticoliUmConv.AddParameter("@p1", System.Data.DbType.Int16);
                commandArticoliUmConv.AddParameter("@p2", System.Data.DbType.String, 20);
                commandArticoliUmConv.AddParameter("@p3", System.Data.DbType.String, 3);
            }

            return commandArticoliUmConv;
        }

    }

    /*----------------------------------------------*/

    public static DbCommand CommandArticoliUmConvFromTipo
    {
        get
        {
            if (commandArticoliUmConvFromTipo == null)
            {
                commandArticoliUmConvFromTipo = OneData.Data.CreateCommand();

                // Compares Tipo directly without coalesce, so rows whose Tipo is null match no
                // value of @p3, unlike CommandArticoliUm.
                string sql = "SELECT CodUm, Conv FROM ArticoliUm WHERE Az = ? AND CodArt = ? AND Tipo = ?";
                commandArticoliUmConvFromTipo.CommandText = sql;
                commandArticoliUmConvFromTipo.AddParameter("@p1", System.Data.DbType.Int16);
                commandArticoliUmConvFromTipo.AddParameter("@p2", System.Data.DbType.String, 20);
                commandArticoliUmConvFromTipo.AddParameter("@p3", System.Data.DbType.Byte);

            }

            return commandArticoliUmConvFromTipo;
        }

    }

    /*----------------------------------------------*/

    public static DbCommand CommandArticoliRiass
    {
        get
        {
            if (commandArticoliRiass == null)
            {
                commandArticoliRiass = OneData.Data.CreateCommand();

                // All seven key fields are compared for equality. Rows with Escl set high come
                // first, then the highest AnaCodCes.
                string sql = "SELECT AnaCodCes, Tipo, Escl FROM ArticoliRiass WHERE ";
                sql += "Az = ? AND ";
                sql += "AnaCodGrp = ? AND ";
                sql += "AnaCod = ? AND ";
                sql += "CodDest = ? AND ";
                sql += "CodArt = ? AND ";
                sql += "CodGMerc = ? AND ";
                sql += "CodSGMerc = ? ";
                sql += "ORDER BY Escl DESC, AnaCodCes DESC";

                commandArticoliRiass.CommandText = sql;
                commandArticoliRiass.Parameters.Clear();
                // @p2 and @p3 are Int32 customer codes, and @p4 (10 characters) is the destination
                // code. All bind in the order of the ? markers.
                commandArticoliRiass.AddParameter("@p1", System.Data.DbType.Int16);
                commandArticoliRiass.AddParameter("@p2", System.Data.DbType.Int32);
                commandArticoliRiass.AddParameter("@p3", System.Data.DbType.Int32);
                commandArticoliRiass.AddParameter("@p4", System.Data.DbType.String, 10);
                commandArticoliRiass.AddParameter("@p5", System.Data.DbType.String, 20);
                commandArticoliRiass.AddParameter("@p6", System.Data.DbType.String, 5);
                commandArticoliRiass.AddParameter("@p7", System.Data.DbType.String, 5);
            }

            return commandArticoliRiass;
        }
    }

    /*----------------------------------------------*/

    public static DbCommand CommandAnagAbb
    {
        get
        {
            if (commandAnagAbb == null)
            {
                commandAnagAbb = OneData.Data.CreateCommand();

                // Looks up the row linking two customer codes. @p2 and @p3 fill AnaCod1 and
                // AnaCod2 in that order, so swapping the values changes which row matches.
                string sql = "SELECT TipoVend1, TipoVend2, CodList FROM AnagAbb WHERE ";
                sql += "Az = ? AND ";
                sql += "AnaCod1 = ? AND ";
                sql += "AnaCod2 = ?";

                commandAnagAbb.CommandText = sql;
                commandAnagAbb.Parameters.Clear();
                commandAnagAbb.AddParameter("@p1", System.Data.DbType.Int16);
                commandAnagAbb.AddParameter("@p2", System.Data.DbType.Int32);
                commandAnagAbb.AddParameter("@p3", System.Data.DbType.Int32);

            }

            return commandAnagAbb;
        }
    }

    /*----------------------------------------------*/
}
