/*
 * Group header detail shown only after its group reports a header change; rendering marks it done,
 * so it stays hidden until the next change.
 */
namespace LorleTec.Reports {
    internal class GroupHeader : Detail {

        bool isRendered = true;

        public GroupHeader(Report report, Group group)
            : base(report, group) {
        }

        public override bool IsVisible(IStorage storage) {
            if (this.group.IsChangedHeader)
                isRendered = false;

            return !isRendered;
        }

        public override bool Render(IRender engine, IStorage storage) {
            isRendered = true;

            return base.Render(engine, storage);
        }
    }
}
