/*
 * Report field that draws a rectangle: LoadField fills its bounds, line width and color from child
 * XML elements, and RenderField shifts the bounds down by the parent section's vertical position
 * before drawing. The stored location is therefore relative to its section.
 */
using System;
using System.Xml.Linq;

namespace LorleTec.Reports {
    internal class RectangleField : Field {
        Rectangle rect;
        float width;
        Color color;

        public RectangleField(Section parentsection)
            : base(parentsection) {
        }

        public Rectangle Rectangle {
            get { return this.rect; }
            set { this.rect = value; }
        }

        public float Width {
            get { return this.width; }
            set { this.width = value; }
        }

        public Color Color {
            get { return this.color; }
            set { this.color = value; }
        }

        protected override void LoadField(XElement node) {
            try {
                // Descendants walks the whole subtree, so every nested element must be one of the
                // three known names; anything else throws, and the catch wraps that and any parse
                // error in a generic exception.
                foreach (var e in node.Descendants()) {
                    switch (e.Name.LocalName) {
                        case "width":
                            this.width = float.Parse(Shared.AttributeValue(e, "value"));
                            break;

                        case "color":
                            // The color is read as hexadecimal, so for example ff0000ff parses to
                            // 4278190335 before FromArgb.
                            this.color = Color.FromArgb(uint.Parse(Shared.AttributeValue(e, "value"), System.Globalization.NumberStyles.HexNumber));
                            break;

                        case "location":
                            this.rect = new Rectangle(int.Parse(Shared.AttributeValue(e, "x")),
                                                    int.Parse(Shared.AttributeValue(e, "y")),
                                                    int.Parse(Shared.AttributeValue(e, "width")),
                                                    int.Parse(Shared.AttributeValue(e, "height")));

                            break;

                        default:
                            throw new Exceptions.InvalidPropertyException(e.Name.LocalName.ToLower());
                    }
                }
            } catch (Exception ex) {
                throw new Exception("Errore nel caricamento delle propietà del campo", ex);
            }
        }

        protected override void RenderField(IRender engine, IStorage storage) {
            // Only Y is offset; for example a rect at (10, 5) in a section at Y 100 is drawn at
            // (10, 105).
            var rectPage = new Rectangle(this.rect.X, this.rect.Y + this.parentSection.Location.Y, this.rect.Width, this.rect.Height);

            engine.DrawRectangle(this.width, this.color, rectPage);
        }
    }
}
