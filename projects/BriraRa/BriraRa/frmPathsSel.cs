/*
 * A dialog that lists profile paths and returns the one the user picks. The caller supplies an
 * ArrayList of strings as args[0], and LoadDataThread stores it. Populate fills the list box and
 * preselects the first entry. OK and Annulla only set DialogResult, and the chosen path is then
 * read from SelectedPath.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRa
{
	/// <summary>
	/// Summary description for frmPathsSel.
	/// </summary>
	public class frmPathsSel : FormStack
	{
        private System.Windows.Forms.Button cmdAnnulla;
        private System.Windows.Forms.ListBox lstPaths;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdConferma;
		/// <summary>
		/// Set in LoadDataThread from args[0] and read by Populate.
		/// </summary>
		private System.Collections.ArrayList paths;
        #region Codice generato da Progettazione Windows Form

		public frmPathsSel()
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
            this.cmdAnnulla = new System.Windows.Forms.Button();
            this.cmdConferma = new System.Windows.Forms.Button();
            this.lstPaths = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            // 
            // cmdAnnulla
            // 
            this.cmdAnnulla.Location = new System.Drawing.Point(128, 224);
            this.cmdAnnulla.Size = new System.Drawing.Size(96, 24);
            this.cmdAnnulla.Text = "Annulla";
            this.cmdAnnulla.Click += new System.EventHandler(this.cmdAnnulla_Click);
            // 
            // cmdConferma
            // 
            this.cmdConferma.Location = new System.Drawing.Point(12, 224);
            this.cmdConferma.Size = new System.Drawing.Size(96, 24);
            this.cmdConferma.Text = "OK";
            this.cmdConferma.Click += new System.EventHandler(this.cmdConferma_Click);
            // 
            // lstPaths
            // 
            this.lstPaths.Location = new System.Drawing.Point(12, 40);
            this.lstPaths.Size = new System.Drawing.Size(212, 156);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 21);
            this.label1.Size = new System.Drawing.Size(208, 16);
            this.label1.Text = "Path profili rilevati";
            // 
            // frmPathsSel
            // 
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lstPaths);
            this.Controls.Add(this.cmdAnnulla);
            this.Controls.Add(this.cmdConferma);
            this.Text = "Seleziona path";

        }
        #endregion

        #region Loady

        public override void InitUI()
        {
            this.InitializeComponent();
            base.InitUI();
        }

        public override void LoadDataThread()
        {
            // The args must be assigned before loading, and args[0] must be an ArrayList, or the
            // cast throws.
            if (args == null)
                throw new ArgumentException("Argomenti non assegnati");

            paths = (ArrayList)args[0];
            base.LoadDataThread();
        }

        public override void Populate()
        {
            // Clearing first keeps a repeated Populate from adding the same entries twice.
            lstPaths.Items.Clear();
            if (paths != null)
            {
                foreach (string s in paths)
                {
                    lstPaths.Items.Add(s);
                }
                if (lstPaths.Items.Count != 0)
                {
                    // Preselecting the first entry means SelectedPath returns a path even if the
                    // user confirms without choosing.
                    lstPaths.SelectedIndex = 0;
                }
            }
        }
        #endregion

        /// <summary>
        /// Restituisce il path selezionato
        /// </summary>
        public string SelectedPath
        {
            get
            {
                // With nothing selected, for example an empty list, this returns string.Empty
                // instead of null.
                if (lstPaths.SelectedIndex != -1)
                {
                    return ((string)lstPaths.SelectedItem);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        #region Eventi

        private void cmdConferma_Click(object sender, System.EventArgs e)
        {
            // The selection is not copied here; the caller reads SelectedPath afterwards.
            this.DialogResult=DialogResult.OK;
        }

        private void cmdAnnulla_Click(object sender, System.EventArgs e)
        {
            this.DialogResult=DialogResult.Cancel;
        }
        #endregion
    }
}
