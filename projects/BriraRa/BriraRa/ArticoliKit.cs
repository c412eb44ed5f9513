/*
 * Queries the kit rows for one parent article of the current company, ordered by CodExt.
 */
using System.Data;
using LorleTec.Core;

namespace BriraRa
{
    public class ArticoliKit
    {
        /// <summary>
        /// The private constructor blocks instances, since only static queries are exposed.
        /// </summary>
        private ArticoliKit() { }

        public static DataTable GetList(OneData data, string codArt)
        {
            string sql;

            sql = "select * " +
            "from Articolikit " +
            "where Az = " + Conversions.ToSql(Shared.AZIENDA);
            sql += " and CodPadre = " + Conversions.ToSql(codArt) + " order by CodExt";

            return data.Execute(sql);
        }
    }
}
