/*
 * Static helpers around article lots. The lookup and existence checks return early on empty codes
 * and otherwise delegate to the given OneData. Zoom opens a selection dialog listing one article's
 * lots with their stock in one warehouse.
 */
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
    /// <summary>
    /// The private constructor leaves only the static members usable.
    /// </summary>
    public class ArticoliLotti
    {
        private ArticoliLotti()
        {
        }

        public static string GetCodLotto(OneData data, string codArt, string codAlt)
        {
            // Empty codes return empty text without a query. Null is not caught here and is passed
            // on to GetCodLottoFromCodAlt.
            if (codArt == "" || codAlt == "")
            {
                return "";
            }

            return data.GetCodLottoFromCodAlt(codArt, codAlt);
        }

        public static bool CheckIfExist(OneData data, string codArt, string cod)
        {
            // Same empty-code shortcut, giving false.
            if (codArt == "" || cod == "")
            {
                return false;
            }

            return data.CheckArticoliLotti(codArt, cod);
        }

        public static DataTable GetList(OneData data, string codArt)
        {
            return data.GetArticoliLotti(codArt);
        }

        public static string Zoom(int codMag, string codArt)
        {
            ProfileGrid gridDesign = new ProfileGrid("ArticoliLotti");
            gridDesign.AddField("Cod", "Lotto", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.Visible)
                .AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.Visible)
                .AddField("DataPrep", "Data Prep.", ProfileGrid.FieldOptions.Visible)
                .AddField("DataScad", "Data Scad.", ProfileGrid.FieldOptions.Visible)
                .AddField("CodAlt", "Cod. Alternativo", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.Visible)
                .AddField("Esis", "Esis");
            gridDesign.DefaultSearchField = "Cod";
            gridDesign.SortField = "Cod";
            gridDesign.ShowData = true;

            // The LEFT JOIN on ProgrLotti for warehouse codMag keeps lots that have no row in that
            // warehouse; their Esis is then null.
            string sql = "select Cod, Des, DataPrep, DataScad, CodAlt, Esis from ArticoliLotti a";
            sql += " left join ProgrLotti p on";
            sql += " a.az = p.az and";
            sql += " a.codart = p.codart and";
            sql += " a.cod = p.codlotto and";
            sql += " p.codmag = " + Conversions.ToSql(codMag);
            sql += " where a.az = " + Conversions.ToSql(Shared.AZIENDA);
            sql += " and a.codart = " + Conversions.ToSql(codArt);

            // The pushed form is popped on both paths before returning. OK returns the chosen
            // lot's Cod; any other result returns empty text.
            frmZoom f = ((frmZoom)(Shared.fs.PushForm(typeof(frmZoom), gridDesign, sql)));
            f.saveFunctionName = "ArticoliLotti";
            if (f.ShowDialog() == DialogResult.OK)
            {
                DataRow currentDr = ((DataRow)(f.GetSelectedValue()));
                Shared.fs.Pop();
                return Conversions.ToString(currentDr, "Cod");
            }
            else
            {
                Shared.fs.Pop();
                return "";
            }
        }
    }
}
