/*
 * Keeps a date range and two amounts read from a OneData source for that range. A caller sets
 * DaDataPag and ADataPag, then calls Read, which fills ImpPagDoc and ImpPagSca from data. Default
 * sets both amounts back to zero. TotImpPag adds the two amounts together.
 */
namespace BriraRa
{
    using System;
    
    class DiVers
    {
        #region Private variabili

        private DateTime daDataPag;
        private DateTime aDataPag;
        protected OneData data;

        #endregion

        #region public
        public DateTime DaDataPag
        {
            get
            {
                return daDataPag;
            }
            set
            {
                if (daDataPag != value)
                {
                    daDataPag = value;
                }
            }
        }
        public DateTime ADataPag
        {
            get
            {
                return aDataPag;
            }
            set
            {
                if (aDataPag != value)
                {
                    aDataPag = value;
                }
            }
        }
        public decimal ImpPagDoc { get; private set; }
        public decimal ImpPagSca { get; private set; }
        /// <summary>
        /// This is worked out on each read and is not stored. For example, 100 and 25 give 125, and
        /// after Default it gives 0.
        /// </summary>
        public decimal TotImpPag
        {
            get
            {
                return ImpPagDoc + ImpPagSca;
            }
        }
        #endregion

        #region con metodi

        public DiVers(OneData data)
            : base()
        {
            this.data = data;
        }

        public void Default()
        {
            ImpPagDoc = 0;
            ImpPagSca = 0;
        }

        /// <summary>
        /// Both queries use the two dates as they are now, which is DateTime's default value if
        /// they were never set. If the second query throws, ImpPagDoc already holds the new value
        /// while ImpPagSca keeps its old one, and the exception goes on to the caller.
        /// </summary>
        public void Read()
        {
            try
            {
                ImpPagDoc = data.GetImpPagDoc(daDataPag, aDataPag);
                ImpPagSca = data.GetImpPagSca(daDataPag, aDataPag);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
