/*
 * Shows an article list, built from a select passed in by the caller, where rows can be ticked
 * (column Sel) with a quantity (Qta); OK returns the ticked rows in ReturnValues. LoadDataThread
 * reads the arguments and loads the first table, and Populate binds the grid, the search-field
 * combo and the Filtro tab, whose combo and tree come from the database. Each search rebuilds the
 * query in BuilSQL from the text filter, the Filtro choices and the Esis/Freq checks, each value
 * as a positional parameter. Toolbar and Info menu clicks are dispatched by position, and closing
 * the form stores both check boxes as preferences.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;
using LorleTec.Core.Config;

namespace BriraRa
{
	/// <summary>
	/// Zoom articoli con selezione multipla (colonna Sel) e quantità.
	/// Argomenti: ProfileGrid, select di base (Articoli con alias a, ProgrSta p, ProgrMagTmp t),
	/// tipo e codice del cliente.
	/// </summary>
	public class frmZoomArt : FormStack
	{
		#region Inner Classes
		/// <summary>
		/// Entry of the grouping combo: Cod is the value used as filter and Des the shown text; an
		/// empty Cod means no filter.
		/// </summary>
		private class Raggr
		{
			private string cod = string.Empty;
			private string des = string.Empty;

			public Raggr(string cod, string des)
			{
				this.cod = cod;
				this.des = des;
			}

			public string Cod
			{
				get { return cod; }
				set { cod = value; }
			}

			public string Des
			{
				get { return des; }
				set { des = value; }
			}
		}
		#endregion

		#region Private enums
		/// <summary>
		/// Values follow the order of the items in mnuInfo, because mnuInfo_Click casts the item
		/// index to this enum; reordering either one changes which zoom opens.
		/// </summary>
		private enum TipoInfo
		{
			Progressivi = 0,
			Listini = 1,
			Sconti = 2
		};
		#endregion

		/// <summary>
		/// Null after LoadDataThread; only the OK button sets it, to the rows whose Sel is 'SI', or
		/// to null when none is ticked.
		/// </summary>
		public System.Data.DataRow[] ReturnValues;

		private System.Data.DataTable dataTable;
		private ProfileGrid profgrid;
		private OneData data;
		/// <summary>
		/// Base select from the arguments; the conditions BuilSQL appends refer to its aliases a, p
		/// and t.
		/// </summary>
		private string sql = string.Empty;
		/// <summary>
		/// Customer type and code: they feed the frequent-articles subquery and the Listini and
		/// Sconti zooms, and a code of 0 disables chkFreq in Populate.
		/// </summary>
		private string anaTipo = string.Empty;
		private int anaCod;

		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnOk;
		private System.Windows.Forms.ToolBarButton btnCanc;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton btnFilter;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton btnShrink;
		private System.Windows.Forms.ToolBarButton btnZoomPlus;
		private System.Windows.Forms.ToolBarButton btnZoomMin;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton btnSetting;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton btnInfo;
		private System.Windows.Forms.ContextMenu mnuInfo;
		private System.Windows.Forms.MenuItem mnuProgr;
		private System.Windows.Forms.MenuItem mnuListini;
		private System.Windows.Forms.MenuItem mnuSconti;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabArt;
		private System.Windows.Forms.TabPage tabFiltro;
		private System.Windows.Forms.ComboBox cmbFields;
		private System.Windows.Forms.CheckBox chkContiene;
		private BriraRa.controls.InputBox txtFiltro;
		private BriraRa.controls.DataGrid dataGridEx;
		private System.Windows.Forms.ComboBox cmbRaggr1;
		private System.Windows.Forms.TreeView trwFiltro;
		private System.Windows.Forms.CheckBox chkEsis;
		private System.Windows.Forms.CheckBox chkFreq;

		/// <summary>
		/// Controls are not created here but in InitUI.
		/// </summary>
		public frmZoomArt() : base()
		{
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// The toolbar buttons are added in a fixed order, separators included, and ToolbarManager
		/// switches on those indices; adding or moving a button shifts every case after it.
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
			this.chkEsis = new System.Windows.Forms.CheckBox();
			this.chkFreq = new System.Windows.Forms.CheckBox();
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
			this.tabFiltro.Controls.Add(this.chkEsis);
			this.tabFiltro.Controls.Add(this.chkFreq);
			this.tabFiltro.Controls.Add(this.cmbRaggr1);
			this.tabFiltro.Controls.Add(this.trwFiltro);
			this.tabFiltro.Location = new System.Drawing.Point(0, 0);
			this.tabFiltro.Size = new System.Drawing.Size(240, 245);
			this.tabFiltro.Text = "Filtro";
			this.cmbRaggr1.Location = new System.Drawing.Point(7, 8);
			this.cmbRaggr1.Size = new System.Drawing.Size(225, 22);
			this.trwFiltro.Location = new System.Drawing.Point(8, 36);
			this.trwFiltro.Size = new System.Drawing.Size(225, 183);
			this.chkEsis.Location = new System.Drawing.Point(7, 225);
			this.chkEsis.Size = new System.Drawing.Size(87, 16);
			this.chkEsis.Text = "Esis. > 0";
			this.chkFreq.Location = new System.Drawing.Point(100, 224);
			this.chkFreq.Size = new System.Drawing.Size(67, 20);
			this.chkFreq.Text = "Freq.";
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.toolBar1);
			this.Text = "Zoom articoli";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmZoomArt_Closing);
		}

		protected override ToolBar StandardToolBar
		{
			get {return this.toolBar1;}
		}

		/// <summary>
		/// The key ends with the Name set in InitUI; any stored value but "1", including the
		/// default "0", leaves Contiene unchecked.
		/// </summary>
		protected override void LoadFormSettings()
		{
			string subSetting = "BriraRa.Preference.ChkContiene." + Name;
			chkContiene.Checked = (Shared.Options.ReadValue(subSetting, "0").AsString == "1");
		}

		protected override void SaveFormSettings()
		{
			// Same key that LoadFormSettings reads back.
			string subSetting = "BriraRa.Preference.ChkContiene." + Name;
			string chk = (chkContiene.Checked) ? "1" : "0";
			Shared.Options.WriteValue(chk, subSetting);
		}

		public override void InitUI()
		{
			WaitCursor.Show(true);
			InitializeComponent();
			// il nome fa parte della chiave delle preferenze
			Name = "frmZoomArt";
			base.InitUI();
			this.btnOk.ImageIndex = Shared.ToolBarButton.Apply;
			this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
			this.btnFilter.ImageIndex = Shared.ToolBarButton.Find;
			this.btnShrink.ImageIndex = Shared.ToolBarButton.Reload;
			this.btnZoomPlus.ImageIndex = Shared.ToolBarButton.ViewmagPlus;
			this.btnZoomMin.ImageIndex = Shared.ToolBarButton.ViewmagMinus;
			this.btnSetting.ImageIndex = Shared.ToolBarButton.MenuEdit;
			this.btnInfo.ImageIndex = Shared.ToolBarButton.Info;

			// Hooked here, once the grid exists, so ticking a row keeps its Qta in step.
			dataGridEx.CheckBoxClick += new BriraRa.controls.DataGrid.CheckBoxClickEventHandler(dataGridEx_CheckBoxClick);
			this.txtFiltro.ShowKeyboard = Shared.ShowKeyboardAlpha;
			WaitCursor.Show(false);
		}

		public override void LoadDataThread()
		{
			WaitCursor.Show(true);
			// Any argument count but four throws ArgumentException; args[3] must hold a boxed int,
			// otherwise the cast throws InvalidCastException.
			if (args == null)
				throw new ArgumentException("Argomenti non assegnati");

			// ProfileGrid, select di base, tipo e codice (int) del cliente
			if (args.Length != 4)
				throw new ArgumentException("Numero parametri errato");

			data = OneData.Data;
			profgrid = (ProfileGrid)args[0];
			sql = args[1].ToString();
			anaTipo = args[2].ToString();
			anaCod = (int)args[3];
			ReturnValues = null;
			ProfileGrid.Load(profgrid);
			// First load with no filter: empty strings and false add no condition in BuilSQL.
			RetrieveDt(true, string.Empty, string.Empty, string.Empty, string.Empty, false, false);
			base.LoadDataThread();
			WaitCursor.Show(false);
		}

		public override void Populate()
		{
			WaitCursor.Show(true);
			// Each opening starts on the Articoli tab.
			tabControl1.SelectedIndex = 0;
			this.txtFiltro.Text = string.Empty;
			// The previous table is detached before Init applies the profile, then the new table
			// is bound.
			this.dataGridEx.DataSource = null;
			this.dataGridEx.Init(profgrid);
			dataGridEx.DataSource = dataTable;
			// Esis comes from the stored preference, false by default.
			this.chkEsis.Checked = Shared.Options.ReadValue("EsisArt", false, "BriraRa", "Preference").AsBool;
			// gli articoli frequenti sono quelli del cliente: senza cliente il filtro non si usa
			this.chkFreq.Enabled = (anaCod != 0);
			// With no customer the box stays unchecked but the stored FreqArt is not touched,
			// since frmZoomArt_Closing also skips it then.
			this.chkFreq.Checked = this.chkFreq.Enabled && Shared.Options.ReadValue("FreqArt", false, "BriraRa", "Preference").AsBool;
			this.BindCombo();
			this.LoadFilters();
			WaitCursor.Show(false);
		}

		/// <summary>
		/// Fills the grouping combo from TbRaggr (Tipo = 1) and a two-level tree of groups
		/// (TbGMerc) and subgroups (TbSGMerc), both filtered by Az = Shared.AZIENDA and each headed
		/// by &lt;TUTTI&gt;. On error HandleError is called and both lists may stay partly filled.
		/// </summary>
		private void LoadFilters()
		{
			DbDataReader dr = null;
			string cmdT = string.Empty;
			WaitCursor.Show(true);
			// Both lists are emptied first so that a new Populate does not add to the old entries.
			this.cmbRaggr1.DataSource = null;
			this.trwFiltro.Nodes.Clear();
			try
			{
				// la voce "<TUTTI>" ha codice vuoto, cioè nessun filtro
				ArrayList lst = new ArrayList();
				cmdT = "SELECT Cod, Des FROM TbRaggr WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Tipo = 1 ORDER BY Cod";
				dr = data.ExecuteReader(cmdT);
				// <TUTTI> goes first, at index 0, so it is what the freshly bound combo shows.
				lst.Add(new Raggr(string.Empty, "<TUTTI>"));
				while (dr.Read())
				{
					string cod = Conversions.ToString(dr, "Cod");
					string des = Conversions.ToString(dr, "Des");
					// Shown text joins code and description, e.g. cod "A1" and des "Viti" give
					// "[A1] Viti", while Cod keeps the bare code.
					lst.Add(new Raggr(cod, "[" + cod + "] " + des));
				}
				// Each reader is closed before dr is reused for the next query, because finally
				// can only close the last one.
				dr.Close();
				this.cmbRaggr1.DisplayMember = "Des";
				this.cmbRaggr1.ValueMember = "Cod";
				this.cmbRaggr1.DataSource = lst;

				// gruppi merceologici e, sotto, i loro sottogruppi
				cmdT = "SELECT Cod, Des FROM TbGMerc WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " ORDER BY Cod";
				dr = data.ExecuteReader(cmdT);
				// Root entry without Tag: choosing it sets no group filter in ShowResult.
				TreeNode n = new TreeNode("<TUTTI>");
				this.trwFiltro.Nodes.Add(n);
				while (dr.Read())
				{
					string cod = Conversions.ToString(dr, "Cod");
					string des = Conversions.ToString(dr, "Des");
					TreeNode n1 = new TreeNode("[" + cod + "] " + des);
					// Tag keeps the bare code that ShowResult reads back.
					n1.Tag = cod;
					this.trwFiltro.Nodes.Add(n1);
				}
				dr.Close();
				// One subgroup query per group node; the <TUTTI> node, which has no Tag, is
				// skipped, and only top-level nodes are visited, so subgroups get no children.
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
				// Starts with <TUTTI> selected, so the first search has no group filter.
				this.trwFiltro.SelectedNode = n;
			}
			catch (Exception ex)
			{
				Shared.HandleError(this, ex);
			}
			finally
			{
				// Closes a reader left open by an exception; readers already closed on the normal
				// path are skipped through IsClosed.
				if (dr != null && !dr.IsClosed)
					dr.Close();
			}
			WaitCursor.Show(false);
		}

		/// <summary>
		/// Picks the field whose Name equals DefaultSearchField ignoring case; with no match it
		/// picks the first field, and -1 only when the list is empty.
		/// </summary>
		private void BindCombo()
		{
			// si cerca sui campi di ricerca del profilo; se il profilo non ne indica, su tutti
			ArrayList fields = (profgrid.SearchFields != null && profgrid.SearchFields.Count > 0) ? profgrid.SearchFields : profgrid.AllFields;
			// Clearing first makes the combo rebind from scratch, for example after ShowTemplate
			// has changed the profile.
			this.cmbFields.DataSource = null;
			this.cmbFields.DataSource = fields;
			this.cmbFields.DisplayMember = "HeaderText";
			this.cmbFields.ValueMember = "Name";
			int index = -1;
			for (int i = 0; i < fields.Count; i++)
			{
				if (string.Compare(((ProfileGrid.GridField)fields[i]).Name, profgrid.DefaultSearchField, true) == 0)
				{
					index = i;
					break;
				}
			}
			if (index == -1 && this.cmbFields.Items.Count > 0)
				index = 0;
			this.cmbFields.SelectedIndex = index;
		}

		/// <summary>
		/// Replaces dataTable with either an empty schema table (first load without ShowData) or
		/// the rows of BuilSQL's query. On error HandleError is called and dataTable keeps its
		/// previous value.
		/// </summary>
		private void RetrieveDt(bool init, string filtro, string codgru, string codsgru, string codraggr, bool esis, bool freq)
		{
			try
			{
				WaitCursor.Show(true);
				// senza ShowData all'apertura si legge solo lo schema della select
				if (init && !profgrid.ShowData)
				{
					dataTable = data.ExecuteSchema(sql);
				}
				else
				{
					DataTable dt = new DataTable();
					using (DbDataAdapter adapter = data.GetAdapter(string.Empty))
					{
						// BuilSQL adds the parameters to this same SelectCommand, so the text and
						// its parameters go into Fill together.
						adapter.SelectCommand.CommandText = this.BuilSQL(adapter.SelectCommand, filtro, codgru, codsgru, codraggr, esis, freq);
						adapter.Fill(dt);
					}
					dataTable = dt;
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
			// SelectedValue is the Raggr Cod, empty for <TUTTI>.
			string codraggr = (this.cmbRaggr1.SelectedValue == null) ? string.Empty : (string)this.cmbRaggr1.SelectedValue;
			// un sottogruppo porta anche il gruppo del padre; "<TUTTI>" non ha Tag
			TreeNode n = this.trwFiltro.SelectedNode;
			// E.g. subgroup node "S2" under group "G1" gives codgru G1 and codsgru S2; the group
			// node alone gives G1 only.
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
			this.RetrieveDt(false, filtro, codgru, codsgru, codraggr, chkEsis.Checked, chkFreq.Checked && chkFreq.Enabled);
			// Rebinding shows the new table; if RetrieveDt failed, the previous table is bound
			// again.
			dataGridEx.DataSource = dataTable;
			WaitCursor.Show(false);
		}

		/// <summary>
		/// Ogni condizione è accodata con WHERE o AND e il suo valore va nel comando come
		/// parametro, nello stesso ordine dei segnaposto.
		/// </summary>
		private string BuilSQL(DbCommand cmd, string filtro, string codgru, string codsgru, string codraggr, bool esis, bool freq)
		{
			string t = sql;
			if (filtro != string.Empty && this.cmbFields.SelectedItem != null)
			{
				ProfileGrid.GridField f = (ProfileGrid.GridField)this.cmbFields.SelectedItem;
				// la colonna in griglia non ha il prefisso della tabella
				string name = f.Name;
				int i = name.IndexOf('.');
				if (i > -1) name = name.Substring(i + 1);
				DataTable dt = dataGridEx.DataSource as DataTable;
				// The type of the grid's column, or string when the column is missing, chooses
				// both the SQL operator and the parameter's DbType.
				Type type = (dt != null && dt.Columns.Contains(name)) ? dt.Columns[name].DataType : typeof(string);
				t += (t.ToUpper().IndexOf("WHERE") == -1) ? " WHERE " : " AND ";
				t += f.Name + Grid.BuildSqlOperator(type) + "?";
				// Uses the shared conversion: strings get a trailing LIKE wildcard, plus a leading
				// one when Contiene is checked.
				frmZoom.AddFilterParameter(cmd, type, filtro, chkContiene.Checked);
			}
			if (codgru != string.Empty)
			{
				t += (t.ToUpper().IndexOf("WHERE") == -1) ? " WHERE " : " AND ";
				t += "a.CodGMerc = ?";
				AddParameter(cmd, DbType.String, codgru);
			}
			if (codsgru != string.Empty)
			{
				t += (t.ToUpper().IndexOf("WHERE") == -1) ? " WHERE " : " AND ";
				t += "a.CodSGMerc = ?";
				AddParameter(cmd, DbType.String, codsgru);
			}
			if (codraggr != string.Empty)
			{
				t += (t.ToUpper().IndexOf("WHERE") == -1) ? " WHERE " : " AND ";
				t += "a.CodRagr1 = ?";
				AddParameter(cmd, DbType.String, codraggr);
			}
			if (freq)
			{
				// articoli frequenti del cliente, per qualunque destinazione
				t += (t.ToUpper().IndexOf("WHERE") == -1) ? " WHERE " : " AND ";
				// Two placeholders, so two parameters in the same order: type first, then code;
				// f.Az is tied to a.Az and needs no parameter.
				t += "a.Cod IN (SELECT f.CodArt FROM ArticoliFreq f WHERE f.Az = a.Az AND f.AnaTipo = ? AND f.AnaCod = ?)";
				AddParameter(cmd, DbType.String, anaTipo);
				AddParameter(cmd, DbType.Int32, anaCod);
			}
			if (esis)
			{
				// le quantità mancanti valgono zero
				t += (t.ToUpper().IndexOf("WHERE") == -1) ? " WHERE " : " AND ";
				// No parameter here because the condition has no placeholder; e.g. p.Esis null and
				// t.Esis 3 give 0 + 3 > 0, so the row stays.
				t += "(COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0)) > 0";
			}

			// l'ORDER BY va dopo tutte le condizioni
			if (profgrid.SortField != string.Empty)
				t += " ORDER BY " + profgrid.SortField;

			return t;
		}

		/// <summary>
		/// Adds an unnamed parameter, matched to its ? by position, so calls must follow the order
		/// of the placeholders in the text.
		/// </summary>
		private static void AddParameter(DbCommand cmd, DbType type, object value)
		{
			DbParameter par = cmd.CreateParameter();
			par.DbType = type;
			par.Value = value;
			cmd.Parameters.Add(par);
		}

		/// <summary>
		/// Returns null rather than an empty array when no current row has Sel = 'SI', which is
		/// what turns OK into Cancel.
		/// </summary>
		private DataRow[] GetSelectedValue()
		{
			if (dataGridEx.DataSource != null)
			{
				DataTable dt = (DataTable)dataGridEx.DataSource;
				if (dt.Rows.Count != 0)
				{
					// righe spuntate, comprese quelle proposte già spuntate dalla select
					DataRow[] rows = dt.Select("Sel = 'SI'", string.Empty, DataViewRowState.CurrentRows);
					if (rows.Length > 0) return rows;
				}
			}
			return null;
		}

		/// <summary>
		/// Works on the binding's current row, not on the hit-test info: ticking with Qta 0 sets 1,
		/// ticking with Qta 5 keeps 5, unticking sets 0.
		/// </summary>
		private void dataGridEx_CheckBoxClick(System.Windows.Forms.DataGrid.HitTestInfo info, bool value)
		{
			DataRow dr = ((DataRowView)this.BindingContext[this.dataGridEx.DataSource].Current).Row;
			// spuntando una riga a quantità zero si propone 1; togliendo la spunta si azzera
			if (value) dr["Qta"] = (Conversions.ToDouble(dr, "Qta") == 0 ? 1f : dr["Qta"]);
			else dr["Qta"] = 0f;
		}

		private void ToolbarManager(int idx)
		{
			// l'indice conta anche i separatori (2, 4, 8, 10)
			switch (idx)
			{
				case 0:
					// Rows stay in the grid's table, so ReturnValues holds the rows, with their
					// Qta, as shown.
					ReturnValues = this.GetSelectedValue();
					// senza righe spuntate la conferma vale come annulla
					if (ReturnValues == null)
						DialogResult = DialogResult.Cancel;
					else
						DialogResult = DialogResult.OK;
					break;
				case 1:
					this.DialogResult = DialogResult.Cancel;
					break;
				case 3:
					// Switches to Articoli so the results are seen even when the search starts
					// from the Filtro tab.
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
					// campo di ricerca e ordinamento correnti vanno nel profilo prima del template
					if (this.cmbFields.SelectedItem != null)
						profgrid.DefaultSearchField = ((ProfileGrid.GridField)this.cmbFields.SelectedItem).Name;
					if (this.dataGridEx.DataSource != null)
					{
						// A sort chosen on the grid view replaces the profile sort, so the next
						// query orders the same way.
						string s = ((DataTable)this.dataGridEx.DataSource).DefaultView.Sort;
						if (s != string.Empty) profgrid.SortField = s;
					}
					dataGridEx.ShowTemplate();
					// Rebinds because the template may have changed the profile's fields.
					this.BindCombo();
					break;
				// Pressing the Info button itself opens Progressivi; the drop-down menu gives all
				// three choices.
				case 11:
					InfoArticolo(TipoInfo.Progressivi);
					break;
			}
		}

		private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			ToolbarManager(this.toolBar1.Buttons.IndexOf(e.Button));
		}

		private void mnuInfo_Click(object sender, EventArgs e)
		{
			// la posizione nel menu corrisponde a TipoInfo
			InfoArticolo((TipoInfo)this.mnuInfo.MenuItems.IndexOf((MenuItem)sender));
		}

		/// <summary>
		/// Opens the chosen zoom for the Cod of the current row, and does nothing when the grid is
		/// unbound or empty; Listini and Sconti also get the customer, and errors go to
		/// HandleError.
		/// </summary>
		private void InfoArticolo(TipoInfo tipo)
		{
			try
			{
				// serve un articolo corrente
				if (this.dataGridEx.DataSource != null && BindingContext[this.dataGridEx.DataSource].Count > 0)
				{
					DataRow dr = ((DataRowView)BindingContext[this.dataGridEx.DataSource].Current).Row;
					string cod = Conversions.ToString(dr, "Cod");
					switch (tipo)
					{
						case TipoInfo.Progressivi:
							ProgrMag.Zoom(cod);
							break;
						case TipoInfo.Listini:
							bool netto = false;
							Listini.Zoom(this.anaTipo, this.anaCod, cod, out netto);
							break;
						case TipoInfo.Sconti:
							Sconti.Zoom(this.anaTipo, this.anaCod, cod);
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}

		private void frmZoomArt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Esis is saved on every close; Freq only while enabled, so a close without a customer
			// leaves the stored FreqArt as it was.
			Shared.Options.WriteValue(new OptionValue("BriraRa", "EsisArt", this.chkEsis.Checked), "Preference");
			if (this.chkFreq.Enabled)
				Shared.Options.WriteValue(new OptionValue("BriraRa", "FreqArt", this.chkFreq.Checked), "Preference");
		}
	}
}
