/*
 * Shows rows from a caller-supplied query in a grid, lets the user narrow them by search text and
 * by the choices on the filter tab, and hands back the rows marked as selected. LoadDataThread
 * takes a grid profile and two SQL texts from args and loads an initial table. Populate binds that
 * table and fills the filter controls through LoadFilters. The filter button runs ShowResult,
 * which gathers the control values; BuilSQL appends them as conditions and RetrieveDt runs the
 * result. OK stores the marked rows in ReturnValue, and checkbox choices persist through
 * Shared.Options.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Data.Common;
using System.Windows.Forms;


using static BriraRa.Shared;
using LorleTec.Core;
using LorleTec.Core.Config;

namespace BriraRa
{
	public class frmZoomRiass : FormStack
	{
		#region Inner Classes
		/// <summary>
		/// Item bound to the filter combos: cmbCes reads its value from CodInt, while cmbRaggr1 and
		/// cmbRaggr2 read theirs from Cod, so each constructor fills only the code field that its
		/// combo uses.
		/// </summary>
		private class Raggr
		{
			#region Private Variables
			private int codInt = 0;
			private string cod = string.Empty;
			private string des = string.Empty;
			#endregion
			#region Public Functions
			public Raggr (string cod, string des)
			{
				this.cod = cod;
				this.des = des;
			}
			public Raggr (int cod, string des)
			{
				this.codInt = cod;
				this.des = des;
			}
			#endregion
			#region Public Properties
			public string Cod
			{
				set { cod = value; }
				get { return cod; }
			}
			public int CodInt
			{
				set { codInt = value; }
				get { return codInt; }
			}
			public string Des
			{
				set { des = value; }
				get { return des; }
			}
			#endregion
		}
		#endregion
		#region Private enums
		/// <summary>
		/// Values must stay 0, 1 and 2 in the same order as the mnuInfo items, because
		/// mnuInfo_Click casts the clicked item's index straight to this enum.
		/// </summary>
		private enum TipoInfo
		{
			Progressivi = 0,
			Listini = 1,
			Sconti = 2
		};
		#endregion

		/// <summary>
		/// Rows whose Sel column is 'SI' when OK is pressed, or null when none are marked; read by
		/// whoever opened the form.
		/// </summary>
		public System.Data.DataRow[] ReturnValue;
		private System.Data.DataTable dataTable;
		private ProfileGrid profgrid;
		private OneData data;
		private string sql = string.Empty;
		/// <summary>
		/// Query used instead of sql while chkDiretta is checked; see BuilSQL.
		/// </summary>
		private string sqlArt = string.Empty;
		/// <summary>
		/// Kept as a field rather than a parameter: ShowResult sets it and BuilSQL reads it
		/// directly.
		/// </summary>
		private string codraggr2 = string.Empty;

		public frmZoomRiass() : base()
		{
		}
#region Dispose

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion

#region Component Designer generated code

		//Required designer variable.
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
		private BriraRa.controls.DataGrid dataGridEx;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbCes;
		private System.Windows.Forms.CheckBox chkFreq;
		private System.Windows.Forms.CheckBox chkEsis;
		private System.Windows.Forms.CheckBox chkDiretta;
		private BriraRa.controls.InputBox txtFiltro;
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabArt = new System.Windows.Forms.TabPage();
            this.txtFiltro = new BriraRa.controls.InputBox();
            this.dataGridEx = new BriraRa.controls.DataGrid();
            this.chkContiene = new System.Windows.Forms.CheckBox();
            this.cmbFields = new System.Windows.Forms.ComboBox();
            this.tabFiltro = new System.Windows.Forms.TabPage();
            this.chkDiretta = new System.Windows.Forms.CheckBox();
            this.chkEsis = new System.Windows.Forms.CheckBox();
            this.chkFreq = new System.Windows.Forms.CheckBox();
            this.cmbCes = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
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
            this.mnuProgr.Text = "Progressivi";
            this.mnuProgr.Click += new System.EventHandler(this.mnuInfo_Click);
            this.mnuListini.Text = "Listini";
            this.mnuListini.Click += new System.EventHandler(this.mnuInfo_Click);
            this.mnuSconti.Text = "Sconti";
            this.mnuSconti.Click += new System.EventHandler(this.mnuInfo_Click);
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
            this.tabFiltro.Controls.Add(this.chkDiretta);
            this.tabFiltro.Controls.Add(this.chkEsis);
            this.tabFiltro.Controls.Add(this.chkFreq);
            this.tabFiltro.Controls.Add(this.cmbCes);
            this.tabFiltro.Controls.Add(this.label1);
            this.tabFiltro.Controls.Add(this.cmbRaggr2);
            this.tabFiltro.Controls.Add(this.cmbRaggr1);
            this.tabFiltro.Controls.Add(this.trwFiltro);
            this.tabFiltro.Location = new System.Drawing.Point(0, 0);
            this.tabFiltro.Size = new System.Drawing.Size(240, 245);
            this.tabFiltro.Text = "Filtro";
            this.chkEsis.Location = new System.Drawing.Point(7, 225);
            this.chkEsis.Size = new System.Drawing.Size(87, 16);
            this.chkEsis.Text = "Esis. > 0";
            this.chkFreq.Location = new System.Drawing.Point(100, 224);
            this.chkFreq.Size = new System.Drawing.Size(67, 20);
            this.chkFreq.Text = "Freq.";
            this.cmbCes.Location = new System.Drawing.Point(7, 23);
            this.cmbCes.Size = new System.Drawing.Size(225, 22);
            this.label1.Location = new System.Drawing.Point(7, 4);
            this.label1.Size = new System.Drawing.Size(100, 20);
            this.label1.Text = "Cessionario";
            this.cmbRaggr2.Location = new System.Drawing.Point(7, 80);
            this.cmbRaggr2.Size = new System.Drawing.Size(225, 22);
            this.cmbRaggr1.Location = new System.Drawing.Point(7, 56);
            this.cmbRaggr1.Size = new System.Drawing.Size(225, 22);
            this.trwFiltro.Location = new System.Drawing.Point(8, 108);
            this.trwFiltro.Size = new System.Drawing.Size(225, 111);
            this.chkDiretta.Location = new System.Drawing.Point(173, 224);
            this.chkDiretta.Size = new System.Drawing.Size(60, 20);
            this.chkDiretta.Text = "Diret.";
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolBar1);
            this.Text = "Zoom riassortimento";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmZoomArt_Closing);
        }

		#endregion

#region Properties

		protected override ToolBar StandardToolBar
		{
			get {return this.toolBar1;}
		}
#endregion

#region Methods

		protected override void LoadFormSettings()
		{
			string subSetting = "BriraRa.Preference.ChkContiene." + Name;
			// Stored as "1" or "0" under a key that includes the form Name, so InitUI must set
			// Name before this runs.
			chkContiene.Checked = (Shared.Options.ReadValue(subSetting, "0").AsString == "1") ? true : false;
		}

		protected override void SaveFormSettings()
		{
			string subSetting = "BriraRa.Preference.ChkContiene." + Name;
			string chk = (chkContiene.Checked) ? "1" : "0"; 
			Shared.Options.WriteValue(chk, subSetting);
		}

		public override void InitUI()
		{
			WaitCursor.Show(true);
            // Controls are created here rather than in the constructor, so no control field can be
            // used before InitUI has run.
            InitializeComponent();
			Name = "frmZoomRiass";
			base.InitUI();
			this.btnOk.ImageIndex = Shared.ToolBarButton.Apply;
			this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
			this.btnFilter.ImageIndex = Shared.ToolBarButton.Find;
			this.btnShrink.ImageIndex = Shared.ToolBarButton.Reload;
			this.btnZoomPlus.ImageIndex = Shared.ToolBarButton.ViewmagPlus;
			this.btnZoomMin.ImageIndex = Shared.ToolBarButton.ViewmagMinus;
			this.btnSetting.ImageIndex = Shared.ToolBarButton.MenuEdit;
            this.btnInfo.ImageIndex = Shared.ToolBarButton.Info;

            dataGridEx.CheckBoxClick += new BriraRa.controls.DataGrid.CheckBoxClickEventHandler(dataGridEx_CheckBoxClick);
            this.chkDiretta.CheckStateChanged += new EventHandler(chkDiretta_CheckStateChanged);
			this.txtFiltro.ShowKeyboard = Shared.ShowKeyboardAlpha;
			WaitCursor.Show(false);		
		}

		public override void LoadDataThread()
		{
			WaitCursor.Show(true);
			// args must hold exactly three items: [0] the ProfileGrid, [1] the base query, [2] the
			// alternate query used in direct mode.
			if (args == null)
				throw new ArgumentException("Argomenti non assegnati");

			if (args.Length != 3)
				throw new ArgumentException("Numero parametri errato");

			data = OneData.Data;
			profgrid = (ProfileGrid) args[0];
			sql = args[1].ToString();
			sqlArt = args[2].ToString();
			ProfileGrid.Load(profgrid);
			// An init call; if the profile's ShowData is false, only the schema is fetched, so the
			// grid starts empty but with its columns.
			RetrieveDt(true, string.Empty, string.Empty, string.Empty, string.Empty, 0, false, false);
			base.LoadDataThread();
			WaitCursor.Show(false);		
		}

		/// <summary>
		/// Depends on LoadDataThread having already set profgrid and dataTable.
		/// </summary>
		public override void Populate()
		{
			WaitCursor.Show(true);
			// Opens on the filter tab; the filter button later switches to the grid tab.
			tabControl1.SelectedIndex = 1;
			this.dataGridEx.Init(profgrid);
			dataGridEx.DataSource = dataTable;
			this.chkEsis.Checked = Shared.Options.ReadValue("EsisArt", false, "BriraRa", "Preference").AsBool;
			this.chkFreq.Checked = Shared.Options.ReadValue("FreqArt", false, "BriraRa", "Preference").AsBool;
			this.BindCombo();
			this.LoadFilters();
			WaitCursor.Show(false);
		}

		public void LoadFilters()
		{
			DbDataReader dr = null;
			string cmdT = string.Empty;
			WaitCursor.Show(true);
			// DataSource is cleared first so that each combo can be rebound to a fresh list when
			// filters are reloaded.
			this.cmbCes.DataSource = null;
			this.cmbRaggr1.DataSource = null;
			this.cmbRaggr2.DataSource = null;
			this.trwFiltro.Nodes.Clear();
			try
			{
				ArrayList lstR = new ArrayList();
				cmdT = "SELECT Cod, RagSoc FROM Anag WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Tipo = 'C' AND COALESCE(Ces, 0) = 1 ORDER BY RagSoc";
				dr = data.ExecuteReader(cmdT);
				// The first entry carries code 0, which BuilSQL treats as no cessionario filter.
				lstR.Add(new Raggr(0, "<TUTTI>"));
				while (dr.Read())
				{
					int cod = Conversions.ToInt(dr, "Cod");
					string des = Conversions.ToString(dr, "RagSoc");
					lstR.Add((new Raggr(cod, "[" + cod + "] " + des)));
				}
				dr.Close();
				// DisplayMember and ValueMember are set before DataSource, so the combo binds
				// using the right Raggr properties.
				this.cmbCes.DisplayMember = "Des";
				this.cmbCes.ValueMember = "CodInt";
				this.cmbCes.DataSource = lstR;

				ArrayList lst = new ArrayList();
				cmdT = "SELECT Cod, Des FROM TbRaggr WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Tipo = 1 ORDER BY Cod";
				dr = data.ExecuteReader(cmdT);
				// The leading entry has an empty code, which BuilSQL treats as no grouping filter.
				lst.Add(new Raggr(string.Empty, "<TUTTI>"));
				while (dr.Read())
				{
					string cod = Conversions.ToString(dr, "Cod");
					string des = Conversions.ToString(dr, "Des");
					lst.Add((new Raggr(cod, "[" + cod + "] " + des)));
				}
				dr.Close();
				this.cmbRaggr1.DisplayMember = "Des";
				this.cmbRaggr1.ValueMember = "Cod";
				this.cmbRaggr1.DataSource = lst;

				ArrayList lst1 = new ArrayList();
				cmdT = "SELECT Cod, Des FROM TbRaggr WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Tipo = 2 ORDER BY Cod";
				dr = data.ExecuteReader(cmdT);
				lst1.Add(new Raggr(string.Empty, "<TUTTI>"));
				while (dr.Read())
				{
					string cod = Conversions.ToString(dr, "Cod");
					string des = Conversions.ToString(dr, "Des");
					lst1.Add((new Raggr(cod, "[" + cod + "] " + des)));
				}
				dr.Close();
				this.cmbRaggr2.DisplayMember = "Des";
				this.cmbRaggr2.ValueMember = "Cod";
				this.cmbRaggr2.DataSource = lst1;

				cmdT = "SELECT Cod, Des FROM TbGMerc WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " ORDER BY Cod";
				dr = data.ExecuteReader(cmdT);
				// The root node has no Tag, so selecting it sets no group or subgroup filter in
				// ShowResult.
				TreeNode n = new TreeNode("<TUTTI>");
				this.trwFiltro.Nodes.Add(n);
				while (dr.Read())
				{
					string cod = Conversions.ToString(dr, "Cod");
					string des = Conversions.ToString(dr, "Des");
					TreeNode n1 = new TreeNode("[" + cod + "] " + des);
					n1.Tag = cod;
					this.trwFiltro.Nodes.Add(n1);
				}
				dr.Close();
				// Each tagged top-level node is a goods group; its subgroups are read with one
				// query per group and added as children, which gives the two-level tree ShowResult
				// relies on.
				foreach (TreeNode n1 in this.trwFiltro.Nodes)
				{
					if (n1.Tag != null)
					{
						cmdT = "SELECT Cod, Des FROM TbSGMerc";
						cmdT += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND CodGru = " + Conversions.ToSql((string)n1.Tag) + " ORDER BY Cod";
						dr = data.ExecuteReader(cmdT);
						while (dr.Read())
						{
							string cod = Conversions.ToString(dr, "Cod");
							string des = Conversions.ToString(dr, "Des");
							TreeNode n2 = new TreeNode("[" + cod + "] " + des);
							n2.Tag = cod;
							n1.Nodes.Add(n2);
						}
						dr.Close();
					}
				}
				// Selects the root so that the default filter is everything.
				this.trwFiltro.SelectedNode = n;
			}
			catch (Exception ex)
			{
				Shared.HandleError(this, ex);
			}
			finally
			{
				// Closes a reader left open when an exception interrupts one of the loops.
				if (dr != null && !dr.IsClosed)
					dr.Close();
			}
			WaitCursor.Show(false);
		}

		private void BindCombo()
		{
			this.cmbFields.DataSource = profgrid.SearchFields;
			this.cmbFields.DisplayMember = "HeaderText";
			this.cmbFields.ValueMember = "Name";
			// FieldsIndexOf can return -1 for a default field that is not among the search fields;
			// the next line then falls back to the first field.
			this.cmbFields.SelectedIndex = this.profgrid.FieldsIndexOf(profgrid.DefaultSearchField);
			if (this.cmbFields.Items.Count > 0 && this.cmbFields.SelectedIndex == -1) this.cmbFields.SelectedIndex = 0;
		}

		private void RetrieveDt(bool init, string filtro, string codgru, string codsgru, string codraggr, int codCes, bool esis, bool freq)
		{
			try
			{
				WaitCursor.Show(true);
				// If the query fails, HandleError is called and dataTable keeps its previous
				// value.
				if (init && !profgrid.ShowData)
				{
					dataTable = data.ExecuteSchema(sql);
				}
				else
				{
					dataTable = data.Execute(this.BuilSQL(filtro, codgru, codsgru, codraggr, codCes, esis, freq));
				}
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
			string filtro = txtFiltro.Text.Trim();
			string codgru = string.Empty;
			string codsgru = string.Empty;
			string codraggr = (string)this.cmbRaggr1.SelectedValue;
			codraggr2 = (string)this.cmbRaggr2.SelectedValue;
			// The cast needs an integer in SelectedValue, which cmbCes supplies through its CodInt
			// value member.
			int codCes = (int)this.cmbCes.SelectedValue;
			TreeNode n = this.trwFiltro.SelectedNode;
			// A child node is a subgroup, so its parent's Tag gives the group. For example, a
			// subgroup tagged "02" under a group tagged "A" gives codgru "A" and codsgru "02",
			// while a top-level node gives only the group.
			if (n != null && n.Tag != null)
			{
				if (n.Parent != null)
				{
					codgru = (string)n.Parent.Tag;
					codsgru = (string)n.Tag;
				}
				else
				{
					codgru = (string)n.Tag;
				}
			}
			this.RetrieveDt(false, filtro, codgru, codsgru, codraggr, codCes, chkEsis.Checked, chkFreq.Checked);
			dataGridEx.DataSource = dataTable;
			WaitCursor.Show(false);
		}

		private string BuilSQL(string filtro, string codgru, string codsgru, string codraggr, int codCes, bool esis, bool freq)
		{
			// Every block below checks the query text for "WHERE" regardless of case: the first
			// condition added opens a WHERE clause and the later ones join with AND. For example,
			// codCes 5 plus esis on a query without WHERE gives "... WHERE r.AnaCodCes = 5 AND
			// (COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0)) > 0", with 5 written in its ToSql form.
			string t = chkDiretta.Checked ? sqlArt : sql;
			if (filtro != string.Empty)
			{
				if (t.ToUpper().IndexOf("WHERE") == -1) t += " WHERE ";
				else t += " AND ";
				ProfileGrid.GridField f;
				// The field is looked up by name in AllFields first and in SearchFields otherwise.
				int i = profgrid.AllFieldsIndexOf(((ProfileGrid.GridField)this.cmbFields.SelectedItem).Name);
				if (i != -1)
					f = (ProfileGrid.GridField)profgrid.AllFields[i];
				else
				{
					i = profgrid.FieldsIndexOf(((ProfileGrid.GridField)this.cmbFields.SelectedItem).Name);
					f = (ProfileGrid.GridField)profgrid.SearchFields[i];
				}
				string name = f.Name;
				// Strips any table prefix, so a field named "a.Des" is matched to the grid column
				// "Des". That column's type chooses the operator and how the typed text is quoted;
				// chkContiene is passed along with it.
				i = name.IndexOf('.');
				if (i > -1) name = name.Substring(i + 1);
				Type t1 = ((DataTable) dataGridEx.DataSource).Columns[name].DataType;
				t = t + f.Name + Grid.BuildSqlOperator(t1) + Grid.BuildSqlBoxedValue(txtFiltro.Text, t1, chkContiene.Checked);
			}
			if (codCes != 0)
			{
				if (t.ToUpper().IndexOf("WHERE") == -1) t += " WHERE ";
				else t += " AND ";
				t = t + "r.AnaCodCes = " + Conversions.ToSql(codCes);
			}
			// The article's goods group: the assortment row (r) has group columns of its own.
			if (codgru != string.Empty)
			{
				if (t.ToUpper().IndexOf("WHERE") == -1) t += " WHERE ";
				else t += " AND ";
				t = t + "a.CodGMerc = " + Conversions.ToSql(codgru);
			}
			if (codsgru != string.Empty)
			{
				if (t.ToUpper().IndexOf("WHERE") == -1) t += " WHERE ";
				else t += " AND ";
				t = t + "a.CodSGMerc = " + Conversions.ToSql(codsgru);
			}
			if (codraggr != string.Empty)
			{
				if (t.ToUpper().IndexOf("WHERE") == -1) t += " WHERE ";
				else t += " AND ";
				t = t + "CodRagr1 = " + Conversions.ToSql(codraggr);
			}
			if (!string.IsNullOrEmpty(codraggr2))
			{
				if (t.ToUpper().IndexOf("WHERE") == -1) t += " WHERE ";
				else t += " AND ";
				t = t + "CodRagr2 = " + Conversions.ToSql(codraggr2);
			}
			// Only applied to the base query; chkDiretta_CheckStateChanged also clears chkFreq
			// when direct mode is switched on.
			if (freq && !chkDiretta.Checked)
			{
				if (t.ToUpper().IndexOf("WHERE") == -1) t += " WHERE ";
				else t += " AND ";
				t = t + "COALESCE(r.Tipo, 0) = 1";
			}
			if (esis)
			{
				if (t.ToUpper().IndexOf("WHERE") == -1) t += " WHERE ";
				else t += " AND ";
				t = t + "(COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0)) > 0";
			}

			// The ORDER BY is appended last so that it follows every WHERE condition.
			if (profgrid.SortField != string.Empty)
				t = t + " ORDER BY " + profgrid.SortField;

			return t;
		}

		private DataRow[] GetSelectedValue()
		{
			if (dataGridEx.DataSource != null)
			{
				DataTable dt = (DataTable)dataGridEx.DataSource;
				if (dt.Rows.Count != 0)
				{
					// Only rows still present in the table are searched, and only those marked
					// 'SI' in Sel are returned.
					DataRow[] rows = dt.Select("Sel = 'SI'", string.Empty, DataViewRowState.CurrentRows);
					if (rows.Length > 0) return rows;
					else return null;
				}
			}
			return null;
		}

		private void dataGridEx_CheckBoxClick(DataGrid.HitTestInfo info, bool value)
		{
			DataRow dr = ((DataRowView)this.BindingContext[this.dataGridEx.DataSource].Current).Row;
			// Ticking a row sets Qta to 1 if it was zero and otherwise keeps it; unticking sets
			// Qta to 0.
			if (value == true) dr["Qta"] = (Conversions.ToDouble(dr, "Qta") == 0 ? 1f : dr["Qta"]);
			else dr["Qta"] = 0f;
		}

		private void chkDiretta_CheckStateChanged(object sender, EventArgs e)
		{
			if (chkDiretta.Checked)
			{
				// Direct mode ignores the frequency condition, so these two controls are reset to
				// their neutral values.
				this.cmbCes.SelectedValue = 0;
				this.chkFreq.Checked = false;
			}
		}
		#endregion
		#region Events
		/// <summary>
		/// idx is the button's position in toolBar1.Buttons, so reordering the Add calls in
		/// InitializeComponent changes which action each button runs. Positions 2, 4, 8 and 10 are
		/// separators.
		/// </summary>
		private void ToolbarManager(int idx)
		{
			switch (idx)
			{
				case 0:
					ReturnValue = this.GetSelectedValue();
					// With no marked rows, OK closes the form the same way Cancel does.
					if (ReturnValue == null)
						DialogResult = DialogResult.Cancel;
					else
						DialogResult = DialogResult.OK;
					break;
				case 1:
					this.DialogResult = DialogResult.Cancel;
					break;
				case 3:
					tabControl1.SelectedIndex = 0;
					ShowResult();
					break;
				case 5:
					dataGridEx.AutoSizeColumns();
					break;
				case 6:
					dataGridEx.ZoomFont(true);
					break;
				case 7:
					dataGridEx.ZoomFont(false);
					break;
				case 9:
					// Saves the chosen search field and the grid's current sort order into the
					// profile before ShowTemplate, then rebinds the field combo.
					profgrid.DefaultSearchField = ((ProfileGrid.GridField)this.cmbFields.SelectedItem).Name;
					if (this.dataGridEx.DataSource != null)
					{
						string s = ((DataTable)this.dataGridEx.DataSource).DefaultView.Sort;
						if (s != string.Empty) profgrid.SortField = s;
					}
					dataGridEx.ShowTemplate();
					this.BindCombo();
					break;
				case 11:
					InfoArticolo(TipoInfo.Progressivi);
					break;
				case 2:
				case 4:
				case 8:
				case 10:
					break;
				default:
					break;
			}
		}

		private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			ToolbarManager(this.toolBar1.Buttons.IndexOf(e.Button));
		}

		private void mnuInfo_Click(object sender, EventArgs e)
		{
			InfoArticolo((TipoInfo)this.mnuInfo.MenuItems.IndexOf((MenuItem)sender));
		}
		#endregion
		#region Private Method
		private void InfoArticolo(TipoInfo tipo)
		{
			try
			{
				switch (tipo)
				{
					case TipoInfo.Progressivi:
					case TipoInfo.Listini:
					case TipoInfo.Sconti:
						// Does nothing when the grid has no rows; otherwise it acts on the current
						// row's Cod.
						if (BindingContext[this.dataGridEx.DataSource].Count > 0)
						{
							DataRow dr = ((DataRowView)BindingContext[this.dataGridEx.DataSource].Current).Row;
							string cod = Conversions.ToString(dr, "Cod");
							switch (tipo)
							{
								case TipoInfo.Progressivi:
									ProgrMag.Zoom(cod);
									break;
								case TipoInfo.Listini:
									break;
								case TipoInfo.Sconti:
									break;
							}
						}
						break;
				}
			}
			catch (Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}
		#endregion

		#region Private Event
		private void frmZoomArt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ClosingForm();
		}
		#endregion

		private void ClosingForm()
		{
			// Uses the same keys and section that Populate reads, so both checkboxes are restored
			// the next time the form opens.
			Shared.Options.WriteValue(new OptionValue("BriraRa", "EsisArt", this.chkEsis.Checked), "Preference");
			Shared.Options.WriteValue(new OptionValue("BriraRa", "FreqArt", this.chkFreq.Checked), "Preference");
		}
	}
}
