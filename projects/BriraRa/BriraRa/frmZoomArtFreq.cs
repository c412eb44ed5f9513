/*
 * Shows a picker form that lists articles from a query supplied by the caller. The user can narrow
 * the list by text on a chosen column, by customer and destination, by two grouping codes and by a
 * group/subgroup tree, and can tick rows with quantities. LoadDataThread reads five arguments and
 * fetches either the schema or the data, and Populate then binds the grid, combos and tree.
 * ShowResult copies the filter controls into fields, and BuilSQL appends a WHERE/AND clause for
 * each set field to the base query. Confirming returns the ticked rows in ReturnValue, and the
 * Info menu opens lookups for the current row or adds and removes frequent articles.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using LorleTec.Core;
using BriraRa;
using BriraRa.controls;
using LorleTec.Core.Config;

namespace BriraRa
{
    /// <summary>
    /// The work is split across overridden hooks: InitUI builds the controls, LoadDataThread reads
    /// arguments and fetches data, and Populate copies the loaded state into the controls.
    /// </summary>
    public class frmZoomArtFreq : BriraRa.FormStack
	{
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabArt;
        private System.Windows.Forms.TabPage tabFiltro;
        private System.Windows.Forms.TreeView trwFiltro;
        private System.Windows.Forms.ToolBarButton btnOk;
        private System.Windows.Forms.ToolBarButton btnCanc;
        private System.Windows.Forms.ToolBarButton btnFilter;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ToolBarButton btnZoomPlus;
        private System.Windows.Forms.ToolBarButton btnZoomMin;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton btnSetting;
        private System.Windows.Forms.ToolBarButton btnShrink;
		private System.Windows.Forms.ComboBox cmbRaggr1;
		private System.Windows.Forms.ComboBox cmbFields;
        private System.Windows.Forms.ToolBarButton toolBarButton4;
        private System.Windows.Forms.ToolBarButton btnInfo;
        private System.Windows.Forms.ContextMenu mnuInfo;
        private System.Windows.Forms.MenuItem mnuProgr;
        private System.Windows.Forms.MenuItem mnuListini;
        private System.Windows.Forms.MenuItem mnuSconti;
        private System.Windows.Forms.ComboBox cmbRaggr2;
        private System.Windows.Forms.CheckBox chkContiene;
        private System.Windows.Forms.LinkLabel lnkCodDest;
        private System.Windows.Forms.LinkLabel lnkAnaCod;
        private BriraRa.controls.InputBox txtCodDest_des;
        private BriraRa.controls.InputBox txtAnaCod_des;
        private BriraRa.controls.InputBox txtCodDest;
        private BriraRa.controls.InputBox txtAnaCod;
        private System.Windows.Forms.MenuItem mnuSep;
        private System.Windows.Forms.MenuItem mnuArtFreq;
        private System.Windows.Forms.LinkLabel lnkGiroVisita;
		private BriraRa.controls.DataGrid dataGridEx;
        private MenuItem mnuArtFreqDel;
        private BriraRa.controls.InputBox txtFiltro;

        /// <summary>
        /// Holds the ticked rows when the Ok button confirms, or null when nothing is ticked, in
        /// which case DialogResult is Cancel.
        /// </summary>
        public DataRow[] ReturnValue;

        /// <summary>
        /// Holds the result of the last RetrieveDt. On the first load it is schema only when the
        /// profile's ShowData is false.
        /// </summary>
        private DataTable dataTable;
        /// <summary>
        /// Grid profile from args[0]. It supplies the columns, search fields, default search field
        /// and sort field.
        /// </summary>
        private ProfileGrid profgrid;
        private OneData data;
        /// <summary>
        /// Trimmed text of txtFiltro taken by ShowResult. Empty means no column filter is appended.
        /// </summary>
        private string filtro;
        /// <summary>
        /// Customer type, customer code and destination. anaTipo is set only from the arguments,
        /// while anaCod and codDest are refreshed by each ShowResult.
        /// </summary>
        private string anaTipo;
        private int anaCod;
        private string codDest;
        /// <summary>
        /// Group and subgroup codes taken from the selected tree node. Empty means no filter.
        /// </summary>
        private string codGru;
        private string codSgru;
        /// <summary>
        /// Grouping codes taken from the two combos' SelectedValue. The "&lt;TUTTI&gt;" entry gives
        /// an empty code and so no filter.
        /// </summary>
        private string codRaggr;
        private string codRaggr2;
        /// <summary>
        /// Base query from args[1]. It is never modified, because BuilSQL works on a copy.
        /// </summary>
        private string sql = string.Empty;

        #region classe Raggr
        /// <summary>
        /// Item bound to the grouping combos: Cod is the ValueMember and Des the DisplayMember.
        /// </summary>
        private class Raggr
        {
            #region property
            private string cod = string.Empty;
            public string Cod
            {
                get { return cod; }
                set { cod = value; }
            }
            private string des = string.Empty;
            public string Des
            {
                get { return des; }
                set { des = value; }
            }
            #endregion

            public Raggr(string cod, string des)
            {
                this.cod = cod;
                this.des = des;  
            }
        }
        #endregion

        #region enum
        /// <summary>
        /// Each value equals the position of its item in mnuInfo, so mnuInfo_Click casts the
        /// clicked item's index directly. Reordering the menu items changes which action runs.
        /// Separator matches mnuSep, which has no Click handler.
        /// </summary>
        private enum TipoInfo
        {
            Progressivi = 0,
            Listini = 1,
            Sconti = 2,
            Separator = 3,
            ArtFreq = 4,
            ArtFreqDel = 5,
        }
        #endregion

        #region construtor, dispose
        /// <summary>
        /// Left empty: the controls are created in InitUI, not here.
        /// </summary>
        public frmZoomArtFreq()
		{
		}

		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}

		#region InitializeComponent()
		private void InitializeComponent()
		{
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnOk = new System.Windows.Forms.ToolBarButton();
			this.btnCanc = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.btnFilter = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.btnShrink = new System.Windows.Forms.ToolBarButton();
			this.btnZoomPlus = new System.Windows.Forms.ToolBarButton();
			this.btnZoomMin = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.btnSetting = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.btnInfo = new System.Windows.Forms.ToolBarButton();
			this.mnuInfo = new System.Windows.Forms.ContextMenu();
			this.mnuProgr = new System.Windows.Forms.MenuItem();
			this.mnuListini = new System.Windows.Forms.MenuItem();
			this.mnuSconti = new System.Windows.Forms.MenuItem();
			this.mnuSep = new System.Windows.Forms.MenuItem();
			this.mnuArtFreq = new System.Windows.Forms.MenuItem();
            this.mnuArtFreqDel = new System.Windows.Forms.MenuItem();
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
			this.cmbRaggr2 = new System.Windows.Forms.ComboBox();
			this.cmbRaggr1 = new System.Windows.Forms.ComboBox();
			this.trwFiltro = new System.Windows.Forms.TreeView();
			this.toolBar1.Buttons.Add(this.btnOk);
			this.toolBar1.Buttons.Add(this.btnCanc);
			this.toolBar1.Buttons.Add(this.toolBarButton1);
			this.toolBar1.Buttons.Add(this.btnFilter);
			this.toolBar1.Buttons.Add(this.toolBarButton2);
			this.toolBar1.Buttons.Add(this.btnShrink);
			this.toolBar1.Buttons.Add(this.btnZoomPlus);
			this.toolBar1.Buttons.Add(this.btnZoomMin);
			this.toolBar1.Buttons.Add(this.toolBarButton3);
			this.toolBar1.Buttons.Add(this.btnSetting);
			this.toolBar1.Buttons.Add(this.toolBarButton4);
			this.toolBar1.Buttons.Add(this.btnInfo);
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.btnInfo.DropDownMenu = this.mnuInfo;
			this.btnInfo.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.mnuInfo.MenuItems.Add(this.mnuProgr);
			this.mnuInfo.MenuItems.Add(this.mnuListini);
			this.mnuInfo.MenuItems.Add(this.mnuSconti);
			this.mnuInfo.MenuItems.Add(this.mnuSep);
			this.mnuInfo.MenuItems.Add(this.mnuArtFreq);
            this.mnuInfo.MenuItems.Add(this.mnuArtFreqDel);
			this.mnuProgr.Text = "Progressivi";
			this.mnuProgr.Click += new System.EventHandler(this.mnuInfo_Click);
			this.mnuListini.Text = "Listini";
			this.mnuListini.Click += new System.EventHandler(this.mnuInfo_Click);
			this.mnuSconti.Text = "Sconti";
			this.mnuSconti.Click += new System.EventHandler(this.mnuInfo_Click);
			this.mnuSep.Text = "-";
			this.mnuArtFreq.Text = "Nuovo art. freq.";
			this.mnuArtFreq.Click += new System.EventHandler(this.mnuInfo_Click);
            this.mnuArtFreqDel.Text = "Cancella art. freq.";
            this.mnuArtFreqDel.Click += new System.EventHandler(this.mnuInfo_Click);
			this.tabControl1.Controls.Add(this.tabArt);
			this.tabControl1.Controls.Add(this.tabFiltro);
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 268);
			this.tabArt.Controls.Add(this.txtFiltro);
			this.tabArt.Controls.Add(this.dataGridEx);
			this.tabArt.Controls.Add(this.chkContiene);
			this.tabArt.Controls.Add(this.cmbFields);
			this.tabArt.Location = new System.Drawing.Point(0, 0);
			this.tabArt.Size = new System.Drawing.Size(240, 245);
			this.tabArt.Text = "Articoli";
			this.txtFiltro.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.txtFiltro.Location = new System.Drawing.Point(86, 35);
			this.txtFiltro.Size = new System.Drawing.Size(147, 23);
			this.dataGridEx.Location = new System.Drawing.Point(8, 62);
			this.dataGridEx.Size = new System.Drawing.Size(225, 181);
			this.chkContiene.Location = new System.Drawing.Point(8, 38);
			this.chkContiene.Size = new System.Drawing.Size(84, 16);
			this.chkContiene.Text = "Contiene";
			this.cmbFields.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.cmbFields.Location = new System.Drawing.Point(8, 5);
			this.cmbFields.Size = new System.Drawing.Size(225, 23);
			this.tabFiltro.Controls.Add(this.lnkGiroVisita);
			this.tabFiltro.Controls.Add(this.lnkCodDest);
			this.tabFiltro.Controls.Add(this.lnkAnaCod);
			this.tabFiltro.Controls.Add(this.txtCodDest_des);
			this.tabFiltro.Controls.Add(this.txtAnaCod_des);
			this.tabFiltro.Controls.Add(this.txtCodDest);
			this.tabFiltro.Controls.Add(this.txtAnaCod);
			this.tabFiltro.Controls.Add(this.cmbRaggr2);
			this.tabFiltro.Controls.Add(this.cmbRaggr1);
			this.tabFiltro.Controls.Add(this.trwFiltro);
			this.tabFiltro.Location = new System.Drawing.Point(0, 0);
			this.tabFiltro.Size = new System.Drawing.Size(240, 245);
			this.tabFiltro.Text = "Filtro";
			this.lnkGiroVisita.Location = new System.Drawing.Point(56, 0);
			this.lnkGiroVisita.Size = new System.Drawing.Size(64, 16);
			this.lnkGiroVisita.Text = "Giro visita";
			this.lnkGiroVisita.Click += new System.EventHandler(this.lnkGiroVisita_Click);
			this.lnkCodDest.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Underline);
			this.lnkCodDest.Location = new System.Drawing.Point(8, 37);
			this.lnkCodDest.Size = new System.Drawing.Size(136, 16);
			this.lnkCodDest.Text = "Destinazione merce";
			this.lnkCodDest.Click += new System.EventHandler(this.lnkCodDest_Click);
			this.lnkAnaCod.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Underline);
			this.lnkAnaCod.Location = new System.Drawing.Point(8, 0);
			this.lnkAnaCod.Size = new System.Drawing.Size(56, 16);
			this.lnkAnaCod.Text = "Cliente";
			this.lnkAnaCod.Click += new System.EventHandler(this.lnkAnaCod_Click);
			this.txtCodDest_des.Location = new System.Drawing.Point(57, 53);
			this.txtCodDest_des.ReadOnly = true;
			this.txtCodDest_des.Size = new System.Drawing.Size(176, 20);
			this.txtCodDest_des.Text = "Destinazione di prova";
			this.txtAnaCod_des.Location = new System.Drawing.Point(57, 16);
			this.txtAnaCod_des.ReadOnly = true;
			this.txtAnaCod_des.Size = new System.Drawing.Size(176, 20);
			this.txtAnaCod_des.Text = "Cliente di prova";
			this.txtCodDest.Location = new System.Drawing.Point(8, 53);
			this.txtCodDest.MaxLength = 10;
			this.txtCodDest.Size = new System.Drawing.Size(48, 20);
			this.txtCodDest.Text = "DEST01";
			this.txtCodDest.ShowKeyboardClosed += new InputBox.ShowKeyboardClosedEventHandler(this.txtCod_ShowKeyboardClosed);
            this.txtCodDest.Validated += new System.EventHandler(this.txtCod_Validated);
			this.txtAnaCod.Location = new System.Drawing.Point(8, 16);
			this.txtAnaCod.MaxLength = 8;
			this.txtAnaCod.Size = new System.Drawing.Size(48, 20);
			this.txtAnaCod.Text = "999999";
			this.txtAnaCod.ShowKeyboardClosed += new InputBox.ShowKeyboardClosedEventHandler(this.txtCod_ShowKeyboardClosed);
            this.txtAnaCod.Validated += new System.EventHandler(this.txtCod_Validated);
			this.cmbRaggr2.Location = new System.Drawing.Point(8, 104);
			this.cmbRaggr2.Size = new System.Drawing.Size(225, 22);
			this.cmbRaggr1.Location = new System.Drawing.Point(8, 80);
			this.cmbRaggr1.Size = new System.Drawing.Size(225, 22);
			this.trwFiltro.Location = new System.Drawing.Point(8, 128);
			this.trwFiltro.Size = new System.Drawing.Size(225, 112);
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.toolBar1);
			this.Text = "Zoom articoli freq.";
		}
		#endregion
		#endregion

        #region StandardToolBar, LoadFormSetting, SaveFormSetting
        protected override System.Windows.Forms.ToolBar StandardToolBar
        {
            get { return this.toolBar1; }
        }
        protected override void LoadFormSettings()
        {
            // The key contains the form Name, which InitUI sets, so each form keeps its own
            // "Contiene" choice, stored as "1" or "0".
            string sName = "BriraRa.Preference.ChkContiene." + this.Name;
            this.chkContiene.Checked = Shared.Options.ReadValue(sName, "0").AsString == "1";
        }

        protected override void SaveFormSettings()
        {
            string sName = "BriraRa.Preference.ChkContiene." + this.Name;
            string sValue = this.chkContiene.Checked ? "1" : "0";
            Shared.Options.WriteValue(sValue, sName);
        }
        #endregion

        #region InitUI(), OnLoad()
        /// <summary>
        /// Creates the controls and then sets Name before base.InitUI. The settings keys built from
        /// Name depend on that value.
        /// </summary>
        public override void InitUI()
		{
            WaitCursor.Show(true);
            this.InitializeComponent();
			this.Name = "frmZoomArtFreq";
			base.InitUI();
			this.btnOk.ImageIndex = Shared.ToolBarButton.Apply;
			this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
			this.btnFilter.ImageIndex = Shared.ToolBarButton.Find;
			this.btnShrink.ImageIndex = Shared.ToolBarButton.Reload;
			this.btnZoomPlus.ImageIndex = Shared.ToolBarButton.ViewmagPlus;
			this.btnZoomMin.ImageIndex = Shared.ToolBarButton.ViewmagMinus;
			this.btnSetting.ImageIndex = Shared.ToolBarButton.MenuEdit;
			this.btnInfo.ImageIndex = Shared.ToolBarButton.Info;
			// Ticking a grid checkbox adjusts the row's Qta; see dataGridEx_CheckBoxClick.
			this.dataGridEx.CheckBoxClick +=new BriraRa.controls.DataGrid.CheckBoxClickEventHandler(dataGridEx_CheckBoxClick);
            this.txtFiltro.ShowKeyboard = Shared.ShowKeyboardAlpha;
            this.txtAnaCod.ShowKeyboard = Shared.ShowKeyboardNumeric;
            this.txtCodDest.ShowKeyboard = Shared.ShowKeyboardAlpha;
            this.txtAnaCod.Numeric = true;
            // The add and delete frequent-article items are enabled only when the ArtFreqClient
            // option is on.
            this.mnuArtFreq.Enabled = OptionGlobal.ArtFreqClient;
            this.mnuArtFreqDel.Enabled = OptionGlobal.ArtFreqClient;
            WaitCursor.Show(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs a search as soon as the form opens when the option is set and the customer code
            // is non-zero. The text parsed here was written by Populate from anaCod, so anaCod 0
            // gives "0" and no automatic search.
            if (OptionGlobal.ZoomArticoliFrequenti() && int.Parse(this.txtAnaCod.Text) != 0)
                this.ShowResult();
        }
        #endregion

        #region LoadDataThread(), Populate()
        /// <summary>
        /// Expected arguments: [0] ProfileGrid, [1] base SQL, [2] customer type, [3] customer code
        /// as a boxed int, [4] destination code. A null array or a count other than five throws
        /// ArgumentException.
        /// </summary>
        public override void LoadDataThread()
		{
            WaitCursor.Show(true);
			if(this.args == null) throw new ArgumentException("Argomenti non assegnati");
			if(this.args.Length != 5) throw new ArgumentException("Numero parametri errato");
			
            this.data = OneData.Data;
			this.profgrid = (ProfileGrid)this.args[0];
			this.sql = this.args[1].ToString();
			this.anaTipo = this.args[2].ToString();
			this.anaCod = (int)this.args[3];		
			this.codDest = this.args[4].ToString();
			// The text, group and grouping filters start empty, so the first data fetch is
			// narrowed only by customer and destination.
			this.filtro = string.Empty;
			this.codGru = string.Empty;
			this.codSgru = string.Empty;
			this.codRaggr = string.Empty;

			// The profile must be loaded before RetrieveDt, which reads ShowData, and before
			// BuilSQL, which reads SortField.
			ProfileGrid.Load(this.profgrid);
			this.RetrieveDt(true);
			base.LoadDataThread();
            WaitCursor.Show(false);
         }

		/// <summary>
		/// Copies the loaded fields into the controls. The grid is initialised with the profile
		/// before it receives the table.
		/// </summary>
		public override void Populate()
		{
            WaitCursor.Show(true);
            this.tabControl1.SelectedIndex = 0;
            this.txtFiltro.Text = this.filtro;
            this.txtAnaCod.Text = this.anaCod.ToString();
            // Descriptions are decoded from the type, code and destination received as arguments.
            this.txtAnaCod_des.Text = Anag.Decodifica(this.data, this.anaTipo, this.anaCod);
            this.txtCodDest.Text = this.codDest;
            this.txtCodDest_des.Text = AnagDest.Decodifica(this.data, this.anaTipo, this.anaCod, this.codDest);
            this.dataGridEx.Init(this.profgrid);
            this.dataGridEx.DataSource = this.dataTable;
            this.BindCombo();
            this.LoadFilters();
            WaitCursor.Show(false);
        }

        /// <summary>
        /// Rebuilds both grouping combos and the group tree from three lookup tables. Each reader
        /// is closed before the next query opens, and the finally block closes whichever reader an
        /// error left open.
        /// </summary>
        public void LoadFilters()
        {
            DbDataReader dr = null;
            string sql = string.Empty;

            WaitCursor.Show(true);
            // Clearing the bindings and the tree first means a repeated call rebuilds the lists
            // instead of appending to them.
            this.cmbRaggr1.DataSource = null;
            this.cmbRaggr2.DataSource = null;
            this.trwFiltro.Nodes.Clear();

            try
            {
                #region raggr1
                ArrayList arrayRaggr1 = new ArrayList();
                sql = "SELECT Cod, Des FROM TbRaggr WHERE Az = " + Shared.AZIENDA.ToSql() + " AND Tipo = 1 ORDER BY Cod";
                dr = data.ExecuteReader(sql);
                // The "<TUTTI>" entry with an empty Cod comes first, so the default selection
                // applies no filter.
                arrayRaggr1.Add(new Raggr(string.Empty, "<TUTTI>"));
                while (dr.Read())
                {
                    string cod = Conversions.ToString(dr, "Cod");
                    string des = Conversions.ToString(dr, "Des");
                    arrayRaggr1.Add(new Raggr(cod, "[" + cod + "] " + des));
                }
                dr.Close();
                this.cmbRaggr1.DisplayMember = "Des";
                this.cmbRaggr1.ValueMember = "Cod";
                this.cmbRaggr1.DataSource = arrayRaggr1;                
                #endregion
                
                #region raggr2
                ArrayList arrayRaggr2 = new ArrayList();
                sql = "SELECT Cod, Des FROM TbRaggr WHERE Az = " + Shared.AZIENDA.ToSql() + " AND Tipo = 2 ORDER BY Cod";
                dr = data.ExecuteReader(sql);
                arrayRaggr2.Add(new Raggr(string.Empty, "<TUTTI>"));
                while (dr.Read())
                {
                    string cod = Conversions.ToString(dr, "Cod");
                    string des = Conversions.ToString(dr, "Des");
                    arrayRaggr2.Add(new Raggr(cod, "[" + cod + "] " + des));
                }
                dr.Close();
                this.cmbRaggr2.DisplayMember = "Des";
                this.cmbRaggr2.ValueMember = "Cod";
                this.cmbRaggr2.DataSource = arrayRaggr2;
                #endregion
                
                #region albero filtro
                
                #region gruppi merceologici
                sql = "SELECT Cod, Des FROM TbGMerc WHERE Az = " + Shared.AZIENDA.ToSql() + " ORDER BY Cod";
                dr = data.ExecuteReader(sql);
                // The "<TUTTI>" root has a null Tag. The subgroup loop skips it, and ShowResult
                // treats it as no group filter.
                TreeNode tutti = new TreeNode("<TUTTI>");
                this.trwFiltro.Nodes.Add(tutti);
                while (dr.Read())
                {
                    string cod = Conversions.ToString(dr, "Cod");
                    string des = Conversions.ToString(dr, "Des");
                    TreeNode node = new TreeNode("[" + cod + "] " + des);
                    // The group code is kept in Tag, so ShowResult can read it back without
                    // parsing the displayed text.
                    node.Tag = cod;
                    this.trwFiltro.Nodes.Add(node);
                }
                dr.Close();
                #endregion
                
                #region sottogruppi merceologici
                // Only the top-level nodes are enumerated. Adding children changes each node's own
                // collection, not trwFiltro.Nodes, so the enumeration is not disturbed.
                foreach (TreeNode node in this.trwFiltro.Nodes)
                    if (node.Tag != null)
                    {
                        sql = "SELECT Cod, Des FROM TbSGMerc";
                        sql += " WHERE Az = " + Shared.AZIENDA.ToSql() + " AND CodGru = " + ((string)node.Tag).ToSql() + " ORDER BY Cod";
                        dr = data.ExecuteReader(sql);
                        while (dr.Read())
                        {
                            string cod = Conversions.ToString(dr, "Cod");
                            string des = Conversions.ToString(dr, "Des");
                            TreeNode subNode = new TreeNode("[" + cod + "] " + des);
                            subNode.Tag = cod;
                            node.Nodes.Add(subNode);
                        }
                        dr.Close();
                    }
                // Selecting "<TUTTI>" makes the default tree selection unfiltered.
                this.trwFiltro.SelectedNode = tutti;
                #endregion
                
                #endregion
            }
            catch (Exception e)
            {
                // Errors are reported, and any list already bound stays in place.
                Shared.HandleError(this, e);
            }
            finally
            {
                if (dr != null && ! dr.IsClosed)
                    dr.Close();
            }
            WaitCursor.Show(false);
        }       

		/// <summary>
		/// Fills the search-field combo from the profile and selects the default search field. If
		/// that field is not found and the list has items, the first item is used. An empty list
		/// leaves nothing selected.
		/// </summary>
		private void BindCombo()
		{
			this.cmbFields.DataSource = this.profgrid.SearchFields;
			this.cmbFields.DisplayMember = "HeaderText";
			this.cmbFields.ValueMember = "Name";
			this.cmbFields.SelectedIndex = this.profgrid.FieldsIndexOf(this.profgrid.DefaultSearchField);
			if(this.cmbFields.Items.Count > 0 && this.cmbFields.SelectedIndex == -1) this.cmbFields.SelectedIndex = 0;
		}
		#endregion

		#region RetrieveDt(), ShowResult()
		/// <summary>
		/// With init true and the profile's ShowData false, only the schema is fetched, so the grid
		/// shows its columns but no rows until a search. Otherwise the filtered query from BuilSQL
		/// is run. On error dataTable keeps its previous value.
		/// </summary>
		private void RetrieveDt(bool init)
		{
			try
			{
                WaitCursor.Show(true);
                if (init && !this.profgrid.ShowData) 
				{
                    this.dataTable = this.data.ExecuteSchema(this.sql);
				}
				else
				{
					this.dataTable = this.data.Execute(this.BuilSQL());
				}
                WaitCursor.Show(false);
            }
			catch(Exception e)
			{
                Shared.HandleError(this, e);
            }
		}

		/// <summary>
		/// Takes a snapshot of the filter controls into the fields that BuilSQL reads, then reloads
		/// and rebinds the grid. The previous table, including any ticks on it, is replaced.
		/// </summary>
		private void ShowResult()
		{
            WaitCursor.Show(true);
            this.filtro = this.txtFiltro.Text.Trim();
            this.anaCod = Conversions.ToInt(this.txtAnaCod.Text);
            this.codDest = this.txtCodDest.Text;
            this.codGru = string.Empty;
            this.codSgru = string.Empty;
            // SelectedValue is the Cod of the chosen Raggr, and it is empty for "<TUTTI>".
            this.codRaggr = (string)this.cmbRaggr1.SelectedValue;
            this.codRaggr2 = (string)this.cmbRaggr2.SelectedValue;
            TreeNode node = this.trwFiltro.SelectedNode;
            // A child node sets both codes. For example, subgroup "02" under group "A" gives
            // codGru "A" and codSgru "02". A top-level group sets codGru only, and a null Tag
            // ("<TUTTI>" or no selection) sets neither.
            if (node != null && node.Tag != null)
            {
                if (node.Parent != null)
                {
                    this.codGru = (string)node.Parent.Tag;
                    this.codSgru = (string)node.Tag;
                }
                else
                    this.codGru = (string)node.Tag;
            }
            this.RetrieveDt(false);
            this.dataGridEx.DataSource = this.dataTable;
            WaitCursor.Show(false);
        }
		#endregion

		#region BuilSQL(), GetSelectedValue()
		/// <summary>
		/// Appends one condition per non-empty filter field, and finally the ORDER BY. Each
		/// condition starts with WHERE when the text built so far contains no "WHERE" anywhere, in
		/// any case, and with AND otherwise. For example, "SELECT * FROM V" with a customer and a
		/// group becomes "... WHERE AnaTipo = .. AND AnaCod = .. AND CodGMerc = ..".
		/// </summary>
		private string BuilSQL()
		{
			string nsql = this.sql;

            #region accoda filtro
            if (this.filtro != string.Empty)
            {
                if (nsql.ToUpper().IndexOf("WHERE") == -1)
                    nsql += " WHERE ";
                else
                    nsql += " AND ";
                
                // The selected search field is looked up first among all profile fields by Name,
                // then among the search fields.
                ProfileGrid.GridField field = null;
                int index = this.profgrid.AllFieldsIndexOf((this.cmbFields.SelectedItem as ProfileGrid.GridField).Name);
                
                if (index != -1)
                    field = (ProfileGrid.GridField)this.profgrid.AllFields[index];
                else
                {
                    index = this.profgrid.FieldsIndexOf((this.cmbFields.SelectedItem as ProfileGrid.GridField).Name);
                    field = (ProfileGrid.GridField)this.profgrid.SearchFields[index];
                }
                
                // The column's type, read from the table bound to the grid, decides both the
                // operator and how the typed value is formatted. The "Contiene" checkbox is passed
                // as a flag to the value builder.
                Type fieldType = ((DataTable)this.dataGridEx.DataSource).Columns[field.Name].DataType;
                nsql += field.Name + Grid.BuildSqlOperator(fieldType) + Grid.BuildSqlBoxedValue(this.txtFiltro.Text, fieldType, this.chkContiene.Checked);
            }
            #endregion
            
            #region accoda filtro cliente
            // The customer condition is added only when both type and code are set. The
            // destination is added only when it is not empty.
            if (this.anaTipo != string.Empty && this.anaCod != 0)
            {
                if (nsql.ToUpper().IndexOf("WHERE") == -1)
                    nsql += " WHERE ";
                else
                    nsql += " AND ";
                
                nsql += "AnaTipo = " + this.anaTipo.ToSql();
                nsql += " AND AnaCod = " + this.anaCod.ToSql();
                
                if (this.codDest != string.Empty)
                    nsql += " AND CodDest = " + this.codDest.ToSql();
            }
            #endregion
            
            #region accoda filtro codgru
            if (this.codGru != string.Empty)
            {
                if (nsql.ToUpper().IndexOf("WHERE") == -1)
                    nsql += " WHERE ";
                else
                    nsql += " AND ";
                
                nsql += "CodGMerc = " + this.codGru.ToSql();
            }
            #endregion
            
            #region accoda filtro codsgru
            if (this.codSgru != string.Empty)
            {
                if (nsql.ToUpper().IndexOf("WHERE") == -1)
                    nsql += " WHERE ";
                else
                    nsql += " AND ";
                
                nsql += "CodSGMerc = " + this.codSgru.ToSql();
            }
            #endregion
            
            #region accoda filtro codraggr
            if (this.codRaggr != string.Empty)
            {
                if (nsql.ToUpper().IndexOf("WHERE") == -1)
                    nsql += " WHERE ";
                else
                    nsql += " AND ";
                nsql += "CodRagr1 = " + this.codRaggr.ToSql();
            }
            // codRaggr2 is tested with IsNullOrEmpty, so a null value adds no condition.
            if (!string.IsNullOrEmpty(this.codRaggr2))
            {
                if (nsql.ToUpper().IndexOf("WHERE") == -1)
                    nsql += " WHERE ";
                else
                    nsql += " AND ";
                nsql += "CodRagr2 = " + this.codRaggr2.ToSql();
            }
            #endregion
			
			// ORDER BY is added after every condition, so that it closes the statement.
			if (this.profgrid.SortField != string.Empty)
				nsql += " ORDER BY " + this.profgrid.SortField;
			
			return nsql;
		}

		/// <summary>
		/// Returns the rows marked Sel = 'SI' whose state is ModifiedCurrent, meaning rows changed
		/// since they were loaded. It returns null when there is no source, no row or no match.
		/// With ArtFreqClient on, it writes back each quantity that differs from the stored
		/// frequent-article quantity.
		/// </summary>
		private DataRow[] GetSelectedValue()
		{
			if(this.dataGridEx.DataSource != null)
			{
				DataTable dt = (DataTable)this.dataGridEx.DataSource;
				if(dt.Rows.Count > 0)
				{
					DataRow[] dr = dt.Select("Sel = 'SI'", null, DataViewRowState.ModifiedCurrent);
					if(dr.Length > 0) 
					{
						OneData data = OneData.Data;
						foreach(DataRow d in dr) 
						{
							string cod = Conversions.ToString(d, "Cod");
							decimal qta = Conversions.ToDecimal(d, "Qta");
							if (OptionGlobal.ArtFreqClient && data.GetQtaArticoliFreq(this.anaTipo, this.anaCod, this.codDest, cod) != qta)
								data.UpdateQtaArticoliFreq(this.anaTipo, this.anaCod, this.codDest, cod, qta);
						}
						return dr;
					}
					return null;
				}
				else return null;
			}
			else return null;
		}
		#endregion

		#region Event			
		#region dataGridEx_CheckBoxClick()
		/// <summary>
		/// Acts on the grid's current row. Ticking a row with Qta 0 sets it to 1, and one with Qta
		/// 3 keeps 3. Unticking sets 0.
		/// </summary>
		private void dataGridEx_CheckBoxClick(System.Windows.Forms.DataGrid.HitTestInfo info, bool value)
		{
			DataRow dr = ((DataRowView)this.BindingContext[this.dataGridEx.DataSource].Current).Row;
			if(value)
				dr["Qta"] = Conversions.ToDouble(dr, "Qta") == 0 ? (object)1f : dr["Qta"];
			else
				dr["Qta"] = 0f;
		}
		#endregion

		#region ToolbarManager(), toolBar1_ButtonClick
		/// <summary>
		/// idx is the button's position in toolBar1.Buttons: 0 Ok, 1 Cancel, 3 Filter, 5 fit
		/// columns, 6/7 zoom, 9 settings, 11 Info. Positions 2, 4, 8 and 10 are separators and do
		/// nothing.
		/// </summary>
		private void ToolbarManager(int idx)
		{
			switch(idx)
			{
				case 0: // seleziona
					this.ReturnValue = this.GetSelectedValue();
					if (this.ReturnValue == null)
						this.DialogResult = DialogResult.Cancel;
					else
						this.DialogResult = DialogResult.OK;
					break;
				case 1: // annulla
					this.DialogResult = DialogResult.Cancel;
					break;
				// Switches back to the Articoli tab so the new results are visible.
				case 3:
					this.tabControl1.SelectedIndex = 0;
					this.ShowResult();
					break;
				case 5:
					this.dataGridEx.AutoSizeColumns();
					break;
				case 6:
					this.dataGridEx.ZoomFont(true);
					break;
				case 7:
					this.dataGridEx.ZoomFont(false);
					break;
				// Stores the current search field and the grid's current sort in the profile, then
				// opens the template editor and rebinds the search combo.
				case 9:	
					this.profgrid.DefaultSearchField = (this.cmbFields.SelectedItem as ProfileGrid.GridField).Name;
					if(this.dataGridEx.DataSource != null)
					{
						string sort = ((DataTable)this.dataGridEx.DataSource).DefaultView.Sort;
						if(sort != string.Empty) 
							this.profgrid.SortField = sort;
					}
					this.dataGridEx.ShowTemplate();
					this.BindCombo();
					break;
				case 2: break;
				case 4: break;
				case 8: break;
                case 10: break;
                case 11:
                    // Clicking the Info button itself, rather than its drop-down, opens the
                    // progressive totals.
                    InfoArticolo(TipoInfo.Progressivi);
                    break;
			}
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{	
			this.ToolbarManager(this.toolBar1.Buttons.IndexOf(e.Button));
		}
		#endregion
	
		#region mnuInfo_Click(), InfoArticoli()
		private void mnuInfo_Click(object sender, System.EventArgs e)
		{
            InfoArticolo((TipoInfo)this.mnuInfo.MenuItems.IndexOf((MenuItem)sender));
		}

        /// <summary>
        /// ArtFreq saves the current ticks, opens the article picker for the customer, and inserts
        /// each picked article not yet stored as frequent, with its quantity. It then reloads and
        /// re-ticks the picked rows followed by the saved ticks, so for an article present in both,
        /// the saved quantity is written last.
        /// </summary>
        private void InfoArticolo(TipoInfo tipo)
        {
            try
            {
                switch (tipo)
                {
                    case frmZoomArtFreq.TipoInfo.ArtFreq :
                        #region art. freq.
                        DataRow[] dr = this.GetSelectedValue();
                        DataRow[] drart = Articoli.Zoom(this.anaTipo, this.anaCod, 0);
						if (drart != null)
						{
                            OneData data = OneData.Data;
                            foreach (DataRow d in drart)
                            {
                                string cod = Conversions.ToString(d, "Cod");
                                decimal qta = Conversions.ToDecimal(d, "Qta");
                                // Existing frequent articles are not inserted again, so their
                                // stored quantity is left unchanged here.
                                if (!data.ExistArticoliFreq(this.anaTipo, this.anaCod, this.codDest, cod))
                                    data.InsertArticoliFreq(this.anaTipo, this.anaCod, this.codDest, cod, qta);
                            }
                            this.ShowResult();
                            this.UpdateSelected(drart);
                            if (dr != null) 
                                this.UpdateSelected(dr);
						}
                        #endregion
                        break;

                    case frmZoomArtFreq.TipoInfo.Progressivi :
                    case frmZoomArtFreq.TipoInfo.Listini :
                    case frmZoomArtFreq.TipoInfo.Sconti :

                    // The four remaining kinds share this block: it runs only when the grid has a
                    // current row, and it acts on that row's article code.
                    case frmZoomArtFreq.TipoInfo.ArtFreqDel:
                        if (this.BindingContext[this.dataGridEx.DataSource].Count != 0)
                        {
                            DataRow d = ((DataRowView)this.BindingContext[this.dataGridEx.DataSource].Current).Row;
                            string codart = Conversions.ToString(d, "Cod");
                            switch (tipo)
                            {
                                case frmZoomArtFreq.TipoInfo.Progressivi :
                                    ProgrMag.Zoom(codart);
                                    break;
                                case frmZoomArtFreq.TipoInfo.Listini :
                                    bool auto = false;
                                    Listini.Zoom(this.anaTipo, this.anaCod, codart, out auto);
                                    break;
                                case frmZoomArtFreq.TipoInfo.Sconti:
                                    Sconti.Zoom(this.anaTipo, this.anaCod, codart);
                                    break;

                                case frmZoomArtFreq.TipoInfo.ArtFreqDel:
                                    // The default button is the second one (No), so pressing Enter
                                    // does not delete.
                                    DialogResult result = MessageBox.Show("Cancellare l'articolo frequente selezionato", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                                    if (result == DialogResult.Yes)
                                    {
                                        // The list is reloaded after deleting so the removed
                                        // article disappears from the grid.
                                        this.data.DeleteArticoliFreq(this.anaTipo, this.anaCod, this.codDest, codart);
                                        this.ShowResult();
                                    }
                                    break;
                            }
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                Shared.HandleError(this, e);
            }			
        }
        #endregion

		#region Validate, lnkAnaCod_Click, lnkCodDest_Click + txtCod_Validated, txtCod_ShowKeyboardClosed
		/// <summary>
		/// Refreshes the description box that belongs to the given code box. Both decodes use the
		/// Cliente type, and the destination is decoded against the customer code currently typed.
		/// </summary>
		private void Validate(object obj)
		{
			if(obj == this.txtAnaCod)
				this.txtAnaCod_des.Text = Anag.Decodifica(this.data, Anag.TipoAna.Cliente, Conversions.ToInt(this.txtAnaCod.Text));
			else if(obj == this.txtCodDest)
				this.txtCodDest_des.Text = AnagDest.Decodifica(this.data, Anag.TipoAna.Cliente, Conversions.ToInt(this.txtAnaCod.Text), this.txtCodDest.Text);
		}

		private void lnkAnaCod_Click(object sender, System.EventArgs e)
		{
			string cod = "";
			int anacod = 0;
			// The lookup returns true only when a customer was picked. The description is then
			// refreshed at once.
			if(Anag.Zoom(Anag.TipoAna.Cliente, out cod, out anacod))
			{
				this.txtAnaCod.Text = anacod.ToString();
				this.Validate(this.txtAnaCod);
			}
		}

		private void lnkCodDest_Click(object sender, System.EventArgs e)
		{
			// An empty result means no destination was picked, and the box is left unchanged.
			string coddest = AnagDest.Zoom(Anag.TipoAna.Cliente, Conversions.ToInt(this.txtAnaCod.Text));
			if(coddest != string.Empty)
			{
				this.txtCodDest.Text = coddest;
				this.Validate(this.txtCodDest);
			}
		}

		private void lnkGiroVisita_Click(object sender, System.EventArgs e)
		{
			string cod = "";
			int anacod = 0;
			string coddest = string.Empty;
			// The route picker sets both codes. The customer is validated first so the destination
			// is decoded against the new customer.
			if(Anag.ZoomGiro(Anag.TipoAna.Cliente, out cod, out anacod, out coddest))
			{
				this.txtAnaCod.Text = anacod.ToString();
				this.Validate(this.txtAnaCod);
				this.txtCodDest.Text = coddest;
				this.Validate(this.txtCodDest);
			}
		}

		private void txtCod_Validated(object sender, System.EventArgs e)
		{
			this.Validate(sender);
		}

		/// <summary>
		/// Closing the on-screen keyboard with Cancel leaves the description as it was.
		/// </summary>
		private void txtCod_ShowKeyboardClosed(object sender, bool CancelPressed)
		{
			if(! CancelPressed) 
				this.Validate(sender);
		}		
		#endregion

		#endregion

		#region UpdateSelected
		/// <summary>
		/// For each given row, marks every grid row with the same Cod (compared case-insensitively)
		/// as selected and copies its Qta. This makes those rows ModifiedCurrent, so
		/// GetSelectedValue returns them.
		/// </summary>
		private void UpdateSelected(DataRow[] drList)
		{
            WaitCursor.Show(true);
            foreach (DataRow d in drList)
			{
				string cod = Conversions.ToString(d, "Cod");
				decimal qta = Conversions.ToDecimal(d, "Qta");
				foreach(DataRow r in ((DataTable)this.dataGridEx.DataSource).Rows)
				{
					if(string.Compare(cod, Conversions.ToString(r, "Cod"), true) == 0)
					{
						r["SEL"] = "SI";
						r["Qta"] = qta;
					}
				}
			}
            WaitCursor.Show(false);
		}
		#endregion
	}
}
