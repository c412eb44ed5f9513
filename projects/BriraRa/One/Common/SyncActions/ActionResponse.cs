namespace One.Common.SyncActions
{
    /// <summary>
    /// Canonical response for an action on One server
    /// </summary>
    public abstract class ActionResponse
    {
        public string ActionId { get; set; }
        /// <summary>
        /// Status of execution (OK|ERROR)
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// The type of error for ::Internal_Error
        /// </summary>
        public string ErrorType { get; set; }
        /// <summary>
        /// The stacktrace for ::Internal_Error
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Protected, so instances come only from subclasses. All properties stay null until they
        /// are assigned.
        /// </summary>
        protected ActionResponse()
        {
            
        }        
    }
}
