/*
 * Handles the VAT codes of the current company: a zoom dialog to pick a code, the rate of a code,
 * and decoding a code into its description. All members are static and the constructor is private,
 * so the class is never instantiated. Zoom pops its form whether or not the dialog is confirmed,
 * and returns an empty string when it is not.
 */
using System.Data;
using System.Data.Common;
using BriraRa.Extensions;
using LorleTec.Core;

namespace BriraRa
{
    /// <summary>
    /// Codici IVA con la loro aliquota (TbIva).
    /// </summary>
    public class TbIva
    {
        #region > Costruttore

        private TbIva()
        {
        }

        #endregion

        #region > Metodi

        public static string Zoom()
        {
            ProfileGrid Profilo = ProfileGrid.SimpleTable("TbIva");

            string CmdSql = "SELECT " + Profilo.GetFieldListForSqlSelect() + " FROM TbIva" +
                    " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

            frmZoom form = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), Profilo, CmdSql);

            form.saveFunctionName = "TbIva";

            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DataRow dr = form.GetSelectedValue();
                Shared.fs.Pop();
                return Conversions.ToString(dr, "Cod");
            }
            else
            {
                Shared.fs.Pop();
                return string.Empty;
            }
        }

        /// <summary>
        /// Aliquota del codice IVA; 0 se il codice non esiste.
        /// </summary>
        public static decimal GetAliq(OneData data, string cod)
        {
            DbCommand cmd = data.CreateCommand();
            // Here the company and the code are passed as command parameters instead of being
            // concatenated into the SQL text. The code parameter is declared with size 5.
            cmd.CommandText = "SELECT Aliq FROM TbIva WHERE Az = @p1 AND Cod = @p2";
            cmd.AddParameter("@p1", DbType.Int16).Value = Shared.AZIENDA;
            cmd.AddParameter("@p2", DbType.String, 5).Value = cod;
            using (DbDataReader dr = data.ExecuteReader(cmd))
                return dr.Read() ? Conversions.ToDecimal(dr, "Aliq") : 0;
        }

        public static string Decodifica(OneData data, string cod)
        {
            if (string.IsNullOrEmpty(cod))
                return "<INESISTENTE>";
            return OneData.Decodifica(data, "TbIva", "Cod", cod);
        }
        public static string Decodifica(string cod)
        {
            return TbIva.Decodifica(OneData.Data, cod);
        }

        #endregion
    }
}
