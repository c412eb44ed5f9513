using System;

namespace LorleTec.Reports
{
	/// <summary>
	/// variabile utilizzabile come input o output di calcoli
	/// </summary>
	public class ReportVariabile
	{
		#region enum

		/// <summary>
		/// modalità inizializzazione valore
		/// </summary>
		public enum InitializationTypes
		{
			/// <summary>
			/// il valore non viene mai inizializzato
			/// </summary>
			Never,
			/// <summary>
			/// il valore viene inizializzato alla stampa prima stampa di un nuovo report
			/// </summary>
			OnStartPrinting,
			/// <summary>
			/// il valore viene inizializzato a ogni stampa (corrisponde a OnStartPrinting quando si stampa in periodo)
			/// </summary>
			Always
		}

		#endregion

		#region property

		private InitializationTypes initializationType;
		/// <summary>
		/// Controls when the value is restored to its default; for example, NrCopie uses Never so
		/// it survives every reset, while NrCopia uses OnStartPrinting.
		/// </summary>
		public InitializationTypes InitializationType
	    {
	        get { return initializationType;}
	        set { initializationType = value; }
	    }

        /// <summary>
		/// valore della variabile
		/// </summary>
		public Object Value;

		private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private object defaultValue;
		public object DefaultValue { get { return defaultValue; } }
		#endregion

		#region costruttori

        /// <summary>
        /// The default value also becomes the initial current value.
        /// </summary>
        public ReportVariabile(string name, InitializationTypes initializationType, object defaultValue)
            :   this(name, initializationType, defaultValue, defaultValue)
		{
		}

        /// <summary>
        /// Value and DefaultValue are kept separately so a reset can restore the default after
        /// Value has changed.
        /// </summary>
        public ReportVariabile(string name, InitializationTypes initializationType, object defaultValue, object value)
		{
		    this.name = name;
            this.initializationType = initializationType;
            this.Value = value;
            this.defaultValue = defaultValue;
		}
		#endregion
	}
}
