/*
 * A license form that shows this device's identifier in four read-only fields, followed by a
 * checksum of their joined text. A button asks the sync server whether the license is active and
 * writes the answer into lblStato. Controls exist only after InitUI runs, so Populate and the
 * click handlers depend on InitUI having run first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRa
{
	/// <summary>
	/// Summary description for frmLicenza.
	/// </summary>
	public class frmLicenza : FormStack
	{
		#region WinForm
		private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton btnCanc;
        private Button buttonCheckStatus;
        private Label lblStato;
        private TextBox txtCod1;
        private TextBox txtCod2;
        private TextBox txtCod3;
        private TextBox txtCod4;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label7;
        private TextBox txtCodCS;

		public frmLicenza()
		{			
			EnableCache = false;
		}

		/// <summary>
		/// Pulire le risorse in uso.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.buttonCheckStatus = new Button();
            this.lblStato = new Label();
            this.txtCod1 = new TextBox();
            this.txtCod2 = new TextBox();
            this.txtCod3 = new TextBox();
            this.txtCod4 = new TextBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label7 = new Label();
            this.txtCodCS = new TextBox();
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // buttonCheckStatus
            // 
            this.buttonCheckStatus.Location = new System.Drawing.Point(82, 155);
            this.buttonCheckStatus.Size = new System.Drawing.Size(126, 20);
            this.buttonCheckStatus.Text = "Stato attivazione";
            this.buttonCheckStatus.Click += new EventHandler(this.buttonCheckStatus_Click);
            // 
            // lblStato
            // 
            this.lblStato.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblStato.Location = new System.Drawing.Point(32, 199);
            this.lblStato.Size = new System.Drawing.Size(176, 53);
            this.lblStato.Text = "ATTIVA";
            this.lblStato.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtCod1
            // 
            this.txtCod1.Location = new System.Drawing.Point(32, 33);
            this.txtCod1.ReadOnly = true;
            this.txtCod1.Size = new System.Drawing.Size(79, 21);
            this.txtCod1.Text = "A10E0068";
            // 
            // txtCod2
            // 
            this.txtCod2.Location = new System.Drawing.Point(129, 33);
            this.txtCod2.ReadOnly = true;
            this.txtCod2.Size = new System.Drawing.Size(79, 21);
            this.txtCod2.Text = "A10E0068";
            // 
            // txtCod3
            // 
            this.txtCod3.Location = new System.Drawing.Point(32, 90);
            this.txtCod3.ReadOnly = true;
            this.txtCod3.Size = new System.Drawing.Size(79, 21);
            this.txtCod3.Text = "A10E0068";
            // 
            // txtCod4
            // 
            this.txtCod4.Location = new System.Drawing.Point(129, 90);
            this.txtCod4.ReadOnly = true;
            this.txtCod4.Size = new System.Drawing.Size(79, 21);
            this.txtCod4.Text = "A10E0068";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(32, 10);
            this.label2.Size = new System.Drawing.Size(29, 20);
            this.label2.Text = "1";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(129, 10);
            this.label3.Size = new System.Drawing.Size(29, 20);
            this.label3.Text = "2";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(32, 67);
            this.label4.Size = new System.Drawing.Size(29, 20);
            this.label4.Text = "3";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(129, 67);
            this.label5.Size = new System.Drawing.Size(29, 20);
            this.label5.Text = "4";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(32, 131);
            this.label7.Size = new System.Drawing.Size(29, 20);
            this.label7.Text = "5";
            // 
            // txtCodCS
            // 
            this.txtCodCS.Location = new System.Drawing.Point(32, 154);
            this.txtCodCS.ReadOnly = true;
            this.txtCodCS.Size = new System.Drawing.Size(29, 21);
            this.txtCodCS.Text = "F6";
            // 
            // frmLicenza
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtCodCS);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtCod4);
            this.Controls.Add(this.txtCod3);
            this.Controls.Add(this.txtCod2);
            this.Controls.Add(this.txtCod1);
            this.Controls.Add(this.lblStato);
            this.Controls.Add(this.buttonCheckStatus);
            this.Controls.Add(this.toolBar1);
            this.Text = "Gestione licenza";

        }

        /// <summary>
        /// Hands toolBar1 to the base form; it stays null until InitializeComponent has run.
        /// </summary>
        protected override System.Windows.Forms.ToolBar StandardToolBar
        {
            get
            {
                return toolBar1;
            }
        }
		#endregion

		#region Loady

		public override void InitUI()
		{
            // The controls are built before base.InitUI, so StandardToolBar already returns a real
            // toolbar when the base class runs.
            this.InitializeComponent();
			base.InitUI();
			btnCanc.ImageIndex=Shared.ToolBarButton.Undo;
		}
        public override void Populate()
        {
            // If the device call throws, the four parts stay empty, and the checksum is still
            // computed and shown.
            string p1 = "";
            string p2 = "";
            string p3 = "";
            string p4 = "";

            try
            {
                Shared.Device.GetDeviceIDFormatted(out p1, out p2, out p3, out p4);
            }
            catch (NotSupportedException)
            { }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // The checksum covers the four parts joined in order, e.g. "A" + "B" + "C" + "D" is
            // hashed as "ABCD".
            string cs = Shared.ComputeChecksum(p1 + p2 + p3 + p4);

            txtCod1.Text = p1;
            txtCod2.Text = p2;
            txtCod3.Text = p3;
            txtCod4.Text = p4;
            txtCodCS.Text = cs;
        }
		#endregion

		#region Eventi
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Any toolbar button closes the form; btnCanc is the only one added.
			Close();
		}

        private void buttonCheckStatus_Click(object sender, EventArgs e)
        {
            // This stays false when any step throws, so after the error is handled the label reads
            // NON VALIDA.
            bool valida = false;
            try
            {
                // The options come from the current company parameters and the device GUID,
                // written as 32 uppercase hex digits with no hyphens. The schema version is read
                // from preferences, with a default of 1.
                Sync.SyncOptions SyncOpt = new Sync.SyncOptions(Shared.GetLocalStorage(Shared.GetCurrentParamAz.PathDb),
                    "Mobile",
                    Shared.GetCurrentParamAz.CodAge,
                    "OneMob01",
                    Shared.Device.GetDeviceGuid().ToString("N").ToUpper(),
                    (short)Shared.GetCurrentParamAz.Cod,
                    Shared.Options.ReadValue("LocalSchemaVer", 1, "BriraRa", "Preference").AsInt,
                    new LorleTec.Sync.One.PublicationMetadata());

                // The server address is set on the options before the client is built from them.
                SyncOpt.ServerAddress = Shared.GetCurrentParamAz.IISServer;

                Sync.SyncBriraRaClient SyncObj = new Sync.SyncBriraRaClient(SyncOpt);
                valida = SyncObj.IsLicenseActive("2");
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
            if (valida)
                lblStato.Text = "Valida";
            else
                lblStato.Text = "NON VALIDA";
        }

		#endregion


    }
}
