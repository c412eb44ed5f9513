/*
 * Sets the SYS option BriraRa.Tracking.Enable to the string "False" for the session's company,
 * using the update-or-insert logic inherited from UpdateOpzioniCommand.
 */
namespace LorleTec.Sync.Common.Commands
{
    public class SuspendTrackingCommand : UpdateOpzioniCommand
    {
        public SuspendTrackingCommand(SyncSessionBase session, string transactionId) : base(session, transactionId)
        {

        }

        protected override string Fam
        {
            get { return "SYS"; }
        }

        protected override string Nome
        {
            get { return "BriraRa.Tracking.Enable"; }
        }

        protected override string Ambito
        {
            // A null scope is stored as an empty string only when the row has to be inserted,
            // because the update never writes Ambito.
            get { return null; }
        }

        protected override string KeyValue
        {
            get { return "False"; }
        }
    }
}
