/*
 * Handles price-list codes from TbListini. Zoom shows the current company's lists and returns the
 * chosen Cod, or an empty string on cancel. Decodifica turns a code into its description through
 * OneData.Decodifica.
 */
using System.Windows.Forms;
using System.Data;
using LorleTec.Core;

namespace BriraRa
{
    public class TbListino
    {
        private TbListino()
        {

        }

        public static string Zoom()
        {
            ProfileGrid zf = ProfileGrid.SimpleTable("TbListini");
            string sql = "SELECT " + zf.GetFieldListForSqlSelect() + " FROM TbListini WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

            // saveFunctionName is set after PushForm and before ShowDialog.
            frmZoom zoom = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), zf, sql);
            zoom.saveFunctionName = "TbListino";
            if (zoom.ShowDialog() == DialogResult.OK)
            {
                DataRow docRow =  zoom.GetSelectedValue();
                Shared.fs.Pop();
                return Conversions.ToString(docRow, "Cod");
            }
            else
            {
                Shared.fs.Pop();
                return string.Empty;
            }
        }

        public static string Decodifica(OneData data, string cod)
        {
            // "" and "0" are treated as no list and short-circuit to "<INESISTENTE>" without a
            // query.
            if (cod == "" || cod == "0") return "<INESISTENTE>";
           
            return OneData.Decodifica(data, "TBLISTINI", "Cod", cod);
        }

        public static string Decodifica(string cod)
        {

            // Uses the shared OneData.Data connection.
            return Decodifica(OneData.Data, cod);
        }
    }
}
