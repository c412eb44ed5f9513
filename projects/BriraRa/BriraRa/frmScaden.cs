/*
 * Loads the due installments (scadenze) for one account type and an account code range into a
 * checkbox grid, lets the user assign payments to them, and hands back the resulting payment list.
 * LoadDataThread reads the caller's args and stored preferences into the filter fields, and
 * RetrieveDt queries through Scaden using the WHERE clause from BuilSQL. Populate then binds that
 * table, mirrors the filters into the Filtro tab and computes totals, so it needs the controls
 * built by InitUI and the table and profile built by LoadDataThread. Payments entered in
 * txtImpPag, set by grid checkboxes or spread by the Ripartisci button all change the current
 * row's ImpPag, Saldo and SEL and the shared running totals. Confirming passes the table to
 * Scaden.MemPag and exposes its result through SelectedScadenze.
 */
using System;
using System.Windows.Forms;
using LorleTec.Core;
using LorleTec.Core.Config;
using System.Collections;
using System.Data;

namespace BriraRa
{
	/// <summary>
	/// Gestisce le scadenze
	/// </summary>
	public class frmScaden : FormStack
	{
		#region Fields (23)

        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton btnOK;
        private System.Windows.Forms.ToolBarButton btnCanc;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton btnShrink;
        private System.Windows.Forms.ToolBarButton btnZoomPlus;
        private System.Windows.Forms.ToolBarButton btnZoomMin;
        private System.Windows.Forms.ToolBarButton toolBarButton7;
        private System.Windows.Forms.ToolBarButton btnSetting;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.TabControl tabMain;
		private BriraRa.controls.InputBox txtImpPag;
		private System.Windows.Forms.Label lblImpPag;
		private BriraRa.controls.InputBox txtTotPag;
		private System.Windows.Forms.Label lblTotRate;
		private BriraRa.controls.InputBox txtTotRes;
		private System.Windows.Forms.Label lblTotRes;
		private BriraRa.controls.InputBox txtTot;
		private System.Windows.Forms.Label lblTot;
		private BriraRa.controls.GroupBox groupBox1;
		private BriraRa.controls.InputBox txtAnaCodA_des;
		private BriraRa.controls.InputBox txtAnaCodA;
		private BriraRa.controls.InputBox txtAnaCodDa_des;
		private BriraRa.controls.InputBox txtAnaCodDa;
		private BriraRa.controls.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox chkTipoBon;
		private System.Windows.Forms.CheckBox chkTipoCont;
		private System.Windows.Forms.CheckBox chkTipoRD;
		private System.Windows.Forms.CheckBox chkTipoRB;
		private System.Windows.Forms.CheckBox chkTipoTratta;
		private BriraRa.controls.GroupBox fraSaldo;
		private System.Windows.Forms.RadioButton optSaldoT;
		private System.Windows.Forms.RadioButton optNoSaldo;
		private System.Windows.Forms.RadioButton optSaldo;
		private BriraRa.controls.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton optAutT;
		private System.Windows.Forms.RadioButton optNoAut;
		private System.Windows.Forms.RadioButton optAut;
		private BriraRa.controls.GroupBox groupBox3;
		private System.Windows.Forms.RadioButton optInsolT;
		private System.Windows.Forms.RadioButton optNoInsol;
		private System.Windows.Forms.RadioButton optInsol;
		private System.Windows.Forms.TabPage tabScad;
		private System.Windows.Forms.TabPage tabFiltro;
		private System.Windows.Forms.LinkLabel lnkAnaCodA;
		private System.Windows.Forms.LinkLabel lnkAnaCodDa;
		private BriraRa.controls.DataGrid dataGridEx;
        private BriraRa.controls.InputBox txtImpRes;
        private System.Windows.Forms.Label lblImpRes;
        private BriraRa.controls.InputBox txtResRata;
        private System.Windows.Forms.Label lblResRata;
        private System.Windows.Forms.Button buttonSplitImp;
        private BriraRa.controls.InputBox txtIncassato;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolBarButton btnFilter;
		/// <summary>
		/// Column layout for the grid, built in LoadDataThread and applied in Populate.
		/// </summary>
		private ProfileGrid profgrid;
		/// <summary>
		/// Result of the latest query; RefreshData replaces it and binds it again.
		/// </summary>
		private System.Data.DataTable dataTable;

		/// <summary>
		/// Account type used in every query; lnkAnaCod_Click can overwrite it through Anag.Zoom's
		/// out parameter.
		/// </summary>
		private string anatipo = "";
		private Scaden scaden;
		private OneData data;

		/// <summary>
		/// Optional args[4]; CalcolaTotali copies the nonzero ImpPag of each entry whose key
		/// matches a row onto that row.
		/// </summary>
		private System.Collections.ArrayList scadenzeInput;
		/// <summary>
		/// Stays null until DoConfirm runs.
		/// </summary>
		private System.Collections.ArrayList scadenzeOutput;

		/// <summary>
		/// Code range bounds; 0 means the bound is open and BuilSQL adds no condition for it.
		/// </summary>
		private int daanacod;
		private int aanacod;
		private bool TipoTratta;
		private bool TipoRB;
		private bool TipoRD;
		private bool TipoCont;
		private bool TipoBon;
		/// <summary>
		/// Each of these holds 0 for only yes, 1 for only no, 2 for both, matching the radio groups
		/// and BuilSQL.
		/// </summary>
		private Byte Saldo;
		private Byte Insol;
		private Byte Aut;
        /// <summary>
        /// Only args[5] equal to "unlocked" clears this; any other string keeps it true.
        /// </summary>
        private bool locked = true;
		/// <summary>
		/// Values of the current grid row, filled by ReadValues and shown by WriteFields.
		/// </summary>
		private decimal impResRata;
		private decimal impPag;
		private decimal impRes;
		/// <summary>
		/// Sum of each row's residual (Imp minus ImpPagSum, never below 0); totRes is tot minus
		/// totPag.
		/// </summary>
		private decimal tot;
		private decimal totPag;
		private decimal totRes;
        /// <summary>
        /// Collected amount still to distribute; ReadValues never touches it, only Validate, the
        /// checkbox handler and the split button do.
        /// </summary>
        private decimal incassato;
		#endregion Fields 

		#region Constructors (1)

		/// <summary>
		/// Controls are not created here; InitUI calls InitializeComponent.
		/// </summary>
		public frmScaden() { }

		#endregion Constructors 

		#region Methods (19)

		// Protected Methods (2) 

        protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		// Private Methods (17) 

        private void InitializeComponent()
        {
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnOK = new System.Windows.Forms.ToolBarButton();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.btnFilter = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.btnShrink = new System.Windows.Forms.ToolBarButton();
            this.btnZoomPlus = new System.Windows.Forms.ToolBarButton();
            this.btnZoomMin = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton7 = new System.Windows.Forms.ToolBarButton();
            this.btnSetting = new System.Windows.Forms.ToolBarButton();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabScad = new System.Windows.Forms.TabPage();
            this.txtIncassato = new BriraRa.controls.InputBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonSplitImp = new System.Windows.Forms.Button();
            this.txtImpRes = new BriraRa.controls.InputBox();
            this.lblImpRes = new System.Windows.Forms.Label();
            this.txtResRata = new BriraRa.controls.InputBox();
            this.lblResRata = new System.Windows.Forms.Label();
            this.dataGridEx = new BriraRa.controls.DataGrid();
            this.txtImpPag = new BriraRa.controls.InputBox();
            this.lblImpPag = new System.Windows.Forms.Label();
            this.txtTotPag = new BriraRa.controls.InputBox();
            this.lblTotRate = new System.Windows.Forms.Label();
            this.txtTotRes = new BriraRa.controls.InputBox();
            this.lblTotRes = new System.Windows.Forms.Label();
            this.txtTot = new BriraRa.controls.InputBox();
            this.lblTot = new System.Windows.Forms.Label();
            this.tabFiltro = new System.Windows.Forms.TabPage();
            this.groupBox3 = new BriraRa.controls.GroupBox();
            this.optInsolT = new System.Windows.Forms.RadioButton();
            this.optNoInsol = new System.Windows.Forms.RadioButton();
            this.optInsol = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new BriraRa.controls.GroupBox();
            this.optAutT = new System.Windows.Forms.RadioButton();
            this.optNoAut = new System.Windows.Forms.RadioButton();
            this.optAut = new System.Windows.Forms.RadioButton();
            this.fraSaldo = new BriraRa.controls.GroupBox();
            this.optSaldoT = new System.Windows.Forms.RadioButton();
            this.optNoSaldo = new System.Windows.Forms.RadioButton();
            this.optSaldo = new System.Windows.Forms.RadioButton();
            this.groupBox4 = new BriraRa.controls.GroupBox();
            this.chkTipoBon = new System.Windows.Forms.CheckBox();
            this.chkTipoCont = new System.Windows.Forms.CheckBox();
            this.chkTipoRD = new System.Windows.Forms.CheckBox();
            this.chkTipoRB = new System.Windows.Forms.CheckBox();
            this.chkTipoTratta = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new BriraRa.controls.GroupBox();
            this.lnkAnaCodA = new System.Windows.Forms.LinkLabel();
            this.txtAnaCodA_des = new BriraRa.controls.InputBox();
            this.txtAnaCodA = new BriraRa.controls.InputBox();
            this.lnkAnaCodDa = new System.Windows.Forms.LinkLabel();
            this.txtAnaCodDa_des = new BriraRa.controls.InputBox();
            this.txtAnaCodDa = new BriraRa.controls.InputBox();
            this.tabMain.SuspendLayout();
            this.tabScad.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEx)).BeginInit();
            this.tabFiltro.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.fraSaldo.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnOK);
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.Buttons.Add(this.toolBarButton3);
            this.toolBar1.Buttons.Add(this.btnFilter);
            this.toolBar1.Buttons.Add(this.toolBarButton1);
            this.toolBar1.Buttons.Add(this.btnShrink);
            this.toolBar1.Buttons.Add(this.btnZoomPlus);
            this.toolBar1.Buttons.Add(this.btnZoomMin);
            this.toolBar1.Buttons.Add(this.toolBarButton7);
            this.toolBar1.Buttons.Add(this.btnSetting);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton7
            // 
            this.toolBarButton7.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tabScad);
            this.tabMain.Controls.Add(this.tabFiltro);
            this.tabMain.Location = new System.Drawing.Point(0, 0);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(240, 268);
            this.tabMain.TabIndex = 0;
            // 
            // tabScad
            // 
            this.tabScad.Controls.Add(this.txtIncassato);
            this.tabScad.Controls.Add(this.label1);
            this.tabScad.Controls.Add(this.buttonSplitImp);
            this.tabScad.Controls.Add(this.txtImpRes);
            this.tabScad.Controls.Add(this.lblImpRes);
            this.tabScad.Controls.Add(this.txtResRata);
            this.tabScad.Controls.Add(this.lblResRata);
            this.tabScad.Controls.Add(this.dataGridEx);
            this.tabScad.Controls.Add(this.txtImpPag);
            this.tabScad.Controls.Add(this.lblImpPag);
            this.tabScad.Controls.Add(this.txtTotPag);
            this.tabScad.Controls.Add(this.lblTotRate);
            this.tabScad.Controls.Add(this.txtTotRes);
            this.tabScad.Controls.Add(this.lblTotRes);
            this.tabScad.Controls.Add(this.txtTot);
            this.tabScad.Controls.Add(this.lblTot);
            this.tabScad.Location = new System.Drawing.Point(0, 0);
            this.tabScad.Name = "tabScad";
            this.tabScad.Size = new System.Drawing.Size(240, 245);
            this.tabScad.Text = "Scadenze";
            // 
            // txtIncassato
            // 
            this.txtIncassato.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtIncassato.Location = new System.Drawing.Point(93, 4);
            this.txtIncassato.MaxLength = 15;
            this.txtIncassato.Name = "txtIncassato";
            this.txtIncassato.ReadOnly = false;
            this.txtIncassato.Size = new System.Drawing.Size(67, 23);
            this.txtIncassato.TabIndex = 20;
            this.txtIncassato.TabStop = false;
            this.txtIncassato.Text = "50.000,00";
            this.txtIncassato.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtNum_ShowKeyboardClosed);
            this.txtIncassato.Validated += new System.EventHandler(this.txtNum_Validated);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(6, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 16);
            this.label1.Text = "Imp. riscosso";
            // 
            // buttonSplitImp
            // 
            this.buttonSplitImp.Location = new System.Drawing.Point(164, 4);
            this.buttonSplitImp.Name = "buttonSplitImp";
            this.buttonSplitImp.Size = new System.Drawing.Size(72, 23);
            this.buttonSplitImp.TabIndex = 21;
            this.buttonSplitImp.Text = "Ripartisci";
            this.buttonSplitImp.Click += new System.EventHandler(this.buttonSplitImp_Click);
            // 
            // txtImpRes
            // 
            this.txtImpRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtImpRes.Location = new System.Drawing.Point(167, 174);
            this.txtImpRes.MaxLength = 15;
            this.txtImpRes.Name = "txtImpRes";
            this.txtImpRes.ReadOnly = true;
            this.txtImpRes.Size = new System.Drawing.Size(65, 23);
            this.txtImpRes.TabIndex = 13;
            this.txtImpRes.Text = "0,00";
            // 
            // lblImpRes
            // 
            this.lblImpRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.lblImpRes.Location = new System.Drawing.Point(168, 155);
            this.lblImpRes.Name = "lblImpRes";
            this.lblImpRes.Size = new System.Drawing.Size(76, 16);
            this.lblImpRes.Text = "Imp Res";
            // 
            // txtResRata
            // 
            this.txtResRata.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtResRata.Location = new System.Drawing.Point(3, 174);
            this.txtResRata.MaxLength = 15;
            this.txtResRata.Name = "txtResRata";
            this.txtResRata.ReadOnly = true;
            this.txtResRata.Size = new System.Drawing.Size(65, 23);
            this.txtResRata.TabIndex = 11;
            this.txtResRata.TabStop = false;
            this.txtResRata.Text = "50.000,00";
            // 
            // lblResRata
            // 
            this.lblResRata.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.lblResRata.Location = new System.Drawing.Point(3, 155);
            this.lblResRata.Name = "lblResRata";
            this.lblResRata.Size = new System.Drawing.Size(76, 16);
            this.lblResRata.Text = "Res Rata";
            // 
            // dataGridEx
            // 
            this.dataGridEx.Location = new System.Drawing.Point(3, 31);
            this.dataGridEx.Name = "dataGridEx";
            this.dataGridEx.Size = new System.Drawing.Size(233, 121);
            this.dataGridEx.TabIndex = 0;
            // 
            // txtImpPag
            // 
            this.txtImpPag.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtImpPag.Location = new System.Drawing.Point(86, 174);
            this.txtImpPag.MaxLength = 15;
            this.txtImpPag.Name = "txtImpPag";
            this.txtImpPag.Size = new System.Drawing.Size(65, 23);
            this.txtImpPag.TabIndex = 1;
            this.txtImpPag.TabStop = false;
            this.txtImpPag.Text = "50.000,00";
            this.txtImpPag.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtNum_ShowKeyboardClosed);
            this.txtImpPag.Validated += new System.EventHandler(this.txtNum_Validated);
            // 
            // lblImpPag
            // 
            this.lblImpPag.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.lblImpPag.Location = new System.Drawing.Point(86, 155);
            this.lblImpPag.Name = "lblImpPag";
            this.lblImpPag.Size = new System.Drawing.Size(76, 16);
            this.lblImpPag.Text = "Pagato";
            // 
            // txtTotPag
            // 
            this.txtTotPag.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtTotPag.Location = new System.Drawing.Point(86, 220);
            this.txtTotPag.MaxLength = 15;
            this.txtTotPag.Name = "txtTotPag";
            this.txtTotPag.ReadOnly = true;
            this.txtTotPag.Size = new System.Drawing.Size(66, 23);
            this.txtTotPag.TabIndex = 3;
            this.txtTotPag.TabStop = false;
            this.txtTotPag.Text = "50.000,00";
            // 
            // lblTotRate
            // 
            this.lblTotRate.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.lblTotRate.Location = new System.Drawing.Point(3, 200);
            this.lblTotRate.Name = "lblTotRate";
            this.lblTotRate.Size = new System.Drawing.Size(69, 16);
            this.lblTotRate.Text = "Tot Rate";
            // 
            // txtTotRes
            // 
            this.txtTotRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.txtTotRes.Location = new System.Drawing.Point(167, 219);
            this.txtTotRes.MaxLength = 15;
            this.txtTotRes.Name = "txtTotRes";
            this.txtTotRes.ReadOnly = true;
            this.txtTotRes.Size = new System.Drawing.Size(66, 23);
            this.txtTotRes.TabIndex = 5;
            this.txtTotRes.TabStop = false;
            this.txtTotRes.Text = "50.000,00";
            // 
            // lblTotRes
            // 
            this.lblTotRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.lblTotRes.Location = new System.Drawing.Point(166, 200);
            this.lblTotRes.Name = "lblTotRes";
            this.lblTotRes.Size = new System.Drawing.Size(74, 16);
            this.lblTotRes.Text = "Tot Res";
            // 
            // txtTot
            // 
            this.txtTot.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.txtTot.Location = new System.Drawing.Point(3, 219);
            this.txtTot.MaxLength = 15;
            this.txtTot.Name = "txtTot";
            this.txtTot.ReadOnly = true;
            this.txtTot.Size = new System.Drawing.Size(66, 23);
            this.txtTot.TabIndex = 7;
            this.txtTot.TabStop = false;
            this.txtTot.Text = "50.000,00";
            // 
            // lblTot
            // 
            this.lblTot.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.lblTot.Location = new System.Drawing.Point(86, 200);
            this.lblTot.Name = "lblTot";
            this.lblTot.Size = new System.Drawing.Size(74, 16);
            this.lblTot.Text = "Tot Pag";
            // 
            // tabFiltro
            // 
            this.tabFiltro.Controls.Add(this.groupBox3);
            this.tabFiltro.Controls.Add(this.groupBox2);
            this.tabFiltro.Controls.Add(this.fraSaldo);
            this.tabFiltro.Controls.Add(this.groupBox4);
            this.tabFiltro.Controls.Add(this.groupBox1);
            this.tabFiltro.Location = new System.Drawing.Point(0, 0);
            this.tabFiltro.Name = "tabFiltro";
            this.tabFiltro.Size = new System.Drawing.Size(240, 245);
            this.tabFiltro.Text = "Filtro";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.optInsolT);
            this.groupBox3.Controls.Add(this.optNoInsol);
            this.groupBox3.Controls.Add(this.optInsol);
            this.groupBox3.Location = new System.Drawing.Point(122, 80);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(115, 60);
            this.groupBox3.TabIndex = 0;
            // 
            // optInsolT
            // 
            this.optInsolT.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.optInsolT.Location = new System.Drawing.Point(8, 41);
            this.optInsolT.Name = "optInsolT";
            this.optInsolT.Size = new System.Drawing.Size(96, 16);
            this.optInsolT.TabIndex = 0;
            this.optInsolT.Text = "Entrambi";
            // 
            // optNoInsol
            // 
            this.optNoInsol.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.optNoInsol.Location = new System.Drawing.Point(8, 23);
            this.optNoInsol.Name = "optNoInsol";
            this.optNoInsol.Size = new System.Drawing.Size(100, 16);
            this.optNoInsol.TabIndex = 1;
            this.optNoInsol.Text = "Non insolute";
            // 
            // optInsol
            // 
            this.optInsol.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.optInsol.Location = new System.Drawing.Point(8, 5);
            this.optInsol.Name = "optInsol";
            this.optInsol.Size = new System.Drawing.Size(96, 16);
            this.optInsol.TabIndex = 2;
            this.optInsol.Text = "Insolute";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.optAutT);
            this.groupBox2.Controls.Add(this.optNoAut);
            this.groupBox2.Controls.Add(this.optAut);
            this.groupBox2.Location = new System.Drawing.Point(122, 144);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(115, 60);
            this.groupBox2.TabIndex = 1;
            // 
            // optAutT
            // 
            this.optAutT.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.optAutT.Location = new System.Drawing.Point(8, 41);
            this.optAutT.Name = "optAutT";
            this.optAutT.Size = new System.Drawing.Size(96, 16);
            this.optAutT.TabIndex = 0;
            this.optAutT.Text = "Entrambi";
            // 
            // optNoAut
            // 
            this.optNoAut.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.optNoAut.Location = new System.Drawing.Point(8, 23);
            this.optNoAut.Name = "optNoAut";
            this.optNoAut.Size = new System.Drawing.Size(96, 16);
            this.optNoAut.TabIndex = 1;
            this.optNoAut.Text = "Non autoriz.";
            // 
            // optAut
            // 
            this.optAut.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.optAut.Location = new System.Drawing.Point(8, 5);
            this.optAut.Name = "optAut";
            this.optAut.Size = new System.Drawing.Size(96, 16);
            this.optAut.TabIndex = 2;
            this.optAut.Text = "Autorizzato";
            // 
            // fraSaldo
            // 
            this.fraSaldo.Controls.Add(this.optSaldoT);
            this.fraSaldo.Controls.Add(this.optNoSaldo);
            this.fraSaldo.Controls.Add(this.optSaldo);
            this.fraSaldo.Location = new System.Drawing.Point(2, 80);
            this.fraSaldo.Name = "fraSaldo";
            this.fraSaldo.Size = new System.Drawing.Size(112, 60);
            this.fraSaldo.TabIndex = 2;
            // 
            // optSaldoT
            // 
            this.optSaldoT.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.optSaldoT.Location = new System.Drawing.Point(8, 41);
            this.optSaldoT.Name = "optSaldoT";
            this.optSaldoT.Size = new System.Drawing.Size(96, 16);
            this.optSaldoT.TabIndex = 0;
            this.optSaldoT.Text = "Entrambi";
            // 
            // optNoSaldo
            // 
            this.optNoSaldo.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.optNoSaldo.Location = new System.Drawing.Point(8, 23);
            this.optNoSaldo.Name = "optNoSaldo";
            this.optNoSaldo.Size = new System.Drawing.Size(96, 16);
            this.optNoSaldo.TabIndex = 1;
            this.optNoSaldo.Text = "Non saldato";
            // 
            // optSaldo
            // 
            this.optSaldo.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.optSaldo.Location = new System.Drawing.Point(8, 5);
            this.optSaldo.Name = "optSaldo";
            this.optSaldo.Size = new System.Drawing.Size(96, 16);
            this.optSaldo.TabIndex = 2;
            this.optSaldo.Text = "Saldato";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.chkTipoBon);
            this.groupBox4.Controls.Add(this.chkTipoCont);
            this.groupBox4.Controls.Add(this.chkTipoRD);
            this.groupBox4.Controls.Add(this.chkTipoRB);
            this.groupBox4.Controls.Add(this.chkTipoTratta);
            this.groupBox4.Location = new System.Drawing.Point(2, 144);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(112, 96);
            this.groupBox4.TabIndex = 3;
            // 
            // chkTipoBon
            // 
            this.chkTipoBon.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.chkTipoBon.Location = new System.Drawing.Point(8, 75);
            this.chkTipoBon.Name = "chkTipoBon";
            this.chkTipoBon.Size = new System.Drawing.Size(96, 16);
            this.chkTipoBon.TabIndex = 0;
            this.chkTipoBon.Text = "Accr. banc.";
            // 
            // chkTipoCont
            // 
            this.chkTipoCont.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.chkTipoCont.Location = new System.Drawing.Point(8, 58);
            this.chkTipoCont.Name = "chkTipoCont";
            this.chkTipoCont.Size = new System.Drawing.Size(96, 16);
            this.chkTipoCont.TabIndex = 1;
            this.chkTipoCont.Text = "Contanti";
            // 
            // chkTipoRD
            // 
            this.chkTipoRD.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.chkTipoRD.Location = new System.Drawing.Point(8, 41);
            this.chkTipoRD.Name = "chkTipoRD";
            this.chkTipoRD.Size = new System.Drawing.Size(96, 16);
            this.chkTipoRD.TabIndex = 2;
            this.chkTipoRD.Text = "Rim. diretta";
            // 
            // chkTipoRB
            // 
            this.chkTipoRB.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.chkTipoRB.Location = new System.Drawing.Point(8, 24);
            this.chkTipoRB.Name = "chkTipoRB";
            this.chkTipoRB.Size = new System.Drawing.Size(96, 16);
            this.chkTipoRB.TabIndex = 3;
            this.chkTipoRB.Text = "R.B. o Riba";
            // 
            // chkTipoTratta
            // 
            this.chkTipoTratta.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.chkTipoTratta.Location = new System.Drawing.Point(8, 7);
            this.chkTipoTratta.Name = "chkTipoTratta";
            this.chkTipoTratta.Size = new System.Drawing.Size(96, 16);
            this.chkTipoTratta.TabIndex = 4;
            this.chkTipoTratta.Text = "Tratta";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lnkAnaCodA);
            this.groupBox1.Controls.Add(this.txtAnaCodA_des);
            this.groupBox1.Controls.Add(this.txtAnaCodA);
            this.groupBox1.Controls.Add(this.lnkAnaCodDa);
            this.groupBox1.Controls.Add(this.txtAnaCodDa_des);
            this.groupBox1.Controls.Add(this.txtAnaCodDa);
            this.groupBox1.Location = new System.Drawing.Point(2, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(235, 72);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.Text = "Clienti";
            // 
            // lnkAnaCodA
            // 
            this.lnkAnaCodA.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Underline);
            this.lnkAnaCodA.Location = new System.Drawing.Point(3, 42);
            this.lnkAnaCodA.Name = "lnkAnaCodA";
            this.lnkAnaCodA.Size = new System.Drawing.Size(23, 16);
            this.lnkAnaCodA.TabIndex = 0;
            this.lnkAnaCodA.Text = "A";
            this.lnkAnaCodA.Click += new System.EventHandler(this.lnkAnaCod_Click);
            // 
            // txtAnaCodA_des
            // 
            this.txtAnaCodA_des.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtAnaCodA_des.Location = new System.Drawing.Point(92, 42);
            this.txtAnaCodA_des.Name = "txtAnaCodA_des";
            this.txtAnaCodA_des.ReadOnly = true;
            this.txtAnaCodA_des.Size = new System.Drawing.Size(138, 23);
            this.txtAnaCodA_des.TabIndex = 1;
            this.txtAnaCodA_des.Text = "Ditta Esempio Srl";
            // 
            // txtAnaCodA
            // 
            this.txtAnaCodA.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtAnaCodA.Location = new System.Drawing.Point(30, 42);
            this.txtAnaCodA.MaxLength = 8;
            this.txtAnaCodA.Name = "txtAnaCodA";
            this.txtAnaCodA.Size = new System.Drawing.Size(60, 23);
            this.txtAnaCodA.TabIndex = 2;
            this.txtAnaCodA.Text = "999999";
            this.txtAnaCodA.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtNum_ShowKeyboardClosed);
            this.txtAnaCodA.Validated += new System.EventHandler(this.txtNum_Validated);
            // 
            // lnkAnaCodDa
            // 
            this.lnkAnaCodDa.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Underline);
            this.lnkAnaCodDa.Location = new System.Drawing.Point(3, 19);
            this.lnkAnaCodDa.Name = "lnkAnaCodDa";
            this.lnkAnaCodDa.Size = new System.Drawing.Size(27, 16);
            this.lnkAnaCodDa.TabIndex = 3;
            this.lnkAnaCodDa.Text = "Da";
            this.lnkAnaCodDa.Click += new System.EventHandler(this.lnkAnaCod_Click);
            // 
            // txtAnaCodDa_des
            // 
            this.txtAnaCodDa_des.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtAnaCodDa_des.Location = new System.Drawing.Point(92, 16);
            this.txtAnaCodDa_des.Name = "txtAnaCodDa_des";
            this.txtAnaCodDa_des.ReadOnly = true;
            this.txtAnaCodDa_des.Size = new System.Drawing.Size(138, 23);
            this.txtAnaCodDa_des.TabIndex = 4;
            this.txtAnaCodDa_des.Text = "Ditta Esempio Srl";
            // 
            // txtAnaCodDa
            // 
            this.txtAnaCodDa.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtAnaCodDa.Location = new System.Drawing.Point(30, 16);
            this.txtAnaCodDa.MaxLength = 8;
            this.txtAnaCodDa.Name = "txtAnaCodDa";
            this.txtAnaCodDa.Size = new System.Drawing.Size(60, 23);
            this.txtAnaCodDa.TabIndex = 5;
            this.txtAnaCodDa.Text = "999999";
            this.txtAnaCodDa.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtNum_ShowKeyboardClosed);
            this.txtAnaCodDa.Validated += new System.EventHandler(this.txtNum_Validated);
            // 
            // frmScaden
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.toolBar1);
            this.Name = "frmScaden";
            this.Text = "Scadenze";
            this.tabMain.ResumeLayout(false);
            this.tabScad.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEx)).EndInit();
            this.tabFiltro.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.fraSaldo.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

        /// <summary>
        /// Gives the base form this toolbar as its standard one.
        /// </summary>
        protected override System.Windows.Forms.ToolBar StandardToolBar
        {
            get
            {
                return toolBar1;
            }
        }

		#region Screen Routines

		/// <summary>
		/// Pagina di avvio del menu+
		/// </summary>
		public override void InitUI()
		{
			WaitCursor.Show(true);
			// Controls exist only after this call, so nothing may touch them before InitUI.
			InitializeComponent();
			base.InitUI();
			txtAnaCodDa.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtAnaCodA.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtImpPag.ShowKeyboard = Shared.ShowKeyboardNumeric;
            txtIncassato.ShowKeyboard = Shared.ShowKeyboardNumeric;

			// Display-only totals are flagged numeric too, like the editable amount and code
			// boxes.
			txtAnaCodDa.Numeric = true;
			txtAnaCodA.Numeric = true;
			txtResRata.Numeric = true;
			txtImpPag.Numeric = true;
			txtImpRes.Numeric = true;
            txtIncassato.Numeric = true;
			txtTot.Numeric = true;
			txtTotPag.Numeric = true;
			txtTotRes.Numeric = true;

			btnOK.ImageIndex = Shared.ToolBarButton.Apply;
			btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
			btnFilter.ImageIndex = Shared.ToolBarButton.Find;
			btnShrink.ImageIndex = Shared.ToolBarButton.Reload;
			btnZoomPlus.ImageIndex = Shared.ToolBarButton.ViewmagPlus;
			btnZoomMin.ImageIndex = Shared.ToolBarButton.ViewmagMinus;
			btnSetting.ImageIndex = Shared.ToolBarButton.MenuEdit;
			// The checkbox event is wired here and not in InitializeComponent.
			dataGridEx.CheckBoxClick += new BriraRa.controls.DataGrid.CheckBoxClickEventHandler(dataGridEx_CheckBoxClick);
			WaitCursor.Show(false);
		}
		
		/// <summary>
		/// Override Thread di caricamento DB
		/// </summary>
		public override void LoadDataThread()
		{
            // 3 stands for "not passed": the stored preference is used instead.
            Byte saldo = 3;
            Byte insol = 3;

			WaitCursor.Show(true);
			if (args == null)
			{
				throw new ArgumentException("Argomenti non assegnati");
			}
			// args[0] is the account type and args[1] an int code; both are required.
			if (args.Length < 2)
			{
				throw new ArgumentException("Numero parametri errato");
			}
            // Unboxing needs an exact Byte here; any other boxed type throws InvalidCastException.
            if (args.Length > 2) saldo = (Byte)args[2];
            if (args.Length > 3) insol = (Byte)args[3];
			if (args.Length > 4) scadenzeInput = (System.Collections.ArrayList)args[4];
            if (args.Length > 5) locked = ((string)args[5]) != "unlocked";

			#region Inizializzo i campi

			data = OneData.Data;
			scaden = new Scaden();

			// A type plus a nonzero code pins the range to that one account, e.g. code 120 gives
			// 120 to 120; otherwise customers with an open range are used.
			if (args[0].ToString() != String.Empty && (int)args[1] != 0)
			{
				anatipo = args[0].ToString();
				daanacod = (int)args[1];
				aanacod = (int)args[1];
			}
			else
			{
				anatipo = Anag.TipoAna.Cliente;
				daanacod = 0;
				aanacod = 0;
			}

			// With all five types set, BuilSQL adds no Tipo condition.
			TipoTratta = true;
			TipoRB = true;
			TipoRD = true;
			TipoCont = true;
			TipoBon = true;
			impResRata = new decimal(0);
			impPag = new decimal(0);
			impRes = new decimal(0);
			tot = new decimal(0);
			totPag = new decimal(0);
			totRes = new decimal(0);

            if (saldo == 3)
            {
                // A missing preference defaults to 2, showing both saldato and non saldato.
                Saldo = (Byte)(Shared.Options.ReadValue("ScadenSaldo", 2, "BriraRa", "Preference").AsInt);
            }
            else
            {
                Saldo = saldo;
            }
            if (insol == 3)
            {
                Insol = (Byte)(Shared.Options.ReadValue("ScadenInsol", 2, "BriraRa", "Preference").AsInt);
            }
            else
            {
                Insol = insol;
            }
			// Aut has no argument, so it always comes from preferences.
			Aut = (Byte)(Shared.Options.ReadValue("ScadenAut", 2, "BriraRa", "Preference").AsInt);
			#endregion Inizializzo i campi

			// Runs after scaden and every filter field are set, since BuilSQL reads them.
			this.RetrieveDt();

			#region ProfileGrid
			// Creo il profile grid

			profgrid = new ProfileGrid("Scaden");
			profgrid.AddField("Sel", "Sel", ProfileGrid.FieldOptions.Visible)
				.AddField("AnaTipo", "Tipo C/F")
				.AddField("AnaCod", "Cod. C/F", ProfileGrid.FieldOptions.Visible)
				.AddField("RagSoc", "Ragione sociale", ProfileGrid.FieldOptions.Visible)
				.AddField("Rata", "Rata", ProfileGrid.FieldOptions.Visible)
				.AddField("Serie", "Serie", ProfileGrid.FieldOptions.Visible)
				.AddField("Num", "Nr", ProfileGrid.FieldOptions.Visible)
				.AddField("Tipo", "Tipo", ProfileGrid.FieldOptions.Visible)
				.AddField("Imp", "Importo", ProfileGrid.FieldOptions.Visible)
				.AddField("ImpPagSum", "Tot. pagato")
				.AddField("ImpPag", "Pag. attuale", ProfileGrid.FieldOptions.Visible)
				.AddField("Ins", "Insoluto")
				.AddField("Aut", "Autoriz.")
				.AddField("DataScad", "Data scad.", ProfileGrid.FieldOptions.Visible)
				.AddField("DataFat", "Data fatt.", ProfileGrid.FieldOptions.Visible)
				.AddField("TotFat", "Tot. fatt.", ProfileGrid.FieldOptions.Visible)
				.AddField("UidMod", "Uid ult. modif.")
				.AddField("Anno", "Anno", ProfileGrid.FieldOptions.Visible)
				.AddField("Saldo", "Saldo")
				.AddField("Starec", "Stato rec.");

			// Shows the selection checkbox column that raises CheckBoxClick.
			profgrid.CheckBox = true;

			ProfileGrid.Load(profgrid);


			#endregion ProfileGrid

			base.LoadDataThread();

			WaitCursor.Show(false);

		}

		public override void Populate()
		{
			WaitCursor.Show(true);

			tabMain.SelectedIndex = 0;
			dataGridEx.DataSource = dataTable;
			// Moving to another row refreshes the per-row detail boxes.
			this.BindingContext[dataGridEx.DataSource].CurrentChanged += new EventHandler(frmScaden_CurrentChanged);

			dataGridEx.Init(profgrid);

			txtAnaCodDa.Text = daanacod.ToString();
			txtAnaCodA.Text = aanacod.ToString();
			txtAnaCodDa_des.Text = Anag.Decodifica(data, anatipo, daanacod);
			txtAnaCodA_des.Text = Anag.Decodifica(data, anatipo, aanacod);
			chkTipoTratta.Checked = TipoTratta;
			chkTipoRB.Checked = TipoRB;
			chkTipoRD.Checked = TipoRD;
			chkTipoCont.Checked = TipoCont;
			chkTipoBon.Checked = TipoBon;
            // Runs after the codes are set, because enabling depends on whether each bound is 0.
            this.setEnabledOptions();
			// A value outside 0 to 2 checks no radio; DecodOptSaldo then falls back to 0.
			switch (Saldo)
			{
				case 0:
					optSaldo.Checked = true;
					break;
				case 1:
					optNoSaldo.Checked = true;
					break;
				case 2:
					optSaldoT.Checked = true;
					break;
			}
			switch (Insol)
			{
				case 0:
					optInsol.Checked = true;
					break;
				case 1:
					optNoInsol.Checked = true;
					break;
				case 2:
					optInsolT.Checked = true;
					break;
			}
			switch (Aut)
			{
				case 0:
					optAut.Checked = true;
					break;
				case 1:
					optNoAut.Checked = true;
					break;
				case 2:
					optAutT.Checked = true;
					break;
			}
			// Totals are computed before the detail read, so totals show even if that read fails.
			AggiornaTotali();

			try
			{
				// On an empty table Current throws; the catch leaves the detail boxes as
				// AggiornaTotali wrote them.
				DataRow row = ((DataRowView)this.BindingContext[dataGridEx.DataSource].Current).Row;
				this.ReadValues(row);
				this.WriteFields();
			}
			catch (System.Exception)
			{
			}

			WaitCursor.Show(false);
		}
        private void setEnabledOptions()
        {
            // Guards calls made before InitializeComponent has created the controls.
            if (this.optInsol != null)
            {
                // A locked form keeps its insolvency filter fixed.
                this.optInsol.Enabled = !locked;
                this.optNoInsol.Enabled = !locked;
                this.optInsolT.Enabled = !locked;
                // A bound stays editable when unlocked or when it is open (0); a locked, fixed
                // account cannot be widened.
                this.txtAnaCodA.TabStop = (!locked || this.aanacod == 0);
                this.txtAnaCodA.ReadOnly = locked && this.aanacod != 0;
                this.txtAnaCodA.Enabled = (!locked || this.aanacod == 0);
                this.lnkAnaCodA.Enabled = (!locked || this.aanacod == 0);
                this.txtAnaCodDa.TabStop = (!locked || this.daanacod == 0);
                this.txtAnaCodDa.ReadOnly = locked && this.daanacod != 0;
                this.txtAnaCodDa.Enabled = (!locked || this.daanacod == 0);
                this.lnkAnaCodDa.Enabled = (!locked || this.daanacod == 0);
            }
        }
		private void RefreshData()
		{
			WaitCursor.Show(true);
			// An empty or non-numeric bound reads as 0, an open bound, as at the start.
			daanacod = Conversions.ToInt(txtAnaCodDa.Text);
			aanacod = Conversions.ToInt(txtAnaCodA.Text);
			TipoTratta = this.chkTipoTratta.Checked;
			TipoRB = this.chkTipoRB.Checked;
			TipoRD = this.chkTipoRD.Checked;
			TipoCont = this.chkTipoCont.Checked;
			TipoBon = this.chkTipoBon.Checked;
			// Filter fields are refreshed from the controls before RetrieveDt rebuilds the query.
			Saldo = DecodOptSaldo();
			Insol = DecodOptInsol();
			Aut = DecodOptAut();
			this.RetrieveDt();
			this.dataGridEx.DataSource = dataTable;
			// The new table has its own binding manager, so the row-change handler is attached to
			// it.
			this.BindingContext[dataGridEx.DataSource].CurrentChanged += new EventHandler(frmScaden_CurrentChanged);
			AggiornaTotali();
			// Shows the first row's detail of the new result.
			RefreshDetail();
			WaitCursor.Show(false);
		}

		private void CalcolaTotali()
		{
			tot = new decimal(0);
			totPag = new decimal(0);
			totRes = new decimal(0);
			// Walks every row of the bound table, so all of it counts toward the totals.
			foreach (DataRow dr in ((DataTable)dataGridEx.DataSource).Rows)
			{
				decimal Imp = Conversions.ToDecimal(dr, "Imp");
				decimal ImpPagSum = Conversions.ToDecimal(dr, "ImpPagSum");
				// Overpaid rows count as 0: Imp 100, ImpPagSum 120 gives 0, not -20.
				decimal ImpResRata = Math.Max(new decimal(0), Imp - ImpPagSum);

				tot = tot + ImpResRata;

                // Each row is compared with each input entry by Az, AnaTipo, AnaCod, Anno, Serie,
                // Num and Rata.
                if (scadenzeInput != null)
                {
                    foreach (Scaden tmpScad in scadenzeInput)
                    {
                        KeyScaden scad1 = new KeyScaden(
                                Conversions.ToShort(dr, "Az"),
                                Conversions.ToString(dr, "AnaTipo"),
                                Conversions.ToInt(dr, "AnaCod"),
                                Conversions.ToShort(dr, "Anno"),
                                Conversions.ToString(dr, "Serie"),
                                Conversions.ToInt(dr, "Num"),
                                Conversions.ToShort(dr, "Rata"));
                        if (scad1.Equals(tmpScad))
                        {
                            // A zero ImpPag in an input entry leaves the row as it is.
                            if (tmpScad.ImpPag != new decimal(0))
                            {
                                dr["ImpPag"] = tmpScad.ImpPag;
                                setSelected(dr, true);
                            }
                        }
                    }
                }
				// Added after any input overwrite, so carried-over payments are included.
				totPag = totPag + Conversions.ToDecimal(dr, "ImpPag");
			}
			// Example: residuals 100 and 50 with ImpPag 30 and 0 give tot 150, totPag 30, totRes
			// 120.
			totRes = tot - totPag;
		}

		private void AggiornaTotali()
		{
			WaitCursor.Show(true);

			this.CalcolaTotali();

			WaitCursor.Show(false);
			WriteFields();
		}



		private void WriteFields()
		{
			// Every box is rewritten from the fields, which makes the fields the source of the
			// shown values.
			txtResRata.Text = impResRata.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtImpPag.Text = impPag.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtImpRes.Text = impRes.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTot.Text = tot.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotPag.Text = totPag.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotRes.Text = totRes.ToString(FormatToVideo.FORMAT_IMPORTO);
            txtIncassato.Text = incassato.ToString(FormatToVideo.FORMAT_IMPORTO);
		}

		private void ReadValues(DataRow row)
		{
			// A null row leaves the previous detail values unchanged.
			if (row != null)
			{
				// Not clamped as in CalcolaTotali: Imp 100, ImpPagSum 120 gives -20.
				impResRata = Conversions.ToDecimal(row, "Imp") - Conversions.ToDecimal(row, "ImpPagSum");
				impPag = Conversions.ToDecimal(row, "ImpPag");
				impRes = impResRata - impPag;
			}
		}

		private void RetrieveDt()
		{
			try
			{
				WaitCursor.Show(true);
				// On failure the error goes to HandleError and dataTable keeps its previous value.
				dataTable = scaden.GetDataTable(this.BuilSQL());
				WaitCursor.Show(false);
			}
			catch (System.Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}

		private string BuilSQL()
		{
			// Returns only a WHERE clause; company and account type are always filtered.
			string w = " WHERE Scaden.Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Scaden.AnaTipo = " + Conversions.ToSql(this.anatipo);
			string w1 = String.Empty;

			// Example: from 100, to 0 gives only "Scaden.AnaCod >= 100"; both nonzero are joined
			// with AND.
			if (this.daanacod != 0)
			{
				w1 = "Scaden.AnaCod >= " + Conversions.ToSql(daanacod);
			}
			if (this.aanacod != 0)
			{
				if (w1 != String.Empty)
				{
					w1 += " AND ";
				}
				w1 += "Scaden.AnaCod <= " + Conversions.ToSql(aanacod);
			}
			if (w1 != String.Empty)
			{
				w += " AND (" + w1 + ")";
			}


			// Only a partial type selection adds a filter; e.g. only RB and Contanti gives Tipo 2
			// OR Tipo 4. With none checked w1 stays empty and no type filter is added.
			if (!(this.TipoTratta && this.TipoRB && this.TipoRD && this.TipoCont && this.TipoBon))
			{
				w1 = "";
				if (this.TipoTratta)
				{
					w1 = "Scaden.Tipo = " + Conversions.ToSql(1);
				}
				if (this.TipoRB)
				{
					if (w1 != "") w1 += " OR ";
					w1 += "Scaden.Tipo = " + Conversions.ToSql(2);
				}
				if (this.TipoRD)
				{
					if (w1 != "") w1 += " OR ";
					w1 += "Scaden.Tipo = " + Conversions.ToSql(3);
				}
				if (this.TipoCont)
				{
					if (w1 != "") w1 += " OR ";
					w1 += "Scaden.Tipo = " + Conversions.ToSql(4);
				}
				if (this.TipoBon)
				{
					if (w1 != "") w1 += " OR ";
					w1 += "Scaden.Tipo = " + Conversions.ToSql(5);
				}
				if (w1 != "") w += " AND (" + w1 + ")";
			}
            // Saldo 2 adds no condition; 1 also accepts NULL and partial ('C') payment rows.
            if (Saldo == 0)
            {
                w += " AND (Scaden.Saldo = 'S' OR ScadenPag.Saldo = 'S')";
            }
            else if (Saldo == 1)
            {
                w += " AND ((Scaden.Saldo = 'N' OR Scaden.Saldo IS NULL) AND (ScadenPag.Saldo = 'C' OR ScadenPag.Saldo IS NULL))";
            }
			// Non-insolvent (1) also matches NULL Ins.
			if (Insol == 0)
			{
				w += " AND Scaden.Ins = " + Conversions.ToSql(true);
			}
			else if (Insol == 1)
			{
				w += " AND (Scaden.Ins = " + Conversions.ToSql(false) + " OR Scaden.Ins IS NULL)";
			}
			// Non-authorised (1) also matches NULL Aut.
			if (Aut == 0)
			{
				w += " AND Scaden.Aut = " + Conversions.ToSql(true);
			}
			else if (Aut == 1)
			{
				w += " AND (Scaden.Aut = " + Conversions.ToSql(false) + " OR Scaden.Aut IS NULL)";
			}
			return w;
		}

		private byte DecodOptSaldo()
		{
			if (this.optSaldo.Checked)
			{
				return 0;
			}
			else if (this.optNoSaldo.Checked)
			{
				return 1;
			}
			else if (this.optSaldoT.Checked)
			{
				return 2;
			}
			// No radio checked falls back to 0, the same as the first option.
			return 0;
		}
		private byte DecodOptInsol()
		{
			if (this.optInsol.Checked)
			{
				return 0;
			}
			else if (this.optNoInsol.Checked)
			{
				return 1;
			}
			else if (this.optInsolT.Checked)
			{
				return 2;
			}
			return 0;
		}
		private byte DecodOptAut()
		{
			if (this.optAut.Checked)
			{
				return 0;
			}
			else if (this.optNoAut.Checked)
			{
				return 1;
			}
			else if (this.optAutT.Checked)
			{
				return 2;
			}
			return 0;
		}

		private void lnkAnaCod_Click(object sender, EventArgs e)
		{
			int zoomAnaCod = 0;
			// Out parameters are always assigned, so anatipo takes the zoom's type even when it
			// returns false.
			if (Anag.Zoom(Anag.TipoAna.Cliente, out anatipo, out zoomAnaCod))
			{
				BriraRa.controls.InputBox txtAnaCod;
				if (sender.Equals(lnkAnaCodDa))
				{
					txtAnaCod = txtAnaCodDa;
				}
				else
				{
					txtAnaCod = txtAnaCodA;
				}
				txtAnaCod.Text = zoomAnaCod.ToString();
				// Setting Text does not raise Validated, so validation is called directly.
				this.Validate(txtAnaCod);
			}
		}

		private void Validate(object obj)
		{
			// The description is looked up only when the code actually changed.
			if (obj.Equals(txtAnaCodDa))
			{
				if (daanacod != Conversions.ToInt(txtAnaCodDa.Text))
				{
					daanacod = Conversions.ToInt(txtAnaCodDa.Text);
					txtAnaCodDa_des.Text = Anag.Decodifica(anatipo, daanacod);
				}
			}
			else if (obj.Equals(txtAnaCodA))
			{
				if (aanacod != Conversions.ToInt(txtAnaCodA.Text))
				{
					aanacod = Conversions.ToInt(txtAnaCodA.Text);
					txtAnaCodA_des.Text = Anag.Decodifica(anatipo, aanacod);
				}
			}
			else if (obj.Equals(txtImpPag))
			{
				if (dataGridEx.DataSource != null)
					if (dataGridEx.CurrentRowIndex != -1)
					{
						DataRow row = ((DataRowView)this.BindingContext[dataGridEx.DataSource].Current).Row;
						// The row's previous ImpPag is taken out of totPag before the new amount
						// goes in.
						totPag -= Conversions.ToDecimal(row, "ImpPag");
						// Negative input becomes 0.
						decimal val = Math.Max(new decimal(0), Conversions.ToDecimal(txtImpPag.Text));
                        decimal impresr = Conversions.ToDecimal(row, "Imp") - Conversions.ToDecimal(row, "ImpPagSum");
                        // The payment is capped at the row's residual: residual 80 and typed 100
                        // shows a message and stores 80.
                        if (val > impresr)
                        {
                            //avviso
                            MessageBox.Show(string.Format("Attenzione, il valore massimo che è possibile riscuotere è di {0} e non di {1} come inserito",
                                impresr, val), "Pagamenti", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                            val = impresr;
                            txtImpPag.Text = val.ToString(FormatToVideo.FORMAT_IMPORTO);
                        }
						impPag = val;
						row["ImpPag"] = impPag;
						totPag += impPag;
						totRes = tot - totPag;
						ReadValues(row);
						// 'C' marks a row with residual left, 'S' one fully paid.
						row["Saldo"] = impRes > new decimal(0) ? 'C' : 'S';
						WriteFields();
						// Any nonzero payment marks the row selected; zero clears it.
						setSelected(row, impPag != new decimal(0));
                    }
			}
            else if (obj.Equals(txtIncassato))
            {
                // Only stores the amount; nothing is distributed until Ripartisci.
                incassato = Conversions.ToDecimal(txtIncassato.Text);
            }
		}

		private void txtNum_Validated(object sender, System.EventArgs e)
		{
			Validate(sender);
		}
		private void txtNum_ShowKeyboardClosed(object sender, bool CancelPressed)
		{
			if (!CancelPressed) Validate(sender);
		}

		private void setSelected(DataRow row, bool flag)
		{
			// "SI" marks a selected row, an empty string an unselected one.
			if (flag) row["SEL"] = "SI";
			else row["SEL"] = "";
		}

		private void dataGridEx_CheckBoxClick(System.Windows.Forms.DataGrid.HitTestInfo info, bool flag)
		{
			if (dataGridEx.DataSource != null)
				if (dataGridEx.CurrentRowIndex != -1)
				{
					DataRow row = ((DataRowView)this.BindingContext[dataGridEx.DataSource].Current).Row;
					// These locals shadow the fields of the same names; they are copied back
					// below.
					decimal impResRata = Conversions.ToDecimal(row, "Imp") - Conversions.ToDecimal(row, "ImpPagSum");
					decimal impPag = Conversions.ToDecimal(row, "ImpPag");
					// Checking pays the whole residual and takes it from incassato; unchecking
					// removes the row's ImpPag, and gives it back to incassato only when incassato
					// is not 0.
					if (flag)
					{
						totPag += impResRata;
                        incassato -= impResRata;
					}
					else
					{
						totPag -= impPag;
                        if (incassato != new decimal(0))
                        {
                            incassato += impPag;
                        }
					}
                    // Example: incassato 50, check a row with residual 80: 50 - 80 = -30, clamped
                    // to 0, and ImpPag is 80.
                    if (incassato < new decimal(0))
                        incassato = new decimal(0);
					totRes = tot - totPag;
					impPag = flag ? impResRata : new decimal(0);
					this.impResRata = impResRata;
					this.impPag = impPag;
					impRes = this.impResRata - this.impPag;
					row.BeginEdit();
					row["ImpPag"] = impPag;
					row["Saldo"] = impRes > new decimal(0) ? 'C' : 'S';
					row.EndEdit();
					WriteFields();
				}
		}

		private void frmScaden_CurrentChanged(object sender, System.EventArgs e)
		{
			RefreshDetail();
		}

		private void RefreshDetail()
		{
			// Skipped when nothing is bound or no row is current.
			if (dataGridEx.DataSource != null)
				if (dataGridEx.CurrentRowIndex != -1)
				{
					DataRow row = ((DataRowView)this.BindingContext[dataGridEx.DataSource].Current).Row;
					ReadValues(row);
					WriteFields();
				}
		}

		private void DoConfirm()
		{
			// The whole table goes to MemPag; its result is what SelectedScadenze returns.
			scadenzeOutput = scaden.MemPag((DataTable)dataGridEx.DataSource);
			// Current radio states become the defaults for the next LoadDataThread without
			// explicit args.
			Shared.Options.WriteValue(new OptionValue("BriraRa", "ScadenSaldo", DecodOptSaldo()), "Preference");
			Shared.Options.WriteValue(new OptionValue("BriraRa", "ScadenInsol", DecodOptInsol()), "Preference");
			Shared.Options.WriteValue(new OptionValue("BriraRa", "ScadenAut", DecodOptAut()), "Preference");
			this.DialogResult = DialogResult.OK;
		}
		private void DoExit()
		{
			// The default button is No, so Enter keeps the edits.
			if (MessageBox.Show("Annullare le modifiche apportate alle scadenze", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				this.DialogResult = DialogResult.Cancel;
			}
		}
		private void DoFind()
		{
			// Requerying discards row edits, hence the same confirmation as exit.
			if (MessageBox.Show("Annullare le modifiche apportate alle scadenze", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				tabMain.SelectedIndex = 0;
				RefreshData();
			}
		}

        private void buttonSplitImp_Click(object sender, System.EventArgs e)
        {
            DataTable dt = (DataTable)dataGridEx.DataSource;
            // Not fully paid rows, earliest due date first, so older installments are paid first.
            DataRow[] rows = dt.Select("Saldo <> 'S'", "DataScad ASC");
            foreach (DataRow row in rows)
            {
                // Stops once the collected amount is used up.
                if (incassato <= new decimal(0))
                    break;
                decimal impresr = Conversions.ToDecimal(row, "Imp") - Conversions.ToDecimal(row, "ImpPagSum");
                if (impresr > new decimal(0))
                {
                    // The row's current payment goes back to totPag and incassato first, so
                    // pressing again redistributes instead of adding.
                    totPag -= Conversions.ToDecimal(row, "ImpPag");
                    incassato += Conversions.ToDecimal(row, "ImpPag");
                    // Pays the smaller of incassato and residual: incassato 150 over residuals 100
                    // and 80 pays 100, then 50 leaving Saldo 'C'.
                    if (incassato - impresr < new decimal(0))
                    {
                        impPag = incassato;
                    }
                    else
                    {
                        impPag = impresr;
                    }
                    row["ImpPag"] = impPag;
                    totPag += impPag;
                    incassato -= impPag;
                    totRes = tot - totPag;
                    ReadValues(row);
                    row["Saldo"] = impRes > new decimal(0) ? 'C' : 'S';
                    WriteFields();
                    setSelected(row, impPag != new decimal(0));
                }
            }
            RefreshDetail();
        }

        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // The index counts separators too: 0 OK, 1 cancel, 3 filter, 5 autosize, 6 and 7 zoom,
            // 9 template; reordering the buttons changes this mapping.
            ToolbarManager(toolBar1.Buttons.IndexOf(e.Button));

        }
        private void ToolbarManager(int buttonIndex)
        {
            try
            {
                switch (buttonIndex)
                {
                    case 0:
                        DoConfirm();
                        break;
                    case 1:
                        DoExit();
                        break;
                    case 3:
                        DoFind();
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
                        dataGridEx.ShowTemplate();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Errors from any toolbar action are reported here instead of propagating.
                Shared.HandleError(this, ex);
            }
        }
		#endregion Screen Routines

		#region Properties (1)

        public System.Collections.ArrayList SelectedScadenze
        {
            get
            {
                // Null unless the form was confirmed.
                return scadenzeOutput;
            }
        }
		#endregion Properties 

		#endregion Methods 
	}
}
