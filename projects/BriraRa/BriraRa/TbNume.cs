/*
 * Holds one row of the TbNume table as public fields and loads it through a OneData handle. The
 * constructors that take a code, year and series read the row at once. Leggi stores the key in the
 * fields, then fetches the first matching row. When the code is empty or no row matches, Leggi
 * clears every field through Azzera and returns false. The static Zoom builds a query that joins
 * TbNume to TbDocTipo, shows it in a zoom form pushed on Shared.fs, and returns the chosen row as
 * a Documenti.KeyDoc or null, popping the form in either case.
 */
using System;
using System.Data;
using System.Windows.Forms;
using LorleTec.Core;
using BriraRa;

namespace BriraRa
{
    #region Classe del DATA LAYER (per la relativa tabella TbNume)
    public class TbNume
    {
        // Variabili di stato
        #region Variabili di stato

        public Int16 Az;
        public string Cod;
        public Int16 Anno;
        public string Serie;
        public Int32 Nr;
        public DateTime Data;
        public Byte Starec;
        public DateTime DataMod;
        public String UidMod; 

        #endregion

        /// <summary>
        /// Handle that Leggi uses for the lookup; the parameterless constructor supplies
        /// OneData.Data.
        /// </summary>
        private OneData data;

        // Costruttori
        public TbNume() : this(OneData.Data)
        {
        }

        // Riceve l'handle data come argomento
        public TbNume(OneData data) {
            this.data = data;
        }

        /// <summary>
        /// The bool from Leggi is discarded, so callers see a miss only through the reset fields,
        /// for example an empty Cod.
        /// </summary>
        public TbNume(string cod, Int16 anno, string serie) : this() {
            this.Leggi(cod, anno, serie);
        }

        public TbNume(OneData data, string cod, Int16 anno, string serie) : this(data) {
            this.Leggi(cod, anno, serie);
        }

        public static Documenti.KeyDoc Zoom(string tipodoc)
        {
            // Year 0 and a null series add no year or series filter in the full overload.
            return Zoom(tipodoc, 0, null);
        }
        
        public static Documenti.KeyDoc Zoom(string tipodoc, Int16 anno) {
            return Zoom(tipodoc, anno, null);
        }

        public static Documenti.KeyDoc Zoom(string tipodoc, Int16 anno, string serie)
        {
            string fld = "n.Cod, n.Anno, n.Serie, n.Nr, n.Data, n.Starec";
            string src = "SELECT " + fld + " FROM TbNume n";
            src += " LEFT JOIN TbDocTipo d on n.Az = d.Az AND n.cod = d.codnume";
            // Because the d.cod condition sits in WHERE, only numerators that have a TbDocTipo row
            // with cod equal to tipodoc are listed.
            src += " WHERE n.Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND d.cod = " + Conversions.ToSql(tipodoc);
            if (anno != 0) src += " AND n.Anno = " + Conversions.ToSql(anno);
            if (serie != null) src += " AND n.Serie = " + Conversions.ToSql(serie);

            // Starec is added without options, unlike the five fields before it.
            ProfileGrid pg = new ProfileGrid("TbNume");
            pg.AddField("Cod", "Numeratore", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
               .AddField("Anno", "Anno", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
               .AddField("Serie", "Serie", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
               .AddField("Nr", "Nr", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
               .AddField("Data", "Data", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
               .AddField("Starec", "Stato rec.");
            pg.DefaultSearchField = "n.Cod";
            pg.SortField = "n.Cod";

            // The form receives the grid profile and the query text as constructor arguments.
            frmZoom fz = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), new object[] { pg, src });
            fz.saveFunctionName = "TbNume";
            if (fz.ShowDialog() == DialogResult.OK)
            {
                DataRow numeSel = fz.GetSelectedValue();
                Shared.fs.Pop();
                // Tipo is filled from the Cod column, so the returned key holds the numerator code
                // rather than the document type.
                return new Documenti.KeyDoc()
                {
                    Tipo = Conversions.ToString(numeSel, "Cod"),
                    Anno = Conversions.ToShort(numeSel, "Anno"),
                    Serie = Conversions.ToString(numeSel, "Serie"),
                    Nr = Conversions.ToInt(numeSel, "Nr")
                };
            }
            // Pop is also needed on cancel, so every push is matched.
            Shared.fs.Pop();
            return null;
        }

        // STORE -------------------------------------------------------------------------
        
        public Boolean Leggi(String cod, Int16 anno, string serie) {
            // The key is written into the fields first because the parameterless Leggi reads it
            // from there.
            this.Cod = cod;
            this.Anno = anno;
            this.Serie = serie;
            return this.Leggi();
        }

        public Boolean Leggi() {
            // Nessuna chiave -> nessuna lettura: esce restituendo false
            if (this.Cod == "") {
                this.Azzera();
                return false;
            }
 
            try {

                using (DataTable Tabella = this.data.GetTbNume(this.Cod, this.Anno, this.Serie))
                {
                    // Nessun record -> nessuna lettura: esce restituendo false
                    if (Tabella.Rows.Count == 0)
                    {
                        this.Azzera();
                        return(false);
                    }
 
                    DataRow Riga = null;

                    // If several rows match, only the first is used.
                    Riga = Tabella.Rows[0];

                    Az       = Conversions.ToShort(Riga, "Az");
                    // The key fields are overwritten with the stored values, replacing what the
                    // caller passed.
                    Cod      = Conversions.ToString(Riga, "Cod");
                    Anno     = Conversions.ToShort(Riga, "Anno");
                    Serie    = Conversions.ToString(Riga, "Serie");
                    Nr       = Conversions.ToInt(Riga, "Nr");
                    Data     = Conversions.ToDate(Riga, "Data");
                    Starec   = Conversions.ToByte(Riga, "Starec");
                    DataMod  = Conversions.ToDate(Riga, "DataMod");
                    UidMod   = Conversions.ToString(Riga, "UidMod");

                 }

            }
            catch (Exception er)
            {
                throw er;
            }
            return(true);
        }

        private void Azzera()
        {
            Az = 0;
            Cod = String.Empty;
            Anno = 0;
            Serie = String.Empty;
            Nr = 0;
            Data = DateTime.MinValue;
            // Status resets to the Normale flag, not to zero like the other numeric fields.
            Starec = Shared.FlagStarec.Normale;
            DataMod = DateTime.MinValue;
            UidMod = String.Empty;
        }
    }
    #endregion

 }
