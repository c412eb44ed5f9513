/*
 * A pick-list form that fills a grid from a profile-driven SQL query, lets the user narrow it by
 * one search field or by visit weekday, and exposes the current row. LoadDataThread takes the
 * profile and the base select, where and order-by strings from args and runs an initial query.
 * Populate then binds the grid, the search combo and the Info menu, so it depends on profgrid and
 * dataTable already being set. The Filter button goes through ShowResult to RetrieveDt, which runs
 * the SQL that BuilSQL assembles from the stored base strings plus the current filter and day
 * controls. The Contiene check state is persisted per form name through LoadFormSettings and
 * SaveFormSettings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using LorleTec.Core;

namespace BriraRa
{
	public class frmZoomAnag: FormStack
	{
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnOK;
		private System.Windows.Forms.ToolBarButton btnCanc;
		private System.Windows.Forms.ToolBarButton btnShrink;
		private System.Windows.Forms.ToolBarButton btnZoomPlus;
		private System.Windows.Forms.ToolBarButton btnZoomMin;
		private System.Windows.Forms.ToolBarButton btnSetting;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton btnFilter;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton btnInfo;
		private System.Windows.Forms.ContextMenu mnuInfo;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.CheckBox chkContiene;
		private System.Windows.Forms.ComboBox cmbFields;
		private BriraRa.controls.InputBox txtFiltro;
		private System.Windows.Forms.TabPage tabAnag;
		private System.Windows.Forms.TabPage tabGiro;
		private System.Windows.Forms.CheckBox chkMer;
		private System.Windows.Forms.CheckBox chkMar;
		private System.Windows.Forms.CheckBox chkLun;
		private System.Windows.Forms.CheckBox chkDom;
		private System.Windows.Forms.CheckBox chkSab;
		private System.Windows.Forms.CheckBox chkVen;
		private System.Windows.Forms.CheckBox chkGio;
		private System.Windows.Forms.CheckBox chkTutto;
		private BriraRa.controls.GroupBox grpGiorni;

		private BriraRa.controls.DataGrid dataGridEx;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		#region Member Data

		/// <summary>
		/// Result of the last query, replaced by each RetrieveDt and bound to the grid; when a
		/// query throws, it keeps its previous value.
		/// </summary>
		private DataTable dataTable;
		private ProfileGrid profgrid;
		private LocalStorage localstorage;
		/// <summary>
		/// Base query pieces. BuilSQL appends only to local copies, so these stay unchanged across
		/// searches.
		/// </summary>
		public	string sqlSelect = string.Empty;
		public	string sqlWhere = string.Empty;
		public	string sqlOrderBy = string.Empty;

		/// <summary>
		/// Day-based ordering that replaces the base order by. BuilSQL resets it on every call and
		/// rebuilds it from the checked days.
		/// </summary>
		private string forceOrderBy = string.Empty;
		#endregion

		public frmZoomAnag() {}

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
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.btnShrink = new System.Windows.Forms.ToolBarButton();
			this.btnZoomPlus = new System.Windows.Forms.ToolBarButton();
			this.btnZoomMin = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.btnSetting = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.btnInfo = new System.Windows.Forms.ToolBarButton();
			this.mnuInfo = new System.Windows.Forms.ContextMenu();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabAnag = new System.Windows.Forms.TabPage();
			this.txtFiltro = new BriraRa.controls.InputBox();
			this.dataGridEx = new BriraRa.controls.DataGrid();
			this.chkContiene = new System.Windows.Forms.CheckBox();
			this.cmbFields = new System.Windows.Forms.ComboBox();
			this.tabGiro = new System.Windows.Forms.TabPage();
			this.chkTutto = new System.Windows.Forms.CheckBox();
			this.grpGiorni = new BriraRa.controls.GroupBox();
			this.chkDom = new System.Windows.Forms.CheckBox();
			this.chkSab = new System.Windows.Forms.CheckBox();
			this.chkVen = new System.Windows.Forms.CheckBox();
			this.chkGio = new System.Windows.Forms.CheckBox();
			this.chkMer = new System.Windows.Forms.CheckBox();
			this.chkMar = new System.Windows.Forms.CheckBox();
			this.chkLun = new System.Windows.Forms.CheckBox();
			// 
			// toolBar1
			// 

			toolBar1.Buttons.Add(this.btnOK);
			toolBar1.Buttons.Add(this.btnCanc);
			toolBar1.Buttons.Add(this.toolBarButton1);
			toolBar1.Buttons.Add(this.btnFilter);
			toolBar1.Buttons.Add(this.toolBarButton3);
			toolBar1.Buttons.Add(this.btnShrink);
			toolBar1.Buttons.Add(this.btnZoomPlus);
			toolBar1.Buttons.Add(this.btnZoomMin);
			toolBar1.Buttons.Add(this.toolBarButton2);
			toolBar1.Buttons.Add(this.btnSetting);
			toolBar1.Buttons.Add(this.toolBarButton4);
			toolBar1.Buttons.Add(this.btnInfo);
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;

			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;

			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;

			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;

			// 
			// btnInfo
			// 
			this.btnInfo.DropDownMenu = this.mnuInfo;
			this.btnInfo.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;

			// 
			// tabControl1
			// 
			this.tabControl1.TabPages.Add(this.tabAnag);
			this.tabControl1.TabPages.Add(this.tabGiro);
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 268);
			// 
			// tabAnag
			// 
			this.tabAnag.Controls.Add(this.txtFiltro);
			this.tabAnag.Controls.Add(this.dataGridEx);
			this.tabAnag.Controls.Add(this.chkContiene);
			this.tabAnag.Controls.Add(this.cmbFields);
			this.tabAnag.Location = new System.Drawing.Point(0, 0);
			this.tabAnag.Size = new System.Drawing.Size(240, 245);
			this.tabAnag.Text = "Generale";
			// 
			// txtFiltro
			// 
			this.txtFiltro.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.txtFiltro.Location = new System.Drawing.Point(86, 32);
			this.txtFiltro.Size = new System.Drawing.Size(148, 23);

			this.txtFiltro.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtFiltro_ShowKeyboardClosed);
			this.txtFiltro.Validated += new System.EventHandler(this.txtFiltro_Validated);
			// 
			// dataGridEx
			// 
			this.dataGridEx.Location = new System.Drawing.Point(8, 60);
			this.dataGridEx.Size = new System.Drawing.Size(226, 184);

			// 
			// chkContiene
			// 
			this.chkContiene.Location = new System.Drawing.Point(8, 35);
			this.chkContiene.Size = new System.Drawing.Size(84, 16);
			this.chkContiene.Text = "Contiene";
			// 
			// cmbFields
			// 
			this.cmbFields.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.cmbFields.Location = new System.Drawing.Point(8, 3);
			this.cmbFields.Size = new System.Drawing.Size(226, 23);
			// 
			// tabGiro
			// 
			this.tabGiro.Controls.Add(this.chkTutto);
			this.tabGiro.Controls.Add(this.grpGiorni);
			this.tabGiro.Location = new System.Drawing.Point(0, 0);
			this.tabGiro.Size = new System.Drawing.Size(232, 242);
			this.tabGiro.Text = "Giro visita";
			// 
			// chkTutto
			// 
			this.chkTutto.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkTutto.Location = new System.Drawing.Point(12, 153);
			this.chkTutto.Size = new System.Drawing.Size(179, 16);
			this.chkTutto.Text = "Mostra tutti";
			this.chkTutto.Click += new System.EventHandler(this.chkTutto_Click);
			// 
			// grpGiorni
			// 
			this.grpGiorni.Controls.Add(this.chkDom);
			this.grpGiorni.Controls.Add(this.chkSab);
			this.grpGiorni.Controls.Add(this.chkVen);
			this.grpGiorni.Controls.Add(this.chkGio);
			this.grpGiorni.Controls.Add(this.chkMer);
			this.grpGiorni.Controls.Add(this.chkMar);
			this.grpGiorni.Controls.Add(this.chkLun);
			this.grpGiorni.Location = new System.Drawing.Point(12, 19);
			this.grpGiorni.Size = new System.Drawing.Size(216, 128);
			// 
			// chkDom
			// 
			this.chkDom.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkDom.Location = new System.Drawing.Point(120, 104);
			this.chkDom.Size = new System.Drawing.Size(80, 16);
			this.chkDom.Text = "Domenica";
			// 
			// chkSab
			// 
			this.chkSab.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkSab.Location = new System.Drawing.Point(120, 72);
			this.chkSab.Size = new System.Drawing.Size(80, 16);
			this.chkSab.Text = "Sabato";
			// 
			// chkVen
			// 
			this.chkVen.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkVen.Location = new System.Drawing.Point(120, 40);
			this.chkVen.Size = new System.Drawing.Size(80, 16);
			this.chkVen.Text = "Venerdì";
			// 
			// chkGio
			// 
			this.chkGio.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkGio.Location = new System.Drawing.Point(120, 8);
			this.chkGio.Size = new System.Drawing.Size(80, 16);
			this.chkGio.Text = "Giovedì";
			// 
			// chkMer
			// 
			this.chkMer.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkMer.Location = new System.Drawing.Point(16, 72);
			this.chkMer.Size = new System.Drawing.Size(80, 16);
			this.chkMer.Text = "Mercoledì";
			// 
			// chkMar
			// 
			this.chkMar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkMar.Location = new System.Drawing.Point(16, 40);
			this.chkMar.Size = new System.Drawing.Size(80, 16);
			this.chkMar.Text = "Martedì";
			// 
			// chkLun
			// 
			this.chkLun.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkLun.Location = new System.Drawing.Point(16, 8);
			this.chkLun.Size = new System.Drawing.Size(80, 16);
			this.chkLun.Text = "Lunedì";
			// 
			// frmZoomAnag
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.toolBar1);
			this.Text = "Zoom Anag";

		}

		protected override System.Windows.Forms.ToolBar StandardToolBar
		{
			get {return this.toolBar1;}
		}

		protected override void LoadFormSettings()
		{
			// The key includes the form Name, which InitUI sets; "1" means checked, and a missing
			// value reads as "0".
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

			// Controls are created here rather than in the constructor, so none exist until InitUI
			// runs; Name is assigned after them and before base.InitUI.
			InitializeComponent();

			this.Name = "frmZoomAnag";

			base.InitUI();

			// set up the keyboard
			this.txtFiltro.ShowKeyboard = Shared.ShowKeyboardAlpha;
			
			//---------------------------------------------
			// Impostazioni per l'aspetto dei bottoni
			//---------------------------------------------
			this.btnOK.ImageIndex = Shared.ToolBarButton.Apply;
			this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
			this.btnFilter.ImageIndex = Shared.ToolBarButton.Find;
			this.btnShrink.ImageIndex = Shared.ToolBarButton.Reload;
			this.btnZoomPlus.ImageIndex = Shared.ToolBarButton.ViewmagPlus;
			this.btnZoomMin.ImageIndex = Shared.ToolBarButton.ViewmagMinus;
			this.btnSetting.ImageIndex = Shared.ToolBarButton.MenuEdit;
			this.btnInfo.ImageIndex = Shared.ToolBarButton.Info;

			WaitCursor.Show(false);
		}

		public override void LoadDataThread()
		{
			WaitCursor.Show(true);

			// args must hold exactly four items: [0] the ProfileGrid, [1] select, [2] where, [3]
			// order by; items 1 to 3 are read with ToString.
			if (args == null)
			{
				throw new System.ArgumentException("Argomenti non assegnati");
			}

			if (args.Length != 4)
			{
				throw new System.ArgumentException("Numero parametri errato");
			}

			//---------------------------------------------
			// Otteniamo il DataProvider su cui lavorare
			//---------------------------------------------

			localstorage = Shared.GetLocalStorage(Shared.GetCurrentParamAz.PathDb);

			profgrid = (ProfileGrid)args[0];
			sqlSelect = args[1].ToString();
			sqlWhere = args[2].ToString();
			sqlOrderBy = args[3].ToString();

			// in caso di ricerca per giro visita conserviamo in questa stringa l'order
			// by per giostra, cosi' al momento di generare l'sql mettiamo questo
			// orderby al posto di quello del profilo. Dopo il primo tentativo di ricerca
			// azzereremo questa stringa.
			forceOrderBy = "";
			if (args.Length > 2)
			{
				forceOrderBy = args[2].ToString().Trim();
			}

			// carico il profilo salvato

			ProfileGrid.Load(profgrid);

			// al init passo string.empty perchè tanto c'è la sqlSelect che gia
			// contiene il filtro (è in sola lettura quindi non si passa)
			RetrieveDt(true, string.Empty, true, true, true, true, true, true, true, true) ;


			// The initial query has already run with the "all" flag and an empty filter, so only
			// the base strings and the profile SortField shaped it.
			base.LoadDataThread();

			WaitCursor.Show(false);
		}

		public override void Populate()
		{
			WaitCursor.Show(true);

			this.txtFiltro.Text = string.Empty;

			// Today's day is preselected, but it only takes effect on the next Filter press,
			// because the initial load ignored the day boxes.
			this.CheckToday();

			this.chkTutto.Checked = false;
			this.grpGiorni.Enabled = true;

			// popolo il datagrid
			this.dataGridEx.Init(profgrid);
			this.dataGridEx.DataSource = dataTable;

			//bind the combo list with the data profile
			this.BindCombo();

			// Only the customers' visit-round profile (Anag.ZoomGiro, case-insensitive) gets the
			// Info menu. "Nuovo cliente" is added only with the PrivGeAnagra privilege.
			if(String.Compare(profgrid.ProcID, Anag.PROCID_GIRO, true) == 0)
			{
				// The menu is cleared on every Populate so that repeated calls do not stack
				// duplicate items.
				mnuInfo.MenuItems.Clear();
				if (Shared.Agenti.PrivGeAnagra == 1)
				{
					MenuItem mnu; 

					mnu = new MenuItem();
					mnu.Text = "Nuovo cliente";
					mnu.Click += new EventHandler(this.mnuNewAna_Click);
					mnuInfo.MenuItems.Add(mnu);
				}
			
				this.btnInfo.Enabled = true;
			}
			else
			{
				mnuInfo.MenuItems.Clear();
				this.btnInfo.Enabled = false;
			}

			WaitCursor.Show(false);
		}
		#endregion

		/// <summary>
		/// On init with the profile's ShowData off, the SQL is built with no filter and no day
		/// conditions and sent to ExecuteSchema instead of Execute. Any exception is passed to
		/// Shared.HandleError.
		/// </summary>
		private void RetrieveDt(bool init, string filtro, 
			bool tutti, bool RecurLun, bool RecurMar, bool RecurMer, bool RecurGio, bool RecurVen, bool RecurSab, bool RecurDom) 
		{

			//---------------------------------------------
			// Scaricamento su datatable
			//---------------------------------------------

			try
			{
				WaitCursor.Show(true);

				if(init && !this.profgrid.ShowData)
				{
					this.dataTable = this.localstorage.ExecuteSchema(BuilSQL(string.Empty, false, false, false, false, false, false, false, false)) ;
				}
				else
				{
					this.dataTable = this.localstorage.Execute(BuilSQL(filtro, tutti,
						RecurLun, RecurMar, RecurMer, RecurGio, RecurVen, RecurSab, RecurDom)) ;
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
			// The filter text is trimmed before use; the weekday boxes are passed as they stand
			// even when "Mostra tutti" is checked, because BuilSQL ignores them in that case.
			RetrieveDt(false, this.txtFiltro.Text.Trim(), chkTutto.Checked, 
				chkLun.Checked, chkMar.Checked, chkMer.Checked, 
				chkGio.Checked, chkVen.Checked, chkSab.Checked, chkDom.Checked);

			dataGridEx.DataSource = dataTable;
		}

		private string BuilSQL(string filtro,
			bool tutti, bool RecurLun, bool RecurMar, bool RecurMer, bool RecurGio, bool RecurVen, bool RecurSab, bool RecurDom)
		{
			// These locals shadow the fields, so every call starts again from the unchanged base
			// strings.
			string sqlSelect = this.sqlSelect;
			string sqlWhere = this.sqlWhere;
			string sqlOrderBy = this.sqlOrderBy;

			//---------------------------------------------
			// WHERE
			//---------------------------------------------

			ProfileGrid.GridField gfield;
			int fieldIndex;
			System.Type type;

			// The search test is a plain substring check: any occurrence of WHERE in the base
			// text, in any case, makes the new condition join with AND.
			if (filtro != "")
			{
				// controllo la selezione o meno
				if (sqlWhere.ToUpper().IndexOf("WHERE") == -1)
				{
					sqlWhere += " WHERE ";
				}
				else
				{
					sqlWhere += " AND ";
				}

				// ottengo il nome del campo da query
				fieldIndex = profgrid.AllFieldsIndexOf(((ProfileGrid.GridField)cmbFields.SelectedItem).Name);
				// The combo is bound to SearchFields, so the selected name is looked up in
				// AllFields first and falls back to its index in SearchFields.
				if (fieldIndex != -1)
				{
					gfield = (ProfileGrid.GridField)profgrid.AllFields[fieldIndex];
				}
				else
				{
					fieldIndex = profgrid.FieldsIndexOf(((ProfileGrid.GridField)cmbFields.SelectedItem).Name);
					gfield = (ProfileGrid.GridField)profgrid.SearchFields[fieldIndex];
				}

				// The operator and the quoted literal depend on the column type taken from the
				// grid's current DataTable, so the search column must be in the result set; the
				// Contiene check is passed on to the literal builder.
				type = ((DataTable)dataGridEx.DataSource).Columns[gfield.Name].DataType;

				// aggiunge il WHERE alla query
				sqlWhere += gfield.Name + Grid.BuildSqlOperator(type) +
					Grid.BuildSqlBoxedValue(filtro, type, chkContiene.Checked);
			}

            // Cleared here so that ordering from a previous day search never carries into a search
            // where the days are off.
            forceOrderBy = "";


			// li metto qua, che loro impostano anche il force order by che poi sotto
			// andrà a mettere al posto di tutto
			if (!tutti)
			{
                // The day conditions are wrapped in one parenthesised OR group so that they join
                // the rest of the where clause as a single term.
                if (RecurLun || RecurMar || RecurMer || RecurGio || RecurVen || RecurSab || RecurDom)
				{
					if (sqlWhere.ToUpper().IndexOf("WHERE") == -1)
					{
						sqlWhere += " WHERE (";
					}
					else
					{
						sqlWhere += " AND (";
					}
				}

                // Each checked day adds "RecurXxx ASC," to the ordering and an OR term that keeps
                // rows whose Recur time has a non-zero hour plus minute, which excludes midnight.
                // SqlCE uses datepart, and the other engine uses strftime with ifnull, so a null
                // time counts as 0.
                if (RecurLun)
                {
                    forceOrderBy += "RecurLun ASC,";

					if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
					{
						sqlWhere += "(datepart(hh, RecurLun) + datepart(n, RecurLun)) <> 0 OR ";
					}
					else
					{
						sqlWhere += "(ifnull(strftime('%H', RecurLun), 0) + ifnull(strftime('%M', RecurLun), 0)) <> 0 OR ";
					}
                }
                if (RecurMar)
                {
                    forceOrderBy += "RecurMar ASC,";
					if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
					{
						sqlWhere += "(datepart(hh, RecurMar) + datepart(n, RecurMar)) <> 0 OR ";
					}
					else
					{
						sqlWhere += "(ifnull(strftime('%H', RecurMar), 0) + ifnull(strftime('%M', RecurMar), 0)) <> 0 OR ";
					}
                }
                if (RecurMer)
                {
                    forceOrderBy += "RecurMer ASC,";

					if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
					{
						sqlWhere += "(datepart(hh, RecurMer) + datepart(n, RecurMer)) <> 0 OR ";
					}
					else
					{
						sqlWhere += "(ifnull(strftime('%H', RecurMer), 0) + ifnull(strftime('%M', RecurMer), 0)) <> 0 OR ";
					}
                }
                if (RecurGio)
                {
                    forceOrderBy += "RecurGio ASC,";
					if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
					{
						sqlWhere += "(datepart(hh, RecurGio) + datepart(n, RecurGio)) <> 0 OR ";
					}
					else
					{
						sqlWhere += "(ifnull(strftime('%H', RecurGio), 0) + ifnull(strftime('%M', RecurGio), 0)) <> 0 OR ";
					}
                }
                if (RecurVen)
                {
                    forceOrderBy += "RecurVen ASC,";
					if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
					{
						sqlWhere += "(datepart(hh, RecurVen) + datepart(n, RecurVen)) <> 0 OR ";
					}
					else
					{
						sqlWhere += "(ifnull(strftime('%H', RecurVen), 0) + ifnull(strftime('%M', RecurVen), 0)) <> 0 OR ";
					}
                }
                if (RecurSab)
                {
                    forceOrderBy += "RecurSab ASC,";
					if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
					{
						sqlWhere += "(datepart(hh, RecurSab) + datepart(n, RecurSab)) <> 0 OR ";
					}
					else
					{
						sqlWhere += "(ifnull(strftime('%H', RecurSab), 0) + ifnull(strftime('%M', RecurSab), 0)) <> 0 OR ";
					}
                }
                if (RecurDom)
                {
                    forceOrderBy += "RecurDom ASC,";
					if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
					{
						sqlWhere += "(datepart(hh, RecurDom) + datepart(n, RecurDom)) <> 0 OR ";
					}
					else
					{
						sqlWhere += "(ifnull(strftime('%H', RecurDom), 0) + ifnull(strftime('%M', RecurDom), 0)) <> 0 OR ";
					}
                }

                // With Lun and Gio checked and an empty base where, the text is " WHERE
                // ((…RecurLun…) <> 0 OR (…RecurGio…) <> 0 OR ". Cutting the last 4 characters ("
                // OR ") and adding ")" closes the group, and the order becomes "RecurLun
                // ASC,RecurGio ASC".
                if (RecurLun || RecurMar || RecurMer || RecurGio || RecurVen || RecurSab || RecurDom)
				{
					// tolgo l'ultima virgola
					this.forceOrderBy = forceOrderBy.Remove(forceOrderBy.Length - 1, 1);

					// tolgo l'ultimo OR 
					sqlWhere = sqlWhere.Remove(sqlWhere.Length - 4, 4) + ")";
				}
			}

			//---------------------------------------------
			// ORDER BY
			//---------------------------------------------

			//controllo la selezione
			if (forceOrderBy != "")
			{
				//openned from giostra, must not take into consideration the sortField
				sqlOrderBy = forceOrderBy;
			}

			//add the sort
			if (profgrid.SortField != "")
			{
				// The profile SortField always follows the day ordering or the base ordering; for
				// example, "RecurLun ASC" and SortField "X" become "RecurLun ASC,X".
				if (sqlOrderBy != "")
				{
					sqlOrderBy += ",";
				}

				sqlOrderBy += profgrid.SortField;
			}

			// The keyword is added here, so the base order-by string must hold only the bare
			// terms.
			if(sqlOrderBy != "")
			{
				sqlOrderBy = " ORDER BY " + sqlOrderBy;
			}


			//---------------------------------------------
			// Close SQL
			//---------------------------------------------

			string sql = sqlSelect + sqlWhere + sqlOrderBy;

			// The pieces are joined directly; each appended where clause starts with a space, but
			// the base strings must supply their own spacing.
			return sql;
		}

		/// <summary>
		/// Reads the row through the form's CurrencyManager for the grid source and returns null
		/// when there is no source or no rows; the cast assumes a DataTable source, whose rows are
		/// exposed as DataRowView.
		/// </summary>
		public DataRow GetSelectedValue()
		{
			if ((this.dataGridEx.DataSource != null) && (this.BindingContext[this.dataGridEx.DataSource].Count > 0))
			{
				return ((DataRowView)this.BindingContext[this.dataGridEx.DataSource].Current).Row;
			}

			return null;
		}


		private void txtFiltro_Validated(object sender, System.EventArgs e)
		{
			this.ValidateForm();
		}


		private void txtFiltro_ShowKeyboardClosed(object sender, bool CancelPressed)
		{
			// A cancelled keyboard leaves the text unvalidated.
			if (!CancelPressed)
				this.ValidateForm();
		}

		/// <summary>
		/// Normalises the filter text by parsing it with Conversions for the selected column's type
		/// and writing it back. String and Char text is left as typed, and any other type is not
		/// handled.
		/// </summary>
		private void ValidateForm()
		{
			System.Type type = ((DataTable)dataGridEx.DataSource).Columns[((ProfileGrid.GridField)cmbFields.SelectedItem).Name].DataType;

			string value = this.txtFiltro.Text;

			if ((type == typeof(string)) || (type == typeof(Char)))
			{
				txtFiltro.Text = value;
			}
			else if (type == typeof(DateTime))
			{
				txtFiltro.Text = Conversions.ToDate(value).ToString();
			}
			else if (type == typeof(bool))
			{
				txtFiltro.Text = Conversions.ToBool(value).ToString();
			}
			else if (type == typeof(decimal))
			{
				txtFiltro.Text = Conversions.ToDecimal( value ).ToString();

			}
			else if (type == typeof(float))
			{
				txtFiltro.Text = Conversions.ToFloat(value).ToString();

			}
			else if (type == typeof(int))
			{
				txtFiltro.Text = Conversions.ToInt(value).ToString();

			}
			else if (type == typeof(double))
			{
				txtFiltro.Text = Conversions.ToDouble(value).ToString();
			}
		}

		private void BindCombo()
		{
			//bind the combo list with the data profile
			this.cmbFields.DataSource = this.profgrid.SearchFields;
			this.cmbFields.DisplayMember = "HeaderText";
			this.cmbFields.ValueMember = "Name";

			// When DefaultSearchField is not among the search fields and the list is not empty,
			// the combo falls back to the first entry.
			this.cmbFields.SelectedIndex = this.profgrid.FieldsIndexOf(this.profgrid.DefaultSearchField);
			if ((this.cmbFields.Items.Count > 0) && (this.cmbFields.SelectedIndex == -1))
			{
				this.cmbFields.SelectedIndex = 0;
			}
		}

		private void ToolbarManager(int idx)
		{
			#region Toolbar clicks

			// The cases are positions in toolBar1.Buttons in the order they are added in
			// InitializeComponent; separators sit at 2, 4, 8 and 10. Reordering the buttons means
			// updating these numbers.
			switch (idx)
			{
						//toolBarButtonOk
				case 0:
					this.DialogResult = DialogResult.OK;
					break;
						//toolBarButtonCanc
				case 1:
					this.DialogResult = DialogResult.Cancel;
					break;
						//toolBarButtonFilter
				case 3:
					// Switches to the first tab so that the refreshed grid is visible.
					tabControl1.SelectedIndex = 0;
					ShowResult();
					break;
						//toolBarButtonShrink
				case 5:
					this.dataGridEx.AutoSizeColumns();
					break;
						//toolBarButtonZoomIn
				case 6:
					this.dataGridEx.ZoomFont(true);
					break;
						//toolBarButtonZoomOut
				case 7:
					this.dataGridEx.ZoomFont(false);
					break;
						//toolBarButtonSetting
				case 9:
					// Saves the chosen search field and the grid view's current sort (when not
					// empty) into the profile before the template editor opens; the combo is
					// rebound afterwards to reflect the profile.
					this.profgrid.DefaultSearchField = ((ProfileGrid.GridField)cmbFields.SelectedItem).Name;
					if (this.dataGridEx.DataSource != null)
					{
						string sort = ((DataTable)this.dataGridEx.DataSource).DefaultView.Sort;
						if (sort != string.Empty)
						{
							this.profgrid.SortField = sort;
						}
					}
					this.dataGridEx.ShowTemplate();
					this.BindCombo();
					break;
						//toolBarButtonInfo
				case 11:
					// Info is a drop-down button, and its menu items carry their own handlers.
					break;
			}

			#endregion Toolbar clicks
		}

		#region Toolbar events

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			this.ToolbarManager(this.toolBar1.Buttons.IndexOf(e.Button));
		}

		#endregion Toolbar events

		#region MENU Events
		
		private void mnuNewAna_Click(System.Object sender, System.EventArgs e)
		{
			// Opens the customer form on the form stack with no arguments. The stack is popped on
			// both outcomes, and only OK reruns the current search so that the new record can
			// appear.
			frmAnag newform = (frmAnag) Shared.fs.PushForm(typeof(frmAnag), new object[0]);

			if(newform.ShowDialog() == DialogResult.OK)
			{
				Shared.fs.Pop();

				this.ShowResult();
			}
			else
			{
				Shared.fs.Pop();
			}
		}
		#endregion


		private void chkTutto_Click(object sender, System.EventArgs e)
		{
			// "Mostra tutti" disables and clears the day boxes; unchecking it restores today's
			// day.
			this.grpGiorni.Enabled = !chkTutto.Checked;

			if (chkTutto.Checked)
			{
				this.UncheckAll();
			}
			else
			{
				this.CheckToday();
			}
		}	
		
		private void UncheckAll()
		{
			this.chkLun.Checked = false;
			this.chkMar.Checked = false;
			this.chkMer.Checked = false;
			this.chkGio.Checked = false;
			this.chkVen.Checked = false;
			this.chkSab.Checked = false;
			this.chkDom.Checked = false;
		}

		private void CheckToday()
		{
			// Exactly one box, today's, ends up checked.
			this.UncheckAll();

			switch (DateTime.Now.DayOfWeek)
			{
				case DayOfWeek.Monday:
					this.chkLun.Checked = true;
					break;
				case DayOfWeek.Tuesday:
					this.chkMar.Checked = true;
					break;
				case DayOfWeek.Wednesday:
					this.chkMer.Checked = true;
					break;
				case DayOfWeek.Thursday:
					this.chkGio.Checked = true;
					break;
				case DayOfWeek.Friday:
					this.chkVen.Checked = true;
					break;
				case DayOfWeek.Saturday:
					this.chkSab.Checked = true;
					break;
				case DayOfWeek.Sunday:
					this.chkDom.Checked = true;
					break;
			}
		}

		private void dataGridEx_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// A '\n' key character confirms the selection with OK.
			if(e.KeyChar == '\n')
			{
				this.DialogResult = DialogResult.OK;
			}
		}
	}
}
