/*
 * A clickable image drawn onto a host Control rather than being a Control itself.
 * AddEventHandlerManager wires the host's mouse and paint events to this object and routes its
 * Click and Invalidate events to an IImgButton, which must be done before any mouse input arrives,
 * since the events are raised without a null check. Mouse coordinates are divided by
 * Shared.DisplayScaleRatio to reach the logical rect, and painting multiplies the rect back up.
 * The isclicked flag chooses between the pressed and released images, and KeyDown/KeyUp drive the
 * same state from digit keys.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace BriraRa
{
    public class ImgButton
    {
        public delegate void ClickEventHandler(ImgButton btn);
        public delegate void InvalidateEventHandler(ImgButton btn);

        /// <summary>
        /// Logical (unscaled) bounds are kept in rect; only Paint scales them to device pixels.
        /// </summary>
        private string key;
        private int pageIdx;
        private string text;
        private float dimfont;
        private Rectangle rect;
        private Image imgup;
        private Image imgdn;
        /// <summary>
        /// Pixels of this colour are drawn transparent; Color.Empty disables the colour key.
        /// </summary>
        private Color trasp;
        private int page;
        private int pagetoload;

        private bool enabled = true;

        public ImgButton(string key, int pageIdx, string text, float dimfont, string keyimgup, string keyimgdn, Rectangle rect, Color trasp, int page, int pagetoload)
        {
            // Images are loaded only for non-empty keys, and a missing image is simply not drawn
            // by Paint.
            if (keyimgup != string.Empty)
                this.imgup = ResourceManager.GetImage(keyimgup);

            if (keyimgdn != string.Empty)
                this.imgdn = ResourceManager.GetImage(keyimgdn);

            this.rect = rect;
            this.key = key;
            this.pageIdx = pageIdx;
            this.text = text;
            this.dimfont = dimfont;
            this.trasp = trasp;
            this.page = page;
            this.pagetoload = pagetoload;
        }

        /// <summary>
        /// The shorter constructors pass empty text and Color.White, so white pixels in the images
        /// render transparent.
        /// </summary>
        public ImgButton(string key, int pageIdx, string keyimgup, string keyimgdn, Rectangle rect, int page, int pagetoload)
            : this(key, pageIdx, "", 0, keyimgup, keyimgdn, rect, Color.White, page, pagetoload)
        {
        }

        /// <summary>
        /// The same image is used for both states, so pressing changes no pixels, but Click still
        /// fires.
        /// </summary>
        public ImgButton(string key, int pageIdx, string keyimg, Rectangle rect, int page, int pagetoload) 
            : this(key, pageIdx, "", 0, keyimg, keyimg, rect, Color.White, page, pagetoload)
        {
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        public string Key
        {
            get { return this.key; }
        }

        public int PageIdx
        {
            get { return this.pageIdx; }
        }

        public string Text
        {
            get { return this.text; }
        }

        public Rectangle Rect
        {
            get { return this.rect; }
        }

        public int Page
        {
            get { return this.page; }
        }

        public int PageToLoad
        {
            get { return this.pagetoload; }
        }

        public event ClickEventHandler Click;
        public event InvalidateEventHandler Invalidate;

        /// <summary>
        /// rectapp records the rect the press started on, or Rectangle.Empty when the press began
        /// elsewhere; MouseMove and MouseUp test against it.
        /// </summary>
        private bool isclicked = false;
        private Rectangle rectapp;

        public void MouseDown(object sender, MouseEventArgs e)
        {
            if (this.inClick || !this.enabled)
                return;

            // DisplayScaleRatio is an integer here, so the division truncates: with ratio 2, a
            // click at X=101 maps to logical X=50.
            if (this.rect.Contains(e.X / Shared.DisplayScaleRatio, e.Y / Shared.DisplayScaleRatio))
            {
                this.isclicked = true;
                this.rectapp = this.rect;
                // Invalidate asks the owner to repaint, which shows imgdn because isclicked is now
                // true.
                this.Invalidate(this);
            }
            else
            {
                this.rectapp = Rectangle.Empty;
            }
        }
        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (this.inClick || !this.enabled)
                return;

            // Dragging off the button releases the pressed look but keeps rectapp, so moving back
            // and releasing inside still counts as a click.
            if (this.isclicked && !this.rectapp.Contains(e.X / Shared.DisplayScaleRatio, e.Y / Shared.DisplayScaleRatio))
            {
                this.isclicked = false;
                this.Invalidate(this);
            }
        }
        public void MouseUp(object sender, MouseEventArgs e)
        {
            this.isclicked = false;

            // A repaint is requested only when the press began on this button, to restore the
            // released image.
            if (this.rectapp.Equals(this.rect))
                this.Invalidate(this);

            // Rectangle.Empty contains no point, so a press that began elsewhere never produces a
            // Click on release here.
            if (this.enabled && this.rectapp.Contains(e.X / Shared.DisplayScaleRatio, e.Y / Shared.DisplayScaleRatio))
            {
                // inClick makes mouse input ignored while the Click handler runs, so a handler
                // that pumps messages cannot re-enter MouseDown or MouseMove.
                this.inClick = true;
                this.Click(this);
                this.inClick = false;
            }
        }

        public void Paint(object sender, PaintEventArgs e)
        {
            // Logical bounds are scaled to device pixels: with ratio 2, a rect at (10,20) sized
            // 30x40 is painted at (20,40) sized 60x80.
            Rectangle r = new Rectangle(this.rect.X * Shared.DisplayScaleRatio, this.rect.Y * Shared.DisplayScaleRatio, this.rect.Width * Shared.DisplayScaleRatio, this.rect.Height * Shared.DisplayScaleRatio);

            if (this.text != string.Empty)
            {
                float x = 0;
                float y = 0;

                // A font size of 0 means none was given and falls back to 8.
                Font font = new Font("Arial", (this.dimfont == 0 ? 8 : this.dimfont), FontStyle.Bold); 
                try
                {
                    SizeF size = e.Graphics.MeasureString(this.text, font);
                    // The text is centred horizontally and placed just below the image, starting
                    // at its bottom edge.
                    x = r.Left + r.Width / 2 - size.Width / 2;
                    y = r.Top + r.Height;

                    SolidBrush brush = new SolidBrush(Color.Black);
                    try
                    {
                        e.Graphics.DrawString(this.text, font, brush, x, y);
                    }
                    finally
                    {
                        brush.Dispose();
                    }
                }
                finally
                {
                    font.Dispose();
                }
            }

            ImageAttributes attributes = new ImageAttributes();
            // The same colour is passed as the low and high bound of the key, so only that exact
            // colour becomes transparent.
            if (this.trasp == Color.Empty)
                attributes.ClearColorKey();
            else
                attributes.SetColorKey(this.trasp, this.trasp);

            if (this.isclicked)
            {
                if (this.imgdn != null)
                    e.Graphics.DrawImage(this.imgdn, r, 0, 0, this.imgdn.Width, this.imgdn.Height, GraphicsUnit.Pixel, attributes);
            }
            else
            {
                if (this.imgup != null)
                    e.Graphics.DrawImage(this.imgup, r, 0, 0, this.imgup.Width, this.imgup.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        public static void AddEventHandlerManager(Control ctl, IImgButton ibtn, ImgButton btn)
        {
        	// Every handler registered here has a counterpart in RemoveEventHandlerManager;
        	// removal works because delegates built from the same method on the same instance
        	// compare equal.
        	ctl.MouseDown += new MouseEventHandler(btn.MouseDown);
            ctl.MouseUp += new MouseEventHandler(btn.MouseUp);
            ctl.MouseMove += new MouseEventHandler(btn.MouseMove);
            ctl.Paint += new PaintEventHandler(btn.Paint);
            btn.Click += new BriraRa.ImgButton.ClickEventHandler(ibtn.ImgButton_Click);
            btn.Invalidate += new BriraRa.ImgButton.InvalidateEventHandler(ibtn.ImgButton_Invalidate);
        }
        public static void RemoveEventHandlerManager(Control ctl, IImgButton ibtn, ImgButton btn)
        {
            ctl.MouseDown -= new MouseEventHandler(btn.MouseDown);
            ctl.MouseUp -= new MouseEventHandler(btn.MouseUp);
            ctl.MouseMove -= new MouseEventHandler(btn.MouseMove);
            ctl.Paint -= new PaintEventHandler(btn.Paint);
            btn.Click -= new BriraRa.ImgButton.ClickEventHandler(ibtn.ImgButton_Click);
            btn.Invalidate -= new BriraRa.ImgButton.InvalidateEventHandler(ibtn.ImgButton_Invalidate);
        }

        public void KeyDown(int currentPage, int number)
        {
            // number is a character code: the key '3' (code 51) minus '0' (48) gives 3, matched
            // against PageIdx, and only on the page currently shown.
            if (currentPage == this.page && (number - '0') == this.PageIdx)
            {
                // The pressed look is shown even when the button is disabled; only KeyUp checks
                // enabled before raising Click.
                this.isclicked = true;
                this.Invalidate(this);
            }
        }

        public void KeyUp(int currentPage, int number)
        {
            if (currentPage == this.page && (number - '0') == this.PageIdx)
            {
                this.isclicked = false;
                this.Invalidate(this);
                // Unlike MouseUp, no position test applies: releasing the matching digit on the
                // right page is enough.
                if (this.enabled)
                    this.Click(this);
            }
        }

        private bool inClick = false;
    }
}
