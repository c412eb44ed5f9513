/*
 * Exports documents entered on the handheld to an XML file and imports them back into the handheld
 * database, from a form with two buttons and an undo toolbar button. InitUI builds the controls
 * and the explanatory text. LoadDataThread stores the data access object and the lot-management
 * option, and both click handlers depend on those two fields. Export reads header rows, detail
 * rows and, when lot management is on, lot-detail rows into a DataSet and writes it to FILE_XML.
 * Import builds the same tables, reads the file into them and saves them through SaveMobDoc inside
 * one transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using System.IO;
using LorleTec.Core;

namespace BriraRa
{
    public class frmImpExp : FormStack
    {
        /// <summary>
        /// Export and import share this one path (the directory of the profiles path plus
        /// MobDoc.xml), so an import reads whatever the last export wrote.
        /// </summary>
        private readonly string FILE_XML = System.IO.Path.Combine(Path.GetDirectoryName(Shared.ProfilesPath), "MobDoc.xml");
		private ToolBar			toolBar1;
		private ToolBarButton	btnCanc;
        private Label labelMes;
        private Button cmdEsporta;
        private Button cmdImporta;
        private OneData data;
        /// <summary>
        /// Nonzero means lot management is on and the DocRigDet table is included; read from the
        /// options in LoadDataThread, with zero as the default.
        /// </summary>
        private int gestLotti;

        public frmImpExp()
        {
			EnableCache = false;
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }
        
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmImpExp));
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.labelMes = new System.Windows.Forms.Label();
            this.cmdEsporta = new System.Windows.Forms.Button();
            this.cmdImporta = new System.Windows.Forms.Button();
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // labelMes
            // 
            this.labelMes.Location = new System.Drawing.Point(20, 26);
            this.labelMes.Size = new System.Drawing.Size(192, 151);
            this.labelMes.Text = "";
            this.labelMes.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cmdEsporta
            // 
            this.cmdEsporta.Location = new System.Drawing.Point(30, 197);
            this.cmdEsporta.Size = new System.Drawing.Size(72, 20);
            this.cmdEsporta.Text = "Esporta";
            this.cmdEsporta.Click += new System.EventHandler(this.cmdEsporta_Click);
            // 
            // cmdImporta
            // 
            this.cmdImporta.Location = new System.Drawing.Point(129, 197);
            this.cmdImporta.Size = new System.Drawing.Size(72, 20);
            this.cmdImporta.Text = "Importa";
            this.cmdImporta.Click += new System.EventHandler(this.cmdImporta_Click);
            // 
            // frmImpExp
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.cmdImporta);
            this.Controls.Add(this.cmdEsporta);
            this.Controls.Add(this.labelMes);
            this.Controls.Add(this.toolBar1);
            this.Text = "Importa / Esporta";

        }
        #endregion

        protected override ToolBar  StandardToolBar
        {
	        get
	        { 
		        return toolBar1;
	        }
        }
		
        public override void InitUI()
        {
            // Controls are created before base.InitUI so that toolBar1, returned by
            // StandardToolBar, is not null if the base reads it.
            InitializeComponent();
			base.InitUI();

            labelMes.Text = "Questa procedura permette l'esportazione su file dei documenti " +
                "non ancora sincronizzati con il server, e la successiva importazione dopo aver inizializzato il database del palmare. " +
                "Le tabelle interessate sono testate, righe e lotti documenti (DocTes, DocRig, DocRigDet). " +
                "Il risultato dell'esportazione verra' memorizzato in '" + FILE_XML + "'";
            btnCanc.ImageIndex = Shared.ToolBarButton.Undo;            
		}

        public override void LoadDataThread()
        {
            this.data = OneData.Data;
            // A missing option yields "0", which turns lot handling off for both export and
            // import.
            this.gestLotti = Shared.Options.ReadValue("Gestione Lotti", "0", "BriraRa", "Globali").AsInt;
            base.LoadDataThread();
        }

        private void cmdEsporta_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Proseguire con l'esportazione?", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                try
                {
                    DataSet ds = new DataSet();
                    // Selects rows inserted by user 'Mobile' after the date of the company's last
                    // sync. The same filter is applied to headers, rows and lots.
                    string where = "UidIns = 'Mobile' AND DataIns > " + Conversions.ToSqlDateOnly(Shared.GetCurrentParamAz.LastSync);

                    DataTable testate = this.data.GetDocTes(where, "DocTes");
                    ds.Tables.Add(testate);
                    DataTable righe = this.data.GetDocRig(where, "DocRig");
                    ds.Tables.Add(righe);
                    if (this.gestLotti != 0)
                    {
                        DataTable lotti = this.data.GetDocRigDet(where, "DocRigDet");
                        ds.Tables.Add(lotti);
                    }

                    // The tables carry the names DocTes, DocRig and DocRigDet, so the XML elements
                    // match the tables the import creates under the same names.
                    ds.WriteXml(FILE_XML);

                    MessageBox.Show("Procedura completata.\n" + testate.Rows.Count.ToString() + " documenti esportati.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                }
                catch(Exception exc)
                {
                    Shared.HandleError(this, exc);
                }
            }
        }

        private void cmdImporta_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Proseguire con l'importazione?", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                try
                {
                    if (!File.Exists(FILE_XML))
                    {
                        MessageBox.Show("File importazione non trovato.\n" + FILE_XML, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        // Opened before any read so the save and commit below are all-or-nothing;
                        // any failure rolls back and rethrows to the outer handler.
                        DbTransaction tr = this.data.BeginTransaction();
                        try
                        {
                            DataSet ds = new DataSet();
                            // These tables are loaded to give ReadXml named tables to fill; any
                            // rows this filter returns stay in them alongside the rows from the
                            // file.
                            string where = "tipo = '' and anno = -1 and serie = '' and nr = -1";
                            DataTable testate = this.data.GetDocTes(where, "DocTes");
                            ds.Tables.Add(testate);
                            DataTable righe = this.data.GetDocRig(where, "DocRig");
                            ds.Tables.Add(righe);
                            DataTable lotti = null;
                            if (this.gestLotti != 0)
                            {
                                lotti = this.data.GetDocRigDet(where, "DocRigDet");
                                ds.Tables.Add(lotti);
                            }

                            // Rows go into the tables whose names match the XML elements, so the
                            // file must hold the same table names used above.
                            ds.ReadXml(FILE_XML);

                            // The blank and -1 arguments mirror the filter above; lotti is null
                            // when lot management is off.
                            this.data.SaveMobDoc(tr, "", -1, "", -1, testate, righe, lotti, gestLotti);
                            tr.Commit();

                            // The count is every header row now in testate: the rows read from the
                            // file plus any the filter returned.
                            MessageBox.Show("Procedura completata.\n" + testate.Rows.Count.ToString() + " documenti importati.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        }
                        catch(Exception exc_int)
                        {
                            tr.Rollback();
                            throw (exc_int);
                        }
                    }
                }
                catch (Exception exc)
                {
                    Shared.HandleError(this, exc);
                }
            }
        }

        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Setting DialogResult closes the form with OK.
            DialogResult = DialogResult.OK;
        } // toolBar1_ButtonClick
    } // frmImpExp
}
