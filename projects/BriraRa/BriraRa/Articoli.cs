/*
 * Builds article selection dialogs and a lazily loaded article record. ArticoliFreq.Zoom and
 * Articoli.Zoom each build a SQL select whose quantity columns are rounded to the configured
 * decimals, using CONVERT/COALESCE when the engine is SqlCE and round/ifnull otherwise. Each then
 * describes the grid columns in a ProfileGrid, shows a modal zoom form, and returns the chosen
 * rows, or null if the user cancels. An Articoli instance loads its master fields in Leggi through
 * a cached parameterized command. Stock, cost and image-name values are fetched on first property
 * access and cached behind per-group flags, which Leggi and MagazEsi clear.
 */
using System;
using System.Data;
using LorleTec.Core;

namespace BriraRa
{

    public class ArticoliFreq
    {

        /// <summary>
        /// Ritorna le righe degli articoli scelti dallo zoom.
        /// </summary>
        public static System.Data.DataRow[] Zoom(string anaTipo, int anaCod, string codDest, int codmag)
        {
            // The number of quantity decimals read here is inserted into every numeric column.
            // With 3 it produces "CONVERT(numeric(18,3), ...)" on SqlCE, or "round(..., 3)" on
            // other engines.
            int dec = LorleTec.Core.Config.OptionGlobal.ReadDecQta();
            string decodes = "";
            if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
            {
                // The two branches yield the same column names and order, so the grid profile
                // below fits either engine; only the casting and null-handling functions differ.
                decodes = "'' AS Sel, ArticoliFreq.CodArt as Cod, Articoli.Des, Articoli.DesAna, Articoli.CodUm, Articoli.Ubic1, Articoli.Ubic2, Articoli.Ubic3, CONVERT(numeric(18," + dec.ToString() + "), ArticoliFreq.Qta) AS Qta, CONVERT(numeric(18," + dec.ToString() + "), Articoli.QtaConf) AS QtaConf,";
                // Sco1 to Sco3 are zero-valued columns with no source in the tables; the grid
                // marks them Input so the user can type a value per row.
                decodes += " CONVERT(numeric(8,0), 0) AS Sco1, CONVERT(numeric(8,0), 0) AS Sco2, CONVERT(numeric(8,0), 0) AS Sco3, Articoli.CodIva,";
                decodes += " Articoli.CodGMerc, Articoli.CodSGMerc, Articoli.CodRagr1, Articoli.CodClsSco, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0)) AS EsisTot, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.ArtEsisDisp, 0) + COALESCE(t.Esis, 0)) AS ArtEsisDisp, ";
                // DispTot = p.ArtEsisDisp + t.Esis + p.TotOrdAcq - (p.TotOrdVen + t.TotOrdVen).
                // For example 10 + 2 + 5 - (4 + 1) = 12. A missing joined row counts as 0.
                decodes += "CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.ArtEsisDisp, 0) + COALESCE(t.Esis, 0) + COALESCE(p.TotOrdAcq, 0) - (COALESCE(p.TotOrdVen, 0) + COALESCE(t.TotOrdVen, 0))) AS DispTot, Articoli.Esaur, ArticoliFreq.Starec,  Articoli.DesEcr";
            }
            else
            {
                decodes = "'' AS Sel, ArticoliFreq.CodArt as Cod, Articoli.Des, Articoli.DesAna, Articoli.CodUm, Articoli.Ubic1, Articoli.Ubic2, Articoli.Ubic3, round(ArticoliFreq.Qta, " + dec.ToString() + ") AS Qta, round(Articoli.QtaConf, " + dec.ToString() + ") AS QtaConf,";
                decodes += " CAST(0 AS Float) AS Sco1, CAST(0 AS Float) AS Sco2, CAST(0 AS Float)AS Sco3, Articoli.CodIva,";
                decodes += " Articoli.CodGMerc, Articoli.CodSGMerc, Articoli.CodRagr1, Articoli.CodClsSco, round(ifnull(p.Esis, 0) + ifnull(t.Esis, 0), " + dec.ToString() + ") AS EsisTot, round(ifnull(p.ArtEsisDisp, 0) + ifnull(t.Esis, 0), " + dec.ToString() + ") AS ArtEsisDisp, ";
                decodes += "round(ifnull(p.ArtEsisDisp, 0) + ifnull(t.Esis, 0) + ifnull(p.TotOrdAcq, 0) - (ifnull(p.TotOrdVen, 0) + ifnull(t.TotOrdVen, 0)), " + dec.ToString() + ") AS DispTot, Articoli.Esaur, ArticoliFreq.Starec,  Articoli.DesEcr";
            }
            string sel = "SELECT " + decodes + " FROM ArticoliFreq";
            // The inner join keeps only frequency rows whose article exists for the same Az. The
            // stock joins below are left joins, so articles with no ProgrSta or ProgrMagTmp row
            // for codmag still appear.
            sel += " INNER JOIN Articoli ON ArticoliFreq.Az = Articoli.Az AND ArticoliFreq.CodArt = Articoli.Cod";
            // The warehouse filter sits in the ON clause and not in WHERE, so an unmatched row
            // leaves the left join as nulls rather than dropping the article.
            sel += " LEFT JOIN ProgrSta p ON ArticoliFreq.Az = p.Az AND ArticoliFreq.CodArt = p.CodArt AND p.CodMag = " + LorleTec.Core.Conversions.ToSql(codmag);
            sel += " LEFT JOIN ProgrMagTmp t ON ArticoliFreq.Az = t.Az AND ArticoliFreq.CodArt = t.CodArt AND t.CodMag = " + LorleTec.Core.Conversions.ToSql(codmag);
            // Only rows whose Az equals Shared.AZIENDA are listed.
            sel += " WHERE ArticoliFreq.Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
            ProfileGrid pg = new ProfileGrid("ArticoliFreq");
            // Field names must match the aliases in decodes. Qta gets FieldOptions.All, the Sco
            // fields Input, and Cod is both visible and the search field.
            pg.AddField("Sel", "Sel", ProfileGrid.FieldOptions.Visible).AddField("Cod", "Codice", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField).AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Visible).AddField("DesAna", "Des. analitica").AddField("CodUm", "UM", ProfileGrid.FieldOptions.Visible).AddField("Ubic1", "Ubicaz. 1").AddField("Ubic2", "Ubicaz. 2").AddField("Ubic3", "Ubicaz. 3").AddField("Qta", "Q.tà", ProfileGrid.FieldOptions.All).AddField("QtaConf", "Q.tà conf.", ProfileGrid.FieldOptions.Visible).AddField("Sco1", "Sco% 1", ProfileGrid.FieldOptions.Input).AddField("Sco2", "Sco% 2", ProfileGrid.FieldOptions.Input).AddField("Sco3", "Sco% 3", ProfileGrid.FieldOptions.Input).AddField("CodIva", "Iva").AddField("CodGMerc", "Gruppo merc.").AddField("CodSGMerc", "Sottog. merc.").AddField("CodRagr1", "Reggr. 1").AddField("CodClsSco", "Classe sco").AddField("EsisTot", "Esis mag.", ProfileGrid.FieldOptions.Visible).AddField("ArtEsisDisp", "Esis tot.").AddField("DispTot", "Disp. Tot.").AddField("Esaur", "Esaur.", ProfileGrid.FieldOptions.Visible).AddField("DesEcr", "Des. ECR").AddField("Starec", "Stato rec.");
            pg.DefaultSearchField = "Cod";
            pg.SortField = "Cod";
            // ShowData is off and CheckBox is on, so the grid does not show data at once and rows
            // are chosen with check boxes.
            pg.ShowData = false;
            pg.CheckBox = true;
            // The form is pushed before showing and Pop is called on both the OK and cancel paths,
            // so each push is matched by exactly one pop.
            frmZoomArtFreq form = (frmZoomArtFreq)Shared.fs.PushForm(typeof(frmZoomArtFreq), pg, sel, anaTipo, anaCod, codDest);
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The selected rows are read before Pop is called.
                System.Data.DataRow[] dr = form.ReturnValue;
                Shared.fs.Pop();
                return dr;
            }
            Shared.fs.Pop();
            return null;
        }

    }

    /// <summary>
    /// Holds one article's master data, loaded by Leggi. Stock, cost and image values are computed
    /// lazily per instance and cached until Leggi or a warehouse change invalidates them.
    /// </summary>
    public class Articoli
    {

        public short Az;
        public string Cod;
        public string Des;
        public string DesAna;
        public string CodUm;
        public string CodUmVen;
        public string CodUmAcq;
        public string CodUmPrzVen;
        public string CodUmPrzAcq;
        public decimal QtaConf;
        public decimal QtaMinOrd;
        public string CodIva;
        public string CodGMerc;
        public string CodSGMerc;
        public string CodRagr1;
        public string CodClsSco;
        public string DepAli;
        public byte StaRec;
        public bool Esaur;
        public bool GesLotti;
        public byte GesKit;
        public byte GesMatr;
        public byte Starec;

        /// <summary>
        /// Cached image file name, filled by ReadFilesRig on first NomeImmagine access.
        /// </summary>
        private string nomeImmagine = "";

        /// <summary>
        /// Set only when Leggi found a row for the requested code.
        /// </summary>
        private bool exist;
        /// <summary>
        /// Three cache flags, one per lazily read group: stock (ReadEsisMag), progressives
        /// (ReadProgArt) and file name (ReadFilesRig). A false flag makes the next matching
        /// property read query again.
        /// </summary>
        private bool esisDataUpdated;
        private bool progrArtUpdated;
        private bool filesRigUpdated;
        private decimal esis;
        private decimal artEsisDisp;
        private decimal artQtaOA;
        private decimal artQtaOV;
        private decimal costUlt;
        private decimal costMed;
        private DateTime dataArrMerc = Shared.MIN_DATA;
        /// <summary>
        /// The warehouse for stock reads starts at Shared.Magaz.Cod when the instance is created; a
        /// later change of that shared value does not reach this instance.
        /// </summary>
        private int magazEsi = Shared.Magaz.Cod;
        /// <summary>
        /// Source for every lookup of this instance; the parameterless constructor uses
        /// OneData.Data.
        /// </summary>
        private OneData data;

        public static string GetCodArt(OneData data, string barcode)
        {
            // An empty barcode returns "" without querying.
            if (barcode == "") return "";
            string codart = data.GetCodArtFromBarcode(barcode);
            // If no article is mapped to the barcode, the barcode itself is returned as the code.
            // For example an unmapped "ABC" returns "ABC".
            if (codart == null || codart == "") codart = barcode;
            return codart;
        }

        public static string GetCodArt(string barcode)
        {
            return GetCodArt(OneData.Data, barcode);
        }

        public Articoli() : this(OneData.Data) { }

        public Articoli(OneData data)
        {
            this.data = data;
            // Azzera leaves the public fields empty and zero, so a new instance reads as "not
            // found" until Leggi succeeds.
            Azzera();
        }

        public Articoli(OneData data, string cod)
            : this(data)
        {
            // Leggi's result is discarded here; check Exist after construction.
            Leggi(cod);
        }

        public static DataRow[] Zoom(string anatipo, int anacod, int codmag)
        {
            int dec = LorleTec.Core.Config.OptionGlobal.ReadDecQta();
            string decodes = "";
            // Same dual-engine column set as ArticoliFreq.Zoom. Here Qta is a constant 0, since
            // there is no frequency table to supply a quantity.
            if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
                decodes = "'' AS Sel, Cod, Des, DesAna, CodUm, CodUmVen, CodUmPrzVen, Ubic1, Ubic2, Ubic3, CONVERT(numeric(18," + dec.ToString() + "), 0) AS Qta, CONVERT(numeric(18," + dec.ToString() + "), QtaConf) AS QtaConf, CONVERT(numeric(18," + dec.ToString() + "), QtaMinOrd) AS QtaMinOrd, CodIva, CodGMerc, CodSGMerc, CodRagr1, CodClsSco, DepAli, Esaur, GesLotti, GesKit, GesMatr, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0)) AS EsisTot, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.ArtEsisDisp, 0) + COALESCE(t.Esis, 0)) AS ArtEsisDisp, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.ArtEsisDisp, 0) + COALESCE(t.Esis, 0) + COALESCE(p.TotOrdAcq, 0) - (COALESCE(p.TotOrdVen, 0) + COALESCE(t.TotOrdVen, 0))) AS DispTot, a.Starec, a.DesEcr";
            else
                decodes = "'' AS Sel, Cod, Des, DesAna, CodUm, CodUmVen, CodUmPrzVen, Ubic1, Ubic2, Ubic3, round(0, " + dec.ToString() + ") AS Qta, round(ifnull(QtaConf, 0), " + dec.ToString() + ") AS QtaConf, round(ifnull(QtaMinOrd, 0), " + dec.ToString() + ") AS QtaMinOrd, CodIva, CodGMerc, CodSGMerc, CodRagr1, CodClsSco, DepAli, Esaur, GesLotti, GesKit, GesMatr, round(ifnull(p.Esis, 0) + ifnull(t.Esis, 0), " + dec.ToString() + ") AS EsisTot, round(ifnull(p.ArtEsisDisp, 0) + ifnull(t.Esis, 0), " + dec.ToString() + ") AS ArtEsisDisp, round(ifnull(p.ArtEsisDisp, 0) + ifnull(t.Esis, 0) + ifnull(p.TotOrdAcq, 0) - (ifnull(p.TotOrdVen, 0) + ifnull(t.TotOrdVen, 0)), " + dec.ToString() + ") AS DispTot, a.Starec, a.DesEcr";
            // Only Articoli is the base table, so every article of the company is listed, with
            // stock columns 0 where no warehouse row exists.
            string sel = "SELECT " + decodes + " FROM Articoli a";
            sel += " LEFT JOIN ProgrSta p ON a.Az = p.Az AND a.Cod = p.CodArt AND p.CodMag = " + LorleTec.Core.Conversions.ToSql(codmag);
            sel += " LEFT JOIN ProgrMagTmp t ON a.Az = t.Az AND a.Cod = t.CodArt AND t.CodMag = " + LorleTec.Core.Conversions.ToSql(codmag);
            sel += " WHERE a.Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
            ProfileGrid pg = new ProfileGrid("Articoli");
            pg.AddField("Sel", "Sel", ProfileGrid.FieldOptions.Visible).AddField("Cod", "Codice", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField).AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Visible).AddField("DesAna", "Des. analitica").AddField("CodUm", "UM", ProfileGrid.FieldOptions.Visible).AddField("CodUmVen", "UM Ven.", ProfileGrid.FieldOptions.Visible).AddField("CodUmPrzVen", "UM Prz.Ven.", ProfileGrid.FieldOptions.Visible).AddField("Ubic1", "Ubicaz. 1").AddField("Ubic2", "Ubicaz. 2").AddField("Ubic3", "Ubicaz. 3").AddField("Qta", "Q.tà", ProfileGrid.FieldOptions.All).AddField("QtaConf", "Q.tà conf.", ProfileGrid.FieldOptions.Visible).AddField("QtaMinOrd", "Q.tà min. ord.", ProfileGrid.FieldOptions.Visible).AddField("CodIva", "Iva").AddField("CodGMerc", "Gruppo merc.").AddField("CodSGMerc", "Sottog. merc.").AddField("CodRagr1", "Reggr. 1").AddField("CodClsSco", "Classe sco").AddField("DepAli", "Dep. alim.").AddField("Esaur", "Esaur.", ProfileGrid.FieldOptions.Visible).AddField("GesLotti", "Lotti").AddField("GesKit", "Kit").AddField("GesMatr", "Matr.").AddField("EsisTot", "Esis mag.", ProfileGrid.FieldOptions.Visible).AddField("ArtEsisDisp", "Esis tot.").AddField("DispTot", "Disp. Tot.").AddField("DesEcr", "Des. ECR").AddField("Starec", "Stato rec.");
            pg.DefaultSearchField = "Cod";
            pg.SortField = "Cod";
            pg.ShowData = false;
            pg.CheckBox = true;
            // Unlike ArticoliFreq.Zoom, no destination code is passed, and the rows come from
            // ReturnValues.
            frmZoomArt form = (frmZoomArt)Shared.fs.PushForm(typeof(frmZoomArt), pg, sel, anatipo, anacod);
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Data.DataRow[] dr = form.ReturnValues;
                Shared.fs.Pop();
                return dr;
            }
            Shared.fs.Pop();
            return null;
        }

        public static string Decodifica(OneData data, string cod)
        {
            // An empty code returns the literal "<INESISTENTE>" without a query; any other code is
            // looked up in column Cod of table ARTICOLI.
            if (cod == "") return "<INESISTENTE>";
            return OneData.Decodifica(data, "ARTICOLI", "Cod", cod);
        }

        public static string Decodifica(string cod)
        {
            return Decodifica(OneData.Data, cod);
        }

        /// <summary>
        /// Returns true when a row exists for Shared.AZIENDA and cod, and fills the public fields.
        /// Otherwise it clears them and returns false.
        /// </summary>
        public bool Leggi(string cod)
        {
            // All cache flags are cleared first, so stock, cost and image values cached for a
            // previous article are read again for the new one.
            exist = false;
            esisDataUpdated = false;
            progrArtUpdated = false;
            filesRigUpdated = false;
            // Null or empty codes skip the query and leave the instance cleared, with Exist false.
            if (String.IsNullOrEmpty(cod))
            {
                Azzera();
                return exist;
            }
            try
            {
                // The command comes from CommandCache and is shared, so its @p1 and @p2 values are
                // overwritten on every call.
                System.Data.Common.DbCommand cmd = CommandCache.CommandArticoli;
                cmd.Parameters["@p1"].Value = Shared.AZIENDA;
                cmd.Parameters["@p2"].Value = cod;
                try
                {
                    // Only the first row is read; the reader is disposed when the using block
                    // ends.
                    using (System.Data.Common.DbDataReader r = data.ExecuteReader(cmd))
                        if (r.Read())
                        {
                            Az = Conversions.ToShort(r, "Az");
                            Cod = Conversions.ToString(r, "Cod");
                            Des = Conversions.ToString(r, "Des");
                            DesAna = Conversions.ToString(r, "DesAna");
                            CodUm = Conversions.ToString(r, "CodUm");
                            CodUmVen = Conversions.ToString(r, "CodUmVen");
                            CodUmAcq = Conversions.ToString(r, "CodUmAcq");
                            CodUmPrzVen = Conversions.ToString(r, "CodUmPrzVen");
                            CodUmPrzAcq = Conversions.ToString(r, "CodUmPrzAcq");
                            QtaConf = Conversions.ToDecimal(r, "QtaConf");
                            QtaMinOrd = Conversions.ToDecimal(r, "QtaMinOrd");
                            CodIva = Conversions.ToString(r, "CodIva");
                            CodGMerc = Conversions.ToString(r, "CodGMerc");
                            CodSGMerc = Conversions.ToString(r, "CodSGMerc");
                            CodRagr1 = Conversions.ToString(r, "CodRagr1");
                            CodClsSco = Conversions.ToString(r, "CodClsSco");
                            DepAli = Conversions.ToString(r, "DepAli");
                            StaRec = Conversions.ToByte(r, "StaRec");
                            Esaur = Conversions.ToBool(r, "Esaur");
                            GesLotti = Conversions.ToBool(r, "GesLotti");
                            GesKit = Conversions.ToByte(r, "GesKit");
                            GesMatr = Conversions.ToByte(r, "GesMatr");
                            Starec = Conversions.ToByte(r, "Starec");
                            exist = true;
                        }
                        else Azzera();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return exist;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Resets the public fields to empty, zero or false and sets Starec to
        /// Shared.FlagStarec.Normale. It does not touch the cache flags or the cached private
        /// values.
        /// </summary>
        private void Azzera()
        {
            Az = 0;
            Cod = string.Empty;
            Des = string.Empty;
            DesAna = string.Empty;
            CodUm = string.Empty;
            CodUmVen = string.Empty;
            CodUmAcq = string.Empty;
            CodUmPrzVen = string.Empty;
            CodUmPrzAcq = string.Empty;
            QtaConf = 0;
            QtaMinOrd = 0;
            CodIva = string.Empty;
            CodGMerc = string.Empty;
            CodSGMerc = string.Empty;
            CodRagr1 = string.Empty;
            CodClsSco = string.Empty;
            DepAli = string.Empty;
            Esaur = false;
            GesLotti = false;
            GesKit = 0;
            GesMatr = 0;
            Starec = Shared.FlagStarec.Normale;
        }

        public int MagazEsi
        {
            get
            {
                return magazEsi;
            }
            set
            {
                // Assigning the same warehouse keeps the cached stock. A different one clears only
                // the stock flag, so the next Esis-type read queries the new warehouse.
                if (magazEsi != value)
                {
                    magazEsi = value;
                    esisDataUpdated = false;
                }
            }
        }

        public decimal Esis
        {
            get
            {
                if (!esisDataUpdated) ReadEsisMag();
                return esis;
            }
        }

        public decimal ArtEsisDisp
        {
            get
            {
                if (!esisDataUpdated) ReadEsisMag();
                return artEsisDisp;
            }
        }

        /// <summary>
        /// Availability = artEsisDisp + artQtaOA - artQtaOV. For example 10 + 5 - 4 = 11.
        /// </summary>
        public decimal Disponibilita
        {
            get
            {
                if (!esisDataUpdated) ReadEsisMag();
                return artEsisDisp + artQtaOA - artQtaOV;
            }
        }

        /// <summary>
        /// Leaves out the OA quantity: with the same numbers, 10 - 4 = 6.
        /// </summary>
        public decimal DispEffettiva
        {
            get
            {
                if (!esisDataUpdated) ReadEsisMag();
                return artEsisDisp - artQtaOV;
            }
        }

        /// <summary>
        /// This group and CostMed and CostUlt share one ReadProgArt call and do not depend on
        /// MagazEsi.
        /// </summary>
        public DateTime DataArrMerce
        {
            get
            {
                if (!progrArtUpdated) ReadProgArt();
                return dataArrMerc;
            }
        }

        public decimal CostMed
        {
            get
            {
                if (!progrArtUpdated) ReadProgArt();
                return costMed;
            }
        }

        public decimal CostUlt
        {
            get
            {
                if (!progrArtUpdated) ReadProgArt();
                return costUlt;
            }
        }

        public string NomeImmagine
        {
            get
            {
                // Always reads with an empty files code and type 0.
                if (!filesRigUpdated) ReadFilesRig("", 0);
                return nomeImmagine;
            }
        }

        public bool Exist
        {
            get
            {
                return exist;
            }
        }

        private void ReadEsisMag()
        {
            try
            {
                // With no code, or with warehouse 0, all four stock values are zeroed without a
                // query.
                if (Cod != null && Cod != "" && magazEsi != 0)
                    data.GetEsisMag(magazEsi, Cod, out esis, out artEsisDisp, out artQtaOA, out artQtaOV);
                else
                {
                    esis = 0;
                    artEsisDisp = 0;
                    artQtaOV = 0;
                    artQtaOA = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The flag is set only after a successful read, so if the read throws, the next access
            // tries again.
            esisDataUpdated = true;
        }

        private void ReadProgArt()
        {
            try
            {
                // With no code, the costs become 0 and the arrival date Shared.MIN_DATA, without a
                // query.
                if (Cod != null && Cod != "")
                    data.GetProgArt(Cod, out costUlt, out costMed, out dataArrMerc);
                else
                {
                    costMed = 0;
                    costUlt = 0;
                    dataArrMerc = Shared.MIN_DATA;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Set after success only, as in ReadEsisMag.
            progrArtUpdated = true;
        }

        private void ReadFilesRig(string codFiles, byte tipo)
        {
            try
            {
                // With no code the name becomes empty; otherwise GetNomeFile supplies it through
                // the out parameter.
                if (Cod != null && Cod != "")
                    data.GetNomeFile(Cod, codFiles, tipo, out nomeImmagine);
                else
                    nomeImmagine = "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            filesRigUpdated = true;
        }

        /// <summary>
        /// Declared values run 0, 1 and 2 in order; no code here converts GesMatr to this enum.
        /// </summary>
        public enum GestioneMatricole : int
        {
            Nessuna,
            Normale,
            Semplificata
        }

        /// <summary>
        /// Declared values run 0, 1 and 2 in order, like GestioneMatricole.
        /// </summary>
        public enum TipoKit : int
        {
            Nessuno,
            Analitico,
            Sintetico
        }


    }
}
