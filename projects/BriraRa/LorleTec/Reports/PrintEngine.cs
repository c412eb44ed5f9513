using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Linq;

using LorleTec.Reports.Exceptions;
using System;
using LorleTec.Reports.Engine;

namespace LorleTec.Reports
{
	/// <summary>
	/// Classe di Stampa del report
	/// </summary>
	public abstract class PrintEngine
	{

        /// <summary>
        /// Caricamento template
        /// </summary>
        private void LoadTemplate()
        {
            XDocument document;

            try
            {
                // The stream comes from the concrete engine and is disposed as soon as the
                // document has been parsed.
                using(TextReader stream = CreateReportStream(this.report))
                {
                    document = XDocument.Load(stream);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Non è stato possibile leggere il file specificato. Controllare l'InnerException per maggiori informazioni", ex);
            }

            try
            {
                // document non vuoto, passo nodo applicazioneReporting
                var applicationNode = document.Descendants("report").FirstOrDefault();
                if (applicationNode == null)
                    throw new Exception("Sebbene il file specificato sia un documento XML valido, non è un file di configurazione valido. Nodo 'report' mancante.");

                // setting del report
                var settingNode = applicationNode.Descendants("setting").FirstOrDefault();
                if (settingNode == null)
                    throw new Exception("Sebbene il file specificato sia un documento XML valido, non è un file di configurazione valido. Nodo 'setting' mancante.");

                // Settings are loaded before the design, so LoadProperties overrides already apply
                // when the report layout is loaded.
                LoadProperties(settingNode);

                // design del report
                settingNode = applicationNode.Descendants("design").FirstOrDefault();
                if (settingNode == null)
                    throw new Exception("Sebbene il file specificato sia un documento XML valido, non è un file di configurazione valido. Nodo 'design' mancante.");

                this.report.Load(settingNode);
            }
            catch (Exception ex)
            {
                throw new Exception("Errore caricamento template", ex);
            }
        }

	    /// <summary>
		/// classe report 
		/// </summary>
		protected Report report;

		/// <summary>
		/// Report
		/// </summary>
		public Report Report
		{
			get { return this.report; }
			// Setting the report immediately loads its template, so the report must be ready to
			// supply its stream at this point.
			set
			{
                this.report = value;
				this.LoadTemplate();
			}
		}

        /// <summary>
        /// Dictionary contenente le variabili usate durante la stampa
        /// </summary>
        protected IStorage storage;

        /// <summary>
        /// Dictionary contenente le variabili usate durante la stampa
        /// </summary>
        public IStorage Storage
        {
            get
            {
                return this.storage;
            }
            set
            {
                this.storage = value;
            }
        }

		#region Constructors

		/// <summary>
		/// Costruttore
		/// </summary>
		public PrintEngine() 
		{ }

		/// <summary>
		/// costruttore
		/// </summary>
		/// <param name="report">report</param>
        /// <param name="storage">Dizionario delle variabili</param>
        public PrintEngine(Report report, IStorage storage)
        {
            // Assigning through the property loads the template inside the constructor, before
            // storage has been set.
            this.Report = report;
            this.Storage = storage;
        }

		#endregion

        /// <summary>
        /// Converte il valore in DIP. Se esiste una funzione da applicare alla misura del testo, la applica.
        /// </summary>
        /// <param name="value">Valore da convertire</param>
        /// <returns>Valore in DIP</returns>
        protected int ToDIP(int value)
        {
            return value;
        }

        /// <summary>
        /// Apre uno stream da usare nella stampa (può essere un file m un memory stream)
        /// </summary>
        /// <param name="report">Report di cui aprire lo stream</param>
        /// <returns>Stream o null</returns>
        protected abstract TextReader CreateReportStream(Report report);

        /// <summary>
        /// Stampa del report
        /// </summary>
        /// <param name="printJob">Informazioni sul job di stampa</param>
        protected abstract void PrintReport(PrintJobContext printJob);

        /// <summary>
        /// Esegue la stampa della pagina
        /// </summary>
        /// <param name="options">Opzioni di stampa</param>
        /// <returns>Informazioni sul job di stampa</returns>
        public virtual PrintJob Print(PrintOptions options)
        {
            if (this.report == null)
                throw new ArgumentException("Parametro classe report mancante");

            int copies = options.Copie;
            // Zero or negative copy counts are treated as a single copy.
            if (copies <= 0)
                copies = 1;

            // Clearing first means Add cannot fail with a duplicate key when the same engine
            // prints again.
            this.storage.Variabiles.Clear();
            this.storage.Variabiles.Add("NrCopie", new ReportVariabile("NrCopie", ReportVariabile.InitializationTypes.Never, copies));
            this.storage.Variabiles.Add("NrCopia", new ReportVariabile("NrCopia", ReportVariabile.InitializationTypes.OnStartPrinting, 1));

            bool firstTime = true;

            PrintJob printJob = new PrintJob() { PrintOptions = options };
            // Storage stays pushed for the whole job, and the finally block pops it even when a
            // copy fails.
            Shared.PushStorage(this.storage);
            try
            {
                var printContext = this.NewJobContext(printJob);
                for (int i = 0; i < copies; i++)
                {
                    // The copy index is zero-based here, while NrCopia holds the one-based number
                    // shown to the report.
                    printContext.CurrentCopy = i;

                    //inizializzo i valori della which
                    this.storage.Reset(firstTime);

                    this.report.RenderInitialize(this.storage);

                    //inizializzo le variabili della stampa
                    ((ReportVariabile)this.storage.Variabiles["NrCopia"]).Value = i + 1;

                    firstTime = false;

                    this.PrintReport(printContext);
                }
            }
            finally
            {
                Shared.PopStorage();
            }

            return printJob;
        }

        /// <summary>
        /// Overridable so that derived engines can supply their own context type.
        /// </summary>
        protected virtual PrintJobContext NewJobContext(PrintJob job)
        {
            return new PrintJobContext() { PrintJob = job };
        }

        /// <summary>
        /// Permette di caricare le proprietà di stampa
        /// </summary>
        /// <param name="node"></param>
        protected virtual void LoadProperties(XElement node)
        {
        }

        /// <summary>
        /// Set by the host to measure text in a given font.
        /// </summary>
        public Func<string, Font, TextSize> MeasureTextFunc { get; set; }
    }
}
