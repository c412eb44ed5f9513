/*
 * Group footer section that prints once per footer change: IsVisible arms it when the group
 * reports a changed footer, and Render disarms it.
 */
using LorleTec.Reports.Exceptions;

namespace LorleTec.Reports
{
    /// <summary>
    /// Sezione che stampa il footer di un gruppo
    /// </summary>
    internal class GroupFooter : Detail
    {
        /// <summary>
        /// Starts true, so the footer stays hidden until the group first reports a change.
        /// </summary>
        private bool isRendered = true;

        public GroupFooter(Report report, Group group)
            : base(report, group)
        {
        }

        public override bool IsVisible(IStorage storage)
        {
            if (base.group.IsChangedFooter)
                isRendered = false;

            return !isRendered && base.IsVisible(storage);
        }
        public override bool Render(IRender engine, IStorage storage)
        {
            isRendered = true;

            return base.Render(engine, storage);
        }
    }
}
