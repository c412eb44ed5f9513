using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;
using LorleTec.Core.Data;

namespace BriraRa
{
	/// <summary>
	/// Zoom generico: elenco di una select su un ProfileGrid, con ricerca e ordinamento.
	/// Argomenti: ProfileGrid, select di base e, facoltativo, l'ORDER BY di base.
	/// </summary>
	public class frmZoom : FormStack
	{
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnOK;
		private System.Windows.Forms.ToolBarButton btnCanc;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton btnFilter;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton btnShrink;
		private System.Windows.Forms.ToolBarButton btnZoomPlus;
		private System.Windows.Forms.ToolBarButton btnZoomMin;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton btnSetting;
		private System.Windows.Forms.ComboBox cmbFields;
		private System.Windows.Forms.CheckBox chkContiene;
		private BriraRa.controls.InputBox txtFiltro;
		private BriraRa.controls.DataGrid dataGridEx;

		#region Member Data

		private DataTable dataTable;
		private ProfileGrid profgrid;
		private OneData data;
		private ArrayList searchFields;
		private string sqlSelect = string.Empty;
		private string sqlOrderBy = string.Empty;
		private string filtro = string.Empty;

		#endregion

		public frmZoom() {}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnOK = new System.Windows.Forms.ToolBarButton();
			this.btnCanc = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.btnFilter = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.btnShrink = new System.Windows.Forms.ToolBarButton();
			this.btnZoomPlus = new System.Windows.Forms.ToolBarButton();
			this.btnZoomMin = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.btnSetting = new System.Windows.Forms.ToolBarButton();
			this.cmbFields = new System.Windows.Forms.ComboBox();
			this.chkContiene = new System.Windows.Forms.CheckBox();
			this.txtFiltro = new BriraRa.controls.InputBox();
			this.dataGridEx = new BriraRa.controls.DataGrid();
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.Add(this.btnOK);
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
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// cmbFields
			// 
			this.cmbFields.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.cmbFields.Location = new System.Drawing.Point(8, 3);
			this.cmbFields.Size = new System.Drawing.Size(226, 23);
			// 
			// chkContiene
			// 
			this.chkContiene.Location = new System.Drawing.Point(8, 35);
			this.chkContiene.Size = new System.Drawing.Size(84, 16);
			this.chkContiene.Text = "Contiene";
			// 
			// txtFiltro
			// 
			this.txtFiltro.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.txtFiltro.Location = new System.Drawing.Point(86, 32);
			this.txtFiltro.Size = new System.Drawing.Size(148, 23);
			this.txtFiltro.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtFiltro_ShowKeyboardClosed);
			// 
			// dataGridEx
			// 
			this.dataGridEx.Location = new System.Drawing.Point(8, 60);
			this.dataGridEx.Size = new System.Drawing.Size(226, 206);
			// 
			// frmZoom
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.cmbFields);
			this.Controls.Add(this.chkContiene);
			this.Controls.Add(this.txtFiltro);
			this.Controls.Add(this.dataGridEx);
			this.Controls.Add(this.toolBar1);
			this.Text = "Zoom";
		}

		protected override System.Windows.Forms.ToolBar StandardToolBar
		{
			get {return this.toolBar1;}
		}

		protected override void LoadFormSettings()
		{
			string name = "BriraRa.Preference.ChkContiene." + this.Name;
			this.chkContiene.Checked = (Shared.Options.ReadValue(name, "0").AsString == "1");
		}

		protected override void SaveFormSettings()
		{
			string name = "BriraRa.Preference.ChkContiene." + this.Name;
			string value = (this.chkContiene.Checked) ? "1" : "0";
			Shared.Options.WriteValue(value, name);
		}

		#region Form Events

		public override void InitUI()
		{
			WaitCursor.Show(true);

			InitializeComponent();

			// il nome fa parte della chiave delle preferenze
			this.Name = "frmZoom";

			base.InitUI();

			this.txtFiltro.ShowKeyboard = Shared.ShowKeyboardAlpha;

			this.btnOK.ImageIndex = Shared.ToolBarButton.Apply;
			this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
			this.btnFilter.ImageIndex = Shared.ToolBarButton.Find;
			this.btnShrink.ImageIndex = Shared.ToolBarButton.Reload;
			this.btnZoomPlus.ImageIndex = Shared.ToolBarButton.ViewmagPlus;
			this.btnZoomMin.ImageIndex = Shared.ToolBarButton.ViewmagMinus;
			this.btnSetting.ImageIndex = Shared.ToolBarButton.MenuEdit;

			WaitCursor.Show(false);
		}

		public override void LoadDataThread()
		{
			WaitCursor.Show(true);

			if (args == null)
				throw new ArgumentException("Argomenti non assegnati");

			// ProfileGrid, select di base e, facoltativo, l'ORDER BY di base
			if (args.Length != 2 && args.Length != 3)
				throw new ArgumentException("Numero parametri errato");

			data = OneData.Data;
			profgrid = (ProfileGrid)args[0];
			sqlSelect = args[1].ToString();
			sqlOrderBy = (args.Length == 3) ? args[2].ToString().Trim() : string.Empty;
			filtro = string.Empty;

			// carico il profilo salvato
			ProfileGrid.Load(profgrid);

			RetrieveDt(true);

			base.LoadDataThread();

			WaitCursor.Show(false);
		}

		public override void Populate()
		{
			WaitCursor.Show(true);

			this.txtFiltro.Text = string.Empty;

			// la form è riusata dalla cache con profili diversi: si stacca la tabella precedente
			// prima di applicare il nuovo profilo
			this.dataGridEx.DataSource = null;
			this.dataGridEx.Init(profgrid);
			this.dataGridEx.DataSource = dataTable;

			this.BindCombo();

			WaitCursor.Show(false);
		}

		#endregion

		private void RetrieveDt(bool init)
		{
			try
			{
				WaitCursor.Show(true);

				// senza ShowData all'apertura si legge solo lo schema: la griglia ha le colonne
				// e i tipi per la ricerca, ma nessuna riga
				if (init && !profgrid.ShowData)
				{
					dataTable = data.ExecuteSchema(sqlSelect);
				}
				else
				{
					DataTable dt = new DataTable();
					using (DbDataAdapter adapter = data.GetAdapter(string.Empty))
					{
						adapter.SelectCommand.CommandText = BuilSQL(adapter.SelectCommand);
						adapter.Fill(dt);
					}
					dataTable = dt;
				}

				WaitCursor.Show(false);
			}
			catch (Exception err)
			{
				Shared.HandleError(this, err);
			}
		}

		private void ShowResult()
		{
			filtro = txtFiltro.Text.Trim();
			RetrieveDt(false);
			dataGridEx.DataSource = dataTable;
		}

		/// <summary>
		/// Select di base, più la condizione di ricerca sul campo scelto (valore come parametro
		/// del comando), più l'ordinamento di base e quello del profilo.
		/// </summary>
		private string BuilSQL(DbCommand cmd)
		{
			string sql = sqlSelect;
			string orderBy = sqlOrderBy;

			if (filtro != string.Empty && cmbFields.SelectedItem != null)
			{
				ProfileGrid.GridField gfield = (ProfileGrid.GridField)cmbFields.SelectedItem;
				Type type = GetColumnType(gfield.Name);

				if (sql.ToUpper().IndexOf("WHERE") == -1)
					sql += " WHERE ";
				else
					sql += " AND ";

				sql += gfield.Name + Grid.BuildSqlOperator(type) + "?";
				AddFilterParameter(cmd, type, filtro, chkContiene.Checked);
			}

			if (profgrid.SortField != string.Empty)
			{
				if (orderBy != string.Empty)
					orderBy += ",";
				orderBy += profgrid.SortField;
			}

			if (orderBy != string.Empty)
				sql += " ORDER BY " + orderBy;

			return sql;
		}

		/// <summary>
		/// Tipo della colonna nella tabella in griglia; il nome del campo può avere il prefisso
		/// della tabella ("t.Nr"), che la colonna non ha.
		/// </summary>
		private Type GetColumnType(string fieldName)
		{
			int i = fieldName.IndexOf('.');
			if (i > -1)
				fieldName = fieldName.Substring(i + 1);

			DataTable dt = dataGridEx.DataSource as DataTable;
			if (dt != null && dt.Columns.Contains(fieldName))
				return dt.Columns[fieldName].DataType;

			return typeof(string);
		}

		/// <summary>
		/// Il valore cercato secondo il tipo della colonna: le stringhe con LIKE (inizia per, o
		/// contiene), gli altri tipi come limite inferiore.
		/// </summary>
		internal static void AddFilterParameter(DbCommand cmd, Type type, string value, bool contiene)
		{
			DbParameter par = cmd.CreateParameter();

			if (type == typeof(string))
			{
				par.DbType = DbType.String;
				par.Value = (contiene ? SqlLiterals.SQL_WILDCARD_LIKE : "") + value + SqlLiterals.SQL_WILDCARD_LIKE;
			}
			else if (type == typeof(DateTime))
			{
				par.DbType = DbType.DateTime;
				par.Value = Conversions.ToDate(value).Date;
			}
			else if (type == typeof(bool))
			{
				par.DbType = DbType.Boolean;
				par.Value = (value == "1") || Conversions.ToBool(value);
			}
			else if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
			{
				par.DbType = DbType.Double;
				par.Value = Conversions.ToDouble(value);
			}
			else if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte))
			{
				par.DbType = DbType.Int64;
				par.Value = Conversions.ToLong(value);
			}
			else
			{
				par.DbType = DbType.String;
				par.Value = value;
			}

			cmd.Parameters.Add(par);
		}

		public DataRow GetSelectedValue()
		{
			// la riga scelta è quella corrente del binding; null se la griglia è vuota
			if ((this.dataGridEx.DataSource != null) && (this.BindingContext[this.dataGridEx.DataSource].Count > 0))
			{
				return ((DataRowView)this.BindingContext[this.dataGridEx.DataSource].Current).Row;
			}

			return null;
		}

		private void txtFiltro_ShowKeyboardClosed(object sender, bool CancelPressed)
		{
			if (!CancelPressed)
				this.ShowResult();
		}

		private void BindCombo()
		{
			// si cerca sui campi di ricerca del profilo; se il profilo non ne indica, su tutti
			searchFields = (profgrid.SearchFields != null && profgrid.SearchFields.Count > 0) ? profgrid.SearchFields : profgrid.AllFields;

			this.cmbFields.DataSource = null;
			this.cmbFields.DataSource = searchFields;
			this.cmbFields.DisplayMember = "HeaderText";
			this.cmbFields.ValueMember = "Name";

			int index = -1;
			for (int i = 0; i < searchFields.Count; i++)
			{
				if (string.Compare(((ProfileGrid.GridField)searchFields[i]).Name, profgrid.DefaultSearchField, true) == 0)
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
		/// Con ShowDialog la scelta torna col DialogResult; aperta con Push (senza attesa) la form
		/// si chiude e lo stack la toglie. La form in cache conserva il DialogResult dell'ultimo
		/// ShowDialog, che va azzerato perché la chiusura passi allo stack.
		/// </summary>
		private void CloseZoom(DialogResult result)
		{
			if (this.Modal)
			{
				this.DialogResult = result;
			}
			else
			{
				this.DialogResult = DialogResult.None;
				this.Close();
			}
		}

		private void ToolbarManager(int idx)
		{
			#region Toolbar clicks

			switch (idx)
			{
				case 0: // OK
					// senza una riga da restituire la conferma vale come annulla
					CloseZoom(GetSelectedValue() != null ? DialogResult.OK : DialogResult.Cancel);
					break;
				case 1: // Annulla
					CloseZoom(DialogResult.Cancel);
					break;
				case 3: // Cerca
					ShowResult();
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
				case 9: // Impostazioni colonne
					// campo di ricerca e ordinamento correnti vanno nel profilo prima del template
					if (cmbFields.SelectedItem != null)
						this.profgrid.DefaultSearchField = ((ProfileGrid.GridField)cmbFields.SelectedItem).Name;
					if (this.dataGridEx.DataSource != null)
					{
						string sort = ((DataTable)this.dataGridEx.DataSource).DefaultView.Sort;
						if (sort != string.Empty)
							this.profgrid.SortField = sort;
					}
					this.dataGridEx.ShowTemplate();
					this.BindCombo();
					break;
			}

			#endregion Toolbar clicks
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// l'indice conta anche i separatori (2, 4, 8)
			this.ToolbarManager(this.toolBar1.Buttons.IndexOf(e.Button));
		}
	}
}
