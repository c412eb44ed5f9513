/*
 * A Windows Forms dialog that lists stored document rows in a grid and filters them by customer,
 * destination, article, document type, year and series, plus free text on a chosen column. InitUI
 * builds the controls. LoadDataThread then reads nine positional arguments into fields, loads the
 * grid profile and runs the first query. Populate copies those fields into the filter tab and
 * binds the grid and combo, so it needs data and profgrid set first. The Filter button copies the
 * inputs back into the fields, and BuilSQL turns them into conditions appended to the base query.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using BriraRa;
using BriraRa.controls;
                                    
using LorleTec.Core;

namespace BriraRa
{
	/// <summary>
	/// Summary description for frmZoomDocStor.
	/// </summary>
	public class frmZoomDocStor : FormStack
	{
        #region Members

        #region Controls
        /// <summary>
        /// ToolbarManager switches on the position of the pressed button in toolBar1.Buttons, so
        /// the Add order in InitializeComponent sets the case numbers: separators sit at 1, 3 and
        /// 7.
        /// </summary>
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabArt;
        private System.Windows.Forms.TabPage tabFiltro;
        private System.Windows.Forms.ToolBarButton btnCanc;
        private System.Windows.Forms.ToolBarButton btnFilter;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ToolBarButton btnZoomPlus;
        private System.Windows.Forms.ToolBarButton btnZoomMin;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton btnSetting;
        private System.Windows.Forms.ToolBarButton btnShrink;
        private System.Windows.Forms.ComboBox cmbFields;
        private System.Windows.Forms.CheckBox chkContiene;
        private LinkLabel lnkCodDest;
        private LinkLabel lnkAnaCod;
        private InputBox txtCodDest_des;
        private InputBox txtAnaCod_des;
        private InputBox txtCodDest;
        private InputBox txtAnaCod;
        private System.Windows.Forms.LinkLabel lnkGiroVisita;
        private BriraRa.controls.DataGrid dataGridEx;
        private System.Windows.Forms.LinkLabel lnkCodArt;
        private BriraRa.controls.InputBox txtCodArt_des;
        private BriraRa.controls.InputBox txtCodArt;
        private BriraRa.controls.GroupBox groupBox1;
        private Label label2;
        private Label label1;
        private LinkLabel lnkTipo;
        private InputBox txtTipo;
        private InputBox txtSerie;
        private InputBox txtAnno;
        private LinkLabel linkLabel1;
        private InputBox inputBox1;
        private InputBox txtFiltro;
        #endregion

		/// <summary>
		/// Result of the last query, bound to the grid; BuilSQL reads column types back through the
		/// grid's DataSource.
		/// </summary>
		private System.Data.DataTable dataTable;

        /// <summary>
        /// Base query taken from argument 1; BuilSQL appends to a local copy, so this stays
        /// unchanged after loading.
        /// </summary>
        private string sql = String.Empty;
		private ProfileGrid profgrid;
        private OneData data;

        /// <summary>
        /// Filter state shared by LoadDataThread, Populate, ShowResult and BuilSQL; an empty string
        /// or zero means that condition is left out of the query.
        /// </summary>
        private string filtro;
        /// <summary>
        /// Set only from the arguments and never read back from a control.
        /// </summary>
        private String anaTipo;
        private int anaCod;
        private String codDest;
        private String codArt;
        private String docTipo;
        private short docAnno;
        private String docSerie;
        
        #endregion

		/// <summary>
		/// Controls are created in InitUI, not here, so InitUI must run before anything touches
		/// them.
		/// </summary>
		public frmZoomDocStor()
		{
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
		/// <summary>
		/// Called from InitUI; Populate later overwrites the texts of the filter inputs set here.
		/// </summary>
		private void InitializeComponent()
		{
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.btnFilter = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.btnShrink = new System.Windows.Forms.ToolBarButton();
            this.btnZoomPlus = new System.Windows.Forms.ToolBarButton();
            this.btnZoomMin = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.btnSetting = new System.Windows.Forms.ToolBarButton();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabArt = new System.Windows.Forms.TabPage();
            this.txtFiltro = new BriraRa.controls.InputBox();
            this.dataGridEx = new BriraRa.controls.DataGrid();
            this.chkContiene = new System.Windows.Forms.CheckBox();
            this.cmbFields = new System.Windows.Forms.ComboBox();
            this.tabFiltro = new System.Windows.Forms.TabPage();
            this.lnkGiroVisita = new System.Windows.Forms.LinkLabel();
            this.lnkCodDest = new System.Windows.Forms.LinkLabel();
            this.lnkAnaCod = new System.Windows.Forms.LinkLabel();
            this.txtCodDest_des = new BriraRa.controls.InputBox();
            this.txtAnaCod_des = new BriraRa.controls.InputBox();
            this.txtCodDest = new BriraRa.controls.InputBox();
            this.txtAnaCod = new BriraRa.controls.InputBox();
            this.groupBox1 = new BriraRa.controls.GroupBox();
            this.lnkTipo = new System.Windows.Forms.LinkLabel();
            this.txtTipo = new BriraRa.controls.InputBox();
            this.txtSerie = new BriraRa.controls.InputBox();
            this.txtAnno = new BriraRa.controls.InputBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lnkCodArt = new System.Windows.Forms.LinkLabel();
            this.txtCodArt_des = new BriraRa.controls.InputBox();
            this.txtCodArt = new BriraRa.controls.InputBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.inputBox1 = new BriraRa.controls.InputBox();
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.Buttons.Add(this.toolBarButton1);
            this.toolBar1.Buttons.Add(this.btnFilter);
            this.toolBar1.Buttons.Add(this.toolBarButton2);
            this.toolBar1.Buttons.Add(this.btnShrink);
            this.toolBar1.Buttons.Add(this.btnZoomPlus);
            this.toolBar1.Buttons.Add(this.btnZoomMin);
            this.toolBar1.Buttons.Add(this.toolBarButton3);
            this.toolBar1.Buttons.Add(this.btnSetting);
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabArt);
            this.tabControl1.Controls.Add(this.tabFiltro);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 268);
            // 
            // tabArt
            // 
            this.tabArt.Controls.Add(this.txtFiltro);
            this.tabArt.Controls.Add(this.dataGridEx);
            this.tabArt.Controls.Add(this.chkContiene);
            this.tabArt.Controls.Add(this.cmbFields);
            this.tabArt.Location = new System.Drawing.Point(0, 0);
            this.tabArt.Size = new System.Drawing.Size(240, 245);
            this.tabArt.Text = "Articoli";
            // 
            // txtFiltro
            // 
            this.txtFiltro.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtFiltro.Location = new System.Drawing.Point(86, 35);
            this.txtFiltro.Size = new System.Drawing.Size(147, 23);
            // 
            // dataGridEx
            // 
            this.dataGridEx.Location = new System.Drawing.Point(8, 62);
            this.dataGridEx.Size = new System.Drawing.Size(225, 181);
            // 
            // chkContiene
            // 
            this.chkContiene.Location = new System.Drawing.Point(8, 38);
            this.chkContiene.Size = new System.Drawing.Size(84, 16);
            this.chkContiene.Text = "Contiene";
            // 
            // cmbFields
            // 
            this.cmbFields.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.cmbFields.Location = new System.Drawing.Point(8, 5);
            this.cmbFields.Size = new System.Drawing.Size(225, 23);
            // 
            // tabFiltro
            // 
            this.tabFiltro.Controls.Add(this.lnkCodArt);
            this.tabFiltro.Controls.Add(this.txtCodArt_des);
            this.tabFiltro.Controls.Add(this.txtCodArt);
            this.tabFiltro.Controls.Add(this.groupBox1);
            this.tabFiltro.Controls.Add(this.lnkGiroVisita);
            this.tabFiltro.Controls.Add(this.lnkCodDest);
            this.tabFiltro.Controls.Add(this.lnkAnaCod);
            this.tabFiltro.Controls.Add(this.txtCodDest_des);
            this.tabFiltro.Controls.Add(this.txtAnaCod_des);
            this.tabFiltro.Controls.Add(this.txtCodDest);
            this.tabFiltro.Controls.Add(this.txtAnaCod);
            this.tabFiltro.Location = new System.Drawing.Point(0, 0);
            this.tabFiltro.Size = new System.Drawing.Size(240, 245);
            this.tabFiltro.Text = "Filtro";
            // 
            // lnkGiroVisita
            // 
            this.lnkGiroVisita.Location = new System.Drawing.Point(56, 94);
            this.lnkGiroVisita.Size = new System.Drawing.Size(64, 16);
            this.lnkGiroVisita.Text = "Giro visita";
            this.lnkGiroVisita.Click += new System.EventHandler(this.lnkGiroVisita_Click);
            // 
            // lnkCodDest
            // 
            this.lnkCodDest.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Underline);
            this.lnkCodDest.Location = new System.Drawing.Point(8, 131);
            this.lnkCodDest.Size = new System.Drawing.Size(136, 16);
            this.lnkCodDest.Text = "Destinazione merce";
            this.lnkCodDest.Click += new System.EventHandler(this.lnkCodDest_Click);
            // 
            // lnkAnaCod
            // 
            this.lnkAnaCod.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Underline);
            this.lnkAnaCod.Location = new System.Drawing.Point(8, 94);
            this.lnkAnaCod.Size = new System.Drawing.Size(56, 16);
            this.lnkAnaCod.Text = "Cliente";
            this.lnkAnaCod.Click += new System.EventHandler(this.lnkAnaCod_Click);
            // 
            // txtCodDest_des
            // 
            this.txtCodDest_des.Location = new System.Drawing.Point(57, 147);
            this.txtCodDest_des.ReadOnly = true;
            this.txtCodDest_des.Size = new System.Drawing.Size(176, 20);
            this.txtCodDest_des.Text = "Azienda Demo Srl";
            // 
            // txtAnaCod_des
            // 
            this.txtAnaCod_des.Location = new System.Drawing.Point(57, 110);
            this.txtAnaCod_des.ReadOnly = true;
            this.txtAnaCod_des.Size = new System.Drawing.Size(176, 20);
            this.txtAnaCod_des.Text = "Ditta Esempio Srl";
            // 
            // txtCodDest
            // 
            this.txtCodDest.Location = new System.Drawing.Point(8, 147);
            this.txtCodDest.MaxLength = 10;
            this.txtCodDest.Size = new System.Drawing.Size(48, 20);
            this.txtCodDest.Text = "AZDEM";
            this.txtCodDest.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtCod_ShowKeyboardClosed);
            this.txtCodDest.Validated += new System.EventHandler(this.txtCod_Validated);
            // 
            // txtAnaCod
            // 
            this.txtAnaCod.Location = new System.Drawing.Point(8, 110);
            this.txtAnaCod.MaxLength = 8;
            this.txtAnaCod.Size = new System.Drawing.Size(48, 20);
            this.txtAnaCod.Text = "999999";
            this.txtAnaCod.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtCod_ShowKeyboardClosed);
            this.txtAnaCod.Validated += new System.EventHandler(this.txtCod_Validated);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.lnkTipo);
            this.groupBox1.Controls.Add(this.txtTipo);
            this.groupBox1.Controls.Add(this.txtSerie);
            this.groupBox1.Controls.Add(this.txtAnno);
            this.groupBox1.Location = new System.Drawing.Point(7, 7);
            this.groupBox1.Size = new System.Drawing.Size(181, 70);
            // 
            // lnkTipo
            // 
            this.lnkTipo.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkTipo.Location = new System.Drawing.Point(12, 12);
            this.lnkTipo.Size = new System.Drawing.Size(56, 16);
            this.lnkTipo.Text = "Tipo";
            this.lnkTipo.Click += new System.EventHandler(this.lnkTipo_Click);
            // 
            // txtTipo
            // 
            this.txtTipo.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtTipo.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtTipo.Location = new System.Drawing.Point(12, 34);
            this.txtTipo.MaxLength = 4;
            this.txtTipo.Size = new System.Drawing.Size(48, 23);
            this.txtTipo.Text = "OV";
            // 
            // txtSerie
            // 
            this.txtSerie.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtSerie.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtSerie.Location = new System.Drawing.Point(120, 34);
            this.txtSerie.MaxLength = 2;
            this.txtSerie.Size = new System.Drawing.Size(48, 23);
            this.txtSerie.Text = "AA";
            // 
            // txtAnno
            // 
            this.txtAnno.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtAnno.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAnno.Location = new System.Drawing.Point(66, 34);
            this.txtAnno.MaxLength = 4;
            this.txtAnno.Numeric = true;
            this.txtAnno.Size = new System.Drawing.Size(48, 23);
            this.txtAnno.Text = "2005";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(66, 12);
            this.label1.Size = new System.Drawing.Size(35, 20);
            this.label1.Text = "Anno";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(120, 12);
            this.label2.Size = new System.Drawing.Size(35, 20);
            this.label2.Text = "Serie";
            // 
            // lnkCodArt
            // 
            this.lnkCodArt.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Underline);
            this.lnkCodArt.Location = new System.Drawing.Point(7, 183);
            this.lnkCodArt.Size = new System.Drawing.Size(136, 16);
            this.lnkCodArt.Text = "Articolo";
            this.lnkCodArt.Click += new System.EventHandler(this.lnkCodArt_Click);
            // 
            // txtCodArt_des
            // 
            this.txtCodArt_des.Location = new System.Drawing.Point(56, 199);
            this.txtCodArt_des.ReadOnly = true;
            this.txtCodArt_des.Size = new System.Drawing.Size(176, 20);
            this.txtCodArt_des.Text = "Azienda Demo Srl";
            // 
            // txtCodArt
            // 
            this.txtCodArt.Location = new System.Drawing.Point(7, 199);
            this.txtCodArt.MaxLength = 10;
            this.txtCodArt.Size = new System.Drawing.Size(48, 20);
            this.txtCodArt.Text = "AZDEM";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Underline);
            this.linkLabel1.Location = new System.Drawing.Point(7, 183);
            this.linkLabel1.Size = new System.Drawing.Size(136, 16);
            this.linkLabel1.Text = "Articolo";
            // 
            // inputBox1
            // 
            this.inputBox1.Location = new System.Drawing.Point(56, 199);
            this.inputBox1.ReadOnly = true;
            this.inputBox1.Size = new System.Drawing.Size(176, 20);
            this.inputBox1.Text = "Azienda Demo Srl";
            // 
            // frmZoomDocStor
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolBar1);
            this.Text = "Zoom storico doc.";

		}

        #region Methods

        /// <summary>
        /// Hands toolBar1 to the base class as this form's standard toolbar.
        /// </summary>
        protected override ToolBar StandardToolBar
        {
            get
            {
                return this.toolBar1;
            }
        }

        /// <summary>
        /// The "contains" choice is saved per form, with a key built from Name, for example
        /// "BriraRa.Preference.ChkContiene.frmZoomDocStor", and only when the global option is
        /// enabled.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Example: with the option on and the box checked, "1" is written under the key built
            // from Name.
            base.OnClosed(e);

            if (LorleTec.Core.Config.OptionGlobal.SaveContainsFilter())
            {
                string key = "BriraRa.Preference.ChkContiene." + this.Name;
                string sValue = chkContiene.Checked ? "1" : "0";
                Shared.Options.WriteValue(sValue, key);
            }
        }
        public override void InitUI()
        {
            WaitCursor.Show(true);

            InitializeComponent();
            // Name is set explicitly because OnClosed builds the preference key from it.
            this.Name = "frmZoomDocStor";

            base.InitUI();

            this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
            this.btnFilter.ImageIndex = Shared.ToolBarButton.Find;
            this.btnShrink.ImageIndex = Shared.ToolBarButton.Reload;
            this.btnZoomPlus.ImageIndex = Shared.ToolBarButton.ViewmagPlus;
            this.btnZoomMin.ImageIndex = Shared.ToolBarButton.ViewmagMinus;
            this.btnSetting.ImageIndex = Shared.ToolBarButton.MenuEdit; 

            this.txtFiltro.ShowKeyboard = Shared.ShowKeyboardAlpha;
            // Customer code and year get the numeric keyboard and Numeric mode; the text inputs
            // get the alphabetic one.
            this.txtAnaCod.ShowKeyboard = Shared.ShowKeyboardNumeric;
            this.txtAnaCod.Numeric = true;
            this.txtCodDest.ShowKeyboard = Shared.ShowKeyboardAlpha;
            this.txtCodArt.ShowKeyboard = Shared.ShowKeyboardAlpha;
            this.txtTipo.ShowKeyboard = Shared.ShowKeyboardAlpha;
            this.txtAnno.ShowKeyboard = Shared.ShowKeyboardNumeric;
            this.txtAnno.Numeric = true;
            this.txtSerie.ShowKeyboard = Shared.ShowKeyboardAlpha;

            WaitCursor.Show(false);
        }
        /// <summary>
        /// Expects args as: 0 ProfileGrid, 1 base SQL, 2 anaTipo, 3 anaCod, 4 codDest, 5 codArt, 6
        /// docTipo, 7 docAnno, 8 docSerie. Items 3 and 7 are unboxed, so they must be a boxed int
        /// and a boxed short, or the cast throws.
        /// </summary>
        public override void LoadDataThread()
        {
            WaitCursor.Show(true);

            // A null array or a count other than nine throws before any field is assigned.
            if (args == null)
                throw new ArgumentException("Argomenti non assegnati");
            if (args.Length != 9)
                throw new ArgumentException("Numero parametri errato");

            data = OneData.Data;
            profgrid = (ProfileGrid)args[0];
            sql = args[1].ToString();
            anaTipo = args[2].ToString();
            anaCod = (int)args[3];
            codDest = args[4].ToString();
            codArt = args[5].ToString();
            docTipo = args[6].ToString();
            docAnno = (short)args[7];
            docSerie = args[8].ToString();
            // filtro must be empty here: on this first query the grid is not yet bound, and
            // BuilSQL would otherwise read column types from a null DataSource.
            filtro = String.Empty;

            // The profile is loaded before RetrieveDt because RetrieveDt and BuilSQL read ShowData
            // and SortField from it.
            ProfileGrid.Load(profgrid);

            this.RetrieveDt(true);
            
            base.LoadDataThread();
            
            WaitCursor.Show(false);
        }
        public override void Populate()
        {
            WaitCursor.Show(true);

            // Opens on the Filtro tab (index 1) so the user can set criteria before viewing rows.
            this.tabControl1.SelectedIndex = 1;
            this.txtFiltro.Text = this.filtro;
            this.txtAnaCod.Text = this.anaCod.ToString();
            // Descriptions are decoded from the codes so the read-only boxes match the arguments.
            this.txtAnaCod_des.Text = Anag.Decodifica(data, this.anaTipo, this.anaCod);
            this.txtCodDest.Text = this.codDest;
            this.txtCodDest_des.Text = AnagDest.Decodifica(data, this.anaTipo, this.anaCod, this.codDest);
            this.txtCodArt.Text = this.codArt;
            this.txtCodArt_des.Text = Articoli.Decodifica(data, this.codArt);
            this.txtTipo.Text = this.docTipo;
            this.txtAnno.Text = this.docAnno.ToString();
            this.txtSerie.Text = this.docSerie;

            // The grid is initialised from the profile before the table is bound to it.
            this.dataGridEx.Init(this.profgrid);
            this.dataGridEx.DataSource = this.dataTable;
            
            this.BindCombo();
            
            WaitCursor.Show(false);
		}
		/// <summary>
		/// Binds the search-field list and selects the profile's default. If the default is not
		/// found, FieldsIndexOf gives -1 and the first item is chosen. An empty list leaves the
		/// selection at -1.
		/// </summary>
		private void BindCombo()
		{
			// Load field search
			cmbFields.DataSource = profgrid.SearchFields;
			cmbFields.DisplayMember = "HeaderText";
			cmbFields.ValueMember = "Name";
			cmbFields.SelectedIndex = profgrid.FieldsIndexOf(profgrid.DefaultSearchField);
			if (cmbFields.Items.Count > 0 && cmbFields.SelectedIndex == -1)
				cmbFields.SelectedIndex = 0;
		}
        /// <summary>
        /// With init true and ShowData false, only the schema of the raw base query is fetched, so
        /// the grid shows columns but no rows. Otherwise BuilSQL's filtered query runs. On an
        /// exception the assignment does not happen, so dataTable keeps its previous table and the
        /// error goes to Shared.HandleError.
        /// </summary>
        private void RetrieveDt(bool init)
        {
            try
            {
                WaitCursor.Show(true);
                
                if (init && !this.profgrid.ShowData)
                    this.dataTable = this.data.ExecuteSchema(this.sql);
                else
                    this.dataTable = this.data.Execute(this.BuilSQL());

                WaitCursor.Show(false);
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }
        private void ShowResult()
        {
            WaitCursor.Show(true);

            // The trimmed text only decides whether a text condition is added; BuilSQL takes the
            // value itself from txtFiltro.Text.
            this.filtro = txtFiltro.Text.Trim();
            this.anaCod = Conversions.ToInt(txtAnaCod.Text);
            this.codDest = txtCodDest.Text;
            this.codArt = txtCodArt.Text;
            this.docTipo = txtTipo.Text;
            this.docAnno = Conversions.ToShort(txtAnno.Text);
            this.docSerie = txtSerie.Text;

            this.RetrieveDt(false);
            // Rebinds the grid even when RetrieveDt failed, in which case the previous table is
            // shown again.
            this.dataGridEx.DataSource = this.dataTable;

            WaitCursor.Show(false);
        }
        /// <summary>
        /// Each active condition is joined with WHERE if the query built so far contains no "WHERE"
        /// (case-insensitive), else AND, so the first added condition opens the clause. Example:
        /// base "SELECT * FROM DocStor", codArt "A1" and docAnno 2005 give "... FROM DocStor WHERE
        /// CodArt = " plus Conversions.ToSql("A1"), then " AND DocStor.Anno = 2005".
        /// </summary>
        private string BuilSQL()
        {
            string sql = this.sql;

            if (this.filtro != String.Empty)
            {
                if (sql.ToUpper().IndexOf("WHERE") == -1)
                    sql += " WHERE ";
                else
                    sql += " AND ";

                // Recupero il campo 
                int idxAll = profgrid.AllFieldsIndexOf(((ProfileGrid.GridField)this.cmbFields.SelectedItem).Name);
                ProfileGrid.GridField gridField;
                if (idxAll != -1) // E' campo visibile
                    gridField = (ProfileGrid.GridField)profgrid.AllFields[idxAll];
                else // è campo presente nella query
                {
                    int idx = profgrid.FieldsIndexOf(((ProfileGrid.GridField)this.cmbFields.SelectedItem).Name);
                    gridField = (ProfileGrid.GridField)profgrid.SearchFields[idx];
                }

                // The bound column's data type picks the SQL operator and how the typed value is
                // boxed; chkContiene switches on contains matching.
                Type type = ((DataTable)this.dataGridEx.DataSource).Columns[gridField.Name].DataType;

                sql += (gridField.Name + Grid.BuildSqlOperator(type) + 
                    Grid.BuildSqlBoxedValue(this.txtFiltro.Text, type, this.chkContiene.Checked));
            }
            // The customer condition needs both a type and a nonzero code; the destination is
            // added only inside it, so a destination without a customer is ignored.
            if (this.anaTipo != String.Empty &&
                this.anaCod != 0)
            {
                if (sql.ToUpper().IndexOf("WHERE") == -1)
                    sql += " WHERE ";
                else
                    sql += " AND ";

                sql += "AnaTipo = " + Conversions.ToSql(this.anaTipo);
                sql += " AND AnaCod = " + Conversions.ToSql(this.anaCod);
                if (this.codDest != String.Empty)
                    sql += " AND DocStor.CodDest = " + Conversions.ToSql(this.codDest);
            }
            if (this.codArt != String.Empty)
            {
                if (sql.ToUpper().IndexOf("WHERE") == -1)
                    sql += " WHERE ";
                else
                    sql += " AND ";

                sql += "CodArt = " + Conversions.ToSql(this.codArt);
            }
            if (this.docTipo != String.Empty)
            {
                if (sql.ToUpper().IndexOf("WHERE") == -1)
                    sql += " WHERE ";
                else
                    sql += " AND ";

                sql += "DocStor.Tipo = " + Conversions.ToSql(this.docTipo);
            }
            // Zero means no year; the number is concatenated directly rather than passed through
            // Conversions.ToSql.
            if (this.docAnno != 0)
            {
                if (sql.ToUpper().IndexOf("WHERE") == -1)
                    sql += " WHERE ";
                else
                    sql += " AND ";

                sql += "DocStor.Anno = " + this.docAnno;
            }
            if (this.docSerie != String.Empty)
            {
                if (sql.ToUpper().IndexOf("WHERE") == -1)
                    sql += " WHERE ";
                else
                    sql += " AND ";

                sql += "DocStor.Serie = " + Conversions.ToSql(this.docSerie);
            }

            // SortField can come from the Setting button, which copies the grid's current sort.
            if (this.profgrid.SortField != String.Empty)
                sql += " ORDER BY " + this.profgrid.SortField;

            return sql;
        }

        #region Events
        /// <summary>
        /// idx is the button's position in toolBar1.Buttons; separator positions match no case and
        /// do nothing.
        /// </summary>
        private void ToolbarManager(int idx)
        {
            switch (idx)
            {
                case 0: // Close
                    // Setting DialogResult on a shown dialog closes it, which also triggers
                    // OnClosed.
                    this.DialogResult = DialogResult.Cancel;
                    break;
                case 2: // Filter
                    // Switches to the grid tab before querying so the results are visible.
                    this.tabControl1.SelectedIndex = 0;
                    this.ShowResult();
                    break;
                case 4: // AutoSize
                    dataGridEx.AutoSizeColumns();
                    break;
                case 5: // Zoom+
                    dataGridEx.ZoomFont(true);
                    break;
                case 6: // Zoom-
                    dataGridEx.ZoomFont(false);
                    break;
                // Saves the combo's current field as the default search field and the grid's
                // current sort as SortField, so later queries add ORDER BY for it. The combo is
                // then rebound from the profile after the template dialog.
                case 8: // Setting
                    this.profgrid.DefaultSearchField = ((ProfileGrid.GridField)this.cmbFields.SelectedItem).Name;

                    if (this.dataGridEx.DataSource != null)
                    {
                        // An empty sort string leaves the previous SortField in place.
                        String sortField = ((DataTable)this.dataGridEx.DataSource).DefaultView.Sort;
                        if (sortField != String.Empty)
                            this.profgrid.SortField = sortField;
                    }

                    this.dataGridEx.ShowTemplate();
                    this.BindCombo();
                    break;
            }
        }

        #endregion

        #endregion

        #region Events
        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            this.ToolbarManager(toolBar1.Buttons.IndexOf(e.Button));
        }
        private void lnkAnaCod_Click(object sender, System.EventArgs e)
        {
            string codAna = "";
            int codvis = 0;
            // Only the returned codvis goes into the box; Validate then refreshes the customer
            // description.
            if (Anag.Zoom(Anag.TipoAna.Cliente, out codAna, out codvis))
            {
                txtAnaCod.Text = codvis.ToString();
                this.Validate(txtAnaCod);
            }
        }
        private void lnkCodDest_Click(object sender, System.EventArgs e)
        {
            // The destination lookup is limited to the customer code currently typed in txtAnaCod.
            string codAna = AnagDest.Zoom(Anag.TipoAna.Cliente, Conversions.ToInt(txtAnaCod.Text));
            if (codAna != String.Empty)
            {
                txtCodDest.Text = codAna;
                this.Validate(txtCodDest);
            }
        }
        private void lnkGiroVisita_Click(object sender, System.EventArgs e)
        {
            string codAna = "";
            int codvis = 0;
            string codDest = String.Empty;
            // The customer is validated before the destination, so the destination description is
            // decoded with the new customer code.
            if (Anag.ZoomGiro(Anag.TipoAna.Cliente, out codAna, out codvis, out codDest))
            {
                txtAnaCod.Text = codvis.ToString();
                this.Validate(txtAnaCod);
                txtCodDest.Text = codDest;
                this.Validate(txtCodDest);
            }
        }
        private void lnkTipo_Click(object sender, System.EventArgs e)
        {
            // An empty result leaves the type unchanged; no description is shown for it.
            string cod = TbDocTipo.Zoom();
            if (cod != String.Empty)
                txtTipo.Text = cod;
        }
        private void lnkCodArt_Click(object sender, System.EventArgs e)
        {
            // The article lookup uses anaTipo from the arguments, the typed customer code and the
            // agent's warehouse; only the first returned row's Cod is taken.
            DataRow[] rows = Articoli.Zoom(this.anaTipo, Conversions.ToInt(txtAnaCod.Text), Shared.Agenti.CodMag);
            if (rows != null && rows.Length > 0)
            {
                txtCodArt.Text = Conversions.ToString(rows[0],"Cod");
                this.Validate(txtCodArt);
            }
        }
        private void txtCod_Validated(object sender, System.EventArgs e)
        {
            this.Validate(sender);
        }
        private void txtCod_ShowKeyboardClosed(object sender, bool CancelPressed)
        {
            // Pressing cancel on the on-screen keyboard skips refreshing the description.
            if (!CancelPressed)
                this.Validate(sender);
        }

        #endregion

        #region Other

        /// <summary>
        /// Compares the sender against the three code inputs and refreshes the matching read-only
        /// description; any other object is ignored. Decoding always uses the Cliente type.
        /// </summary>
        private void Validate(Object obj)
        {
            if (obj.Equals(txtAnaCod))
                txtAnaCod_des.Text = Anag.Decodifica(data, Anag.TipoAna.Cliente, Conversions.ToInt(txtAnaCod.Text));
            else if (obj.Equals(txtCodDest))
                txtCodDest_des.Text = AnagDest.Decodifica(data, Anag.TipoAna.Cliente, Conversions.ToInt(txtAnaCod.Text), txtCodDest.Text);
            else if (obj.Equals(txtCodArt))
                txtCodArt_des.Text = Articoli.Decodifica(data, txtCodArt.Text);
        }

        #endregion
    }
}
