/*
 * Describes the global key/value options and reads them through the shared Options store. KeyName
 * holds the exact Name strings used as lookup keys, and the enums give numeric meanings to stored
 * integers. GetKeyList builds a list of descriptors (label, help text, allowed values) for every
 * configurable key, and its codes line up with the enum values. Each reader that queries the store
 * uses CATEGORY and the CHIAVE_GLOBALE group with a default, then turns AsInt or AsString into a
 * bool, int, string or enum. Only VisDispEffettiva caches its value; every other member reads
 * again on each call.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace LorleTec.Core.Config
{
    /// <summary>
    /// Opzioni COMUNI de tipo CHIAVE/VALORE. Le opzioni vengono memorizzate in un xml:	   
    ///    <root>
    ///	     <GROUP Name="Globali">
    ///	     	<KEY Name="Tastiera" Value="1" Category="BriraRa"/>
    ///	     	<KEY Name="Mem. Finestre" Value="1" Category="BriraRa"/>
    ///	     </GROUP>
    ///	     <GROUP Name="nomeutente">
    ///	   </root>
    /// </summary>
    public class OptionGlobal
    {
        /// <summary>
        /// Sezione delle opzioni globali come nell'oThin. In questo programma è tutto CHIARO al contrario dell'oThin
        /// </summary>
        public const string CHIAVE_GLOBALE = "Globali";

        /// <summary>
        /// Sezione delle opzioni di preferenza utente
        /// </summary>
        public const string CHIAVE_PREFERENCE = "Preference";

        /// <summary>
        /// Categoria per la gestione delle opzioni nel network. Viene scritta nelle annotazioni dei volti delle proprietà
        /// delle classi che le gestiscono
        /// </summary>
        public const string CATEGORY = "BriraRa";

        /// <summary>
        /// The program's options, which the reads below go through.
        /// </summary>
        static Options Options { get { return BriraRa.Shared.Options; } }

        #region Nomi valori
        /// <summary>
        /// Each constant's string value, not the constant's identifier, is what ReadValue and
        /// GetKeyList are given, so editing the text changes which stored entry is looked up.
        /// </summary>
        public class KeyName
        {
            /// <summary>
            /// Read by ReadPiattaforma and listed first in GetKeyList with codes 0, 1 and 999,
            /// matching OpzPiattaforma.
            /// </summary>
            public const string PIATTAFORMA = "Piattaforma";
            public const string TASTIERA = "Tastiera";
            /// <summary>
            /// Same text as the KEY Name in the XML example of the class summary, so a stored entry
            /// must match this spelling including the dot and space.
            /// </summary>
            public const string SAVE_WINDOWS_SIZE = "Mem. Finestre";
            public const string BIG_TOOLBAR = "Toolbar Grande";
            public const string SAVE_CONTAINS_FILTER = "Auto Contiene";
            public const string ZOOM_ART_FREQ = "Zoom Articoli Freq";
            public const string GEST_LOTTI = "Gestione Lotti";
            public const string GEST_KIT = "Abilita Kit";
            public const string GEST_BARCODE_PERS = "Abilita Barcode pers";
            public const string GEST_LISTINI = "Gestione Listini";
            public const string GEST_SCONTI = "Gestione Sconti";
            public const string GEST_PROVV = "Gestione Provv.";
            public const string GEST_SCONTI_CUMU = "Gest. Sc. Cumulat.";
            /// <summary>
            /// Listed in GetKeyList as a boolean descriptor; no reader for it appears among the
            /// methods below.
            /// </summary>
            public const string GEST_GRUPPI_CONS = "Gest. gruppi cons."; 
            public const string GEST_BUDGET = "Gestione Budget";
            /// <summary>
            /// The text is "Abilita RSM", while GetKeyList shows it to the user as "Gestione RSM".
            /// </summary>
            public const string GEST_NOFAT = "Abilita RSM";
            public const string GEST_RIASS = "Abilita Riass.";
            public const string CHECK_RIASS = "Controllo riassort.";
            public const string CHECK_LOTTI = "Controllo lotti";
            public const string CHECK_ORDEVA = "Controllo stato ord";
            public const string CODALT_LOTTI = "Codice Alt. Lotti";            
            public const string CHECK_MATR_SEMPL = "Matricole sempl.";
            public const string DEC_QTA = "Decimali Quantità";
            public const string CALC_INV_FORMULA = "Formula inversa";
            public const string REPORT_ENGINE = "Report engine";
            public const string REPORT_DRIVER = "Report driver";
            public const string CHECK_ESIS = "Controllo esistenza";
            public const string CHECK_DISP = "Controllo disp.";
            public const string CHECK_MARGINE_OPER = "Controllo mar.op.";
            /// <summary>
            /// ReadFormSync does not query this key, and GetKeyList does not list it, so no
            /// descriptor is produced for it.
            /// </summary>
            public const string FORM_SYNC = "Form sincro";
            public const string SHOW_UPLOAD_ONLY = "Mostra 'Invia solo'";
            public const string WAIT_SERVER = "Attendi elab server";
            /// <summary>
            /// Listed with the special codes 998 and 999 alongside a plain port number.
            /// </summary>
            public const string COM_EXT = "COM Bluetooth/IrDa";
            /// <summary>
            /// GetKeyList lists this key only when the data provider engine is SQLite.
            /// </summary>
            public const string ONE_SERVER_ADDRESS = "Server One";
            /// <summary>
            /// GetKeyList lists this key only when the engine is not SQLite, but OneCommandTimeout
            /// reads it in every case.
            /// </summary>
            public const string ONE_COMMAND_TIMEOUT = "Timeout comandi One";        
            public const string SQLCE_TMP = "Path SQLCE Temp Db";
            public const string GEST_SUPER_AGE = "Gestione superagente";
            public const string PROP_NOTE_CLI = "Prop. note cliente";
            public const string DATI_CLI_EXT = "Nuovo cliente esteso";
            public const string BLOCCO_CLI = "Blocco cliente";
            public const string BLOCCO_OTP = "Blocco OTP";
            public const string GG_ESPOS_ENTRO = "GG espos entro";
            public const string BLOCCO_CLI_MAN = "Blocco cliente man";
            public const string PROP_QTA_LOTTI = "Prop. qta lotti";
            public const string PROP_UM_PRINC = "Prop. UM principale";
            public const string VEN_USA_UM_PRINC = "Usa UM princ. vend.";            
            public const string RIORD_TIPO = "Tipo riordino";
            public const string RIORD_GIORNI = "Giorni riordino";
            public const string CHECK_RESI = "Controllo resi";
            public const string VINCOLA_SCONTI = "Vincola Sco - Lis";
            public const string LISTINO_STD_VEN = "Listino std ven";            
            public const string BARCODE_NEWROW_ON_CR = "CR salva riga";
            /// <summary>
            /// Read by both DocToCheckEsis and DocToCheckDisp, each with its own default string.
            /// </summary>
            public const string CHECK_ESIS_DOCS = "Docs contr. esis.";
            public const string PROP_TOT_COLLI = "Prop. tot. colli";
            public const string PROP_BARCODE_COLLI = "Prop. barcode colli";
            public const string PROP_DATACONS_HOURS = "Prop. data cons.";
            public const string VIS_DISP_EFF = "Vis. Disp. effettiva";
            public const string BARCODE_1 = "Barcode 1";
            public const string BARCODE_2 = "Barcode 2";            
            public const string CODLIS_PREDEF = "List. predefinito";
            public const string NEWROW_ON_ZOOM = "Nuova riga dopo zoom";
            public const string USA_CODMAG_RIGA = "Usa mag riga in zoom";
            public const string RICHIEDI_TARGA = "Richiedi targa";
            public const string SBLOCCA_PAGAMENTI = "Sblocca Pag.";
            /// <summary>
            /// Read by IsAutoFlowOn as a free-text list; GetKeyList has no descriptor for it.
            /// </summary>
            public const string FLUSSI_AUTOMATIZ = "Flussi automatiz.";
            public const string DOC_ARTICOLI_DUPLICATI = "Articoli duplicati";
            public const string VIS_NOTE_CLIENTE = "Vis. note cliente";
            public const string RESIZE_GRID_COLUMNS = "Ridim. colonne";
            public const string PRZ_PROMO_NETTO = "Prz. promo netto";
            public const string ART_FREQ_CLIENT = "ArtFreq client";
            public const string NO_LOGIN = "No login";
            public const string MENU_AFTER_SYNC = "Menu after sync";
            /// <summary>
            /// Read by ReadTipoOmagSdoppiaRiga, which narrows the stored number to a byte.
            /// </summary>
            public const string TIPO_OMAG_SDOPPIA_RIGA = "TipoOmag sdoppiaRiga";

                  
        }
        #endregion

        #region Enumeratori
        /// <summary>
        /// The explicit numbers 0, 1 and 999 are the same codes that GetKeyList lists for
        /// Piattaforma, so a stored 999 casts to Unknown.
        /// </summary>
        public enum OpzPiattaforma { PocketPc = 0, WinCE = 1, Unknown = 999 }
        /// <summary>
        /// Implicit values run Enable=0, Disable=1, OnlyNumeric=2, OnlyAlphaNumeric=3, matching the
        /// Tastiera codes in GetKeyList; reordering members would change what stored numbers mean.
        /// </summary>
        public enum OpzTastiera { Enable, Disable, OnlyNumeric, OnlyAlphaNumeric }
        /// <summary>
        /// Disabilitato=0, LottoMinimo=1, Venduto=2, the same order as the "Tipo riordino" codes in
        /// GetKeyList.
        /// </summary>
        public enum OpzRiordTipo { Disabilitato, LottoMinimo, Venduto }
        /// <summary>
        /// Five members numbered 0 to 4; ReadCheckLotti casts the stored integer straight into this
        /// type.
        /// </summary>
        public enum OpzCheckLotti { Nessuno, Avverti, AvvertiVendita, Blocca, BloccaVendita }
        /// <summary>
        /// Nessuno=0, Avverti=1, Blocca=2; used as the result type of several check readers, and
        /// passed to one OptionKeyObjectMsg descriptor.
        /// </summary>
        public enum OpzGenericCheck { Nessuno, Avverti, Blocca }
        /// <summary>
        /// Disabilitata=0, AnagNota=1, TabNote=2, in the same order as the "Vis. note cliente"
        /// codes.
        /// </summary>
        public enum OpzVisNoteCli { Disabilitata, AnagNota, TabNote }
        /// <summary>
        /// Blocca=0, Accorpa=1, Permetti=2, matching the "Articoli duplicati" codes, where 1 is the
        /// flagged entry.
        /// </summary>
        public enum OpzDocArtDuplicati { Blocca, Accorpa, Permetti }
        /// <summary>
        /// ReadFormSync always returns Avanzata (1) whatever is stored.
        /// </summary>
        public enum OpzFormSync { Semplice, Avanzata }
        /// <summary>
        /// Disable=0 through Custom=4, matching the five REPORT_ENGINE codes listed in GetKeyList.
        /// </summary>
        public enum OpzReportEngine { Disable, Ascii, Engine, Termica, Custom }

        #endregion

        #region Elenco chiavi
        /// <summary>
        /// Elenco delle chiavi configurabili con descrizione e valori ammessi, in ordine decrescente
        /// </summary>
        /// <returns>Lista delle chiavi con il relativo descrittore</returns>
        public static List<KeyValuePair<string, OptionKeyObject>> GetKeyList()
        {
            // The capacity is only a starting size: the method adds more than 51 entries, and the
            // dictionary grows as needed. Dictionary.Add throws ArgumentException on a repeated
            // key, so each KeyName may be added only once.
            Dictionary<string, OptionKeyObject> keys = new Dictionary<string, OptionKeyObject>(51);

            // In each OptionKeyObjectValues the first string is the code shown to the user and the
            // second its label; here the entry flagged true is "0", the same PocketPc default that
            // ReadPiattaforma passes.
            keys.Add(KeyName.PIATTAFORMA, new OptionKeyObject("Piattaforma", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "PocketPc", true),
                new OptionKeyObjectValues("1", "WindowsCE"),
                new OptionKeyObjectValues("999", "Unknown") }));
            // Four codes 0 to 3 in OpzTastiera order; the flagged "0" matches the Enable default
            // used by ReadTastiera.
            keys.Add(KeyName.TASTIERA, new OptionKeyObject("Tastiera", "Tastiera virutale sullo schermo", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Abilita", true),
                new OptionKeyObjectValues("1", "Disabilita"),
                new OptionKeyObjectValues("2", "Solo numerica"),
                new OptionKeyObjectValues("3", "Solo alfanumerica") }));
            // OptionKeyObjectBool takes a label and optionally a help text and/or a trailing bool;
            // here no bool is given.
            keys.Add(KeyName.SAVE_WINDOWS_SIZE, new OptionKeyObjectBool("Memorizza dimensioni e posizioni finestre", "Opzione valida solo su Everywhere"));
            keys.Add(KeyName.BIG_TOOLBAR, new OptionKeyObjectBool("Toolbar di dimensione grande", "Opzione valida solo su Everywhere"));
            // The trailing true lines up with the default of 1 that the NoLogin property passes to
            // ReadValue.
            keys.Add(KeyName.NO_LOGIN, new OptionKeyObjectBool("Non richiedere la password di accesso", true));
            keys.Add(KeyName.SAVE_CONTAINS_FILTER, new OptionKeyObjectBool("Filtro di ricerca con 'Contiene'", "Abilita la spunta automatica del campo 'Contiene' negli zoom di ricerca"));
            keys.Add(KeyName.ZOOM_ART_FREQ, new OptionKeyObjectBool("Zoom articoli frequenti", "Popola automaticamente la griglia degli articoli frequenti in apertura zoom"));
            // Four numeric codes; no reader for this key appears below, so the integer's meaning
            // comes only from these labels.
            keys.Add(KeyName.GEST_LOTTI, new OptionKeyObject("Gestione lotti", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilita", true),
                new OptionKeyObjectValues("1", "Abilita come in Business"),
                new OptionKeyObjectValues("2", "Abilita sempre (su richiesta utente)"),
                new OptionKeyObjectValues("3", "Abilita sempre (richiesta automatica)") }));
            keys.Add(KeyName.GEST_KIT, new OptionKeyObjectBool("Gestione kit"));
            keys.Add(KeyName.GEST_GRUPPI_CONS, new OptionKeyObjectBool("Gestione gruppi consegna", "Gestione assegnazione automatica del codice del gruppi di consegna in base alla data consegna del documento", false));
            // Codes such as "(blank)" and "1,2,3...,x" describe a form of value rather than a
            // single literal, and the flagged default is the blank form.
            keys.Add(KeyName.GEST_LISTINI, new OptionKeyObject("Gestione listini", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilita"),
                new OptionKeyObjectValues("(blank)", "Abilita la sequenza standard: 1,2", true),
                new OptionKeyObjectValues("1,2,3...,x", "Abilita le letture come in Business") }));
            keys.Add(KeyName.GEST_SCONTI, new OptionKeyObject("Gestione sconti", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilita"),
                new OptionKeyObjectValues("(blank)", "Abilita la sequenza standard: 1,2,3,4,5,6", true),
                new OptionKeyObjectValues("1,2,3...,x", "Abilita le letture come in Business") }));
            keys.Add(KeyName.GEST_PROVV, new OptionKeyObject("Gestione provvigioni", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilita"),
                new OptionKeyObjectValues("(blank)", "Abilita la sequenza standard: 1,2,3,4,5,6,7", true),
                new OptionKeyObjectValues("1,2,3...,x", "Abilita le letture come in Business") }));
            // Two codes; the GesScontiCumulativa property treats any stored value other than 0 as
            // enabled.
            keys.Add(KeyName.GEST_SCONTI_CUMU, new OptionKeyObject("Gestione sconti cumulativa", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilita", true),
                new OptionKeyObjectValues("1", "Abilita la lettura e la somma di tutti gli sconti configurati nella sequenza") }));
            // The second code accepts either 1 or a budget code, so the stored value is not
            // limited to a number.
            keys.Add(KeyName.GEST_BUDGET, new OptionKeyObject("Gestione budget", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilita", true),
                new OptionKeyObjectValues("1 o codice", "Abilita e propone il codice budget indicato") }));
            keys.Add(KeyName.GEST_NOFAT, new OptionKeyObjectBool("Gestione RSM", "Gestione iva RSM"));
            keys.Add(KeyName.GEST_RIASS, new OptionKeyObjectBool("Gestione riassortimenti"));
            // OptionKeyObjectMsg is used for keys that ReadCheck* methods cast to OpzGenericCheck;
            // this one is read by ReadCheckRiass.
            keys.Add(KeyName.CHECK_RIASS, new OptionKeyObjectMsg("Controllo riassortimenti", "Controllo esistenza riassortimento"));
            // Three codes 0, 1 and 2, read by ReadCheckLotti as OpzCheckLotti.
            keys.Add(KeyName.CHECK_LOTTI, new OptionKeyObject("Controllo lotti", "Controllo esistenza anagrafica lotti", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilita", true),
                new OptionKeyObjectValues("1", "Da articolo"),
                new OptionKeyObjectValues("2", "Abilita") }));
            keys.Add(KeyName.CHECK_ORDEVA, new OptionKeyObjectMsg("Controllo stato ordine", "Controllo stato evasione ordine"));
            keys.Add(KeyName.CODALT_LOTTI, new OptionKeyObjectBool("Codice alternativo lotti", "Lettura del codice alternativo lotti"));
            keys.Add(KeyName.CHECK_MATR_SEMPL, new OptionKeyObjectMsg("Matricole semplificate", "Controllo matricole gestione semplificata"));
            // An empty values array means a free value with no listed choices; ReadDecQta returns
            // whatever integer is stored.
            keys.Add(KeyName.DEC_QTA, new OptionKeyObject("Decimali quantità", "Numero di decimali visualizzati nelle griglie (default 0)", new OptionKeyObjectValues[0]));
            keys.Add(KeyName.CALC_INV_FORMULA, new OptionKeyObjectBool("Formula inversa", "Calcolo della formula inversa"));
            // The five codes follow OpzReportEngine, and ReadReportEngine casts the stored integer
            // straight into that enum.
            keys.Add(KeyName.REPORT_ENGINE, new OptionKeyObject("Report engine", "Tipo motore di stampa", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Stampa disabilita", true),
                new OptionKeyObjectValues("1", "Ascii (PrintParam.xml)"),
                new OptionKeyObjectValues("2", "Engine (template.xml)"),
                new OptionKeyObjectValues("3", "Termica (PrintParam.xml)"),
                new OptionKeyObjectValues("4", "Custom (Mobile.CustomReport.dll)") }));
            // Letter codes; ReadReportDriver returns the stored string as is, with no change of
            // case.
            keys.Add(KeyName.REPORT_DRIVER, new OptionKeyObject("Report driver", "Driver per engine di stampa", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("(vuoto)", "Auto", true),
                new OptionKeyObjectValues("A", "Ascii"),
                new OptionKeyObjectValues("Z", "Zebra"),
                new OptionKeyObjectValues("T", "Termica Generica") }));
            keys.Add(KeyName.CHECK_ESIS, new OptionKeyObjectMsg("Controllo esistenza", "Controllo esistenza nel documento"));
            keys.Add(KeyName.CHECK_DISP, new OptionKeyObjectMsg("Controllo disponibilità", "Controllo disponibilità nel documento"));
            // The extra OpzGenericCheck.Avverti argument agrees with the Avverti default that
            // ReadCheckMarOp passes.
            keys.Add(KeyName.CHECK_MARGINE_OPER, new OptionKeyObjectMsg("Controllo margine oper.", "Controllo margine operativo aziendale", OpzGenericCheck.Avverti));
            keys.Add(KeyName.SHOW_UPLOAD_ONLY, new OptionKeyObjectBool("Mostra opzione 'Invia solo'", "Mostra check 'Invia solo' nella form sincronia. Permette l'invio dei dati al server senza il recupero"));
            // A free number of seconds, read as an int by ReadWaitServer with default 0.
            keys.Add(KeyName.WAIT_SERVER, new OptionKeyObject("Attendi elaborazione server", "Esegue più sincronizzazioni per poter riprendere i documenti rielaborati dal server (indicare i secondi)", new OptionKeyObjectValues[0]));
            // "n" stands for any port number, while 998 and 999 are listed as fixed special codes.
            keys.Add(KeyName.COM_EXT, new OptionKeyObject("COM Bluetooth/IrDa", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("n", "Numero della porta di stampa"),
                new OptionKeyObjectValues("998", "Valori memorizzati (engine termico)"),
                new OptionKeyObjectValues("999", "Stampa su file (engine ascii/termico)") }));

            // Exactly one of the two One-server keys enters the list, chosen by the data
            // provider's engine type at the time GetKeyList runs.
            if (BriraRa.Shared.DataProvider.EngineType == BriraRa.Shared.DbEngine.SQLite)
            {
                // The flagged blank entry is the default, and the second entry takes an address
                // and port.
                keys.Add(KeyName.ONE_SERVER_ADDRESS, new OptionKeyObject("Server One", new OptionKeyObjectValues[] {
                    new OptionKeyObjectValues("(blank)", "Usa indirizzo della connessione predef. (port 1177)", true),
                    new OptionKeyObjectValues("indirizzo:porta", "Usa questo indirizzo/porta") }));
            }
            else
            {
                // Seconds for a single command; OneCommandTimeout reads it with a default of 300.
                keys.Add(KeyName.ONE_COMMAND_TIMEOUT, new OptionKeyObject("Timeout comandi server One", "Timeout di attesa in secondi per il singolo comando inviato al server One", new OptionKeyObjectValues[0]));
            }

            keys.Add(KeyName.SQLCE_TMP, new OptionKeyObject("Path SQLCE Temp Db", "Path per il db temporaneo di SQLCE. Da specificare qualora si voglia spostare il file su memory card", new OptionKeyObjectValues[0]));
            keys.Add(KeyName.GEST_SUPER_AGE, new OptionKeyObject("Gestione superagente", "Propone nel documento sempre il codice agente del palmare e non del cliente", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("(blank)", "Disabilita", true),
                new OptionKeyObjectValues("A", "Abilita") }));
            keys.Add(KeyName.PROP_NOTE_CLI, new OptionKeyObjectBool("Proponi note cliente"));
            keys.Add(KeyName.DATI_CLI_EXT, new OptionKeyObjectBool("Nuovo cliente esteso", "Visualizza ulteriori campi nella maschera d'immissione nuovo cliente (abi/cab, cod. pagamento e giorno consegna)"));
            // The help text shows several letters may be combined, separated by commas or spaces,
            // e.g. 'F I B'.
            keys.Add(KeyName.BLOCCO_CLI, new OptionKeyObject("Blocco cliente", "Sequenza controlli cliente separati da ',' o da ' ' (Es. 'F I B')", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("(blank)", "Disabilita", true),
                new OptionKeyObjectValues("F", "Fuori fido"),
                new OptionKeyObjectValues("I", "Insoluti"),
                new OptionKeyObjectValues("R", "RD Scadute"),
                new OptionKeyObjectValues("B", "Blocco generico") }));
            keys.Add(KeyName.GG_ESPOS_ENTRO, new OptionKeyObject("GG esposiz. entro", "GG da sottrarre alla data scadenza per il calcolo esposiz. blocco RD", new OptionKeyObjectValues[0]));
            // Uses the same letter codes as BLOCCO_CLI; its help text ties it to that key.
            keys.Add(KeyName.BLOCCO_OTP, new OptionKeyObject("Blocco OTP", "Usa codice OTP per controlli cliente (Es. 'F I B'). In abbinamento a \"Blocco cliente\"", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("(blank)", "Disabilita", true),
                new OptionKeyObjectValues("F", "Fuori fido"),
                new OptionKeyObjectValues("I", "Insoluti"),
                new OptionKeyObjectValues("R", "RD Scadute"),
                new OptionKeyObjectValues("B", "Blocco generico") }));
            keys.Add(KeyName.BLOCCO_CLI_MAN, new OptionKeyObjectBool("Blocco cliente manuale", "Abilita la gestione manuale del flag blocco cliente dell'anagrafica"));
            keys.Add(KeyName.PROP_QTA_LOTTI, new OptionKeyObjectBool("Proponi quantità lotti"));
            keys.Add(KeyName.PROP_UM_PRINC, new OptionKeyObjectBool("Proponi UM principale"));
            keys.Add(KeyName.VEN_USA_UM_PRINC, new OptionKeyObjectBool("Usa UM principale vendite"));
            keys.Add(KeyName.RIORD_TIPO, new OptionKeyObject("Tipo riordino", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilita", true),
                new OptionKeyObjectValues("1", "Lotto minimo"),
                new OptionKeyObjectValues("2", "Venduto") }));
            // The help text makes this count depend on RIORD_TIPO being enabled.
            keys.Add(KeyName.RIORD_GIORNI, new OptionKeyObject("Giorni riordino", "Se abilitata la chiave 'Tipo riordino', indicare il numero di giorni", new OptionKeyObjectValues[0]));
            keys.Add(KeyName.CHECK_RESI, new OptionKeyObjectMsg("Controllo resi", "Controllo residuo resi cliente"));
            keys.Add(KeyName.VINCOLA_SCONTI, new OptionKeyObject("Vincola sconti - listini", "Vincola la tabella sconti alla tabella listini", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Mai (sconti con cascata prezzi)", true),
                new OptionKeyObjectValues("1", "Solo se prezzo non di listino (sconti vincolati al listino)"),
                new OptionKeyObjectValues("2", "Sempre (sempre vincolata ai listini)") }));
            // Passes true as the trailing bool, as PROP_TOT_COLLI and VIS_DISP_EFF also do.
            keys.Add(KeyName.BARCODE_NEWROW_ON_CR, new OptionKeyObjectBool("CR salva riga", "Aggiunge automaticamente un CR dopo aver inputato un barcode", true));
            // A single listed choice naming document types; the two readers for this key search
            // the stored string for a type code.
            keys.Add(KeyName.CHECK_ESIS_DOCS, new OptionKeyObject("Documenti per controllo esistenza", "Specificare separati da ',' o da ' '", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("BV,FV,MM", "Bolla, fattura vendita e mov. manuali", true) }));
            keys.Add(KeyName.PROP_TOT_COLLI, new OptionKeyObjectBool("Proponi totale colli", true));
            keys.Add(KeyName.PROP_BARCODE_COLLI, new OptionKeyObjectBool("Proponi colli = lett. barcode", "Nr Colli = lett. barcode per gli articoli del sottogruppo specificato", false));
            // Hours added to the document date; PropDataConsHours reads it as an int with default
            // 0.
            keys.Add(KeyName.PROP_DATACONS_HOURS, new OptionKeyObject("Proponi la data consegna", "Proponi la data consegna aggiungendo le ore specificate alla data del documento e saltando i sabati e le domeniche (0=default)", new OptionKeyObjectValues[0]));
            // The trailing true agrees with the default of 1 that VisDispEffettiva passes.
            keys.Add(KeyName.VIS_DISP_EFF, new OptionKeyObjectBool("Visualizza disponibilità effettiva", true));
            keys.Add(KeyName.BARCODE_1, new OptionKeyObject("Barcode 1", "Struttura barcodes 1", new OptionKeyObjectValues[0]));
            keys.Add(KeyName.BARCODE_2, new OptionKeyObject("Barcode 2", "Struttura barcodes 2", new OptionKeyObjectValues[0]));
            keys.Add(KeyName.CODLIS_PREDEF, new OptionKeyObject("Listino predefinito", "Codice listino predefinito", new OptionKeyObjectValues[0]));
            // Codes 0 and 1, returned as a raw int by NewRowOnZoom.
            keys.Add(KeyName.NEWROW_ON_ZOOM, new OptionKeyObject("Nuova riga dopo zoom articoli", "Dopo aver selezionato un solo articolo dallo zoom, il documento si predispone su di una nuova riga.", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Sempre", true),
                new OptionKeyObjectValues("1", "Solo se è selezionato un articolo") }));
            keys.Add(KeyName.PRZ_PROMO_NETTO, new OptionKeyObject("Prezzi in promozione come netti", "Considera il prezzi in promozione come netti e non proporre di conseguenza gli sconti", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "No", true),
                new OptionKeyObjectValues("1", "Sì") }));
            // Codes 0 and 1; UsaCodMagRiga treats any non-zero value as the row-warehouse choice.
            keys.Add(KeyName.USA_CODMAG_RIGA, new OptionKeyObject("Usa magazzino riga in zoom", "Magazzino della riga per il calcolo delle esistenze nello zoom articoli", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Magazzino agente", true),
                new OptionKeyObjectValues("1", "Magazzino della riga corrente") }));
            keys.Add(KeyName.RICHIEDI_TARGA, new OptionKeyObjectBool("Richiedi targa", "Permette il cambio targa in apertura programma"));
            keys.Add(KeyName.SBLOCCA_PAGAMENTI, new OptionKeyObjectBool("Sblocca Pagamenti", "Permette di eseguire pagamenti liberi (anticipi su ddt senza ddt nel palmare) dalla maschera degli incassi"));
            keys.Add(KeyName.RESIZE_GRID_COLUMNS, new OptionKeyObjectBool("Ridim. colonne griglia", "Ridimensiona automaticamente le colonne nelle griglie degli zoom", true));
            // The flagged "1" (Accorpa) matches the default passed by DocArticoliDuplicati.
            keys.Add(KeyName.DOC_ARTICOLI_DUPLICATI, new OptionKeyObject("Articoli duplicati", "Articoli duplicati nei documenti", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "No, blocca"),
                new OptionKeyObjectValues("1", "Accorpa", true),
                new OptionKeyObjectValues("2", "Si, permetti") }));
            keys.Add(KeyName.VIS_NOTE_CLIENTE, new OptionKeyObject("Vis. note cliente", "Visualizza note cliente in apertura documento", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilitata", true),
                new OptionKeyObjectValues("1", "Nota sintetica"),
                new OptionKeyObjectValues("2", "Note cliente") }));
            // "n" stands for any price-list code; the flagged "1" matches the default of
            // ReadListinoStdVen.
            keys.Add(KeyName.LISTINO_STD_VEN, new OptionKeyObject("Listino std vend", "Codice listino standard di vendita", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("n", "Codice listino"),
                new OptionKeyObjectValues("1", "Listino 1", true) }));
            keys.Add(KeyName.ART_FREQ_CLIENT, new OptionKeyObjectBool("Art. freq. client", "Gestione articoli frequenti lato client", true));
            keys.Add(KeyName.MENU_AFTER_SYNC, new OptionKeyObjectBool("Menù dopo sincronia", "Al termine della sincronia ritorna al menù principale"));
            // Codes 0 to 4 with "1" flagged, the same 0x01 that ReadTipoOmagSdoppiaRiga passes as
            // its default.
            keys.Add(KeyName.TIPO_OMAG_SDOPPIA_RIGA, new OptionKeyObject("Sdoppia riga omaggio", "Tipo omaggio", new OptionKeyObjectValues[] {
                new OptionKeyObjectValues("0", "Disabilita"),
                new OptionKeyObjectValues("1", "Omaggio imponibile", true),
                new OptionKeyObjectValues("2", "Sconto merce"),
                new OptionKeyObjectValues("3", "Sconto merce NC"),
                new OptionKeyObjectValues("4", "Omaggio imp. + iva") }));

            // The dictionary's enumeration order does not matter, because the copy is sorted next.
            List<KeyValuePair<string, OptionKeyObject>> list = new List<KeyValuePair<string, OptionKeyObject>>(keys);
            // Swapping the arguments to OptionKeyObject.CompareTo inverts its order, giving the
            // descending list promised by the summary; List.Sort is not stable, so entries that
            // compare equal may come out in any order.
            list.Sort((first, second) => second.Value.CompareTo(first.Value));
            // A new list is built on every call, so callers can change it without affecting each
            // other.
            return list;
        }
        #endregion

        #region Metodi custom all'enumerativo
        /// <summary>
        /// Permette la gestione della stampa del valore di default dell'enumerativo visualizzato
        /// da windffice.
        /// Viene utilizzato internamente tramite un attributo
        /// </summary>
        /// <param name="enumType">Tipo dell'enumeratore</param>
        /// <param name="value">Valore dell'enumeratore</param>
        /// <param name="format">Formato di visualizzazione dell'enumeratore</param>
        /// <returns>Stringa del formato di visualizzazione dell'enumeratore</returns>
        public static string FormatEnum(System.Type enumType, System.Object value, string format)
        {
            // enumType and format are ignored; the boxed enum is converted through IConvertible to
            // its number, e.g. OpzPiattaforma.Unknown gives "999" and OpzReportEngine.Termica
            // gives "3". A negative underlying value would make Convert.ToUInt64 throw
            // OverflowException.
            return Convert.ToUInt64(value).ToString();
        }
        #endregion

        #region Lettura parametri
        /// <summary>
        /// Lettura del tipo piattaforma (PocketPC, WindowsCE, Unknown)
        /// </summary>
        public static OpzPiattaforma ReadPiattaforma()
        {
            // Any exception from the store or the conversion is swallowed, and the PocketPc
            // fallback is returned.
            try
            {
                // Casting an int to an enum does not check it, so a stored 5 yields an
                // OpzPiattaforma value with no named member.
                return (OpzPiattaforma)Options.ReadValue(KeyName.PIATTAFORMA, (int)OpzPiattaforma.PocketPc, OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsInt;
            }
            catch
            {
                // Same value as the default passed to ReadValue, so a failure and a missing entry
                // look alike to callers.
                return OpzPiattaforma.PocketPc;
            }
        }
        /// <summary>
        /// Lettura del tipo di report engine
        /// </summary>
        public static OpzReportEngine ReadReportEngine()
        {
            // No try/catch here, so a failing read or conversion propagates to the caller, unlike
            // ReadPiattaforma and ReadTastiera.
            return (OpzReportEngine)Options.ReadValue(KeyName.REPORT_ENGINE, (int)OpzReportEngine.Disable, OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsInt;
        }
        /// <summary>
        /// Lettura del tipo di report driver
        /// A= Ascii
        /// Z= Zebra
        /// T= Termica Generica
        /// </summary>
        public static string ReadReportDriver()
        {
            // Passes "auto" as the default, and the result is returned as stored, so callers see
            // letters such as A, Z or T in whatever case was saved.
            return Options.ReadValue(KeyName.REPORT_DRIVER, "auto", OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsString;

        }
        
        /// <summary>
        /// Lettura del tipo tastiera (Default, Visibile....)
        /// </summary>
        public static OpzTastiera ReadTastiera()
        {
            // Failures fall back to Enable, the same as the default passed to ReadValue.
            try
            {
                // The stored integer is cast to OpzTastiera without range checks; 2 gives
                // OnlyNumeric.
                return (OpzTastiera)Options.ReadValue(KeyName.TASTIERA, (int)OpzTastiera.Enable, OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsInt;
            }
            catch
            {
                return OpzTastiera.Enable;
            }
        }
        /// <summary>
        /// Gestione elaborazione server. Indica ogni quanto eseguire il download
        /// </summary>
        /// <returns></returns>
        public static int ReadWaitServer()
        {
            // Returns the raw number of seconds with default 0; the value is not validated, so a
            // negative number passes through.
            return Options.ReadValue(KeyName.WAIT_SERVER, 0, OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsInt;
        }
        /// <summary>
        /// Salvataggio della posizione e  dimensione della finestra prima dell'apertura del form di configurazione
        /// </summary>
        /// <returns>True/False se true occorre salvare la posizione e  dimensione della finestra 
        /// per poterle ripristinare alla chiusura del form di configurazione
        /// </returns>
        public static bool SaveWindowsSize()
        {
            // The default is given as the string "0" and still read through AsInt; any exception
            // yields false.
            try
            {
                // Only exactly 1 counts as true; a stored 2 gives false.
                return (Options.ReadValue(KeyName.SAVE_WINDOWS_SIZE, "0", OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsInt == 1);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Visualizzazione della toolbar grande
        /// </summary>
        /// <returns>True/False se true occorre utilizzare la toolbar grande</returns>
        public static bool ShowBigToolBar()
        {
            // Same pattern as SaveWindowsSize: string default "0", AsInt compared to 1, false on
            // any exception.
            try
            {
                return (Options.ReadValue(KeyName.BIG_TOOLBAR, "0", OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsInt == 1);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Salvataggio del flag di ricerca in 'Contiene' negli zoom
        /// </summary>
        /// <returns>True/False se true occorre salvare il check di ricerca 'Contiene'</returns>
        public static bool SaveContainsFilter()
        {
            // Same pattern again for the 'Contiene' flag, with false on failure.
            try
            {
                return (Options.ReadValue(KeyName.SAVE_CONTAINS_FILTER, "0", OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsInt == 1);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Visualizzazione o meno degli articoli preferiti nello zoom
        /// </summary>
        /// <returns>bool</returns>
        public static bool ZoomArticoliFrequenti()
        {
            // Compares the string rather than the number, so only the exact text "1" enables it;
            // "01" or " 1" give false. There is no try/catch.
            return (Options.ReadValue(KeyName.ZOOM_ART_FREQ, "0", OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsString == "1");
        }
        /// <summary>
        /// Tipologia della form sincronia, semplice o avanzata
        /// Alterato per la sp 3.2.7 : tale parametro non 'è più gestito!
        /// </summary>
        public static OpzFormSync ReadFormSync()
        {
            // Returns a constant without reading FORM_SYNC, so changing the stored option has no
            // effect on this method.
            return OpzFormSync.Avanzata;
        }
        /// <summary>
        /// Timeout dei comandi One
        /// </summary>
        /// <returns>Numero di secondi di timeout</returns>
        public static int OneCommandTimeout()
        {
            // Any failure falls back to 300 seconds, the same value passed as the default.
            try
            {                
                // The key is read whatever the engine type, even though GetKeyList lists it only
                // for non-SQLite engines.
                return Options.ReadValue(KeyName.ONE_COMMAND_TIMEOUT, 300, CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsInt;
            }
            catch
            {
                return 300;
            }

        }
        /// <summary>
        /// Codice listino standard di vendita
        /// </summary>
        /// <returns></returns>
        public static string ReadListinoStdVen()
        {
            // Returns the stored string with "1" as the default; the text is not trimmed or
            // checked.
            return Options.ReadValue(KeyName.LISTINO_STD_VEN, "1", CATEGORY, CHIAVE_GLOBALE).AsString;
        }
        /// <summary>
        /// Decimali visualizzati nelle quantità
        /// </summary>
        /// <returns></returns>
        public static int ReadDecQta()
        {
            // The number of decimals is returned unchecked; a negative or very large stored value
            // reaches callers as is.
            return Options.ReadValue(KeyName.DEC_QTA, 0, CATEGORY, CHIAVE_GLOBALE).AsInt;
            
        }
        /// <summary>
        /// Documenti su cui effettuare il controllo esistenza
        /// </summary>
        /// <param name="docTipo"></param>
        /// <returns></returns>
        public static bool DocToCheckEsis(string docTipo)
        {
            
            // The default "BV,FV" is used for this check; the stored string may separate codes
            // with commas or spaces.
            string toCheck= Options.ReadValue(KeyName.CHECK_ESIS_DOCS, "BV,FV", CATEGORY, CHIAVE_GLOBALE).AsString;


            //Cerco il tipi di doccumento
            if (toCheck.ToUpper().IndexOf(docTipo.ToUpper()) > -1)
            {
                // Matching is a case-insensitive substring search, so "bv" matches "BV,FV" and an
                // empty docTipo always matches because IndexOf("") is 0; a null docTipo throws
                // NullReferenceException from ToUpper.
                return true;
            }
            // Reached only when docTipo does not occur anywhere in the stored text.
            return false;
        }
        /// <summary>
        /// Documenti su cui effettuare il controllo disponibilita'
        /// </summary>
        /// <param name="docTipo"></param>
        /// <returns></returns>
        public static bool DocToCheckDisp(string docTipo)
        {
            // Reads the same CHECK_ESIS_DOCS key as DocToCheckEsis but with "OA,OV" as the
            // default, so the two differ only when no value is stored.
            string toCheck = Options.ReadValue(KeyName.CHECK_ESIS_DOCS, "OA,OV", CATEGORY, CHIAVE_GLOBALE).AsString;


            //Cerco il tipi di doccumento
            if (toCheck.ToUpper().IndexOf(docTipo.ToUpper()) > -1)
            {
                // Same substring rule as DocToCheckEsis: "ov" is found in "OA,OV", and an empty
                // docTipo returns true.
                return true;
            }
            // Returned when the type code is not found in the string.
            return false;
        }

        /// <summary>
        /// Controllo esistenza a documento
        /// </summary>
        /// <returns></returns>
        public static OpzGenericCheck ReadCheckEsis()
        {
            // Default Nessuno (0); the stored integer is cast to OpzGenericCheck unchecked and
            // exceptions propagate.
            return (OpzGenericCheck)Options.ReadValue(KeyName.CHECK_ESIS, (int)OpzGenericCheck.Nessuno, CATEGORY, CHIAVE_GLOBALE).AsInt;
        }

        /// <summary>
        /// Controllo disponibilita a documento
        /// </summary>
        /// <returns></returns>
        public static OpzGenericCheck ReadCheckDisp()
        {
            // Same as ReadCheckEsis but for the availability key CHECK_DISP.
            return (OpzGenericCheck)Options.ReadValue(KeyName.CHECK_DISP, (int)OpzGenericCheck.Nessuno, CATEGORY, CHIAVE_GLOBALE).AsInt;
        }

        /// <summary>
        /// Controllo margine operativo a documento
        /// </summary>
        /// <returns></returns>
        public static OpzGenericCheck ReadCheckMarOp()
        {
            // The only generic check whose default is Avverti (1) rather than Nessuno, in line
            // with its descriptor in GetKeyList.
            return (OpzGenericCheck)Options.ReadValue(KeyName.CHECK_MARGINE_OPER, (int)OpzGenericCheck.Avverti, CATEGORY, CHIAVE_GLOBALE).AsInt;
        }

        /// <summary>
        /// Controllo esistenza anagrafica lotto in inserimento lotto a documento (da vendite e magazzino)
        /// </summary>
        /// <returns></returns>
        public static OpzCheckLotti ReadCheckLotti()
        {
            // Casts to the five-member OpzCheckLotti, with Nessuno (0) as the default.
            return (OpzCheckLotti)Options.ReadValue(KeyName.CHECK_LOTTI, (int)OpzCheckLotti.Nessuno, CATEGORY, CHIAVE_GLOBALE).AsInt;
        }

        /// <summary>
        /// Controllo esistenza ordine in evasione (da vendite)
        /// </summary>
        /// <returns></returns>
        public static OpzGenericCheck ReadCheckOrdEva()
        {
            // Default Nessuno; the stored 0, 1 or 2 maps to Nessuno, Avverti or Blocca.
            return (OpzGenericCheck)Options.ReadValue(KeyName.CHECK_ORDEVA, (int)OpzGenericCheck.Nessuno, CATEGORY, CHIAVE_GLOBALE).AsInt;
        }

        /// <summary>
        /// Controllo esistenza riassortimento articolo (da vendite)
        /// </summary>
        /// <returns></returns>
        public static OpzGenericCheck ReadCheckRiass()
        {
            // Default Nessuno, read from CHECK_RIASS.
            return (OpzGenericCheck)Options.ReadValue(KeyName.CHECK_RIASS, (int)OpzGenericCheck.Nessuno, CATEGORY, CHIAVE_GLOBALE).AsInt;
        }

        /// <summary>
        /// Controllo matricole gestione semplificata (magazzino e distinta base)
        /// </summary>
        /// <returns></returns>
        public static OpzGenericCheck ReadCheckMatrSempl()
        {
            // Default Nessuno, read from CHECK_MATR_SEMPL.
            return (OpzGenericCheck)Options.ReadValue(KeyName.CHECK_MATR_SEMPL, (int)OpzGenericCheck.Nessuno, CATEGORY, CHIAVE_GLOBALE).AsInt;
        }

        /// <summary>
        /// Visualizzazione delle note cliente
        /// </summary>
        /// <returns></returns>
        public static OpzVisNoteCli VisNoteCliente()
        {
            // Default Disabilitata (0); 1 and 2 map to AnagNota and TabNote.
            return (OpzVisNoteCli)Options.ReadValue(KeyName.VIS_NOTE_CLIENTE, (int)OpzVisNoteCli.Disabilitata, CATEGORY, CHIAVE_GLOBALE).AsInt;
        }
        #region custom

       

        /// <summary>
        /// Verifica che una determinata opzione è tra le opzioni di FLUSSI_AUTOMATIZ
        /// </summary>
        /// <param name="option">Opzione di cui occorre verificare l'esistenza</param>
        /// <returns>True/False</returns>
        public static bool IsAutoFlowOn(string option)
        {
            // The stored text is a free list of flow names, with an empty string as the default.
            string flow = Options.ReadValue(KeyName.FLUSSI_AUTOMATIZ, "", OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsString;          

            // The search is case-insensitive and substring-based after trimming option; an empty
            // option is always found because IndexOf("") is 0, and a null option throws
            // NullReferenceException from Trim.
            if (flow.IndexOf(option.Trim(), StringComparison.InvariantCultureIgnoreCase) == -1)
                return false;

            // Reached whenever the trimmed option occurs anywhere in the stored text, even inside
            // a longer name.
            return true;
        }

        /// <summary>
        /// Usa l'unità di misura principale nelle vendite
        /// </summary>
        public static bool UsaUMPricipaleVendita
        {
            // Reads the store on every access, with no caching.
            get
            {

                // Uses != 0, so any non-zero value such as 2 counts as true, unlike readers that
                // compare with == 1.
                return (Options.ReadValue(KeyName.VEN_USA_UM_PRINC, 0, CATEGORY, CHIAVE_GLOBALE).AsInt != 0);
            }

        }

        /// <summary>
        /// Flag che permette di prendere il codice magazzino riga per la gestione stock dell'articolo
        /// </summary>
        public static bool UsaCodMagRiga
        {
            // Read on every access; default 0 selects the agent warehouse.
            get
            {

                // Any non-zero stored value selects the row warehouse.
                return (Options.ReadValue(KeyName.USA_CODMAG_RIGA, 0, CATEGORY, CHIAVE_GLOBALE).AsInt != 0);
            }

        }

        /// <summary>
        /// Barcode colli proposto nei documenti (lett_barcode -> colli)
        /// </summary>
        public static bool PropBarcodeColli
        {
            // Read on every access, with default 0.
            get
            {

                // Non-zero enables it, so 1 and 2 behave the same.
                return (Options.ReadValue(KeyName.PROP_BARCODE_COLLI, 0, CATEGORY, CHIAVE_GLOBALE).AsInt != 0);
            }

        }

        /// <summary>
        /// Ore da aggiunte a data documento. Salta sabato e domenica
        /// </summary>
        public static int PropDataConsHours
        {
            // Returns hours as stored; the help text in GetKeyList says 0 means the default
            // behaviour.
            get
            {
                // No range check, so a negative number of hours passes through.
                return Options.ReadValue(KeyName.PROP_DATACONS_HOURS, 0, CATEGORY, CHIAVE_GLOBALE).AsInt;
            }
        }


        /// <summary>
        /// -1 marks "not read yet"; after the first read the value stays fixed for the life of the
        /// process, so later changes to the option are not seen.
        /// </summary>
        private static int visDispEffettivaCache = -1;
        /// <summary>
        /// Visualizza o meno la disponibilità effettiva degli articoli a documento
        /// </summary>
        public static bool VisDispEffettiva
        {
            // Only the first access queries the store; later accesses use the cached integer.
            get
            {
                // If the stored value itself were -1, the cache would still look empty, so every
                // access would read the store again and return true.
                if (visDispEffettivaCache == -1)
                {
                    // Default 1, so a missing entry caches 1 and the property returns true.
                    visDispEffettivaCache = Options.ReadValue(KeyName.VIS_DISP_EFF, 1, CATEGORY, CHIAVE_GLOBALE).AsInt;
                }
                // Any non-zero cached value gives true, e.g. 2 returns true.
                return (visDispEffettivaCache != 0);
            }
        }

        /// <summary>
        /// Controls automatic resizing of zoom grid columns, reading the store on each access with
        /// default 1.
        /// </summary>
        public static bool AutosizeGridColumns
        {
            get
            {
                // Any non-zero value is true, and the default 1 makes it true when nothing else is
                // stored.
                return Options.ReadValue(KeyName.RESIZE_GRID_COLUMNS, 1, CATEGORY, CHIAVE_GLOBALE).AsInt != 0;
            }
        }
        /// <summary>
        /// Permette di creare una nuova riga al termine dello zoom
        /// </summary>
        public static int NewRowOnZoom
        {
            // Returns the raw code: 0 for always and 1 for only when one article is selected, per
            // the GetKeyList labels.
            get
            {
                // Read on every access; values other than 0 and 1 are passed through unchanged.
                return Options.ReadValue(KeyName.NEWROW_ON_ZOOM, 0, CATEGORY, CHIAVE_GLOBALE).AsInt;
            }
        }

        /// <summary>
        /// Permette la gestione degli sconti cumulativa
        /// </summary>
        public static bool GesScontiCumulativa
        {
            // Read on every access with default 0.
            get
            {
                // Non-zero enables cumulative discounts, so a stored 2 counts as enabled.
                return Options.ReadValue(KeyName.GEST_SCONTI_CUMU, 0, CATEGORY, CHIAVE_GLOBALE).AsInt != 0;
            }
        }

        /// <summary>
        /// The default price-list code as a string, empty when the default is used.
        /// </summary>
        public static string CodLisPredef
        {
            // Read on every access; the string is not trimmed.
            get
            {
                // An empty string is the default, so callers must handle "".
                return Options.ReadValue(KeyName.CODLIS_PREDEF, "", CATEGORY, CHIAVE_GLOBALE).AsString;
            }
        }

        /// <summary>
        /// Richiede la targa all'apertura di BriraRa
        /// </summary>
        public static bool RichiediTarga
        {
            // Read on every access with default 0.
            get
            {
                // Only exactly 1 enables it; 2 gives false.
                return Options.ReadValue(KeyName.RICHIEDI_TARGA, 0, CATEGORY, CHIAVE_GLOBALE).AsInt == 1;
            }
        }

        /// <summary>
        /// Controls whether promotional prices count as net; it reads the store on each access.
        /// </summary>
        public static bool PrezzoPromoNetto
        {
            get
            {
                // Only exactly 1 is true, matching the "Sì" code in GetKeyList.
                return Options.ReadValue(KeyName.PRZ_PROMO_NETTO, 0, CATEGORY, CHIAVE_GLOBALE).AsInt == 1;
            }
        }

        /// <summary>
        /// Sblocco del pagamento libero
        /// </summary>
        public static bool SbloccaPagamenti
        {
            // Read on every access with default 0.
            get
            {
                 // Only exactly 1 unlocks free payments.
                 return Options.ReadValue(KeyName.SBLOCCA_PAGAMENTI, 0, CATEGORY, CHIAVE_GLOBALE).AsInt == 1;
            }           
        }

        /// <summary>
        /// Permette di impostare la tipologia di controllo per articoli duplicati
        /// </summary>
        public static OpzDocArtDuplicati DocArticoliDuplicati
        {
            // Read on every access; the default is Accorpa.
            get
            {
                // Casts the stored int unchecked: 0 Blocca, 1 Accorpa, 2 Permetti.
                return (OpzDocArtDuplicati)Options.ReadValue(KeyName.DOC_ARTICOLI_DUPLICATI, (int)OpzDocArtDuplicati.Accorpa, CATEGORY, CHIAVE_GLOBALE).AsInt;
            }
        }

        /// <summary>
        /// Abilita la gestione degli articoli frequenti lato client
        /// </summary>
        public static bool ArtFreqClient
        {
            // Read on every access with default 1.
            get
            {
                // Compares with 1, so the default gives true but a stored 2 gives false.
                return Options.ReadValue(KeyName.ART_FREQ_CLIENT, 1, CATEGORY, CHIAVE_GLOBALE).AsInt == 1;
            }
        }

        /// <summary>
        /// Permette di non richiedere la login all'avvio del programma
        /// </summary>
        public static bool NoLogin
        {
            // Read on every access with default 1.
            get
            {
                // With the default of 1 the login is skipped unless a different value is stored.
                return Options.ReadValue(KeyName.NO_LOGIN, 1, CATEGORY, CHIAVE_GLOBALE).AsInt == 1;
            }
        }

        /// <summary>
        /// Menu dopo la sincronia
        /// </summary>
        public static bool MenuAfterSync
        {
            // Read on every access with default 0.
            get
            {
                // Only exactly 1 returns to the main menu after sync.
                return Options.ReadValue(KeyName.MENU_AFTER_SYNC, 0, CATEGORY, CHIAVE_GLOBALE).AsInt == 1;
            }
        }

        /// <summary>
        /// Returns the gift-row type code as a byte, with 1 as the default.
        /// </summary>
        public static byte ReadTipoOmagSdoppiaRiga()
        {            
            // The int-to-byte cast keeps only the low 8 bits unless overflow checking is enabled,
            // e.g. 257 becomes 1; the listed codes 0 to 4 fit unchanged.
            return (byte)Options.ReadValue(KeyName.TIPO_OMAG_SDOPPIA_RIGA, 0x01, CATEGORY, CHIAVE_GLOBALE).AsInt;
        }
        #endregion
        #endregion


    }
}
