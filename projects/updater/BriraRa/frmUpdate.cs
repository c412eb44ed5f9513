/*
 * Shows an update screen for a named program, with one image button for each connection in the
 * current profile, up to three. Pressing a button asks for confirmation, loads that connection
 * into the shared profile and derives the update server address from its host. The library Update
 * class then downloads and installs the update, and the form reports its status and byte progress
 * in labels. The form closes only when the update finishes without an exception, and errors go to
 * the shared handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using LorleTec.Nano;
using LorleTec.Nano.Network;

using Shared = BriraRa.Shared;

using BriraRa.util;

namespace BriraRa
{
	public class frmUpdate : FormStack
	{
		#region Classi interne
		/// <summary>
		/// Holds the image pair and panel position for one shortcut button; the list built in
		/// InitUI sets how many connections can be shown.
		/// </summary>
		private class Tasto
		{
			public int PosX;
			public int PosY;
			public string ImgUp;
			public string ImgDown;

			public Tasto(string imgUp, string imgDn, int posX, int posY)
			{
				this.PosX = posX;
				this.PosY = posY;
				this.ImgUp = imgUp;
				this.ImgDown = imgDn;
			}
		}
		#endregion

		#region Costruttore
		/// <summary>
		/// The parameterless constructor runs first, so the buttons already exist when these values
		/// are stored for UpdateProgram and the install callback.
		/// </summary>
		public frmUpdate(string programName, string programVer, string callbackexe, string callbackargs)
			: this()
		{
			this.programName = programName;
			this.programVer = programVer;
			this.callbackexe = callbackexe;
			this.callbackargs = callbackargs;
			this.labelInfo.Text = string.Format("Aggiornamento di {0}", programName);
			this.labelCurrVer.Text = string.Format("Versione corrente: {0}", programVer);
			this.labelDownloadProgress.Text = "";
		}

		private string programVer = "";
		private string programName = "";
		private string callbackexe = "";
		private string callbackargs = "";

		public frmUpdate()
		{
			EnableCache = false;
			InitUI();
			Populate();
		}
		#endregion

		#region Variabili
		private System.Windows.Forms.Panel pnlTasti;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnCanc;

		private MenuPanel pnl;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Label labelCurrVer;
		private System.Windows.Forms.Label labelNewVer;
		private System.Windows.Forms.Label labelStato;
		private System.Windows.Forms.Label labelDownloadProgress;
		private ArrayList tasti;
		private enum TipoReport { Chiusura = 1, Sincronia = 2 }
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region Codice generato da Progettazione Windows Form
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlTasti = new System.Windows.Forms.Panel();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnCanc = new System.Windows.Forms.ToolBarButton();
			this.labelInfo = new System.Windows.Forms.Label();
			this.labelStatus = new System.Windows.Forms.Label();
			this.labelCurrVer = new System.Windows.Forms.Label();
			this.labelNewVer = new System.Windows.Forms.Label();
			this.labelStato = new System.Windows.Forms.Label();
			this.labelDownloadProgress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pnlTasti
			// 
			this.pnlTasti.Location = new System.Drawing.Point(0, 196);
			this.pnlTasti.Name = "pnlTasti";
			this.pnlTasti.Size = new System.Drawing.Size(240, 72);
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.btnCanc});
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// labelInfo
			// 
			this.labelInfo.BackColor = System.Drawing.Color.LightGray;
			this.labelInfo.Location = new System.Drawing.Point(3, 5);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(234, 18);
			this.labelInfo.Text = "labelInfo";
			this.labelInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new System.Drawing.Point(3, 146);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(234, 27);
			this.labelStatus.Text = "labelStatus";
			// 
			// labelCurrVer
			// 
			this.labelCurrVer.Location = new System.Drawing.Point(3, 33);
			this.labelCurrVer.Name = "labelCurrVer";
			this.labelCurrVer.Size = new System.Drawing.Size(234, 16);
			this.labelCurrVer.Text = "Versione attuale: ";
			// 
			// labelNewVer
			// 
			this.labelNewVer.Location = new System.Drawing.Point(3, 59);
			this.labelNewVer.Name = "labelNewVer";
			this.labelNewVer.Size = new System.Drawing.Size(234, 18);
			this.labelNewVer.Text = "Nuova versione:";
			// 
			// labelStato
			// 
			this.labelStato.BackColor = System.Drawing.Color.LightGray;
			this.labelStato.Location = new System.Drawing.Point(3, 122);
			this.labelStato.Name = "labelStato";
			this.labelStato.Size = new System.Drawing.Size(234, 15);
			this.labelStato.Text = "Stato operazione";
			// 
			// labelDownloadProgress
			// 
			this.labelDownloadProgress.Location = new System.Drawing.Point(4, 180);
			this.labelDownloadProgress.Name = "labelDownloadProgress";
			this.labelDownloadProgress.Size = new System.Drawing.Size(231, 15);
			this.labelDownloadProgress.Text = "labelDownloadProgress";
			this.labelDownloadProgress.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// frmUpdate
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.labelDownloadProgress);
			this.Controls.Add(this.labelStato);
			this.Controls.Add(this.labelNewVer);
			this.Controls.Add(this.labelCurrVer);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.pnlTasti);
			this.Controls.Add(this.toolBar1);
			this.Name = "frmUpdate";
			this.Text = "Aggiornamento";
			this.ResumeLayout(false);

		}
		#endregion

		#region Eventi Form
		protected override ToolBar StandardToolBar { get { return toolBar1; } }
		#endregion

		#region Funzioni di inizializzazione

		public override void InitUI()
		{
			this.InitializeComponent();

			base.InitUI();

			this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;

			// Three slots on one row, at x 24, 96 and 168.
			tasti = new ArrayList();
			Tasto t;
			t = new Tasto("folder_orangeup.bmp", "folder_orangedn.bmp", 24, 3);
			tasti.Add(t);
			t = new Tasto("folder_cyanup.bmp", "folder_cyandn.bmp", 96, 3);
			tasti.Add(t);
			t = new Tasto("folder_greenup.bmp", "folder_greendn.bmp", 168, 3);
			tasti.Add(t);
		}

		#region LoadDataThread()
		public override void LoadDataThread()
		{
			base.LoadDataThread();
		}
		#endregion

		#region Populate()
		public override void Populate()
		{
			WaitCursor.Show(true);

			this.labelNewVer.Text = "";
			this.labelStatus.Text = "";

			pnl = new MenuPanel(pnlTasti, 48, 48, new string[] { });
			pnl.Click -= new MenuPanel.ClickEventHandler(pnl_Click);
			pnl.Click += new MenuPanel.ClickEventHandler(pnl_Click);

			try
			{
				int i = 0;

				// Each connection becomes a button keyed by its code, with an index starting at 1;
				// with four connections the fourth one shows the message and the loop stops.
				foreach (Shared.ComboBoxClass c in Shared.GetCurrentParamAz.GetListCon())
				{
					if (i < tasti.Count)
					{
						Tasto t = (Tasto)tasti[i];
						pnl.AddButton(c.Cod, i + 1, c.Des, t.ImgUp, t.ImgDown, t.PosX, t.PosY, 0, 0);
						i++;
					}
					else
					{
						MessageBox.Show("I tasti shortcut eccedono le " + tasti.Count.ToString() + " posizioni", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
						break;
					}
				}
				pnl.Show();
				WaitCursor.Show(false);
			}
			catch (Exception exc)
			{
				Shared.HandleError(this, exc);
			}
		}

		private void pnl_Click(ImgButton btn)
		{
			try
			{
				// Button2 makes No the default answer; a successful update closes the form, and a
				// failed one leaves it open.
				if (MessageBox.Show("Proseguire con l'aggiornamento", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
					if (UpdateProgram(int.Parse(btn.Key)))
						SaveAndClose();
			}
			catch (Exception exc)
			{
				Shared.HandleError(this, exc);
			}
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			SaveAndClose();
		}

		private void SaveAndClose()
		{
			Close();
		}
		#endregion

		#region UpdateProgram()
		/// <summary>
		/// Returns true only if the whole sequence runs without an exception, because exceptions
		/// are passed to the shared handler here. The form is disabled while it runs and is enabled
		/// again in finally.
		/// </summary>
		private bool UpdateProgram(int connectionCode)
		{
			bool RetVal = false;
			base.Enabled = false;
			WaitCursor.Show(true);

			try
			{

				// If the code is not found, LeggiCon resets the connection fields, so IISServer
				// holds its default placeholder text.
				Shared.GetCurrentParamAz.LeggiCon(Shared.GetCurrentParamAz.Cod, connectionCode);

				string uid = Shared.GetCurrentParamAz.Uid;
				string domain = "";

				if (uid != null && uid.IndexOf('\\') >= 0)
				{
					var parts = uid.Split('\\');
					domain = parts[0];
					uid = parts[1];
				}

				System.Net.NetworkCredential credentials = new System.Net.NetworkCredential(uid, Shared.GetCurrentParamAz.Pwd);
				credentials.Domain = domain;

				string vwup = "";

				var us = Shared.GetCurrentParamAz.IISServer.Split(':');

				if (us.Length != 1 && us.Length != 2)
				{
					throw new ArgumentException(string.Format("l'indirizzo {0} del server One non è valido (es. indirizzo:porta)", Shared.GetCurrentParamAz.IISServer));
				}

				vwup = string.Format("http://{0}:81/sqlce35/", us[0]);

				this.labelDownloadProgress.Text = "";

				var update = new LorleTec.Nano.Updates.Update(vwup, programName, credentials);
				update.StatusMessage += new LorleTec.Nano.Updates.Update.StatusMessageEventHandler(update_StatusMessage);
				update.DownloadProgress += new DownloadProgessEventHandler(update_DownloadProgress);
				try
				{
					this.labelNewVer.Text = string.Format("Versione aggiornamento: {0}", update.GetRemoteVersion());
					string[] files;
					if (update.DownloadUpdate(out files))
					{
						update.InstallUpdate(files, callbackexe, callbackargs);
					}
				}
				catch (Exception exc)
				{
					throw exc;
				}
				finally
				{
					// Both handlers are detached whether or not the update succeeds, so later
					// events no longer reach this form.
					update.DownloadProgress -= new DownloadProgessEventHandler(update_DownloadProgress);
					update.StatusMessage -= new LorleTec.Nano.Updates.Update.StatusMessageEventHandler(update_StatusMessage);
				}
				RetVal = true;
			}
			catch (Exception exc)
			{
				Shared.HandleError(this, exc);
				RetVal = false;
			}
			finally
			{
				base.Enabled = true;
				WaitCursor.Show(false);
			}
			return RetVal;
		}

		private void update_StatusMessage(object sender, string message)
		{
			this.labelStatus.Text = message;
			this.labelStatus.Refresh();
			// DoEvents processes pending messages so the new text shows while UpdateProgram is
			// still running.
			Application.DoEvents();
		}

		private void update_DownloadProgress(object sender, long bytesDownloaded, long bytesCount)
		{
			// Zero bytes marks the start, a count below the total shows progress such as "bytes
			// scaricati 512/2048", and anything else, including a count above the total, is shown
			// as finished.
			if (bytesDownloaded == 0)
			{
				this.labelDownloadProgress.Text = "inizio download";
			}
			else if (bytesDownloaded < bytesCount)
			{
				this.labelDownloadProgress.Text = string.Format("bytes scaricati {0}/{1}", bytesDownloaded, bytesCount);
			}
			else
			{
				this.labelDownloadProgress.Text = "download terminato";
			}
			this.labelDownloadProgress.Refresh();
		}
		#endregion

		#endregion


	}
}
