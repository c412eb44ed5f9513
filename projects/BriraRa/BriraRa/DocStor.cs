/*
 * Shows a browse of DocStor document lines for the current company, joined to Anag for the party's
 * name. Zoom builds the query, describes the columns with a ProfileGrid and pushes frmZoomDocStor
 * with the filter arguments. It then shows the form modally and pops it. Nothing is returned to
 * the caller. The short overload forwards party and year with empty strings for destination,
 * article, document type and series.
 */
using System.Windows.Forms;

using LorleTec.Core;

using LorleTec.Core.Config;


namespace BriraRa
{
    public class DocStor
    {
        /// <summary>
        /// The SQL here filters only by company; anaTipo, anaCod, codDest, codArt, docTipo, docAnno
        /// and docSerie are only handed on to frmZoomDocStor. The dialog result is not read.
        /// </summary>
        public static void Zoom (string anaTipo, 
                                    int anaCod, 
                                    string codDest, 
                                    string codArt, 
                                    string docTipo, 
                                    short docAnno,
                                    string docSerie)
        {

            // Only Qta is rounded or cast to dec decimals; prices, discounts and totals come back
            // as stored.
            int dec = OptionGlobal.ReadDecQta();

            // DocStor.Tipo, StaRec, CodAge, CodDest and Sco1/Sco2 are qualified because Anag is
            // joined in.
            string sql2 = "DocStor.Tipo, Anno, Serie, Nr, Riga, DocStor.StaRec, AnaTipo, AnaCod, ";
                 sql2 += "Anag.RagSoc, Data, DocStor.CodAge, DocStor.CodDest, TesSco1, TesSco2, TesScoC, TotImp, TotIva, Totale,";

            if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
                sql2 += " CodArt, DesArt, CodUm, CONVERT(numeric(18," + dec.ToString() + "), Qta) AS Qta, TipoOmag, Prz, DocStor.Sco1, DocStor.Sco2, ";
            else
                sql2 += " CodArt, DesArt, CodUm, round(Qta, " + dec.ToString() + ") AS Qta, TipoOmag, Prz, DocStor.Sco1, DocStor.Sco2, ";
                                                                                            
            sql2 += " Sco3, Sco4, Sco5, Sco6, PrzNetto, Imp";
            
            string sql = "SELECT " + sql2 + " FROM DocStor";
            // The INNER JOIN drops document lines whose party has no Anag row with the same az,
            // tipo and cod.
            sql += " INNER JOIN Anag ON DocStor.Az = Anag.Az AND DocStor.AnaTipo = Anag.Tipo AND DocStor.AnaCod = Anag.Cod";

            //Aggiungiamo il filtro Azienda
            sql += " WHERE DocStor.Az = " + Conversions.ToSql(Shared.AZIENDA);

            // Grid profile "DocStor"; Visible fields become columns and SearchField ones can be
            // searched.
            ProfileGrid zf = new ProfileGrid("DocStor");          
            zf.AddField("Tipo", "Tipo", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Anno", "Anno", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Serie", "Serie", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Nr", "Nr", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Riga", "Riga", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Starec", "Stato rec.")
                .AddField("AnaTipo", "Tipo C/F")
                .AddField("AnaCod", "Cod C/F", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("RagSoc", "Ragione sociale", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Data", "Data", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("CodAge", "Agente", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("CodDest", "Destinaz.", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("TesSco1", "T. Sco% 1", ProfileGrid.FieldOptions.Visible)
                .AddField("TesSco2", "T. Sco% 2", ProfileGrid.FieldOptions.Visible)
                .AddField("TesScoC", "Sco% Comm.", ProfileGrid.FieldOptions.Visible)
                .AddField("TotImp", "Tot. Impon.", ProfileGrid.FieldOptions.Visible)
                .AddField("TotIva", "Tot. Iva")
                .AddField("Totale", "Totale")
                .AddField("CodArt", "Articolo", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("DesArt", "Descrizione", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("CodUm", "UM", ProfileGrid.FieldOptions.Visible)
                .AddField("Qta", "Q.tà", ProfileGrid.FieldOptions.Visible)
                .AddField("TipoOmag", "Tipo omag.")
                .AddField("Prz", "Prezzo lordo", ProfileGrid.FieldOptions.Visible)
                .AddField("Sco1", "Sco% 1", ProfileGrid.FieldOptions.Visible)
                .AddField("Sco2", "Sco% 2", ProfileGrid.FieldOptions.Visible)
                .AddField("Sco3", "Sco% 3", ProfileGrid.FieldOptions.Visible)
                .AddField("Sco4", "Sco% 4")
                .AddField("Sco5", "Sco% 5")
                .AddField("Sco6", "Sco% 6")
                .AddField("PrzNetto", "Prezzo")
                .AddField("Imp", "Imponibile", ProfileGrid.FieldOptions.Visible);

            // Searching starts on the article code while rows are ordered by document date.
            zf.DefaultSearchField = "CodArt";
            zf.SortField = "Data";
            zf.ShowData = false;
            zf.CheckBox = true;

            // Push, show modally and pop always run in this order; the form is popped however the
            // dialog closes.
            frmZoomDocStor zoom =(frmZoomDocStor) Shared.fs.PushForm(typeof(frmZoomDocStor), zf, sql, anaTipo, anaCod, codDest, codArt,docTipo, docAnno,docSerie );
            zoom.ShowDialog();
            Shared.fs.Pop();

        }

        /// <summary>
        /// Browses one party's documents for a year, with no destination, article, type or series
        /// filter.
        /// </summary>
        public static void Zoom(string anaTipo, int anaCod, short docAnno)
        {
            Zoom(anaTipo, anaCod,"","", "", docAnno ,"");
        }


    }
}
