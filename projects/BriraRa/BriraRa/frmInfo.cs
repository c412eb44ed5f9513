/*
 * Shows an information popup with the product version, OS, Compact Framework version, screen size
 * and DPI, and the window cache. The constructor only turns off caching for this form. InitUI
 * creates the controls, so it has to run before Populate, which replaces the designer's
 * placeholder texts with values read at run time. The toolbar closes the form, and the "..."
 * button lists the cached windows.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BriraRa {
	/// <summary>
	/// Summary description for frmInfo.
	/// </summary>
	public class frmInfo : FormStack {
		private System.Windows.Forms.ToolBarButton btnCanc;
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblNetCF;
		private System.Windows.Forms.Label lblSO;
		private System.Windows.Forms.Label labelCacheForm;
		private System.Windows.Forms.Button buttonCacheDetails;
		private System.Windows.Forms.Label labelResolution;
		private System.Windows.Forms.ToolBar toolBar1;
		
		public frmInfo() {
			// NBNB
			// E' una popup, ne disabilito la cache che consumerebbe inutile memoria
			EnableCache = false;
		}

		protected override void Dispose( bool disposing ) {
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnCanc = new System.Windows.Forms.ToolBarButton();
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.lblNetCF = new System.Windows.Forms.Label();
			this.lblSO = new System.Windows.Forms.Label();
			this.labelCacheForm = new System.Windows.Forms.Label();
			this.buttonCacheDetails = new System.Windows.Forms.Button();
			this.labelResolution = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.Add(this.btnCanc);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// lblProduct
			// 
			this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblProduct.Location = new System.Drawing.Point(3, 25);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(224, 24);
			this.lblProduct.Text = "BriraRa  4.0   (24.07.1405.3009)";
			// 
			// lblCopyright
			// 
			this.lblCopyright.Location = new System.Drawing.Point(3, 49);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(224, 40);
			this.lblCopyright.Text = "Copyright  2006 Alfa Software Srl. Tutti i diritti riservati.";
			// 
			// lblNetCF
			// 
			this.lblNetCF.Location = new System.Drawing.Point(3, 137);
			this.lblNetCF.Name = "lblNetCF";
			this.lblNetCF.Size = new System.Drawing.Size(224, 40);
			this.lblNetCF.Text = "Microsoft .Net Compact Framework (1.1.2344.2323)";
			// 
			// lblSO
			// 
			this.lblSO.Location = new System.Drawing.Point(3, 105);
			this.lblSO.Name = "lblSO";
			this.lblSO.Size = new System.Drawing.Size(224, 18);
			this.lblSO.Text = "Microsoft Windows CE 4.20";
			// 
			// labelCacheForm
			// 
			this.labelCacheForm.Location = new System.Drawing.Point(3, 240);
			this.labelCacheForm.Name = "labelCacheForm";
			this.labelCacheForm.Size = new System.Drawing.Size(207, 15);
			this.labelCacheForm.Text = "Cache form";
			// 
			// buttonCacheDetails
			// 
			this.buttonCacheDetails.Location = new System.Drawing.Point(207, 237);
			this.buttonCacheDetails.Name = "buttonCacheDetails";
			this.buttonCacheDetails.Size = new System.Drawing.Size(20, 20);
			this.buttonCacheDetails.TabIndex = 0;
			this.buttonCacheDetails.Text = "...";
			this.buttonCacheDetails.Click += new System.EventHandler(this.buttonCacheDetails_Click);
			// 
			// labelResolution
			// 
			this.labelResolution.Location = new System.Drawing.Point(3, 187);
			this.labelResolution.Name = "labelResolution";
			this.labelResolution.Size = new System.Drawing.Size(224, 40);
			this.labelResolution.Text = "Display Resolution (WxH): {0}x{1} Display Scale Factor (WxH): {2}x{3}";
			// 
			// frmInfo
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size( 240, 268 );
			this.ControlBox = false;
			this.Controls.Add( this.labelResolution );
			this.Controls.Add( this.buttonCacheDetails );
			this.Controls.Add( this.labelCacheForm );
			this.Controls.Add( this.lblSO );
			this.Controls.Add( this.lblNetCF );
			this.Controls.Add( this.lblCopyright );
			this.Controls.Add( this.lblProduct );
			this.Controls.Add( this.toolBar1 );
			this.Name = "frmInfo";
			this.Text = "frmInfo";
			this.ResumeLayout( false );

		}
		#endregion

		protected override ToolBar StandardToolBar {
			get { return toolBar1; }
		}

		// END OF 1ST TIME INITIALIZATION
		public override void InitUI() {
			InitializeComponent();
			// Runs after InitializeComponent so that StandardToolBar hands the base class a
			// toolbar that already exists.
			base.InitUI();
			btnCanc.ImageIndex  = Shared.ToolBarButton.Undo;
		} // InitUI
		
		//-- SECOND TIME OR MORE INITIALIZATION --

		public override void Populate() {
			lblProduct.Text = string.Format("{0}  {1}  ({2})", "Business Mobile", Shared.GetVersion(true), Shared.GetVersion(false));		// Nome, Versione precisa, Release esatta
			lblCopyright.Text = "Copyright  2006 Beta Sistemi Srl\nTutti i diritti riservati.";
			lblSO.Text = Environment.OSVersion.ToString();
			// Prints the parts as Major.Minor.Revision.Build, with Revision before Build, which
			// differs from the order Version.ToString uses.
			lblNetCF.Text = "Microsoft .Net Compact Framework\n" + string.Format("({0}.{1}.{2}.{3})", Environment.Version.Major, Environment.Version.Minor, Environment.Version.Revision, Environment.Version.Build);

			float DpiX, DpiY;
			Shared.DisplayDPI(this, out DpiX, out DpiY);
			// Shows the screen bounds in pixels together with the DPI returned by
			// Shared.DisplayDPI.
			this.labelResolution.Text = string.Format("Display resolution (WxH): {0}x{1}\nDisplay DPI (X-Y): {2}-{3}", 
				Screen.PrimaryScreen.Bounds.Width,
				Screen.PrimaryScreen.Bounds.Height,
				DpiX, DpiY);

			// -- VERSIONE BUILD PDA --
			string deviceType = "";
			string deviceSOVersion = "";
			string deviceId = "";
			string devicePlatformId = "";
			
			// A NotSupportedException is ignored without a message; any other exception is shown
			// in a message box, and Populate still goes on to fill the cache label.
			try {
				Shared.Device.GetDeviceIDFormatted(out deviceType, out deviceSOVersion, out deviceId, out devicePlatformId);
			} catch ( NotSupportedException ) {
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}
			
			labelCacheForm.Text = string.Format("Finestre nella cache: {0}", Shared.fs.Cache.Count);
		} // Populate
		
		private void buttonCacheDetails_Click(object sender, System.EventArgs e) {
			string messaggio = "Finestre nella cache\r\n";
			
			// Adds one line per cache key under the header; with two cached windows the message
			// has three lines.
			foreach (string elementoCache in Shared.fs.Cache.Keys) {
				messaggio = messaggio + elementoCache + "\r\n";
			}
			MessageBox.Show(messaggio, "Informazioni cache");
		}

		// --- Event handling ---
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			// Closes the form for every toolbar button, because the handler never checks e.Button.
			this.Close();
		}
	}
}
