/*
 * Lets the user pick a TbPorto code from a zoom form and turns codes into descriptions. Zoom
 * builds its query from the table's grid profile and pushes the form with Shared.fs.PushForm. It
 * pops the form whether the user confirms or cancels, then returns the chosen Cod or an empty
 * string.
 */
using System.Data;
using LorleTec.Core;

namespace BriraRa
{
    public class TbPorto
    {
        #region > Costruttore

        private TbPorto()
        {
        }

        #endregion

        #region > Metodi

        public static string Zoom()
        {
            ProfileGrid Profilo = ProfileGrid.SimpleTable("TbPorto");

            string CmdSql = "SELECT " + Profilo.GetFieldListForSqlSelect() + " FROM TbPorto" +
                    " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

            frmZoom form = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), Profilo, CmdSql);

            form.saveFunctionName = "TbPorto";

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
        public static string Decodifica(OneData data, string cod)
        {
            // A null, empty or "0" code returns the <INESISTENTE> marker without querying.
            if (string.IsNullOrEmpty(cod) || cod == "0")
                return "<INESISTENTE>";
            return OneData.Decodifica(data, "TBPORTO", "Cod", cod);
        }
        /// <summary>
        /// Same lookup, run against OneData.Data.
        /// </summary>
        public static string Decodifica(string cod)
        {
            return TbPorto.Decodifica(OneData.Data, cod);
        }

        #endregion
    }
}
