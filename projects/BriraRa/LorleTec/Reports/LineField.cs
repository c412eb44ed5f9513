/*
 * Draws a straight line inside a report section, reading its width, colour and two end points from
 * the field's XML node. LoadField walks the descendant elements and fills the matching member, and
 * RenderField shifts both points down by the section's vertical location before handing them to
 * the render engine.
 */
using System;
using System.Xml.Linq;

using LorleTec.Reports.Exceptions;

namespace LorleTec.Reports
{
	internal class LineField : Field
	{
		#region Property

		private Point pt1;
		public Point Point1
	    {
	        get { return pt1;}
	        set { pt1 = value; }
	    }

        private Point pt2;
        public Point Point2
        {
            get { return pt2;}
            set { pt2 = value; }
        }

        private float width;
        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        private Color color;
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

		#endregion

		public LineField(Section parentsection)
			: base(parentsection)
		{ }

		#region I/O

		protected override void LoadField(XElement node)
		{
			try
			{
                // Descendants includes nested elements too, so a grandchild with an unlisted name
                // also fails the load.
                foreach (var child in node.Descendants())
                {
                    switch (child.Name.LocalName)
					{
                        case "width":
                            width = float.Parse(Shared.AttributeValue(child, "value"));
                            break;
                        case "color":
                            // The value is parsed as hexadecimal, so "FF000000" becomes 4278190080
                            // before FromArgb.
                            color = Color.FromArgb(UInt32.Parse(Shared.AttributeValue(child, "value"), System.Globalization.NumberStyles.HexNumber));
                            break;
                        case "point1":
                            pt1 = new Point(int.Parse(Shared.AttributeValue(child, "x")), int.Parse(Shared.AttributeValue(child, "y")));
                            break;
                        case "point2":
                            pt2 = new Point(int.Parse(Shared.AttributeValue(child, "x")), int.Parse(Shared.AttributeValue(child, "y")));
                            break;
					    default:
							// Any element name not listed above is rejected.
							throw new InvalidPropertyException(child.Name.LocalName.ToLower());
					}
				}
			}
			catch(Exception ex)
			{
				// Every failure, whether a parse error or an unknown name, surfaces as
				// FieldLoadException with the original as inner exception.
				throw new FieldLoadException("errore nel caricamento delle proprietà del campo", this, ex);
			}
		}

		#endregion

		#region Render

		protected override void RenderField(IRender engine, IStorage storage)
		{
            // Only Y is offset: a point (10, 5) in a section at Y 200 is drawn at (10, 205).
            Point p1 = new Point(pt1.X, pt1.Y + parentSection.Location.Y);
            Point p2 = new Point(pt2.X, pt2.Y + parentSection.Location.Y);
            engine.DrawLine(width, color, p1, p2);
		}

		#endregion
	}
}
