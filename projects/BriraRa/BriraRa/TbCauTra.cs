/*
 * Lookup helpers for the TbCauTra table. Zoom opens a selection dialog over the current company's
 * rows and returns the chosen Cod; Decodifica turns a code into its description.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Data.Common;
using System.Windows.Forms;
using BriraRa;
using LorleTec.Core;

namespace BriraRa
{
    public class TbCauTra
    {
        private TbCauTra()
        { 
        }

        public static string Zoom()
        {
            ProfileGrid gridDesign = ProfileGrid.SimpleTable("TbCauTra");
            string sql = "SELECT " + gridDesign.GetFieldListForSqlSelect() + 
                " FROM TbCauTra WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

            frmZoom f = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), gridDesign, sql);
		    f.saveFunctionName = "TbCauTra";
            // The form is popped on both paths; cancelling returns String.Empty.
            if (f.ShowDialog() == DialogResult.OK)
            {
                DataRow row = (DataRow)f.GetSelectedValue();
                Shared.fs.Pop();
                return Conversions.ToString(row, "Cod");
            }
            Shared.fs.Pop();	
         
            return String.Empty;
        }

        public static string Decodifica(OneData data, string cod)
        {
            // A null or empty code gives "<INESISTENTE>" without a query. The one-argument
            // overload uses the shared OneData.Data.
            if (string.IsNullOrEmpty(cod))
            {
                return "<INESISTENTE>";
            }

            return OneData.Decodifica(data, "TBCAUTRA", "Cod", cod);
        }

        public static string Decodifica(string cod)
        {
            return Decodifica(OneData.Data, cod);
        }
    }
}
