/*
 * Lets the user pick a storage location. InitUI lists the logical drives in the combo. Selecting
 * one shows total, used and free space in MB and a proposed path. OK closes with DialogResult.OK
 * only when a path is shown, and callers read FilePath and set DesPath as the label text, which
 * also appears in the prompt.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRa
{
	/// <summary>
	/// Description of frmPathSel.
	/// </summary>
	public class frmPathSel : FormStack 
	{
		private System.Windows.Forms.Label lblTot;
		private System.Windows.Forms.Label lblLibera;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.ComboBox cmbStorage;
		private System.Windows.Forms.Label lblUso;
		private System.Windows.Forms.Label lblDesPath;
		private System.Windows.Forms.Button cmdConferma;
		private System.Windows.Forms.Button cmdAnnulla;
		private System.Windows.Forms.Label label1;

		public frmPathSel()
		{
			this.EnableCache = false;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		private void InitializeComponent() {
			this.lblTot = new System.Windows.Forms.Label();
			this.lblLibera = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.txtPath = new System.Windows.Forms.TextBox();
			this.cmbStorage = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblUso = new System.Windows.Forms.Label();
			this.lblDesPath = new System.Windows.Forms.Label();
			this.cmdConferma = new System.Windows.Forms.Button();
			this.cmdAnnulla = new System.Windows.Forms.Button();
			
			// 
			// lblTot
			// 
			this.lblTot.Location = new System.Drawing.Point(8, 136);
			this.lblTot.Size = new System.Drawing.Size(229, 16);
			this.lblTot.Text = "Spazio tot. scheda memoria: 245,45 MB";
			// 
			// lblLibera
			// 
			this.lblLibera.Location = new System.Drawing.Point(124, 160);
			this.lblLibera.Size = new System.Drawing.Size(104, 16);
			this.lblLibera.Text = "Libera: 245,45 MB";
			this.lblLibera.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(12, 184);
			this.progressBar1.Size = new System.Drawing.Size(216, 16);
			// 
			// txtPath
			// 
			this.txtPath.Location = new System.Drawing.Point(12, 96);
			this.txtPath.MaxLength = 100;
			this.txtPath.ReadOnly = true;
			this.txtPath.Size = new System.Drawing.Size(216, 21);
			// 
			// cmbStorage
			// 
			this.cmbStorage.Location = new System.Drawing.Point(12, 40);
			this.cmbStorage.Size = new System.Drawing.Size(216, 22);
			this.cmbStorage.SelectedIndexChanged += new System.EventHandler(this.cmbStorage_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "Risorsa";
			// 
			// lblUso
			// 
			this.lblUso.Location = new System.Drawing.Point(8, 160);
			this.lblUso.Size = new System.Drawing.Size(104, 16);
			this.lblUso.Text = "In uso: 245,45 MB";
			// 
			// lblDesPath
			// 
			this.lblDesPath.Location = new System.Drawing.Point(8, 80);
			this.lblDesPath.Size = new System.Drawing.Size(208, 16);
			this.lblDesPath.Text = "lblDesPath";
			// 
			// cmdConferma
			// 
			this.cmdConferma.Location = new System.Drawing.Point(12, 224);
			this.cmdConferma.Size = new System.Drawing.Size(96, 24);
			this.cmdConferma.Text = "OK";
			this.cmdConferma.Click += new System.EventHandler(this.cmdConferma_Click);
			// 
			// cmdAnnulla
			// 
			this.cmdAnnulla.Location = new System.Drawing.Point(132, 224);
			this.cmdAnnulla.Size = new System.Drawing.Size(96, 24);
			this.cmdAnnulla.Text = "Annulla";
			this.cmdAnnulla.Click += new System.EventHandler(this.cmdAnnulla_Click);

			// 
			// frmPathSel
			// 
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.cmdAnnulla);
			this.Controls.Add(this.cmdConferma);
			this.Controls.Add(this.lblDesPath);
			this.Controls.Add(this.lblUso);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblTot);
			this.Controls.Add(this.lblLibera);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.cmbStorage);
			this.ControlBox = false;
			this.Text = "Seleziona path";
		}
		
		/// <summary>
		/// InitializeComponent must run first because it creates the combo that the drives are
		/// added to.
		/// </summary>
		public override void InitUI() {
			InitializeComponent();
			base.InitUI();

			try {
				string[] drives = Shared.GetLogicalDrives();
				foreach (string drive in drives) {
					cmbStorage.Items.Add(drive);
				}
			} catch (Exception ex) {
				Shared.HandleError(this, ex);
			}
		}

		/// <summary>
		/// Shows zeros and an empty path, so OK refuses to close until a drive is chosen.
		/// </summary>
		public override void Populate()	{
			Db2Msk(0, 0, 0, "");
		}
		
		void cmbStorage_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbStorage.SelectedIndex != -1)
			{
				WaitCursor.Show(true);
				try
				{
					string path = cmbStorage.Text;
					DirectoryInfo di = new DirectoryInfo(path);
					Shared.StorageCard.DiskFreeSpace fds = Shared.StorageCard.GetDiskFreeSpace(path);
					// A root with no parent directory maps to the application path. Any other
					// directory gets a fixed subfolder under it.
					string filepath = (di.Parent == null) ? Shared.ApplicationPath : System.IO.Path.Combine(di.FullName, "Business Mobile");
					// Bytes are divided by 1024 × 1024, so 1,048,576 bytes shows as 1.00 MB.
					float totSpace = fds.TotalBytes / (1024f * 1024f);
					float libero = fds.FreeBytesAvailable / (1024f * 1024f);
					float uso = totSpace - libero;
					this.Db2Msk(totSpace, uso, libero, filepath);
					WaitCursor.Show(false);
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
				}
			}
		}
		
		void cmdConferma_Click(object sender, EventArgs e)
		{
			// With no path, a message is shown and the form stays open.
			if (this.FilePath.Trim() == string.Empty) {
				MessageBox.Show("Selezionare un " + this.DesPath + "\no premere Annulla.", "Business Mobile",
				                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		
		void cmdAnnulla_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
		
		private void Db2Msk(float tot, float uso, float lib, string filepath)
		{
			txtPath.Text = filepath;
			lblTot.Text = string.Format("Spazio tot. scheda memoria: {0:##,##0.00} MB", tot);
			lblUso.Text = string.Format("In uso: {0:##,##0.00} MB", uso);
			lblLibera.Text = string.Format("Libera: {0:##,##0.00} MB", lib);
			progressBar1.Minimum = 0;
			// Falls back to 100 when the total truncates to 0, for example in the zeroed state
			// that Populate sets.
			progressBar1.Maximum = (int) tot == 0 ? 100 : (int) tot;
			progressBar1.Value = (int) lib;
		}

		public string DesPath
		{
			get { return lblDesPath.Text; }
			set { lblDesPath.Text = value; }
		}

		public string FilePath
		{
			get { return txtPath.Text; }
		}

	}
	
}
