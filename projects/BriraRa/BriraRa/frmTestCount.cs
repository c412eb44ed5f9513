/*
 * Shows a record count for each table of the local database and can run a memory profile of the
 * document form. InitUI lays out the form and adds the list columns. LoadDataThread stores
 * OneData.Data in data, which Populate then uses to count each name in tables and sum the total.
 * The profile button opens and closes frmDoc a hundred times between StartProfile and SaveTrace.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.Common;



using LorleTec.Core;

namespace BriraRa
{
	/// <summary>
	/// Conteggio dei record delle tabelle del database locale.
	/// </summary>
	public class frmTestCount : FormStack
	{
		private System.Windows.Forms.ListView listViewCount;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnCanc;
		private System.Windows.Forms.Button buttonProfiler;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label labelTot;
		private OneData data;

		/// <summary>
		/// Each name is concatenated into "select count(*) from ...", so only table names belong
		/// here; the list order is the display order.
		/// </summary>
		private string [] tables = 
		{
			"Anag", 
			"AnagDest", 
			"AnagAbb", 
			"Articoli", 
			"ArticoliKit", 
			"ArticoliFreq", 
			"ArticoliRiass", 
			"ArticoliUm",
			"Azioni",
			"Barcode",
			"Budget",
			"Calend",
			"CatalRig",
			"CatalTes",
			"FilesRig",
			"Listini",
			"ListiniGrp",
			"Matricole",
			"DocRigDet",
			"MobRep",
			"DocRig",
			"DocTes",
			"DocStor",
			"ProgrLotti",
			"ProgrSta",
			"ProgrAnag",
			"ProgrArt",
			"Provv",
			"Scaden",
			"Sconti",
			"ScontiGrp",
			"TbAgenti",
			"TbAgentiRel",
			"TbCauMag",
			"TbCauTra",
			"TbDocTipo",
			"TbGMerc",
			"TbIva",
			"TbListini",
			"TbMag",
			"TbNote",
			"TbNume",
			"TbPaga",
			"TbPorto",
			"TbRaggr",
			"TbSGMerc",
			"TbVett",
		};

		/// <summary>
		/// Costruttore.
		/// </summary>
		public frmTestCount()
		{
			EnableCache = false;
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region WindowsForm generated code
		/// <summary>
		/// Inizializza i componenenti.
		/// </summary>
		private void InitializeComponent()
		{
			this.listViewCount = new System.Windows.Forms.ListView();
			this.labelTot = new System.Windows.Forms.Label();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnCanc = new System.Windows.Forms.ToolBarButton();
			this.buttonProfiler = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// listViewCount
			// 
			this.listViewCount.FullRowSelect = true;
			this.listViewCount.Location = new System.Drawing.Point(8, 8);
			this.listViewCount.Name = "listViewCount";
			this.listViewCount.Size = new System.Drawing.Size(224, 198);
			this.listViewCount.TabIndex = 2;
			this.listViewCount.View = System.Windows.Forms.View.Details;
			// 
			// labelTot
			// 
			this.labelTot.Location = new System.Drawing.Point(8, 218);
			this.labelTot.Name = "labelTot";
			this.labelTot.Size = new System.Drawing.Size(136, 16);
			this.labelTot.Text = "Totale rec.";
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.Add(this.btnCanc);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// buttonProfiler
			// 
			this.buttonProfiler.Location = new System.Drawing.Point(150, 237);
			this.buttonProfiler.Name = "buttonProfiler";
			this.buttonProfiler.Size = new System.Drawing.Size(82, 20);
			this.buttonProfiler.TabIndex = 3;
			this.buttonProfiler.Text = "&Genera ora";
			this.buttonProfiler.Click += new System.EventHandler(this.buttonProfiler_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 239);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 15);
			this.label1.Text = "Profilo velocità palmare";
			// 
			// frmTestCount
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonProfiler);
			this.Controls.Add(this.toolBar1);
			this.Controls.Add(this.labelTot);
			this.Controls.Add(this.listViewCount);
			this.MinimizeBox = false;
			this.Name = "frmTestCount";
			this.Text = "Info database";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Barra strumenti standard.
		/// </summary>
		protected override ToolBar StandardToolBar
		{
			get { return toolBar1; }
		}
 

		/// <summary>
		/// Chiamato alla creazione della form.  Inizializza tutte le componenti grafiche.
		/// </summary>
		public override void InitUI()
		{
			InitializeComponent();
			base.InitUI ();
		
			btnCanc.ImageIndex = Shared.ToolBarButton.Undo;

			listViewCount.Columns.Add("Tabella", 140 * Shared.DisplayScaleRatio, System.Windows.Forms.HorizontalAlignment.Left);
			listViewCount.Columns.Add("Rec", 60 * Shared.DisplayScaleRatio, System.Windows.Forms.HorizontalAlignment.Right);
		}


		/// <summary>
		/// Thread che crea o apre la connessione al db.
		/// </summary>
		public override void LoadDataThread()
		{
			data = OneData.Data;
			base.LoadDataThread();
		}


		/// <summary>
		/// Carica i dati nella form.
		/// </summary>
		public override void Populate()
		{
			int nTotali = 0;
			WaitCursor.Show(true);
			try
			{
				listViewCount.Items.Clear();
				foreach(string table in tables)
				{
					// -1 remains when the count query throws, so that table shows -1, is left out
					// of the total, and the loop continues.
					int nRec = -1;
					try { 
						nRec = data.ExecuteScalarInt("select count(*) from " + table); 
						nTotali += nRec;
					} 
                    catch (Exception) 
                    {
					}

					ListViewItem li = new ListViewItem(table);
					// The format groups thousands and keeps a final digit: 1234567 shows as
					// 1,234,567 under a comma-grouping culture, and 0 shows as 0.
					li.SubItems.Add(nRec.ToString("###,###,##0"));
					listViewCount.Items.Add(li);
					// Pumps messages after each row so the list repaints while the loop runs on
					// the UI thread.
					Application.DoEvents();
				}
			}
			catch (Exception ex)
			{
				Shared.HandleError(this, ex);
			}
			finally
			{
				WaitCursor.Show(false);
			}
			// Set after the finally block, so after an error the label shows the sum of the counts
			// read so far.
			labelTot.Text = "Totale rec. " + nTotali.ToString("###,###,##0");
			labelTot.Refresh();
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Any toolbar button closes the form with OK.
			DialogResult = DialogResult.OK;
		}

		private void buttonProfiler_Click(object sender, System.EventArgs e)
		{
			Profile();
		}
  
		private void Profile()
		{
			// Get documento
			// new 
			Documenti.KeyDoc docKey = Documenti.NewDoc(Global.Anag.CodDocTipo);
			// When no new document key is returned, nothing is profiled.
			if(docKey != null)
			{
				// profila il primo 
				frmDoc frmFirst = (frmDoc)Shared.fs.Push(typeof(frmDoc), docKey, "", 0, true);
				// This first open and close happens before StartProfile, so it is kept out of the
				// trace.
				frmFirst.Close(); 

				util.MemoryProfiler.StartProfile();
				
				// genera 100
				for(int i=0;i<100;i++)
				{
					// The step index and start time are set before each open so that DumpInfo
					// records them for that pass.
					util.MemoryProfiler.profileStep = i;
					util.MemoryProfiler.debugStart = DateTime.Now;
  
					frmDoc frmp = null;

					// apre di nuovo la form, questo meccanismo è statico a seconda del tipodoc
					if(docKey != null)
					frmp = (frmDoc)Shared.fs.Push(typeof(frmDoc), docKey, "", 0, true);
  
					util.MemoryProfiler.DumpInfo(0, "frmDoc", "Main");

					Application.DoEvents();
					Application.DoEvents();
					Application.DoEvents();
					Application.DoEvents();

					frmp.Close();

					Application.DoEvents();
					Application.DoEvents();
					Application.DoEvents();
					Application.DoEvents();
				} 

				// The trace is saved only once, after all 100 passes.
				util.MemoryProfiler.SaveTrace();
				MessageBox.Show("Generazione dati eseguita.");

			} // end if docKey!=null

		}








	}
}
