using System;
using System.Windows.Forms;
using System.Drawing;

namespace BriraRa.controls
{
	/// <summary>
	/// Container that draws a one-pixel black frame with its caption label set into the top edge.
	/// </summary>
	class GroupBox : ContainerControl
	{
		private Label labelText;
		private int textWidth = 0;
		private int textHeight = 0;
		/// <summary>
		/// Margin in pixels between the control edge and the frame.
		/// </summary>
		private int offsetRectangle = 2;

		private int offsetXLabel = 8;

		public GroupBox()
		{
			this.InitializeComponent();

			// set text location
			this.labelText.Location = new Point(offsetXLabel, 0);
		}

		private void InitializeComponent()
		{
			this.labelText = new Label();
			this.SuspendLayout();
			// 
			// labelText
			// 
			this.labelText.Location = new System.Drawing.Point(0, 0);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(100, 20);
			// a font of its own: the label would otherwise ask the GroupBox, whose Font asks the label
			this.labelText.Font = Control.DefaultFont;
			// 
			// GroupBox
			// 
			this.Controls.Add(this.labelText);
			this.Size = new System.Drawing.Size(200, 100);
			this.ResumeLayout(false);

		}

		private void ForceInvalidate()
		{
			// Zero sizes make the next paint re-measure the caption.
			textWidth = 0;
			textHeight = 0;
			this.Invalidate();
		}

		public override string Text
		{
			get
			{
				return labelText.Text;
			}
			set
			{
				if (labelText.Text != value)
				{
					labelText.Text = value;
					this.ForceInvalidate();
				}
			}
		}

		public override Font Font
		{
			get
			{
				return labelText.Font;
			}
			set
			{
				// Comparison is by reference, so an equal but distinct Font still triggers a
				// re-measure.
				if (labelText.Font != value)
				{
					labelText.Font = value;
					this.ForceInvalidate();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// call base
			base.OnPaint(e);

			// get graphics object, to compute text size
			System.Drawing.Graphics g = e.Graphics;

			// calculate text dimension only when we need it
			if (textWidth == 0 || textHeight == 0)
			{
				// An empty caption hides the label, and zero height makes the frame start at
				// offsetRectangle.
				if (labelText.Text != "")
				{
					System.Drawing.SizeF sizeText = g.MeasureString(labelText.Text, labelText.Font);
					textWidth = (int)sizeText.Width;
					textHeight = (int)sizeText.Height;

					// set label lenght
					labelText.Visible = true;
					// Padding of 5 px in width and 1 px in height keeps the measured text from
					// clipping.
					labelText.Size = new Size(textWidth + 5, textHeight + 1);
				}
				else
				{
					labelText.Visible = false;
				}

			}

			Pen rectanglePen = new Pen(Color.Black, 1);

			try
			{
				// the Y where start to draw rectangle is located in the middle of the label
				int yStart = offsetRectangle > textHeight / 2 ? offsetRectangle : textHeight /2;

				// draw rectangle
				e.Graphics.DrawRectangle(rectanglePen,
											// x - y as start
											offsetRectangle,// x
											yStart,			// y
											// width - height as end
											this.ClientSize.Width - (offsetRectangle * 2),
											this.ClientSize.Height - (yStart + offsetRectangle));
			}
			catch (Exception ex)
			{ 
				throw ex;
			}
			finally
			{ 
				rectanglePen.Dispose(); 
			}
		}
	}
}
