/*
 * Models one document row: it holds the item, its quantities, price, six discounts, commission and
 * warehouse codes, and each setter recomputes the values that depend on it. Setting CodArt reads
 * the item and validates it. Unless the item is blocked, it then fills in unit, stock unit, VAT
 * and a default quantity. Setting Qta or QtaMag converts between document, stock and customer
 * units, reloads price, discounts and commission from the price lists, and recomputes taxable
 * amount and commission total. Between BeginInit and EndInit most setters only store values, so a
 * saved row can be loaded without lookups or events. Global options are read once into static
 * fields that every instance shares.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Windows.Forms;


using LorleTec;

namespace BriraRa
{
    //------------------------------------------------------------------
    // Classe per la gestione delle righe di un documento
    //------------------------------------------------------------------
    public class RigaDoc
    {
        /// <summary>
        /// Handlers receive a column name from FieldsMetadata and its new value; in this class it
        /// is raised only for "DesArt", after CodArt reads an item or fails to find one.
        /// </summary>
        public delegate void OnFieldChanged(string name, object value);
        public delegate void OnUserMessage(string message);
        /// <summary>
        /// Raised by the Imp and ImpAcq setters, only when the amount really changes and the row is
        /// not in init mode.
        /// </summary>
        public delegate void OnRowImpChanged();
        /// <summary>
        /// Raised after item data is propagated, after prices are reloaded, and after a causal or
        /// counter-causal change, so the grid can refresh derived columns.
        /// </summary>
        public delegate void OnRowValueChanged();

        // Evento utilizzato per la validazione dei valori e il visualizzare messaggi per l'utente
        public event OnUserMessage UserMessage;

        // Eventi per la gestione dei valori dei campi per la GridMaster
        public event OnFieldChanged FieldChanged;
        public event OnRowValueChanged RowValueChanged;

        // Eventi per la gestione degli importi per la collezione
        public event OnRowImpChanged RowImpChanged;

        #region Costanti e strutture

        /// <summary>
        /// Stored as a byte in tipoomag. PropPrezzoSconti reads discounts and commissions only for
        /// Normale and ScontoMerceNC. With any other value the row keeps the list price, but its
        /// discounts and commissions stay at zero.
        /// </summary>
        public enum FlagTipoOmag : int
        {
            Normale = 0,
            OmaggioImp = 1,
            ScontoMerce = 2,
            ScontoMerceNC = 3,
            OmaggioImpIva = 4,
        }

        /// <summary>
        /// Flat list of pairs: each even index holds a column name and the next odd index holds its
        /// display label. FieldNames reads only the even entries, so the array must keep an even
        /// length and its pairs in step.
        /// </summary>
        public static readonly string[] FieldsMetadata = new string[]
		{
			"Az",			"Azienda",
			"Tipo",			"Tipo",
			"Anno",			"Anno",
			"Serie",		"Serie",
			"Nr",			"Nr",
			"Riga",			"Nr. riga",
			"DocTipo",		"Tipo doc.",
			"Guid",			"Guid",
			"Starec",		"Stato rec.",
			"DataIns",		"Data inserimento",
			"DataMod",		"Data ult. modifica",
			"UidIns",		"Utente inserimento",
			"UidMod",		"Utente uld. modifica",
			"CodArt",		"Articolo",
			"DesArt",		"Descrizione",
			"DesAna",		"Des. analitica",
			"CodUm",		"UM",
			"Qta",			"Q.tà",
			"CodUmMag",		"UM Magaz.",
			"QtaMag",		"Q.tà Magaz.",
            "TipoOmag",     "Tipo omag.",
			"CodUmAnag",	"UM Anag.",
			"QtaAnag",		"Q.tà Anag.",
			"Prz",			"Prezzo",
			"Sco1",			"Sco% 1",
			"Sco2",			"Sco% 2",
			"Sco3",			"Sco% 3",
			"Sco4",			"Sco% 4",
			"Sco5",			"Sco% 5",
			"Sco6",			"Sco% 6",
			"PrzNetto",		"Prezzo Netto",
			"PrzList",		"Prezzo listino",
			"Imp",			"Imponibile",
			"ImpAcq",		"Imp. acq.",
			"Prov1",		"Prov% 1",
			"ProvVal1",		"Prov. val. 1",
			"TotProv1",		"Tot. prov. 1",
			"CodIva",		"IVA",
			"CodGCons",		"Cod. grp. cons.",
			"DataCons",		"Data cons.",
			"CodCau",		"Causale",
			"CodMag",		"Magaz.",
			"CodCauContr",	"Caus. controp.",
			"CodMagContr",	"Magaz. controp.",
			"Note",			"Note",
			"SyncUid",		"Sync UID",
			"AnaCodGrp",	"Gruppo",
			"AnaCodCes",	"Cessionario",
			"TipoVend",		"Tipo vend.",
			"GesMatr",		"Ges. Matricole",
            "CodList",		"Listino",
            "PrzNettoStd",  "Prezzo netto orig.",
            "DepAli",       "Dep. alimenti",
            "QtaOmag",      "Q.tà omag",
			"PercQtaOmag",  "Q.tà omag%"
		};

        /// <summary>
        /// Column names, taken from the even positions of FieldsMetadata, that the grid shows when
        /// no other layout is given.
        /// </summary>
        public static readonly string[] DefaultVisibleFields = new string[]
		{
			"CodArt",
			"DesArt",
			"CodUm",
			"Qta",
			"QtaMag",
			"Prz",
			"Sco1",
			"Sco2",
			"Sco3",
			"PrzNetto",
			"Imp",
			"Prov1",
			"ProvVal1",
			"TotProv1",
			"CodIva",
            "TipoOmag",
            "DataCons"
		};

        #endregion

        #region Campi pubblici

        public short Az;
        public string Tipo;
        public short Anno;
        public string Serie;
        public int Nr;
        public int Riga;
        public string DocTipo;
        public Guid Guidrec;
        public byte Starec;
        public DateTime DataIns;
        public DateTime DataMod;
        public string UidIns;
        public string UidMod;
        public string DesArt;
        public string DesAna;
        public string CodIva;
        public string CodUmMag;
        public string Note;
        public string CodUmAnag;
        public decimal QtaAnag;
        public decimal QtaOmag;
        public decimal PercQtaOmag;
        public byte TipoVend;
        public decimal PrzList;
        public byte GesMatr;
        public decimal PrzNettoStd;
        /// <summary>
        /// Set to Default by the constructor, and replaced in PropDatiArticolo only when the
        /// restocking option is 1 and the document manages restocking items.
        /// </summary>
        public ArticoliRiass.FlagTipo TipoRiass;

        #endregion

        #region Membri privati

        /// <summary>
        /// Cache for FieldNames; it is built on the first read and reused afterwards.
        /// </summary>
        static string fieldNames = null;
        /// <summary>
        /// Once true, constructors skip reading options. Because it is public, setting it back to
        /// false makes the next constructed row read the options again.
        /// </summary>
        public static bool OptionsInitialized = false;

        /// <summary>
        /// When 0, every item gets its price from the lists; otherwise items whose GesKit is 1 keep
        /// a zero price and zero discounts.
        /// </summary>
        static int gestKit = 0;
        /// <summary>
        /// When 1, PropDatiArticolo looks up the restocking type of the item for the customer.
        /// </summary>
        static int gestRiass = 0;
        /// <summary>
        /// When 0, setting QtaMag converts back to recompute Qta; any other value leaves Qta as
        /// entered.
        /// </summary>
        public static int CalcFormulaInv = 0;
        /// <summary>
        /// 0 prefers the item's sales unit when it is not blank; any other value always uses the
        /// item's fiscal unit.
        /// </summary>
        static int propUmPrinc = 0;
        /// <summary>
        /// Selects how the price source returned by the price lookup is passed on to the discount
        /// lookup; see the switch in PropPrezzoSconti.
        /// </summary>
        static string optionVincolaSconti = "";

        string codGCons;
        DateTime dataCons;
        /// <summary>
        /// Compared case-sensitively in CodArt, and replaced by the code as stored in Articoli
        /// after a successful read.
        /// </summary>
        string codart;
        string codUm;
        decimal qta;
        decimal qtaMag;
        byte tipoomag;
        decimal prz;
        decimal sco1;
        decimal sco2;
        decimal sco3;
        decimal sco4;
        decimal sco5;
        decimal sco6;
        decimal prov1;
        decimal provVal1;
        decimal totProv1;
        decimal imp;
        decimal impAcq;
        decimal prznetto;
        string codCau;
        int codMag;
        string codCauContr;
        int codMagContr;
        int anaCodCes;
        int anaCodGrp;
        /// <summary>
        /// An empty value means "use the document's list"; see the CodList getter.
        /// </summary>
        string codList;
        string depAli;

        Documenti doc;
        Articoli articoli;
        TbCauMag tbCauMag;
        /// <summary>
        /// Connection passed to every lookup this row performs.
        /// </summary>
        OneData data;
        /// <summary>
        /// Stays null until EndInit runs with batch management enabled.
        /// </summary>
        LottiDoc lotti;

        // Per indicare se la classe è in fase di inizializzazione
        bool init;

        /// <summary>
        /// Kept from the constructor and read only by EndInit, which needs them to create the batch
        /// handler.
        /// </summary>
        int gestLotti;
        bool propQtaLotti;

        #endregion

        #region Proprietà statiche

        /// <summary>
        /// Builds the comma-separated list of column names once, for example "Az, Tipo, Anno, …".
        /// It skips every label and removes the trailing ", " left by the last name.
        /// </summary>
        public static string FieldNames
        {
            get
            {
                if (fieldNames == null)
                {
                    StringBuilder sb = new StringBuilder();

                    int n = 0;

                    foreach (string fm in FieldsMetadata)
                    {
                        // Even positions hold names; odd positions hold labels and are skipped.
                        if (n % 2 == 0)
                        {
                            sb.Append(fm);
                            sb.Append(", ");
                        }

                        n++;
                    }

                    // Guard for an empty FieldsMetadata, where there is no trailing separator to
                    // remove.
                    if (sb.Length > 0)
                        sb.Remove(sb.Length - 2, 2);

                    fieldNames = sb.ToString();
                }

                return fieldNames;
            }
        }

        #endregion

        #region Inzializzazione e gestione della riga

        // Costruttore della classe
        public RigaDoc(OneData data, Documenti doc, int gesLotti, bool propQtaLotti)
        {
            // Stores the connection and the owning document; every lookup and calculation below
            // reads customer, dates and document discounts from it.
            this.data = data;
            this.doc = doc;

            // Each row gets its own item and warehouse-causal readers, so their current records
            // always match this row's item and causal.
            this.articoli = new Articoli(this.data);
            this.tbCauMag = new TbCauMag(this.data);

            // Only the first row built reads the options; later rows reuse the static values, so
            // changes to the options take effect only if OptionsInitialized is reset.
            if (!OptionsInitialized)
            {
                gestKit = Shared.Options.ReadValue("Abilita Kit", "0", "BriraRa", "Globali").AsInt;
                gestRiass = Shared.Options.ReadValue("Abilita Riass.", "0", "BriraRa", "Globali").AsInt;
                CalcFormulaInv = Shared.Options.ReadValue("Formula inversa", "0", "BriraRa", "Globali").AsInt;
                propUmPrinc = Shared.Options.ReadValue("Prop. UM principale", 0, "BriraRa", "Globali").AsInt;
                optionVincolaSconti = Shared.Options.ReadValue("Vincola Sco - Lis", "0", "BriraRa", "Globali").AsString;
                OptionsInitialized = true;
            }

            this.gestLotti = gesLotti;
            this.propQtaLotti = propQtaLotti;
            // Rows start with the default restocking type until an item is propagated.
            this.TipoRiass = ArticoliRiass.FlagTipo.Default;
        }
        
        /// <summary>
        /// Starts init mode: most setters store values without conversions, price lookups or
        /// events. CodArt still normalizes the item code, and CodCau still reads the causal. Every
        /// call must be paired with EndInit.
        /// </summary>
        public void BeginInit()
        {
            this.init = true;
        }

        /// <summary>
        /// Leaves init mode without recomputing anything, so values loaded during init are kept as
        /// they are. The batch handler is created here, after the row is loaded, and receives this
        /// row.
        /// </summary>
        public void EndInit()
        {
            this.init = false;

            if (gestLotti != 0)
            {
                // Apro la classe dei lotti subordinata al documento
                this.lotti = new LottiDoc(data, this, propQtaLotti);
            }
        }

        //
        // Proprietà pubbliche
        //

        public Articoli ClsArticoli
        {
            get
            {
                return this.articoli;
            }
        }

        public Documenti ClsDocumenti
        {
            get
            {
                return this.doc;
            }
        }

        /// <summary>
        /// Null when batch management is off or EndInit has not run yet.
        /// </summary>
        public LottiDoc ClsLotti
        {
            get
            {
                return this.lotti;
            }
        }

        public TbCauMag ClsTbCauMag
        {
            get
            {
                return this.tbCauMag;
            }
        }

        public string CodArt
        {
            get
            {
                return codart;
            }
            set
            {
                // Case-sensitive compare: assigning the same code again does nothing, while a code
                // differing only in case triggers a new read and is then replaced by the stored
                // code.
                if (string.Compare(value, codart) != 0)
                {
                    codart = value;

                    // In init mode only the code is normalized; description, units, quantity and
                    // price keep their loaded values.
                    if (init)
                    {
                        WaitCursor.Show(true);

                        // Leggo il codice dell'articolo senza propagare il time-out
                        if (articoli.Leggi(codart))
                            codart = articoli.Cod;

                        WaitCursor.Show(false);
                    }
                    else // Siamo in fase "normale"
                    {
                        WaitCursor.Show(true);

                        // Normal mode: a found item replaces code, descriptions and, unless
                        // blocked, all item-derived row data.
                        if (articoli.Leggi(codart))
                        {
                            codart = articoli.Cod;
                            DesArt = articoli.Des;
                            DesAna = articoli.DesAna;

                            if (FieldChanged != null)
                                FieldChanged("DesArt", DesArt);

                            // Validazione dell'articolo. Se è bloccata non effettuo la
                            // propagazione dei dati sull'articolo sulla riga
                            if (CheckArticolo() != Documenti.FlagValidate.Bloccante)
                            {
                                PropDatiArticolo();
                            }
                        }
                        else
                        {
                            // The unknown code stays as typed; unit, quantity and price keep their
                            // previous values.
                            DesArt = "<INESISTENTE>";
                            DesAna = "";

                            if (FieldChanged != null)
                                FieldChanged("DesArt", DesArt);
                        }

                        WaitCursor.Show(false);
                    }
                }
            }
        }

        /// <summary>
        /// Copies item data into the row. Units must be set before Qta, because the Qta setter
        /// converts using CodUm and CodUmMag. codUm is written to the field directly, since the
        /// CodUm setter would reset the quantity.
        /// </summary>
        private void PropDatiArticolo()
        {
            this.GesMatr = articoli.GesMatr;
            this.DepAli = articoli.DepAli;

            // Recupero UM
            if (propUmPrinc == 0) // Priorità UM principali articolo
            {
                // Example: with propUmPrinc 0, an item with sales unit "CF" and fiscal unit "PZ"
                // gets codUm "CF"; a blank sales unit falls back to "PZ".
                if (articoli.CodUmVen.Trim() != "")
                    codUm = articoli.CodUmVen;
                else
                    codUm = articoli.CodUm;
            }
            else // Priorità UM fiscale articolo
            {
                codUm = articoli.CodUm;
            }

            // UM magazzino è presa dalla UM fiscale perchè: "Se esiste coefficiente, c'è la UM base"
            CodUmMag = articoli.CodUm;

            // Recupero IVA
            if (doc.ClsAnag.CodIva.Trim() != "" && doc.ClsAnag.CodIva.Trim() != "0")
                CodIva = doc.ClsAnag.CodIva;
            else
                CodIva = articoli.CodIva;

            // Articolo riassortimento
            int scarto = 0;
            // With the option off, TipoRiass is not touched and keeps whatever value it already
            // had.
            if (gestRiass == 1)
            {
                if (ClsDocumenti.GestArticoliRiass)
                {
                    TipoRiass = ArticoliRiass.GetTipo(data, doc.ClsAnag.AnaCodGrp,
                        doc.AnaCod, doc.CodDest, codart, articoli.CodGMerc, articoli.CodSGMerc, ref scarto);
                }
                else
                {
                    TipoRiass = ArticoliRiass.FlagTipo.Default;
                }
            }

            // Propongo la quantità predefinita
            if (doc.PropDefQta)
            {
                // Example: with Qta 0 the row proposes 1; with Qta 5 it keeps 5. Zeroing the field
                // first makes the setter see a change, so conversion and pricing run again for the
                // new item.
                decimal temp = this.Qta == 0 ? 1 : this.Qta;

                this.qta = 0;
                this.Qta = temp;
            }
            else
                this.Qta = 0;

            // Raised after the quantity has already triggered price and amount recalculation.
            if (RowValueChanged != null)
                RowValueChanged();
        }

        public string CodUm
        {
            get
            {
                return codUm;
            }
            set
            {
                // Case-sensitive compare. Outside init, a new unit resets the quantity through the
                // Qta setter, because the old quantity was expressed in the old unit.
                if (value != codUm)
                {
                    codUm = value;

                    if (!init)
                        this.Qta = 0;
                }
            }
        }

        public decimal Qta
        {
            get
            {
                return qta;
            }
            set
            {
                // Derives the stock quantity, then the customer-unit quantity, then reloads
                // pricing, because price breaks and discounts are looked up with qtaMag. qtaMag is
                // written to the field directly, so the inverse conversion in QtaMag does not run.
                if (value != qta)
                {
                    qta = value;

                    if (!init)
                    {
                        // Units are compared ignoring case and spaces: "pz" against "PZ " copies
                        // qta exactly, without any conversion factor.
                        if (string.Compare(CodUm.Trim(), CodUmMag.Trim(), true) == 0)
                        {
                            // Copia fedele senza chiamare le conversioni
                            qtaMag = qta;
                        }
                        else
                        {
                            // Zero quantity, a blank item or a blank unit gives stock quantity 0;
                            // the previous qtaMag is passed to the converter as its starting
                            // value.
                            if (qta != 0 && codart.Trim() != string.Empty && CodUm.Trim() != string.Empty)
                            {
                                // Conversione in quantità magazzino
                                qtaMag = ArticoliUm.ConvertToMag(data, codart, CodUm, qta, qtaMag);
                            }
                            else
                            {
                                qtaMag = 0;
                            }
                        }

                        ConvertQtaToAnag();
                        PropPrezzoSconti();
                    }
                }
            }
        }

        public decimal QtaMag
        {
            get
            {
                return qtaMag;
            }
            set
            {
                // Inverse of Qta: qta is written to the field directly, which avoids a loop back
                // through the Qta setter. The converter runs even when the two units match.
                if (value != qtaMag)
                {
                    qtaMag = value;

                    if (!init)
                    {
                        // Calcola formula inversa quantità
                        if (CalcFormulaInv == 0)
                        {
                            // Conversione in quantità documento
                            if (qtaMag != 0 && codart.Trim() != string.Empty && CodUm.Trim() != string.Empty)
                            {
                                qta = ArticoliUm.ConvertToDoc(data, codart, CodUm, qtaMag, qta);
                            }
                            else
                            {
                                qta = 0;
                            }
                        }

                        ConvertQtaToAnag();
                        PropPrezzoSconti();
                    }
                }
            }
        }

        /// <summary>
        /// Sets CodUmAnag and QtaAnag from qtaMag. When the customer prefers document units, or the
        /// conversion fails, they become a copy of CodUm and Qta.
        /// </summary>
        private void ConvertQtaToAnag()
        {
            // Conversione in quantità anagrafica
            string codUmAnag;
            decimal qtaAnag;
            if (doc.ClsAnag.TipoUm != LorleTec.Core.TSList.TipoPreferenzeArticoliUnita.Documento
                && ArticoliUm.ConvertToAnag(data, codart, doc.ClsAnag.TipoUm, qtaMag, out codUmAnag, out qtaAnag))
            {
                CodUmAnag = codUmAnag;
                QtaAnag = qtaAnag;
            }
            else
            {
                CodUmAnag = CodUm;
                QtaAnag = Qta;
            }
        }

        /// <summary>
        /// Recomputes pricing from scratch. Price, discounts and commissions are zeroed first, so a
        /// kit item with the kit option on ends with all of them at 0. The order matters:
        /// CalcolaImp fills prznetto, Imp must be set before CalcolaTotProv reads the imp field,
        /// and ImpAcq comes last.
        /// </summary>
        private void PropPrezzoSconti()
        {
            WaitCursor.Show(true);
            try
            {
                // Valorizzo prezzo ed eventuali sconti con quelli presenti nel listino relativo
                prz = 0;
                sco1 = 0;
                sco2 = 0;
                sco3 = 0;
                sco4 = 0;
                sco5 = 0;
                sco6 = 0;
                prov1 = 0;
                provVal1 = 0;
                totProv1 = 0;

                bool promo;
                string sWhat, vediSia;
                string sWhatRes;
                decimal impTmp;

                if (gestKit == 0 || articoli.GesKit != 1)
                {
                    // The lookup uses the stock quantity and returns the price, a promo flag, the
                    // price source sWhat and sWhatRes, which this code then uses to decide whether
                    // to read discounts.
                    sWhat = Listini.GetPrz(data, CodList, codart, doc.AnaTipo, doc.AnaCod, doc.Data, qtaMag, articoli.CodGMerc, articoli.CodSGMerc,
                                           doc.ClsAnag.CodClsSco, articoli.CodClsSco, ref prz, out promo, out sWhatRes);

                    // Propago il prezzo di listino per evitare problemi di calcolo degli 
                    // sconti se viene cambiata la causale o il magazzino                
                    PrzList = prz;

                    // Modifica se prz negativo e "valorizzazione reso" = "-". 
                    // Cioè: il cliente ha indicato, come reso, la mercazia da ritirare
                    if (prz != 0 && tbCauMag.ValResoCli == "-")
                        prz = -Math.Abs(prz);

                    if ((tipoomag == (byte)RigaDoc.FlagTipoOmag.Normale) || 
                        (tipoomag == (byte)RigaDoc.FlagTipoOmag.ScontoMerceNC))
                    {
                        // Se il prezzo è una promo di tipo netto non devo propagare gli sconti
                        if (!promo)
                        {
                            // Discounts are read when there is no sWhatRes value, or when the
                            // global net-promo option is off.
                            if (string.IsNullOrEmpty(sWhatRes) || !LorleTec.Core.Config.OptionGlobal.PrezzoPromoNetto)
                            {                                
                                // Valorizzione a seconda di quale fonte è usata per la vendita
                                switch (optionVincolaSconti)
                                {
                                    case "1":
                                    {
                                        if (sWhat != "2" && sWhat != "9")
                                            vediSia = "";
                                        else if (sWhat == "9")
                                            vediSia = "2";
                                        else
                                            vediSia = sWhat;
                                    }
                                    break;
                                    
                                    case "2":
                                    {
                                        vediSia = sWhat;
                                    }
                                    break;                                        
                                    
                                    default:
                                    {
                                        vediSia = "";
                                    }
                                    break;                                        
                                }

                                // Recupero gli sconti associati
                                Sconti.GetSco(data, vediSia, CodList, codart,
                                                doc.AnaTipo, doc.AnaCod, doc.ClsAnag.CodClsSco,
                                                articoli.CodClsSco, doc.Data, qtaMag, articoli.CodGMerc,
                                                articoli.CodSGMerc, out sco1, out sco2, out sco3, out sco4,
                                                out sco5, out sco6);
                            }
                        }

                        // Lettura provvigione
                        Provv.GetProvv(data, doc.CodAge, codart, doc.AnaTipo, doc.AnaCod, "", "", doc.Data, out prov1, out provVal1);
                    }
                }                

                // Raised before Imp is recomputed, so handlers see the new price and discounts;
                // the new amount then arrives through RowImpChanged from the Imp setter.
                if (RowValueChanged != null)
                    RowValueChanged();

                // Ricalcolo imponibile
                impTmp = this.CalcolaImp();

                // PrzNettoStd captures the net price right after the list reload. Later manual
                // edits to Prz or discounts change prznetto but not this value.
                PrzNettoStd = prznetto;
                Imp = impTmp;
                TotProv1 = this.CalcolaTotProv();

                // Calcolo imponibile acquisto
                ImpAcq = CalcolaImpAcq();
            }
            catch
            {
                throw;
            }
            finally
            {
                // The wait cursor is cleared even when a lookup throws.
                WaitCursor.Show(false);
            }
        }

		public byte TipoOmag
		{
			get
			{ 
				return tipoomag;
			}
			set
			{
				// The gift type decides whether discounts and commissions are read, so outside
				// init a change reloads the whole pricing.
				if (tipoomag != value)
				{
					tipoomag = value;

					if (!init)
					{
						PropPrezzoSconti();
					}
				}
			}
		}

        public string CodCau
        {
            get
            {
                return codCau;
            }
            set
            {
                // Case-insensitive compare. The causal record is read even in init mode, so
                // ValResoCli and CodCauContr always refer to this row's causal.
                if (string.Compare(value, codCau, true) != 0)
                {
                    codCau = value;
                    tbCauMag.Leggi(codCau);

                    if (!init)
                    {
                        // - Propagazione magazzino –
                        // Quello del documento precedente o quello che sta nella causale o quello in TbAgenti
                        int temp = doc.CodMagPrec;
                        // The warehouse is the first non-zero value in this chain: previous
                        // document, TbDocPro, TbDocTipo, the shared agent, then the agent table
                        // for the document's agent. It stays 0 if every source is 0.
                        if (temp == 0)
                        {
                            // Causale Movimento                        
                            temp = doc.ClsTbDocPro.CodMag;
                            if (temp == 0)
                            {
                                // Causale Documento
                                temp = doc.ClsTbDocTipo.CodMag;

                                if (temp == 0)
                                {
                                    // Causale Generatrice
                                    temp = Shared.Agenti.CodMag;

                                    if (temp == 0)
                                    {
                                        // Tabella Agenti
                                        temp = TbAgenti.GetCodMag(data, doc.CodAge);
                                    }
                                }
                            }
                        }

                        // Goes through the CodMag setter so the item reader's stock warehouse
                        // follows the row.
                        CodMag = temp;

                        // - Propagazione CodCauContr –
                        // Quella del documento precedente o quella che sta nella causale
                        string tempStr = doc.CodCauContrPrec;
                        // A previous document's counter-causal wins. Otherwise the causal's own is
                        // used, unless the causal is blank. Assigning it runs the
                        // counter-warehouse chain.
                        if (tempStr == string.Empty && codCau != string.Empty)
                            tempStr = tbCauMag.CodCauContr;
                        CodCauContr = tempStr;


                        // Modifica se prz negativo e "valorizzazione reso" = "-". 
                        // Cioè: il cliente ha indicato, come reso, la mercazia da ritirare
                        if (tbCauMag.ValResoCli == "-")
                        {

                            // The sign change recomputes imp and totProv1 through their fields,
                            // bypassing the Imp setter, so RowImpChanged is not raised; the
                            // RowValueChanged below notifies instead. Example: 12.50 becomes
                            // -12.50, and switching to a causal without "-" turns it back to
                            // 12.50.
                            if (prz != 0)	// Per solito prz=0 e non controlliamo oltre 
                            {
                                prz = -Math.Abs(prz);
                                imp = this.CalcolaImp();
                                totProv1 = this.CalcolaTotProv();
                            }

                        }
                        else if (prz < 0 && prz != 0)
                        {
                            prz = Math.Abs(prz);
                            imp = this.CalcolaImp();
                            totProv1 = this.CalcolaTotProv();
                        }

                        // Aggiornamento degli eventuali sommari
                        if (RowValueChanged != null)
                            RowValueChanged();
                    }
                }
            }
        }

        public int CodMag
        {
            get
            {
                return codMag;
            }
            set
            {
                // No change check: every assignment, including the same value, is passed on to the
                // item reader.
                codMag = value;

                // Per evitare di fare riletture inutili si propaga il codice del magazzino nella 
                // classe degli articoli in modo che se errore settiamo classe a 0 e rileggerà
                if (articoli != null)
                    articoli.MagazEsi = codMag;
            }
        }

        public string CodCauContr
        {
            get
            {
                return codCauContr;
            }
            set
            {
                // Case-insensitive compare. The fallback chain runs only outside init, and only
                // the first non-zero value is kept.
                if (string.Compare(value, codCauContr, true) != 0)
                {
                    codCauContr = value;

                    if (!init)
                    {
                        // - Propagazione magazzino controparte –
                        // Quello del documento precedente o quello che sta nella causale      
                        int temp = doc.CodMagContrPrec;
                        // The previous document's counter warehouse wins. Otherwise, with a
                        // non-blank counter-causal, the chain tries TbDocPro, TbDocTipo and the
                        // causal record. tbCauMag here still holds the record read for CodCau. If
                        // nothing applies, the result is 0.
                        if (temp == 0 && codCauContr != string.Empty)
                        {
                            // Causale Movimento                        
                            temp = doc.ClsTbDocPro.CodMagContr;

                            if (temp == 0)
                            {
                                // Causale Documento
                                temp = doc.ClsTbDocTipo.CodMagContr;

                                if (temp == 0)
                                {
                                    // Causale Magazzino
                                    temp = tbCauMag.CodMagContr;
                                }
                            }
                        }

                        CodMagContr = temp;

                        // Aggiornamento degli eventuali sommari
                        if (RowValueChanged != null)
                            RowValueChanged();
                    }
                }
            }
        }

        public int CodMagContr
        {
            get
            {
                return codMagContr;
            }
            set
            {
                codMagContr = value;
            }
        }

        public string CodGCons
        {
            get
            {
                return codGCons;
            }
            set
            {
                // Stores only; nothing is recomputed.
                if (codGCons != value)
                {
                    codGCons = value;
                }
            }
        }

        public DateTime DataCons
        {
            get
            {
                return dataCons;
            }
            set
            {
                // Runs even in init mode. On a new document, while adding, or when the row has no
                // group, the group is derived: the document's date gives doc.CodGCons, and any
                // other date asks the document for the group of that date. An existing document
                // row that already has a group keeps it.
                if (dataCons != value)
                {
                    dataCons = value;

                    if ((doc.IsNewDoc || doc.InAddNew) || String.IsNullOrEmpty(CodGCons))
                    {
                        if (dataCons != doc.DataCons)
                            CodGCons = doc.PropDatiAnagGCons(dataCons);
                        else
                            CodGCons = doc.CodGCons;
                    }
                }
            }
        }

        public decimal Prz
        {
            get
            {
                return prz;
            }
            set
            {
                // Outside init the sign is forced from the causal using the typed value, so a
                // positive entry becomes negative under "-". Imp is set before TotProv1 because
                // the commission reads the imp field.
                if (value != prz)
                {
                    prz = value;

                    if (!init)
                    {
                        // Modifica se prz negativo e "valorizzazione reso" = "-". 
                        // Cioè: il cliente ha indicato, come reso, la mercazia da ritirare
                        if (prz != 0 && tbCauMag.ValResoCli == "-")
                            prz = -Math.Abs(value);

                        // Ricalcolo imponibile
                        Imp = this.CalcolaImp();
                        TotProv1 = this.CalcolaTotProv();
                    }
                }
            }
        }

        public decimal Sco1
        {
            get
            {
                return sco1;
            }
            set
            {
                // Imp first, then TotProv1: the percentage commission reads the updated imp field
                // and divides the discounts back out.
                if (value != sco1)
                {
                    sco1 = value;

                    if (!init)
                    {
                        // Ricalcolo imponibile
                        Imp = this.CalcolaImp();
                        TotProv1 = this.CalcolaTotProv();
                    }
                }
            }
        }

        public decimal Sco2
        {
            get
            {
                return sco2;
            }
            set
            {
                // Same recalculation as Sco1.
                if (value != sco2)
                {
                    sco2 = value;

                    if (!init)
                    {
                        // Ricalcolo imponibile
                        Imp = this.CalcolaImp();
                        TotProv1 = this.CalcolaTotProv();
                    }
                }
            }
        }

        public decimal Sco3
        {
            get
            {
                return sco3;
            }
            set
            {
                // Same recalculation as Sco1.
                if (value != sco3)
                {
                    sco3 = value;

                    if (!init)
                    {
                        // Ricalcolo imponibile
                        Imp = this.CalcolaImp();
                        TotProv1 = this.CalcolaTotProv();
                    }
                }
            }
        }

        public decimal Sco4
        {
            get
            {
                return sco4;
            }
            set
            {
                // Same recalculation as Sco1.
                if (value != sco4)
                {
                    sco4 = value;

                    if (!init)
                    {
                        // Ricalcolo imponibile
                        Imp = this.CalcolaImp();
                        TotProv1 = this.CalcolaTotProv();
                    }
                }
            }
        }

        public decimal Sco5
        {
            get
            {
                return sco5;
            }
            set
            {
                // Same recalculation as Sco1.
                if (value != sco5)
                {
                    sco5 = value;

                    if (!init)
                    {
                        // Ricalcolo imponibile
                        Imp = this.CalcolaImp();
                        TotProv1 = this.CalcolaTotProv();
                    }
                }
            }
        }

        public decimal Sco6
        {
            get
            {
                return sco6;
            }
            set
            {
                // Same recalculation as Sco1.
                if (value != sco6)
                {
                    sco6 = value;

                    if (!init)
                    {
                        // Ricalcolo imponibile
                        Imp = this.CalcolaImp();
                        TotProv1 = this.CalcolaTotProv();
                    }
                }
            }
        }

        public decimal Prov1
        {
            get
            {
                return prov1;
            }
            set
            {
                // Stores only: TotProv1 is not recomputed here, so a caller changing the rate must
                // recompute or set the total itself.
                if (value != prov1)
                {
                    prov1 = value;
                }
            }
        }

        public decimal ProvVal1
        {
            get
            {
                return provVal1;
            }
            set
            {
                // Stores only. When non-zero, it makes CalcolaTotProv use a fixed amount per stock
                // unit instead of the percentage.
                if (value != provVal1)
                {
                    provVal1 = value;
                }
            }
        }

        public decimal TotProv1
        {
            get
            {
                return totProv1;
            }
            set
            {
                if (value != totProv1)
                {
                    totProv1 = value;
                }
            }
        }

        public decimal PrzNetto
        {
            get
            {
                return prznetto;
            }
            set
            {
                // No change check; each CalcolaImp call overwrites it through its out parameter.
                prznetto = value;
            }
        }

        public decimal Imp
        {
            get
            {
                return imp;
            }
            set
            {
                // Only an actual change outside init raises RowImpChanged, so loading rows or
                // reassigning the same amount does not re-sum the totals.
                if (value != imp)
                {
                    imp = value;

                    if (!init)
                    {
                        if (RowImpChanged != null)
                            RowImpChanged();
                    }
                }
            }
        }

        public decimal ImpAcq
        {
            get
            {
                return impAcq;
            }
            set
            {
                // Same notification rule as Imp.
                if (value != impAcq)
                {
                    impAcq = value;

                    if (!init)
                    {
                        if (RowImpChanged != null)
                            RowImpChanged();
                    }
                }
            }
        }

        public int AnaCodCes
        {
            get
            {
                return anaCodCes;
            }
            set
            {
                // Outside init, sale type and list code are refreshed from group and transferee.
                // codList is written by reference, bypassing the CodList setter, and prices are
                // not reloaded here.
                if (value != anaCodCes)
                {
                    anaCodCes = value;

                    if (!init)
                    {
                        AnagAbb.GetTipoVend_List(data, anaCodGrp, anaCodCes, ref TipoVend, ref codList);
                    }
                }
            }
        }

        public int AnaCodGrp
        {
            get
            {
                return anaCodGrp;
            }
            set
            {
                // Same refresh as AnaCodCes. Setting both outside init runs the lookup twice, the
                // first time with the old transferee.
                if (value != anaCodGrp)
                {
                    anaCodGrp = value;

                    if (!init)
                    {
                        AnagAbb.GetTipoVend_List(data, anaCodGrp, anaCodCes, ref TipoVend, ref codList);
                    }
                }
            }
        }

        public string CodList
        {
            get
            {
                // Se è vuoto allora propago il codice listino con quello dell'intestatario
                if (codList == "")
                    return doc.CodList;

                return codList;
            }
            set
            {
                if (value != codList)
                {
                    codList = value;
                }
            }
        }

        public string DepAli
        {
            get
            {
                return depAli;
            }
            set
            {
                // Normally filled from the item in PropDatiArticolo; stores only.
                if (value != depAli)
                {
                    depAli = value;
                }
            }
        }

        #endregion
        
        #region Calcoli e formule	
	
        decimal CalcolaImp()
        {
            // Feeds the row's fields and the document's commercial discount and first discount
            // into the static formula; prznetto is updated through the out parameter.
            decimal imp = 0;
            
            CalcolaImp(doc.ScoComm, doc.Sco1, prz, sco1, sco2, sco3, sco4, sco5, sco6, qtaMag, out prznetto, out imp);
            
            return imp;
        }

        internal static void CalcolaImp(
            decimal docScoComm, decimal docSco1, decimal rigPrz,
            decimal rigSco1, decimal rigSco2, decimal rigSco3,
            decimal rigSco4, decimal rigSco5, decimal rigSco6,
            decimal rigQtaMag, out decimal rigPrzNetto, out decimal rigImp)
        {
            // Example: price 10, stock quantity 3, Sco1 10 and Sco2 5 give 30 × 0.90 × 0.95 =
            // 25.65, rounded before the document discounts are applied.
            decimal imp =
                rigPrz * rigQtaMag *
                (100 - rigSco1) / 100 *
                (100 - rigSco2) / 100 *
                (100 - rigSco3) / 100 *
                (100 - rigSco4) / 100 *
                (100 - rigSco5) / 100 *
                (100 - rigSco6) / 100;

            // Arrotondo per evitare problemi di calcolo decimali
            imp = Shared.MoneyRound(imp);

            // Document discounts apply to the already rounded row amount. Example: a commercial
            // discount of 2 turns 25.65 into 25.137, before the second rounding.
            imp = imp * (100 - docScoComm) / 100 * (100 - docSco1) / 100;

            // Arrotondo per evitare problemi di calcolo decimali
            rigImp = Shared.MoneyRound(imp);

            // Net price: with no discount at all it equals the price, unrounded. Otherwise it is
            // amount / quantity rounded to 6 decimals, for example 25.65 / 3 = 8.55. With zero
            // quantity the amount is 0, so the net price is 0.
            if (rigQtaMag != 0)
            {
                if (
                    rigSco1 == 0 && rigSco2 == 0 && rigSco3 == 0 &&
                    rigSco4 == 0 && rigSco5 == 0 && rigSco6 == 0 && 
                    docScoComm == 0 && docSco1 == 0
                   )
                {
                    // Se non ci sono sconti NON applico arrotondamenti NE percentuali
                    // sul prezzo netto
                    rigPrzNetto = rigPrz;
                    return;
                }
                else
                {
                    rigPrzNetto = Shared.MoneyRound(rigImp / rigQtaMag, 6);
                    return;
                }
            }
            else
            {
                rigPrzNetto = Shared.MoneyRound(rigImp, 6);
                return;
            }
        }

        private decimal CalcolaImpAcq()
        {
            decimal impAcq;
            // Purchase amount is the stock quantity times the average cost of the item currently
            // read by articoli.
            impAcq = Shared.MoneyRound(qtaMag * articoli.CostMed);
            return impAcq;
        }    

        internal static void CalcolaTotProv(
            decimal docScoComm, decimal docSco1, decimal docSco2,
            decimal rigProvVal, decimal rigProv,
            decimal rigQtaMag, decimal rigImp,
            decimal rigSco1, decimal rigSco2, decimal rigSco3, 
            decimal rigSco4, decimal rigSco5, decimal rigSco6, 
            out decimal rigTotProv)
        {
            // A fixed value wins over the percentage. Example: 3 stock units × 0.50 = 1.50.
            if (rigProvVal != 0) // Con valore fisso
            {
                rigTotProv = Shared.MoneyRound(rigQtaMag * rigProvVal);
            }
            else
            {
                // The percentage applies to the gross amount, rebuilt by dividing out each
                // discount, including the document's second discount. Example: 25.65 / 0.95 / 0.90
                // = 30; at 5% that gives 1.50.
                decimal imp = rigImp;

                imp = imp * 100 / (100 - docScoComm);
                imp = imp * 100 / (100 - docSco2);
                imp = imp * 100 / (100 - docSco1);
                imp = imp * 100 / (100 - rigSco6);
                imp = imp * 100 / (100 - rigSco5);
                imp = imp * 100 / (100 - rigSco4);
                imp = imp * 100 / (100 - rigSco3);
                imp = imp * 100 / (100 - rigSco2);
                imp = imp * 100 / (100 - rigSco1);

                rigTotProv = Shared.MoneyRound(imp * rigProv / 100);
            }
        }

        private decimal CalcolaTotProv()
        {
            decimal totProv1 = 0;

            // Passes the imp field, so callers must set Imp before calling this.
            CalcolaTotProv(
                doc.ScoComm, doc.Sco1, doc.Sco2, 
                provVal1, prov1, qtaMag, imp, 
                sco1, sco2, sco3, sco4, sco5, sco6,
                out totProv1);
            
            return totProv1;
        }

        #endregion

        #region Validazioni
        
        // Per la validazione dei dati dell'articolo
        public Documenti.FlagValidate CheckArticolo()
        {
            // Both checks can fire, each with its own message. The result is NonValido for an
            // item running out and Bloccante for a blocked item.
            Documenti.FlagValidate valid = Documenti.FlagValidate.Valido;

            // Validazione dell'esaurimento
            if (articoli.Esaur)
            {
                // The message is raised only if a handler is subscribed; the result is the same
                // either way.
                if (UserMessage != null)   
                    UserMessage(string.Format("Articolo '{0}' in esaurimento", codart));

                valid = Documenti.FlagValidate.NonValido;
            }

            // Validazione stato articolo bloccato
            if (articoli.StaRec == Shared.FlagStarec.Bloccato)
            {
                if (UserMessage != null)   
                    UserMessage(string.Format("Articolo '{0}' bloccato", codart));

                // Checked second, so Bloccante replaces NonValido when an item is both running out
                // and blocked.
                valid = Documenti.FlagValidate.Bloccante;
            }

            // CodArt skips item-data propagation only when this returns Bloccante.
            return valid;
        }

        #endregion
    }
}
