/*
 * Draws an embedded subreport inside a section. LoadField reads the subreport name and an offset
 * rectangle; RenderField finds the definition on the parent report, fetches child storage named
 * after this field, and renders the definition against it while that storage sits on Shared's
 * stack. It then sets the parent section's PrintedHeight from how far down the subreport drew,
 * which the parent Report uses to advance its y.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using LorleTec.Reports.Exceptions;

namespace LorleTec.Reports
{
    internal class SubReportField : Field
    {
        private Rectangle location = Rectangle.Empty;

        public SubReportField(Section parentSection) : base(parentSection)
        {
            
        }

        public Rectangle Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        public string SubReportName { get; private set;}

        protected override void LoadField(XElement node)
        {
            base.LoadField(node);

            try
            {
                // Each descendant element must be subreport or location, or the load fails; x and
                // y are required while width and height default to 0.
                foreach (var node1 in node.Descendants())
                {
                    switch (node1.Name.LocalName)
                    {
                        case "subreport":
                            SubReportName = Shared.AttributeValue(node1, "name");
                            break;

                        case "location":
                            location = new Rectangle(
                                int.Parse(Shared.AttributeValue(node1, "x")),
                                int.Parse(Shared.AttributeValue(node1, "y")),
                                int.Parse(Shared.AttributeValue(node1, "width", "0")),
                                int.Parse(Shared.AttributeValue(node1, "height", "0")));
                            break;

                        default:
                            throw new InvalidPropertyException(node1.Name.LocalName.ToLower());
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FieldLoadException("errore nel caricamento delle proprietà del campo", this, ex);
            }
        }

        protected override void RenderField(IRender engine, IStorage storage)
        {
            Report subreport = parentSection.Report.GetSubReportDefinition(SubReportName);

            if (subreport == null)
            {
                throw new ArgumentException(string.Format("Campo {0}, definizione sottoreport inesistente: '{1}'", Name, SubReportName));
            }

            // With null child storage nothing is drawn and PrintedHeight is left unchanged, but
            // push and pop still pair up.
            IStorage subStorage = storage.GetSubReportStorage(Name);
            Shared.PushStorage(subStorage);
            try
            {
                if (subStorage != null)
                {
                    // The definition object is shared by every use, so it is reinitialised on each
                    // draw. Example: section at Y 100 and subreport ending at 250 gives 250 - 100
                    // + 2 = 152, clamped at 0.
                    subreport.RenderInitialize(subStorage, parentSection.Location.Y + Location.Y - 7);
                    subreport.Render(engine, subStorage);
                    parentSection.PrintedHeight = Math.Max(0, subreport.PrintedY - parentSection.Location.Y + 2);
                }
            }
            finally
            {
                Shared.PopStorage();
            }
        }
    }
}
