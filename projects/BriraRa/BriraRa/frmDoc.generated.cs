namespace BriraRa
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using BriraRa;
    using BriraRa.controls;
    using System.Windows.Forms;
    using System.Data.SQLite;
    
    
    public partial class frmDoc : BriraRa.FormStack
    {
        
        /// <summary>
        /// The pages are added in this order: Tes, Rig, Pie, Tot, Pag, Not. Any code that works
        /// from SelectedIndex in tabControl1_SelectedIndexChanged depends on that order, so
        /// inserting or moving a page changes the index each page gets.
        /// </summary>
        /// <summary>
        /// txtTarga starts disabled. It keeps its ShowKeyboardClosed and Validated handlers, so
        /// those only fire once the field is enabled.
        /// </summary>
        /// <summary>
        /// The four blue fields txtTipo, txtAnno, txtSerie and txtNr are read-only here. The
        /// document number is shown on this form but cannot be typed in.
        /// </summary>
        /// <summary>
        /// chkTastiera uses Click rather than CheckedChanged. Its handler therefore runs only on
        /// user clicks, not when Checked is set in code.
        /// </summary>
        /// <summary>
        /// txtQtaMag has its own Click handler as well as the shared row handlers. It sits beside
        /// cmbCaus and cmbTipoOmag in the same row.
        /// </summary>
        /// <summary>
        /// txtQta has Click, GotFocus and KeyDown handlers as well as the shared txtRig_Validated.
        /// It is the only row field with a GotFocus handler.
        /// </summary>
        /// <summary>
        /// txtCodArt handles LostFocus, KeyDown and Validated. LostFocus and Validated can both run
        /// when the field is left, so whatever runs in each must be able to run twice for one exit.
        /// </summary>
        /// <summary>
        /// btnNewRow, btnSaveRow and btnDelRow all raise btnRow_Click. The handler decides what to
        /// do from the sender, not from the position of the button.
        /// </summary>
        /// <summary>
        /// txtTotColli is on the footer tab but uses the header handlers, like the other footer
        /// inputs.
        /// </summary>
        /// <summary>
        /// txtTotOmag is read-only, but txtImpOmag beside it is editable. txtImpOmag reports
        /// through the header handlers, even though it sits on the totals tab.
        /// </summary>
        /// <summary>
        /// txtImpPagSosp and txtImpPag are the only editable amounts on the payments tab. Both
        /// report through txtTes_Validated. The other totals on that tab are read-only.
        /// </summary>
        /// <summary>
        /// toolBar1_ButtonClick handles every button. The Buttons collection also holds four
        /// separators (toolBarButton1 to 4), so a button's index in the collection does not equal
        /// its visible position among the real buttons.
        /// </summary>
        /// <summary>
        /// Builds the whole form. Each layout container is suspended before its children are added
        /// and resumed at the end, so positions are computed once. dataGridEx is wrapped in
        /// BeginInit/EndInit so its properties are applied together. Any control added here must go
        /// between those pairs.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabTes = new System.Windows.Forms.TabPage();
            this.lnkCodDocPro = new System.Windows.Forms.LinkLabel();
            this.txtDesCodDocPro = new BriraRa.controls.InputBox();
            this.txtCodDocPro = new BriraRa.controls.InputBox();
            this.labelTesDataCons = new System.Windows.Forms.Label();
            this.dtpDataConsTes = new BriraRa.controls.DateTimePicker();
            this.lnkGiroVisita = new System.Windows.Forms.LinkLabel();
            this.label22 = new System.Windows.Forms.Label();
            this.txtTarga = new BriraRa.controls.InputBox();
            this.lblDesDoc = new System.Windows.Forms.Label();
            this.txtTesSco2 = new BriraRa.controls.InputBox();
            this.lnkCodBudget = new System.Windows.Forms.LinkLabel();
            this.txtCodBudget = new BriraRa.controls.InputBox();
            this.lnkCodList = new System.Windows.Forms.LinkLabel();
            this.lnkCodDest = new System.Windows.Forms.LinkLabel();
            this.lnkAnaCod = new System.Windows.Forms.LinkLabel();
            this.lnkCodAge = new System.Windows.Forms.LinkLabel();
            this.txtCodAge_des = new BriraRa.controls.InputBox();
            this.txtCodDest_des = new BriraRa.controls.InputBox();
            this.txtAnaCod_des = new BriraRa.controls.InputBox();
            this.txtCodList = new BriraRa.controls.InputBox();
            this.txtCodAge = new BriraRa.controls.InputBox();
            this.txtTesSco1 = new BriraRa.controls.InputBox();
            this.txtTesScoComm = new BriraRa.controls.InputBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtCodDest = new BriraRa.controls.InputBox();
            this.txtAnaCod = new BriraRa.controls.InputBox();
            this.txtNr = new BriraRa.controls.InputBox();
            this.txtSerie = new BriraRa.controls.InputBox();
            this.txtAnno = new BriraRa.controls.InputBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtTipo = new BriraRa.controls.InputBox();
            this.dtpData = new BriraRa.controls.DateTimePicker();
            this.tabRig = new System.Windows.Forms.TabPage();
            this.dataGridEx = new BriraRa.controls.DataGrid();
            this.pnlDetail = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.labelCodGCons = new System.Windows.Forms.Label();
            this.dtpDataCons = new BriraRa.controls.DateTimePicker();
            this.lnkIva = new System.Windows.Forms.LinkLabel();
            this.btnZoomArtRiass = new System.Windows.Forms.PictureBox();
            this.lnkAnaCodCes = new System.Windows.Forms.LinkLabel();
            this.txtAnaCodCes = new BriraRa.controls.InputBox();
            this.lnkQta = new System.Windows.Forms.LinkLabel();
            this.chkTastiera = new System.Windows.Forms.CheckBox();
            this.label19 = new System.Windows.Forms.Label();
            this.cmdLotti = new System.Windows.Forms.Button();
            this.txtCodIva = new BriraRa.controls.InputBox();
            this.txtRigSco5 = new BriraRa.controls.InputBox();
            this.txtRigSco4 = new BriraRa.controls.InputBox();
            this.groupBox4 = new BriraRa.controls.GroupBox();
            this.lnkCodMagContr = new System.Windows.Forms.LinkLabel();
            this.lnkCodCausContr = new System.Windows.Forms.LinkLabel();
            this.lnkCodMag = new System.Windows.Forms.LinkLabel();
            this.lnkCodCaus = new System.Windows.Forms.LinkLabel();
            this.txtCodCauContr = new BriraRa.controls.InputBox();
            this.txtCodMagContr = new BriraRa.controls.InputBox();
            this.txtCodMag = new BriraRa.controls.InputBox();
            this.txtCodCau = new BriraRa.controls.InputBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.lblUmMag = new System.Windows.Forms.Label();
            this.cmbCodUm = new System.Windows.Forms.ComboBox();
            this.cmbCaus = new System.Windows.Forms.ComboBox();
            this.txtQtaMag = new BriraRa.controls.InputBox();
            this.cmbTipoOmag = new System.Windows.Forms.ComboBox();
            this.txtImp = new BriraRa.controls.InputBox();
            this.lnkSconti = new System.Windows.Forms.LinkLabel();
            this.lnkPrezzo = new System.Windows.Forms.LinkLabel();
            this.btnZoomArtCat = new System.Windows.Forms.PictureBox();
            this.btnZoomArtFreq = new System.Windows.Forms.PictureBox();
            this.btnZoomArt = new System.Windows.Forms.PictureBox();
            this.txtRigSco3 = new BriraRa.controls.InputBox();
            this.txtRigSco2 = new BriraRa.controls.InputBox();
            this.txtRigSco1 = new BriraRa.controls.InputBox();
            this.txtPrz = new BriraRa.controls.InputBox();
            this.txtQta = new BriraRa.controls.InputBox();
            this.label16 = new System.Windows.Forms.Label();
            this.txtDesArt = new BriraRa.controls.InputBox();
            this.txtCodArt = new BriraRa.controls.InputBox();
            this.pnlCmdRow = new System.Windows.Forms.Panel();
            this.buttonStorico = new System.Windows.Forms.Button();
            this.btnZoomRiord = new System.Windows.Forms.Button();
            this.buttonNota = new System.Windows.Forms.Button();
            this.btnDelRow = new System.Windows.Forms.PictureBox();
            this.btnSaveRow = new System.Windows.Forms.PictureBox();
            this.btnNewRow = new System.Windows.Forms.PictureBox();
            this.lblRiga = new System.Windows.Forms.Label();
            this.tabFoot = new System.Windows.Forms.TabPage();
            this.txtScoPag = new BriraRa.controls.InputBox();
            this.txtTotColli = new BriraRa.controls.InputBox();
            this.label71 = new System.Windows.Forms.Label();
            this.chkNoFat = new System.Windows.Forms.CheckBox();
            this.groupBoxStampe = new BriraRa.controls.GroupBox();
            this.chkInvEmAge = new System.Windows.Forms.CheckBox();
            this.chkFlgInvioStampa = new System.Windows.Forms.CheckBox();
            this.chkFlgInvioEmail = new System.Windows.Forms.CheckBox();
            this.chkFlgInvioFax = new System.Windows.Forms.CheckBox();
            this.lnkCodPorto = new System.Windows.Forms.LinkLabel();
            this.txtCodPorto_des = new BriraRa.controls.InputBox();
            this.txtCodPorto = new BriraRa.controls.InputBox();
            this.lnkCodVett = new System.Windows.Forms.LinkLabel();
            this.txtCodVett_des = new BriraRa.controls.InputBox();
            this.txtCodVett = new BriraRa.controls.InputBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbCodSped = new System.Windows.Forms.ComboBox();
            this.lnkCodCauTra = new System.Windows.Forms.LinkLabel();
            this.txtCodCauTra_des = new BriraRa.controls.InputBox();
            this.txtCodCauTra = new BriraRa.controls.InputBox();
            this.lnkCodPag = new System.Windows.Forms.LinkLabel();
            this.txtCodPag_des = new BriraRa.controls.InputBox();
            this.txtCodPag = new BriraRa.controls.InputBox();
            this.tabTot = new System.Windows.Forms.TabPage();
            this.groupBoxBudget = new BriraRa.controls.GroupBox();
            this.txtBudget = new BriraRa.controls.InputBox();
            this.txtResiduo = new BriraRa.controls.InputBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.groupBoxResoMese = new BriraRa.controls.GroupBox();
            this.txtResoUsato = new BriraRa.controls.InputBox();
            this.txtResoDoc = new BriraRa.controls.InputBox();
            this.txtResoMaxAmm = new BriraRa.controls.InputBox();
            this.label20 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.groupBoxOmaggi = new BriraRa.controls.GroupBox();
            this.txtTotOmag = new BriraRa.controls.InputBox();
            this.txtImpOmag = new BriraRa.controls.InputBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.groupBoxTotali = new BriraRa.controls.GroupBox();
            this.txtTotDoc = new BriraRa.controls.InputBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtTotIva = new BriraRa.controls.InputBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtTotImp = new BriraRa.controls.InputBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tabPag = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.txtAbiCab_des = new BriraRa.controls.InputBox();
            this.groupBox5 = new BriraRa.controls.GroupBox();
            this.label31 = new System.Windows.Forms.Label();
            this.txtTotSosp = new BriraRa.controls.InputBox();
            this.cmdSaldaSospesi = new System.Windows.Forms.Button();
            this.label29 = new System.Windows.Forms.Label();
            this.txtTotDdtSosp = new BriraRa.controls.InputBox();
            this.txtImpPagSosp = new BriraRa.controls.InputBox();
            this.label30 = new System.Windows.Forms.Label();
            this.cmdSaldaDoc = new System.Windows.Forms.Button();
            this.label24 = new System.Windows.Forms.Label();
            this.lnkImpPagIns = new System.Windows.Forms.LinkLabel();
            this.lnkImpPagFat = new System.Windows.Forms.LinkLabel();
            this.label27 = new System.Windows.Forms.Label();
            this.txtTotPag = new BriraRa.controls.InputBox();
            this.txtImpPagIns = new BriraRa.controls.InputBox();
            this.txtImpPagFat = new BriraRa.controls.InputBox();
            this.txtTotIns = new BriraRa.controls.InputBox();
            this.label26 = new System.Windows.Forms.Label();
            this.txtTotFat = new BriraRa.controls.InputBox();
            this.txtTotDocDaPag = new BriraRa.controls.InputBox();
            this.label25 = new System.Windows.Forms.Label();
            this.txtImpPag = new BriraRa.controls.InputBox();
            this.label23 = new System.Windows.Forms.Label();
            this.tabNote = new System.Windows.Forms.TabPage();
            this.lnkNote = new System.Windows.Forms.LinkLabel();
            this.lnkFirma = new System.Windows.Forms.LinkLabel();
            this.txtTesNote = new BriraRa.controls.InputBox();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnSave = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.btnDel = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.btnGrid = new System.Windows.Forms.ToolBarButton();
            this.btnDetail = new System.Windows.Forms.ToolBarButton();
            this.btnShrink = new System.Windows.Forms.ToolBarButton();
            this.btnZoomPlus = new System.Windows.Forms.ToolBarButton();
            this.btnZoomMin = new System.Windows.Forms.ToolBarButton();
            this.btnSetting = new System.Windows.Forms.ToolBarButton();
            this.inputBox2 = new BriraRa.controls.InputBox();
            this.inputBox1 = new BriraRa.controls.InputBox();
            this.tabControl1.SuspendLayout();
            this.tabTes.SuspendLayout();
            this.tabRig.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEx)).BeginInit();
            this.pnlDetail.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.pnlCmdRow.SuspendLayout();
            this.tabFoot.SuspendLayout();
            this.groupBoxStampe.SuspendLayout();
            this.tabTot.SuspendLayout();
            this.groupBoxBudget.SuspendLayout();
            this.groupBoxResoMese.SuspendLayout();
            this.groupBoxOmaggi.SuspendLayout();
            this.groupBoxTotali.SuspendLayout();
            this.tabPag.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabNote.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabTes);
            this.tabControl1.Controls.Add(this.tabRig);
            this.tabControl1.Controls.Add(this.tabFoot);
            this.tabControl1.Controls.Add(this.tabTot);
            this.tabControl1.Controls.Add(this.tabPag);
            this.tabControl1.Controls.Add(this.tabNote);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 268);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabTes
            // 
            this.tabTes.Controls.Add(this.lnkCodDocPro);
            this.tabTes.Controls.Add(this.txtDesCodDocPro);
            this.tabTes.Controls.Add(this.txtCodDocPro);
            this.tabTes.Controls.Add(this.labelTesDataCons);
            this.tabTes.Controls.Add(this.dtpDataConsTes);
            this.tabTes.Controls.Add(this.lnkGiroVisita);
            this.tabTes.Controls.Add(this.label22);
            this.tabTes.Controls.Add(this.txtTarga);
            this.tabTes.Controls.Add(this.lblDesDoc);
            this.tabTes.Controls.Add(this.txtTesSco2);
            this.tabTes.Controls.Add(this.lnkCodBudget);
            this.tabTes.Controls.Add(this.txtCodBudget);
            this.tabTes.Controls.Add(this.lnkCodList);
            this.tabTes.Controls.Add(this.lnkCodDest);
            this.tabTes.Controls.Add(this.lnkAnaCod);
            this.tabTes.Controls.Add(this.lnkCodAge);
            this.tabTes.Controls.Add(this.txtCodAge_des);
            this.tabTes.Controls.Add(this.txtCodDest_des);
            this.tabTes.Controls.Add(this.txtAnaCod_des);
            this.tabTes.Controls.Add(this.txtCodList);
            this.tabTes.Controls.Add(this.txtCodAge);
            this.tabTes.Controls.Add(this.txtTesSco1);
            this.tabTes.Controls.Add(this.txtTesScoComm);
            this.tabTes.Controls.Add(this.label4);
            this.tabTes.Controls.Add(this.txtCodDest);
            this.tabTes.Controls.Add(this.txtAnaCod);
            this.tabTes.Controls.Add(this.txtNr);
            this.tabTes.Controls.Add(this.txtSerie);
            this.tabTes.Controls.Add(this.txtAnno);
            this.tabTes.Controls.Add(this.label5);
            this.tabTes.Controls.Add(this.txtTipo);
            this.tabTes.Controls.Add(this.dtpData);
            this.tabTes.Location = new System.Drawing.Point(0, 0);
            this.tabTes.Name = "tabTes";
            this.tabTes.Size = new System.Drawing.Size(240, 242);
            this.tabTes.Text = "Tes";
            // 
            // lnkCodDocPro
            // 
            this.lnkCodDocPro.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkCodDocPro.Location = new System.Drawing.Point(4, 37);
            this.lnkCodDocPro.Name = "lnkCodDocPro";
            this.lnkCodDocPro.Size = new System.Drawing.Size(136, 16);
            this.lnkCodDocPro.TabIndex = 0;
            this.lnkCodDocPro.Text = "Profilo documento";
            this.lnkCodDocPro.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtDesCodDocPro
            // 
            this.txtDesCodDocPro.Location = new System.Drawing.Point(74, 54);
            this.txtDesCodDocPro.Name = "txtDesCodDocPro";
            this.txtDesCodDocPro.ReadOnly = true;
            this.txtDesCodDocPro.Size = new System.Drawing.Size(163, 21);
            this.txtDesCodDocPro.TabIndex = 1;
            this.txtDesCodDocPro.Text = "Sample Trading Srl";
            // 
            // txtCodDocPro
            // 
            this.txtCodDocPro.Location = new System.Drawing.Point(4, 54);
            this.txtCodDocPro.MaxLength = 5;
            this.txtCodDocPro.Name = "txtCodDocPro";
            this.txtCodDocPro.Size = new System.Drawing.Size(67, 21);
            this.txtCodDocPro.TabIndex = 2;
            this.txtCodDocPro.Text = "9999999";
            this.txtCodDocPro.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtCodDocPro.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // labelTesDataCons
            // 
            this.labelTesDataCons.Location = new System.Drawing.Point(171, 197);
            this.labelTesDataCons.Name = "labelTesDataCons";
            this.labelTesDataCons.Size = new System.Drawing.Size(62, 16);
            this.labelTesDataCons.Text = "Data cons.";
            // 
            // dtpDataConsTes
            // 
            this.dtpDataConsTes.Location = new System.Drawing.Point(171, 216);
            this.dtpDataConsTes.Name = "dtpDataConsTes";
            this.dtpDataConsTes.Size = new System.Drawing.Size(66, 22);
            this.dtpDataConsTes.TabIndex = 4;
            this.dtpDataConsTes.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // lnkGiroVisita
            // 
            this.lnkGiroVisita.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkGiroVisita.Location = new System.Drawing.Point(74, 77);
            this.lnkGiroVisita.Name = "lnkGiroVisita";
            this.lnkGiroVisita.Size = new System.Drawing.Size(89, 16);
            this.lnkGiroVisita.TabIndex = 5;
            this.lnkGiroVisita.Text = "Giro Visita";
            this.lnkGiroVisita.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(4, 157);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(56, 16);
            this.label22.Text = "Targa";
            // 
            // txtTarga
            // 
            this.txtTarga.Enabled = false;
            this.txtTarga.Location = new System.Drawing.Point(4, 173);
            this.txtTarga.MaxLength = 10;
            this.txtTarga.Name = "txtTarga";
            this.txtTarga.Size = new System.Drawing.Size(67, 21);
            this.txtTarga.TabIndex = 7;
            this.txtTarga.Text = "AA000AA";
            this.txtTarga.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtTarga.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // lblDesDoc
            // 
            this.lblDesDoc.Location = new System.Drawing.Point(4, 0);
            this.lblDesDoc.Name = "lblDesDoc";
            this.lblDesDoc.Size = new System.Drawing.Size(151, 16);
            this.lblDesDoc.Text = "Documento";
            // 
            // txtTesSco2
            // 
            this.txtTesSco2.Location = new System.Drawing.Point(128, 173);
            this.txtTesSco2.MaxLength = 4;
            this.txtTesSco2.Name = "txtTesSco2";
            this.txtTesSco2.Size = new System.Drawing.Size(25, 21);
            this.txtTesSco2.TabIndex = 9;
            this.txtTesSco2.Text = "10";
            this.txtTesSco2.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtTesSco2.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // lnkCodBudget
            // 
            this.lnkCodBudget.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkCodBudget.Location = new System.Drawing.Point(192, 156);
            this.lnkCodBudget.Name = "lnkCodBudget";
            this.lnkCodBudget.Size = new System.Drawing.Size(48, 16);
            this.lnkCodBudget.TabIndex = 10;
            this.lnkCodBudget.Text = "Budget";
            this.lnkCodBudget.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtCodBudget
            // 
            this.txtCodBudget.Location = new System.Drawing.Point(192, 173);
            this.txtCodBudget.MaxLength = 5;
            this.txtCodBudget.Name = "txtCodBudget";
            this.txtCodBudget.Size = new System.Drawing.Size(45, 21);
            this.txtCodBudget.TabIndex = 11;
            this.txtCodBudget.Text = "LUG";
            this.txtCodBudget.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtCodBudget.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // lnkCodList
            // 
            this.lnkCodList.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkCodList.Location = new System.Drawing.Point(157, 156);
            this.lnkCodList.Name = "lnkCodList";
            this.lnkCodList.Size = new System.Drawing.Size(40, 16);
            this.lnkCodList.TabIndex = 12;
            this.lnkCodList.Text = "List";
            this.lnkCodList.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkCodDest
            // 
            this.lnkCodDest.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkCodDest.Location = new System.Drawing.Point(4, 117);
            this.lnkCodDest.Name = "lnkCodDest";
            this.lnkCodDest.Size = new System.Drawing.Size(136, 16);
            this.lnkCodDest.TabIndex = 13;
            this.lnkCodDest.Text = "Destinazione merce";
            this.lnkCodDest.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkAnaCod
            // 
            this.lnkAnaCod.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkAnaCod.Location = new System.Drawing.Point(4, 77);
            this.lnkAnaCod.Name = "lnkAnaCod";
            this.lnkAnaCod.Size = new System.Drawing.Size(56, 16);
            this.lnkAnaCod.TabIndex = 14;
            this.lnkAnaCod.Text = "Cliente";
            this.lnkAnaCod.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkCodAge
            // 
            this.lnkCodAge.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkCodAge.Location = new System.Drawing.Point(4, 199);
            this.lnkCodAge.Name = "lnkCodAge";
            this.lnkCodAge.Size = new System.Drawing.Size(56, 16);
            this.lnkCodAge.TabIndex = 15;
            this.lnkCodAge.Text = "Agente";
            this.lnkCodAge.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtCodAge_des
            // 
            this.txtCodAge_des.Location = new System.Drawing.Point(45, 216);
            this.txtCodAge_des.Name = "txtCodAge_des";
            this.txtCodAge_des.ReadOnly = true;
            this.txtCodAge_des.Size = new System.Drawing.Size(123, 21);
            this.txtCodAge_des.TabIndex = 16;
            this.txtCodAge_des.Text = "Agente Esempio";
            // 
            // txtCodDest_des
            // 
            this.txtCodDest_des.Location = new System.Drawing.Point(74, 134);
            this.txtCodDest_des.Name = "txtCodDest_des";
            this.txtCodDest_des.ReadOnly = true;
            this.txtCodDest_des.Size = new System.Drawing.Size(163, 21);
            this.txtCodDest_des.TabIndex = 17;
            this.txtCodDest_des.Text = "Demo Consegne Srl";
            // 
            // txtAnaCod_des
            // 
            this.txtAnaCod_des.Location = new System.Drawing.Point(74, 94);
            this.txtAnaCod_des.Name = "txtAnaCod_des";
            this.txtAnaCod_des.ReadOnly = true;
            this.txtAnaCod_des.Size = new System.Drawing.Size(163, 21);
            this.txtAnaCod_des.TabIndex = 18;
            this.txtAnaCod_des.Text = "Sample Trading Srl";
            // 
            // txtCodList
            // 
            this.txtCodList.Location = new System.Drawing.Point(157, 173);
            this.txtCodList.MaxLength = 3;
            this.txtCodList.Name = "txtCodList";
            this.txtCodList.Size = new System.Drawing.Size(32, 21);
            this.txtCodList.TabIndex = 19;
            this.txtCodList.Text = "VE1";
            this.txtCodList.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtCodList.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // txtCodAge
            // 
            this.txtCodAge.Location = new System.Drawing.Point(4, 216);
            this.txtCodAge.MaxLength = 5;
            this.txtCodAge.Name = "txtCodAge";
            this.txtCodAge.Size = new System.Drawing.Size(38, 21);
            this.txtCodAge.TabIndex = 20;
            this.txtCodAge.Text = "AG01";
            this.txtCodAge.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtCodAge.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // txtTesSco1
            // 
            this.txtTesSco1.Location = new System.Drawing.Point(101, 173);
            this.txtTesSco1.MaxLength = 4;
            this.txtTesSco1.Name = "txtTesSco1";
            this.txtTesSco1.Size = new System.Drawing.Size(25, 21);
            this.txtTesSco1.TabIndex = 21;
            this.txtTesSco1.Text = "10";
            this.txtTesSco1.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtTesSco1.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // txtTesScoComm
            // 
            this.txtTesScoComm.Location = new System.Drawing.Point(74, 173);
            this.txtTesScoComm.MaxLength = 4;
            this.txtTesScoComm.Name = "txtTesScoComm";
            this.txtTesScoComm.Size = new System.Drawing.Size(25, 21);
            this.txtTesScoComm.TabIndex = 22;
            this.txtTesScoComm.Text = "10";
            this.txtTesScoComm.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtTesScoComm.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(74, 157);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 16);
            this.label4.Text = "Sconti";
            // 
            // txtCodDest
            // 
            this.txtCodDest.Location = new System.Drawing.Point(4, 134);
            this.txtCodDest.MaxLength = 10;
            this.txtCodDest.Name = "txtCodDest";
            this.txtCodDest.Size = new System.Drawing.Size(67, 21);
            this.txtCodDest.TabIndex = 24;
            this.txtCodDest.Text = "DEST1";
            this.txtCodDest.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtCodDest.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // txtAnaCod
            // 
            this.txtAnaCod.Location = new System.Drawing.Point(4, 94);
            this.txtAnaCod.MaxLength = 8;
            this.txtAnaCod.Name = "txtAnaCod";
            this.txtAnaCod.Size = new System.Drawing.Size(67, 21);
            this.txtAnaCod.TabIndex = 25;
            this.txtAnaCod.Text = "9999999";
            this.txtAnaCod.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtAnaCod.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // txtNr
            // 
            this.txtNr.BackColor = System.Drawing.Color.CornflowerBlue;
            this.txtNr.ForeColor = System.Drawing.SystemColors.Window;
            this.txtNr.Location = new System.Drawing.Point(107, 16);
            this.txtNr.MaxLength = 8;
            this.txtNr.Name = "txtNr";
            this.txtNr.ReadOnly = true;
            this.txtNr.Size = new System.Drawing.Size(48, 21);
            this.txtNr.TabIndex = 26;
            this.txtNr.Text = "999999";
            // 
            // txtSerie
            // 
            this.txtSerie.BackColor = System.Drawing.Color.CornflowerBlue;
            this.txtSerie.ForeColor = System.Drawing.SystemColors.Window;
            this.txtSerie.Location = new System.Drawing.Point(82, 16);
            this.txtSerie.MaxLength = 2;
            this.txtSerie.Name = "txtSerie";
            this.txtSerie.ReadOnly = true;
            this.txtSerie.Size = new System.Drawing.Size(24, 21);
            this.txtSerie.TabIndex = 27;
            this.txtSerie.Text = "AA";
            // 
            // txtAnno
            // 
            this.txtAnno.BackColor = System.Drawing.Color.CornflowerBlue;
            this.txtAnno.ForeColor = System.Drawing.SystemColors.Window;
            this.txtAnno.Location = new System.Drawing.Point(43, 16);
            this.txtAnno.MaxLength = 4;
            this.txtAnno.Name = "txtAnno";
            this.txtAnno.ReadOnly = true;
            this.txtAnno.Size = new System.Drawing.Size(38, 21);
            this.txtAnno.TabIndex = 28;
            this.txtAnno.Text = "2005";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(158, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 16);
            this.label5.Text = "Data";
            // 
            // txtTipo
            // 
            this.txtTipo.BackColor = System.Drawing.Color.CornflowerBlue;
            this.txtTipo.ForeColor = System.Drawing.SystemColors.Window;
            this.txtTipo.Location = new System.Drawing.Point(4, 16);
            this.txtTipo.MaxLength = 4;
            this.txtTipo.Name = "txtTipo";
            this.txtTipo.ReadOnly = true;
            this.txtTipo.Size = new System.Drawing.Size(38, 21);
            this.txtTipo.TabIndex = 30;
            this.txtTipo.Text = "OV";
            // 
            // dtpData
            // 
            this.dtpData.Location = new System.Drawing.Point(158, 16);
            this.dtpData.Name = "dtpData";
            this.dtpData.Size = new System.Drawing.Size(79, 22);
            this.dtpData.TabIndex = 31;
            this.dtpData.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // tabRig
            // 
            this.tabRig.Controls.Add(this.dataGridEx);
            this.tabRig.Controls.Add(this.pnlDetail);
            this.tabRig.Controls.Add(this.pnlCmdRow);
            this.tabRig.Location = new System.Drawing.Point(0, 0);
            this.tabRig.Name = "tabRig";
            this.tabRig.Size = new System.Drawing.Size(232, 239);
            this.tabRig.Text = "Rig";
            // 
            // dataGridEx
            // 
            this.dataGridEx.Location = new System.Drawing.Point(3, 160);
            this.dataGridEx.Name = "dataGridEx";
            this.dataGridEx.Size = new System.Drawing.Size(234, 85);
            this.dataGridEx.TabIndex = 0;
            // 
            // pnlDetail
            // 
            this.pnlDetail.Controls.Add(this.label6);
            this.pnlDetail.Controls.Add(this.labelCodGCons);
            this.pnlDetail.Controls.Add(this.dtpDataCons);
            this.pnlDetail.Controls.Add(this.lnkIva);
            this.pnlDetail.Controls.Add(this.btnZoomArtRiass);
            this.pnlDetail.Controls.Add(this.lnkAnaCodCes);
            this.pnlDetail.Controls.Add(this.txtAnaCodCes);
            this.pnlDetail.Controls.Add(this.lnkQta);
            this.pnlDetail.Controls.Add(this.chkTastiera);
            this.pnlDetail.Controls.Add(this.label19);
            this.pnlDetail.Controls.Add(this.cmdLotti);
            this.pnlDetail.Controls.Add(this.txtCodIva);
            this.pnlDetail.Controls.Add(this.txtRigSco5);
            this.pnlDetail.Controls.Add(this.txtRigSco4);
            this.pnlDetail.Controls.Add(this.groupBox4);
            this.pnlDetail.Controls.Add(this.label2);
            this.pnlDetail.Controls.Add(this.label13);
            this.pnlDetail.Controls.Add(this.label10);
            this.pnlDetail.Controls.Add(this.lblUmMag);
            this.pnlDetail.Controls.Add(this.cmbCodUm);
            this.pnlDetail.Controls.Add(this.cmbCaus);
            this.pnlDetail.Controls.Add(this.txtQtaMag);
            this.pnlDetail.Controls.Add(this.cmbTipoOmag);
            this.pnlDetail.Controls.Add(this.txtImp);
            this.pnlDetail.Controls.Add(this.lnkSconti);
            this.pnlDetail.Controls.Add(this.lnkPrezzo);
            this.pnlDetail.Controls.Add(this.btnZoomArtCat);
            this.pnlDetail.Controls.Add(this.btnZoomArtFreq);
            this.pnlDetail.Controls.Add(this.btnZoomArt);
            this.pnlDetail.Controls.Add(this.txtRigSco3);
            this.pnlDetail.Controls.Add(this.txtRigSco2);
            this.pnlDetail.Controls.Add(this.txtRigSco1);
            this.pnlDetail.Controls.Add(this.txtPrz);
            this.pnlDetail.Controls.Add(this.txtQta);
            this.pnlDetail.Controls.Add(this.label16);
            this.pnlDetail.Controls.Add(this.txtDesArt);
            this.pnlDetail.Controls.Add(this.txtCodArt);
            this.pnlDetail.Location = new System.Drawing.Point(0, 23);
            this.pnlDetail.Name = "pnlDetail";
            this.pnlDetail.Size = new System.Drawing.Size(237, 225);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(126, 176);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(72, 16);
            this.label6.Text = "Consegna";
            // 
            // labelCodGCons
            // 
            this.labelCodGCons.Location = new System.Drawing.Point(158, 176);
            this.labelCodGCons.Name = "labelCodGCons";
            this.labelCodGCons.Size = new System.Drawing.Size(72, 16);
            this.labelCodGCons.Text = "(-)";
            this.labelCodGCons.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // dtpDataCons
            // 
            this.dtpDataCons.Location = new System.Drawing.Point(126, 196);
            this.dtpDataCons.Name = "dtpDataCons";
            this.dtpDataCons.Size = new System.Drawing.Size(104, 22);
            this.dtpDataCons.TabIndex = 19;
            this.dtpDataCons.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // lnkIva
            // 
            this.lnkIva.Font = new System.Drawing.Font("Tahoma", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkIva.Location = new System.Drawing.Point(215, 136);
            this.lnkIva.Name = "lnkIva";
            this.lnkIva.Size = new System.Drawing.Size(22, 16);
            this.lnkIva.TabIndex = 35;
            this.lnkIva.Text = "Iva";
            this.lnkIva.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // btnZoomArtRiass
            // 
            this.btnZoomArtRiass.Location = new System.Drawing.Point(192, 30);
            this.btnZoomArtRiass.Name = "btnZoomArtRiass";
            this.btnZoomArtRiass.Size = new System.Drawing.Size(20, 20);
            this.btnZoomArtRiass.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkAnaCodCes
            // 
            this.lnkAnaCodCes.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkAnaCodCes.Location = new System.Drawing.Point(126, 136);
            this.lnkAnaCodCes.Name = "lnkAnaCodCes";
            this.lnkAnaCodCes.Size = new System.Drawing.Size(45, 16);
            this.lnkAnaCodCes.TabIndex = 1;
            this.lnkAnaCodCes.Text = "Cession.";
            this.lnkAnaCodCes.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtAnaCodCes
            // 
            this.txtAnaCodCes.Location = new System.Drawing.Point(126, 152);
            this.txtAnaCodCes.MaxLength = 8;
            this.txtAnaCodCes.Name = "txtAnaCodCes";
            this.txtAnaCodCes.Size = new System.Drawing.Size(45, 21);
            this.txtAnaCodCes.TabIndex = 2;
            this.txtAnaCodCes.Text = "9999999";
            this.txtAnaCodCes.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtAnaCodCes.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // lnkQta
            // 
            this.lnkQta.Font = new System.Drawing.Font("Tahoma", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkQta.Location = new System.Drawing.Point(49, 54);
            this.lnkQta.Name = "lnkQta";
            this.lnkQta.Size = new System.Drawing.Size(48, 16);
            this.lnkQta.TabIndex = 3;
            this.lnkQta.Text = "Qta";
            this.lnkQta.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // chkTastiera
            // 
            this.chkTastiera.Location = new System.Drawing.Point(3, 6);
            this.chkTastiera.Name = "chkTastiera";
            this.chkTastiera.Size = new System.Drawing.Size(20, 20);
            this.chkTastiera.TabIndex = 4;
            this.chkTastiera.Click += new System.EventHandler(this.chkTastiera_Click);
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(174, 136);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(58, 16);
            this.label19.Text = "Sconti";
            // 
            // cmdLotti
            // 
            this.cmdLotti.Location = new System.Drawing.Point(217, 30);
            this.cmdLotti.Name = "cmdLotti";
            this.cmdLotti.Size = new System.Drawing.Size(20, 21);
            this.cmdLotti.TabIndex = 6;
            this.cmdLotti.Text = "L";
            this.cmdLotti.Visible = false;
            this.cmdLotti.Click += new System.EventHandler(this.cmdLotti_Click);
            // 
            // txtCodIva
            // 
            this.txtCodIva.Location = new System.Drawing.Point(217, 152);
            this.txtCodIva.MaxLength = 5;
            this.txtCodIva.Name = "txtCodIva";
            this.txtCodIva.Size = new System.Drawing.Size(20, 21);
            this.txtCodIva.TabIndex = 7;
            this.txtCodIva.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtCodIva.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtRigSco5
            // 
            this.txtRigSco5.Location = new System.Drawing.Point(196, 152);
            this.txtRigSco5.MaxLength = 4;
            this.txtRigSco5.Name = "txtRigSco5";
            this.txtRigSco5.Size = new System.Drawing.Size(20, 21);
            this.txtRigSco5.TabIndex = 8;
            this.txtRigSco5.Text = "10";
            this.txtRigSco5.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtRigSco5.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtRigSco4
            // 
            this.txtRigSco4.Location = new System.Drawing.Point(174, 152);
            this.txtRigSco4.MaxLength = 4;
            this.txtRigSco4.Name = "txtRigSco4";
            this.txtRigSco4.Size = new System.Drawing.Size(20, 21);
            this.txtRigSco4.TabIndex = 9;
            this.txtRigSco4.Text = "10";
            this.txtRigSco4.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtRigSco4.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.lnkCodMagContr);
            this.groupBox4.Controls.Add(this.lnkCodCausContr);
            this.groupBox4.Controls.Add(this.lnkCodMag);
            this.groupBox4.Controls.Add(this.lnkCodCaus);
            this.groupBox4.Controls.Add(this.txtCodCauContr);
            this.groupBox4.Controls.Add(this.txtCodMagContr);
            this.groupBox4.Controls.Add(this.txtCodMag);
            this.groupBox4.Controls.Add(this.txtCodCau);
            this.groupBox4.Location = new System.Drawing.Point(3, 139);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(117, 82);
            this.groupBox4.TabIndex = 38;
            // 
            // lnkCodMagContr
            // 
            this.lnkCodMagContr.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkCodMagContr.Location = new System.Drawing.Point(64, 39);
            this.lnkCodMagContr.Name = "lnkCodMagContr";
            this.lnkCodMagContr.Size = new System.Drawing.Size(48, 16);
            this.lnkCodMagContr.TabIndex = 0;
            this.lnkCodMagContr.Text = "Mag C";
            this.lnkCodMagContr.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkCodCausContr
            // 
            this.lnkCodCausContr.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkCodCausContr.Location = new System.Drawing.Point(8, 39);
            this.lnkCodCausContr.Name = "lnkCodCausContr";
            this.lnkCodCausContr.Size = new System.Drawing.Size(64, 16);
            this.lnkCodCausContr.TabIndex = 1;
            this.lnkCodCausContr.Text = "Caus C";
            this.lnkCodCausContr.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkCodMag
            // 
            this.lnkCodMag.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkCodMag.Location = new System.Drawing.Point(64, -2);
            this.lnkCodMag.Name = "lnkCodMag";
            this.lnkCodMag.Size = new System.Drawing.Size(40, 16);
            this.lnkCodMag.TabIndex = 2;
            this.lnkCodMag.Text = "Mag";
            this.lnkCodMag.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkCodCaus
            // 
            this.lnkCodCaus.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkCodCaus.Location = new System.Drawing.Point(8, -2);
            this.lnkCodCaus.Name = "lnkCodCaus";
            this.lnkCodCaus.Size = new System.Drawing.Size(64, 16);
            this.lnkCodCaus.TabIndex = 3;
            this.lnkCodCaus.Text = "Caus";
            this.lnkCodCaus.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtCodCauContr
            // 
            this.txtCodCauContr.Location = new System.Drawing.Point(8, 56);
            this.txtCodCauContr.MaxLength = 5;
            this.txtCodCauContr.Name = "txtCodCauContr";
            this.txtCodCauContr.Size = new System.Drawing.Size(47, 21);
            this.txtCodCauContr.TabIndex = 4;
            this.txtCodCauContr.Text = "XXXXX";
            this.txtCodCauContr.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtCodCauContr.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtCodMagContr
            // 
            this.txtCodMagContr.Location = new System.Drawing.Point(64, 56);
            this.txtCodMagContr.MaxLength = 4;
            this.txtCodMagContr.Name = "txtCodMagContr";
            this.txtCodMagContr.Size = new System.Drawing.Size(32, 21);
            this.txtCodMagContr.TabIndex = 5;
            this.txtCodMagContr.Text = "999";
            this.txtCodMagContr.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtCodMagContr.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtCodMag
            // 
            this.txtCodMag.Location = new System.Drawing.Point(64, 15);
            this.txtCodMag.MaxLength = 4;
            this.txtCodMag.Name = "txtCodMag";
            this.txtCodMag.Size = new System.Drawing.Size(32, 21);
            this.txtCodMag.TabIndex = 6;
            this.txtCodMag.Text = "999";
            this.txtCodMag.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtCodMag.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtCodCau
            // 
            this.txtCodCau.Location = new System.Drawing.Point(8, 15);
            this.txtCodCau.MaxLength = 5;
            this.txtCodCau.Name = "txtCodCau";
            this.txtCodCau.Size = new System.Drawing.Size(47, 21);
            this.txtCodCau.TabIndex = 7;
            this.txtCodCau.Text = "XXXXX";
            this.txtCodCau.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtCodCau.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(166, 95);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 16);
            this.label2.Text = "Importo";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(103, 95);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(65, 16);
            this.label13.Text = "Tipo oma";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(3, 95);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(40, 16);
            this.label10.Text = "Caus";
            // 
            // lblUmMag
            // 
            this.lblUmMag.Location = new System.Drawing.Point(48, 95);
            this.lblUmMag.Name = "lblUmMag";
            this.lblUmMag.Size = new System.Drawing.Size(72, 16);
            this.lblUmMag.Text = "Qta XXX";
            // 
            // cmbCodUm
            // 
            this.cmbCodUm.Location = new System.Drawing.Point(3, 71);
            this.cmbCodUm.Name = "cmbCodUm";
            this.cmbCodUm.Size = new System.Drawing.Size(45, 22);
            this.cmbCodUm.TabIndex = 15;
            this.cmbCodUm.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // cmbCaus
            // 
            this.cmbCaus.Location = new System.Drawing.Point(3, 112);
            this.cmbCaus.Name = "cmbCaus";
            this.cmbCaus.Size = new System.Drawing.Size(45, 22);
            this.cmbCaus.TabIndex = 16;
            this.cmbCaus.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtQtaMag
            // 
            this.txtQtaMag.Location = new System.Drawing.Point(49, 112);
            this.txtQtaMag.MaxLength = 15;
            this.txtQtaMag.Name = "txtQtaMag";
            this.txtQtaMag.Size = new System.Drawing.Size(52, 21);
            this.txtQtaMag.TabIndex = 17;
            this.txtQtaMag.Text = "9999,00";
            this.txtQtaMag.Click += new System.EventHandler(this.txtQtaMag_Click);
            this.txtQtaMag.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtQtaMag.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // cmbTipoOmag
            // 
            this.cmbTipoOmag.Location = new System.Drawing.Point(103, 112);
            this.cmbTipoOmag.Name = "cmbTipoOmag";
            this.cmbTipoOmag.Size = new System.Drawing.Size(61, 22);
            this.cmbTipoOmag.TabIndex = 18;
            this.cmbTipoOmag.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtImp
            // 
            this.txtImp.Location = new System.Drawing.Point(167, 112);
            this.txtImp.MaxLength = 15;
            this.txtImp.Name = "txtImp";
            this.txtImp.ReadOnly = true;
            this.txtImp.Size = new System.Drawing.Size(70, 21);
            this.txtImp.TabIndex = 20;
            this.txtImp.Text = "50.000,00";
            // 
            // lnkSconti
            // 
            this.lnkSconti.Font = new System.Drawing.Font("Tahoma", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkSconti.Location = new System.Drawing.Point(166, 54);
            this.lnkSconti.Name = "lnkSconti";
            this.lnkSconti.Size = new System.Drawing.Size(56, 16);
            this.lnkSconti.TabIndex = 22;
            this.lnkSconti.Text = "Sconti";
            this.lnkSconti.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkPrezzo
            // 
            this.lnkPrezzo.Font = new System.Drawing.Font("Tahoma", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkPrezzo.Location = new System.Drawing.Point(103, 54);
            this.lnkPrezzo.Name = "lnkPrezzo";
            this.lnkPrezzo.Size = new System.Drawing.Size(48, 16);
            this.lnkPrezzo.TabIndex = 23;
            this.lnkPrezzo.Text = "Prezzo";
            this.lnkPrezzo.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // btnZoomArtCat
            // 
            this.btnZoomArtCat.Location = new System.Drawing.Point(217, 6);
            this.btnZoomArtCat.Name = "btnZoomArtCat";
            this.btnZoomArtCat.Size = new System.Drawing.Size(20, 20);
            this.btnZoomArtCat.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // btnZoomArtFreq
            // 
            this.btnZoomArtFreq.Location = new System.Drawing.Point(192, 6);
            this.btnZoomArtFreq.Name = "btnZoomArtFreq";
            this.btnZoomArtFreq.Size = new System.Drawing.Size(20, 20);
            this.btnZoomArtFreq.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // btnZoomArt
            // 
            this.btnZoomArt.Location = new System.Drawing.Point(168, 6);
            this.btnZoomArt.Name = "btnZoomArt";
            this.btnZoomArt.Size = new System.Drawing.Size(20, 20);
            this.btnZoomArt.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtRigSco3
            // 
            this.txtRigSco3.Location = new System.Drawing.Point(215, 71);
            this.txtRigSco3.MaxLength = 4;
            this.txtRigSco3.Name = "txtRigSco3";
            this.txtRigSco3.Size = new System.Drawing.Size(22, 21);
            this.txtRigSco3.TabIndex = 27;
            this.txtRigSco3.Text = "10";
            this.txtRigSco3.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtRigSco3.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtRigSco2
            // 
            this.txtRigSco2.Location = new System.Drawing.Point(191, 71);
            this.txtRigSco2.MaxLength = 4;
            this.txtRigSco2.Name = "txtRigSco2";
            this.txtRigSco2.Size = new System.Drawing.Size(22, 21);
            this.txtRigSco2.TabIndex = 28;
            this.txtRigSco2.Text = "10";
            this.txtRigSco2.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtRigSco2.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtRigSco1
            // 
            this.txtRigSco1.Location = new System.Drawing.Point(167, 71);
            this.txtRigSco1.MaxLength = 4;
            this.txtRigSco1.Name = "txtRigSco1";
            this.txtRigSco1.Size = new System.Drawing.Size(22, 21);
            this.txtRigSco1.TabIndex = 29;
            this.txtRigSco1.Text = "10";
            this.txtRigSco1.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtRigSco1.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtPrz
            // 
            this.txtPrz.Location = new System.Drawing.Point(103, 71);
            this.txtPrz.MaxLength = 15;
            this.txtPrz.Name = "txtPrz";
            this.txtPrz.Size = new System.Drawing.Size(61, 21);
            this.txtPrz.TabIndex = 30;
            this.txtPrz.Text = "50.000,00";
            this.txtPrz.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtPrz.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtQta
            // 
            this.txtQta.Location = new System.Drawing.Point(49, 71);
            this.txtQta.MaxLength = 15;
            this.txtQta.Name = "txtQta";
            this.txtQta.Size = new System.Drawing.Size(52, 21);
            this.txtQta.TabIndex = 31;
            this.txtQta.Text = "9999,00";
            this.txtQta.Click += new System.EventHandler(this.txtQta_Click);
            this.txtQta.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtQta.GotFocus += new System.EventHandler(this.txtQta_GotFocus);
            this.txtQta.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtQta_KeyDown);
            this.txtQta.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(3, 54);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(32, 16);
            this.label16.Text = "UM";
            // 
            // txtDesArt
            // 
            this.txtDesArt.Location = new System.Drawing.Point(3, 30);
            this.txtDesArt.MaxLength = 50;
            this.txtDesArt.Name = "txtDesArt";
            this.txtDesArt.Size = new System.Drawing.Size(186, 21);
            this.txtDesArt.TabIndex = 33;
            this.txtDesArt.Text = "XXXXXXXXXXXXXXXXXXXX";
            this.txtDesArt.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtDesArt.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // txtCodArt
            // 
            this.txtCodArt.Location = new System.Drawing.Point(28, 6);
            this.txtCodArt.MaxLength = 20;
            this.txtCodArt.Name = "txtCodArt";
            this.txtCodArt.Size = new System.Drawing.Size(136, 21);
            this.txtCodArt.TabIndex = 34;
            this.txtCodArt.Text = "XXXXXXXXXXXXXXXXXXXX";
            this.txtCodArt.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtRig_ShowKeyboardClosed);
            this.txtCodArt.LostFocus += new System.EventHandler(this.txtCodArt_LostFocus);
            this.txtCodArt.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtCodArt_KeyDown);
            this.txtCodArt.Validated += new System.EventHandler(this.txtRig_Validated);
            // 
            // pnlCmdRow
            // 
            this.pnlCmdRow.BackColor = System.Drawing.Color.Gainsboro;
            this.pnlCmdRow.Controls.Add(this.buttonStorico);
            this.pnlCmdRow.Controls.Add(this.btnZoomRiord);
            this.pnlCmdRow.Controls.Add(this.buttonNota);
            this.pnlCmdRow.Controls.Add(this.btnDelRow);
            this.pnlCmdRow.Controls.Add(this.btnSaveRow);
            this.pnlCmdRow.Controls.Add(this.btnNewRow);
            this.pnlCmdRow.Controls.Add(this.lblRiga);
            this.pnlCmdRow.Location = new System.Drawing.Point(3, 3);
            this.pnlCmdRow.Name = "pnlCmdRow";
            this.pnlCmdRow.Size = new System.Drawing.Size(234, 20);
            // 
            // buttonStorico
            // 
            this.buttonStorico.Location = new System.Drawing.Point(109, 2);
            this.buttonStorico.Name = "buttonStorico";
            this.buttonStorico.Size = new System.Drawing.Size(16, 16);
            this.buttonStorico.TabIndex = 0;
            this.buttonStorico.Text = "S";
            this.buttonStorico.Click += new System.EventHandler(this.buttonStorico_Click);
            // 
            // btnZoomRiord
            // 
            this.btnZoomRiord.Location = new System.Drawing.Point(79, 2);
            this.btnZoomRiord.Name = "btnZoomRiord";
            this.btnZoomRiord.Size = new System.Drawing.Size(16, 16);
            this.btnZoomRiord.TabIndex = 1;
            this.btnZoomRiord.Text = "R";
            this.btnZoomRiord.Click += new System.EventHandler(this.btnZoomRiord_Click);
            // 
            // buttonNota
            // 
            this.buttonNota.Location = new System.Drawing.Point(132, 2);
            this.buttonNota.Name = "buttonNota";
            this.buttonNota.Size = new System.Drawing.Size(16, 16);
            this.buttonNota.TabIndex = 2;
            this.buttonNota.Text = "N";
            this.buttonNota.Click += new System.EventHandler(this.buttonNota_Click);
            // 
            // btnDelRow
            // 
            this.btnDelRow.Location = new System.Drawing.Point(214, 2);
            this.btnDelRow.Name = "btnDelRow";
            this.btnDelRow.Size = new System.Drawing.Size(16, 16);
            this.btnDelRow.Click += new System.EventHandler(this.btnRow_Click);
            // 
            // btnSaveRow
            // 
            this.btnSaveRow.Location = new System.Drawing.Point(189, 2);
            this.btnSaveRow.Name = "btnSaveRow";
            this.btnSaveRow.Size = new System.Drawing.Size(16, 16);
            this.btnSaveRow.Click += new System.EventHandler(this.btnRow_Click);
            // 
            // btnNewRow
            // 
            this.btnNewRow.Location = new System.Drawing.Point(165, 2);
            this.btnNewRow.Name = "btnNewRow";
            this.btnNewRow.Size = new System.Drawing.Size(16, 16);
            this.btnNewRow.Click += new System.EventHandler(this.btnRow_Click);
            // 
            // lblRiga
            // 
            this.lblRiga.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblRiga.Location = new System.Drawing.Point(4, 4);
            this.lblRiga.Name = "lblRiga";
            this.lblRiga.Size = new System.Drawing.Size(108, 16);
            this.lblRiga.Text = "Riga 1/10";
            // 
            // tabFoot
            // 
            this.tabFoot.Controls.Add(this.txtScoPag);
            this.tabFoot.Controls.Add(this.txtTotColli);
            this.tabFoot.Controls.Add(this.label71);
            this.tabFoot.Controls.Add(this.chkNoFat);
            this.tabFoot.Controls.Add(this.groupBoxStampe);
            this.tabFoot.Controls.Add(this.lnkCodPorto);
            this.tabFoot.Controls.Add(this.txtCodPorto_des);
            this.tabFoot.Controls.Add(this.txtCodPorto);
            this.tabFoot.Controls.Add(this.lnkCodVett);
            this.tabFoot.Controls.Add(this.txtCodVett_des);
            this.tabFoot.Controls.Add(this.txtCodVett);
            this.tabFoot.Controls.Add(this.label3);
            this.tabFoot.Controls.Add(this.cmbCodSped);
            this.tabFoot.Controls.Add(this.lnkCodCauTra);
            this.tabFoot.Controls.Add(this.txtCodCauTra_des);
            this.tabFoot.Controls.Add(this.txtCodCauTra);
            this.tabFoot.Controls.Add(this.lnkCodPag);
            this.tabFoot.Controls.Add(this.txtCodPag_des);
            this.tabFoot.Controls.Add(this.txtCodPag);
            this.tabFoot.Location = new System.Drawing.Point(0, 0);
            this.tabFoot.Name = "tabFoot";
            this.tabFoot.Size = new System.Drawing.Size(232, 239);
            this.tabFoot.Text = "Pie";
            // 
            // txtScoPag
            // 
            this.txtScoPag.Location = new System.Drawing.Point(183, 16);
            this.txtScoPag.Name = "txtScoPag";
            this.txtScoPag.ReadOnly = true;
            this.txtScoPag.Size = new System.Drawing.Size(54, 21);
            this.txtScoPag.TabIndex = 18;
            this.txtScoPag.Text = "R.B. 30/60 GG D.F.F.M.";
            // 
            // txtTotColli
            // 
            this.txtTotColli.Location = new System.Drawing.Point(180, 176);
            this.txtTotColli.MaxLength = 5;
            this.txtTotColli.Name = "txtTotColli";
            this.txtTotColli.Size = new System.Drawing.Size(57, 21);
            this.txtTotColli.TabIndex = 0;
            this.txtTotColli.Text = "FRA";
            this.txtTotColli.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtTotColli.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // label71
            // 
            this.label71.Location = new System.Drawing.Point(180, 161);
            this.label71.Name = "label71";
            this.label71.Size = new System.Drawing.Size(55, 16);
            this.label71.Text = "Tot. colli";
            // 
            // chkNoFat
            // 
            this.chkNoFat.Location = new System.Drawing.Point(173, 99);
            this.chkNoFat.Name = "chkNoFat";
            this.chkNoFat.Size = new System.Drawing.Size(64, 16);
            this.chkNoFat.TabIndex = 2;
            this.chkNoFat.Text = "R.S.M.";
            // 
            // groupBoxStampe
            // 
            this.groupBoxStampe.Controls.Add(this.chkInvEmAge);
            this.groupBoxStampe.Controls.Add(this.chkFlgInvioStampa);
            this.groupBoxStampe.Controls.Add(this.chkFlgInvioEmail);
            this.groupBoxStampe.Controls.Add(this.chkFlgInvioFax);
            this.groupBoxStampe.Location = new System.Drawing.Point(4, 200);
            this.groupBoxStampe.Name = "groupBoxStampe";
            this.groupBoxStampe.Size = new System.Drawing.Size(233, 39);
            this.groupBoxStampe.TabIndex = 20;
            // 
            // chkInvEmAge
            // 
            this.chkInvEmAge.Location = new System.Drawing.Point(142, 21);
            this.chkInvEmAge.Name = "chkInvEmAge";
            this.chkInvEmAge.Size = new System.Drawing.Size(87, 16);
            this.chkInvEmAge.TabIndex = 3;
            this.chkInvEmAge.Text = "Email ag.";
            this.chkInvEmAge.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // chkFlgInvioStampa
            // 
            this.chkFlgInvioStampa.Location = new System.Drawing.Point(65, 12);
            this.chkFlgInvioStampa.Name = "chkFlgInvioStampa";
            this.chkFlgInvioStampa.Size = new System.Drawing.Size(72, 16);
            this.chkFlgInvioStampa.TabIndex = 0;
            this.chkFlgInvioStampa.Text = "Stampa";
            this.chkFlgInvioStampa.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // chkFlgInvioEmail
            // 
            this.chkFlgInvioEmail.Location = new System.Drawing.Point(142, 3);
            this.chkFlgInvioEmail.Name = "chkFlgInvioEmail";
            this.chkFlgInvioEmail.Size = new System.Drawing.Size(87, 16);
            this.chkFlgInvioEmail.TabIndex = 1;
            this.chkFlgInvioEmail.Text = "Email cli.";
            this.chkFlgInvioEmail.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // chkFlgInvioFax
            // 
            this.chkFlgInvioFax.Location = new System.Drawing.Point(8, 12);
            this.chkFlgInvioFax.Name = "chkFlgInvioFax";
            this.chkFlgInvioFax.Size = new System.Drawing.Size(51, 16);
            this.chkFlgInvioFax.TabIndex = 2;
            this.chkFlgInvioFax.Text = "Fax";
            this.chkFlgInvioFax.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // lnkCodPorto
            // 
            this.lnkCodPorto.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkCodPorto.Location = new System.Drawing.Point(4, 160);
            this.lnkCodPorto.Name = "lnkCodPorto";
            this.lnkCodPorto.Size = new System.Drawing.Size(56, 16);
            this.lnkCodPorto.TabIndex = 4;
            this.lnkCodPorto.Text = "Porto";
            this.lnkCodPorto.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtCodPorto_des
            // 
            this.txtCodPorto_des.Location = new System.Drawing.Point(60, 176);
            this.txtCodPorto_des.Name = "txtCodPorto_des";
            this.txtCodPorto_des.ReadOnly = true;
            this.txtCodPorto_des.Size = new System.Drawing.Size(117, 21);
            this.txtCodPorto_des.TabIndex = 5;
            this.txtCodPorto_des.Text = "Franco";
            // 
            // txtCodPorto
            // 
            this.txtCodPorto.Location = new System.Drawing.Point(4, 176);
            this.txtCodPorto.MaxLength = 5;
            this.txtCodPorto.Name = "txtCodPorto";
            this.txtCodPorto.Size = new System.Drawing.Size(53, 21);
            this.txtCodPorto.TabIndex = 6;
            this.txtCodPorto.Text = "FRA";
            this.txtCodPorto.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtCodPorto.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // lnkCodVett
            // 
            this.lnkCodVett.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkCodVett.Location = new System.Drawing.Point(4, 119);
            this.lnkCodVett.Name = "lnkCodVett";
            this.lnkCodVett.Size = new System.Drawing.Size(56, 16);
            this.lnkCodVett.TabIndex = 7;
            this.lnkCodVett.Text = "Vettore";
            this.lnkCodVett.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtCodVett_des
            // 
            this.txtCodVett_des.Location = new System.Drawing.Point(60, 136);
            this.txtCodVett_des.Name = "txtCodVett_des";
            this.txtCodVett_des.ReadOnly = true;
            this.txtCodVett_des.Size = new System.Drawing.Size(177, 21);
            this.txtCodVett_des.TabIndex = 8;
            this.txtCodVett_des.Text = "T.N.T. Traco";
            // 
            // txtCodVett
            // 
            this.txtCodVett.Location = new System.Drawing.Point(4, 136);
            this.txtCodVett.MaxLength = 5;
            this.txtCodVett.Name = "txtCodVett";
            this.txtCodVett.Size = new System.Drawing.Size(53, 21);
            this.txtCodVett.TabIndex = 9;
            this.txtCodVett.Text = "TNT";
            this.txtCodVett.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtCodVett.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 80);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(136, 16);
            this.label3.Text = "Trasporto a cura del";
            // 
            // cmbCodSped
            // 
            this.cmbCodSped.Location = new System.Drawing.Point(4, 96);
            this.cmbCodSped.Name = "cmbCodSped";
            this.cmbCodSped.Size = new System.Drawing.Size(166, 22);
            this.cmbCodSped.TabIndex = 11;
            this.cmbCodSped.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // lnkCodCauTra
            // 
            this.lnkCodCauTra.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkCodCauTra.Location = new System.Drawing.Point(4, 39);
            this.lnkCodCauTra.Name = "lnkCodCauTra";
            this.lnkCodCauTra.Size = new System.Drawing.Size(120, 16);
            this.lnkCodCauTra.TabIndex = 12;
            this.lnkCodCauTra.Text = "Causale trasporto";
            this.lnkCodCauTra.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtCodCauTra_des
            // 
            this.txtCodCauTra_des.Location = new System.Drawing.Point(60, 56);
            this.txtCodCauTra_des.Name = "txtCodCauTra_des";
            this.txtCodCauTra_des.ReadOnly = true;
            this.txtCodCauTra_des.Size = new System.Drawing.Size(177, 21);
            this.txtCodCauTra_des.TabIndex = 13;
            this.txtCodCauTra_des.Text = "Vendita";
            // 
            // txtCodCauTra
            // 
            this.txtCodCauTra.Location = new System.Drawing.Point(4, 56);
            this.txtCodCauTra.MaxLength = 5;
            this.txtCodCauTra.Name = "txtCodCauTra";
            this.txtCodCauTra.Size = new System.Drawing.Size(53, 21);
            this.txtCodCauTra.TabIndex = 14;
            this.txtCodCauTra.Text = "VE";
            this.txtCodCauTra.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtCodCauTra.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // lnkCodPag
            // 
            this.lnkCodPag.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkCodPag.Location = new System.Drawing.Point(4, -1);
            this.lnkCodPag.Name = "lnkCodPag";
            this.lnkCodPag.Size = new System.Drawing.Size(88, 16);
            this.lnkCodPag.TabIndex = 15;
            this.lnkCodPag.Text = "Pagamento";
            this.lnkCodPag.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtCodPag_des
            // 
            this.txtCodPag_des.Location = new System.Drawing.Point(60, 16);
            this.txtCodPag_des.Name = "txtCodPag_des";
            this.txtCodPag_des.ReadOnly = true;
            this.txtCodPag_des.Size = new System.Drawing.Size(117, 21);
            this.txtCodPag_des.TabIndex = 16;
            this.txtCodPag_des.Text = "R.B. 30/60 GG D.F.F.M.";
            // 
            // txtCodPag
            // 
            this.txtCodPag.Location = new System.Drawing.Point(4, 16);
            this.txtCodPag.MaxLength = 5;
            this.txtCodPag.Name = "txtCodPag";
            this.txtCodPag.Size = new System.Drawing.Size(53, 21);
            this.txtCodPag.TabIndex = 17;
            this.txtCodPag.Text = "RB36";
            this.txtCodPag.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtCodPag.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // tabTot
            // 
            this.tabTot.Controls.Add(this.groupBoxBudget);
            this.tabTot.Controls.Add(this.groupBoxResoMese);
            this.tabTot.Controls.Add(this.groupBoxOmaggi);
            this.tabTot.Controls.Add(this.groupBoxTotali);
            this.tabTot.Location = new System.Drawing.Point(0, 0);
            this.tabTot.Name = "tabTot";
            this.tabTot.Size = new System.Drawing.Size(232, 239);
            this.tabTot.Text = "Tot";
            // 
            // groupBoxBudget
            // 
            this.groupBoxBudget.Controls.Add(this.txtBudget);
            this.groupBoxBudget.Controls.Add(this.txtResiduo);
            this.groupBoxBudget.Controls.Add(this.label14);
            this.groupBoxBudget.Controls.Add(this.label15);
            this.groupBoxBudget.Location = new System.Drawing.Point(6, 128);
            this.groupBoxBudget.Name = "groupBoxBudget";
            this.groupBoxBudget.Size = new System.Drawing.Size(230, 43);
            this.groupBoxBudget.TabIndex = 0;
            this.groupBoxBudget.Text = "Budget";
            // 
            // txtBudget
            // 
            this.txtBudget.Location = new System.Drawing.Point(34, 15);
            this.txtBudget.MaxLength = 15;
            this.txtBudget.Name = "txtBudget";
            this.txtBudget.ReadOnly = true;
            this.txtBudget.Size = new System.Drawing.Size(73, 21);
            this.txtBudget.TabIndex = 0;
            this.txtBudget.Text = "50.000,00";
            // 
            // txtResiduo
            // 
            this.txtResiduo.Location = new System.Drawing.Point(151, 15);
            this.txtResiduo.MaxLength = 15;
            this.txtResiduo.Name = "txtResiduo";
            this.txtResiduo.ReadOnly = true;
            this.txtResiduo.Size = new System.Drawing.Size(73, 21);
            this.txtResiduo.TabIndex = 1;
            this.txtResiduo.Text = "50.000,00";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(3, 17);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(46, 16);
            this.label14.Text = "Tot";
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(113, 17);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(46, 16);
            this.label15.Text = "Res";
            // 
            // groupBoxResoMese
            // 
            this.groupBoxResoMese.Controls.Add(this.txtResoUsato);
            this.groupBoxResoMese.Controls.Add(this.txtResoDoc);
            this.groupBoxResoMese.Controls.Add(this.txtResoMaxAmm);
            this.groupBoxResoMese.Controls.Add(this.label20);
            this.groupBoxResoMese.Controls.Add(this.label18);
            this.groupBoxResoMese.Controls.Add(this.label17);
            this.groupBoxResoMese.Location = new System.Drawing.Point(6, 177);
            this.groupBoxResoMese.Name = "groupBoxResoMese";
            this.groupBoxResoMese.Size = new System.Drawing.Size(230, 65);
            this.groupBoxResoMese.TabIndex = 1;
            this.groupBoxResoMese.Text = "Reso del mese";
            // 
            // txtResoUsato
            // 
            this.txtResoUsato.Location = new System.Drawing.Point(151, 38);
            this.txtResoUsato.MaxLength = 15;
            this.txtResoUsato.Name = "txtResoUsato";
            this.txtResoUsato.ReadOnly = true;
            this.txtResoUsato.Size = new System.Drawing.Size(73, 21);
            this.txtResoUsato.TabIndex = 0;
            this.txtResoUsato.Text = "50.000,00";
            // 
            // txtResoDoc
            // 
            this.txtResoDoc.Location = new System.Drawing.Point(151, 15);
            this.txtResoDoc.MaxLength = 15;
            this.txtResoDoc.Name = "txtResoDoc";
            this.txtResoDoc.ReadOnly = true;
            this.txtResoDoc.Size = new System.Drawing.Size(73, 21);
            this.txtResoDoc.TabIndex = 1;
            this.txtResoDoc.Text = "50.000,00";
            // 
            // txtResoMaxAmm
            // 
            this.txtResoMaxAmm.Location = new System.Drawing.Point(34, 15);
            this.txtResoMaxAmm.MaxLength = 15;
            this.txtResoMaxAmm.Name = "txtResoMaxAmm";
            this.txtResoMaxAmm.ReadOnly = true;
            this.txtResoMaxAmm.Size = new System.Drawing.Size(73, 21);
            this.txtResoMaxAmm.TabIndex = 2;
            this.txtResoMaxAmm.Text = "50.000,00";
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(113, 40);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(46, 16);
            this.label20.Text = "Usato";
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(113, 17);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(46, 16);
            this.label18.Text = "Doc";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(3, 17);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(46, 16);
            this.label17.Text = "Max";
            // 
            // groupBoxOmaggi
            // 
            this.groupBoxOmaggi.Controls.Add(this.txtTotOmag);
            this.groupBoxOmaggi.Controls.Add(this.txtImpOmag);
            this.groupBoxOmaggi.Controls.Add(this.label12);
            this.groupBoxOmaggi.Controls.Add(this.label11);
            this.groupBoxOmaggi.Location = new System.Drawing.Point(6, 80);
            this.groupBoxOmaggi.Name = "groupBoxOmaggi";
            this.groupBoxOmaggi.Size = new System.Drawing.Size(230, 42);
            this.groupBoxOmaggi.TabIndex = 2;
            this.groupBoxOmaggi.Text = "Omaggi";
            // 
            // txtTotOmag
            // 
            this.txtTotOmag.Location = new System.Drawing.Point(151, 16);
            this.txtTotOmag.MaxLength = 15;
            this.txtTotOmag.Name = "txtTotOmag";
            this.txtTotOmag.ReadOnly = true;
            this.txtTotOmag.Size = new System.Drawing.Size(73, 21);
            this.txtTotOmag.TabIndex = 0;
            this.txtTotOmag.Text = "50.000,00";
            // 
            // txtImpOmag
            // 
            this.txtImpOmag.Location = new System.Drawing.Point(34, 16);
            this.txtImpOmag.MaxLength = 15;
            this.txtImpOmag.Name = "txtImpOmag";
            this.txtImpOmag.Size = new System.Drawing.Size(73, 21);
            this.txtImpOmag.TabIndex = 1;
            this.txtImpOmag.Text = "50.000,00";
            this.txtImpOmag.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtImpOmag.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(113, 18);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(46, 16);
            this.label12.Text = "Tot";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(3, 18);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(46, 16);
            this.label11.Text = "Imp";
            // 
            // groupBoxTotali
            // 
            this.groupBoxTotali.Controls.Add(this.txtTotDoc);
            this.groupBoxTotali.Controls.Add(this.label9);
            this.groupBoxTotali.Controls.Add(this.txtTotIva);
            this.groupBoxTotali.Controls.Add(this.label8);
            this.groupBoxTotali.Controls.Add(this.txtTotImp);
            this.groupBoxTotali.Controls.Add(this.label7);
            this.groupBoxTotali.Location = new System.Drawing.Point(6, 7);
            this.groupBoxTotali.Name = "groupBoxTotali";
            this.groupBoxTotali.Size = new System.Drawing.Size(230, 67);
            this.groupBoxTotali.TabIndex = 3;
            this.groupBoxTotali.Text = "Totali";
            // 
            // txtTotDoc
            // 
            this.txtTotDoc.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.txtTotDoc.Location = new System.Drawing.Point(151, 39);
            this.txtTotDoc.MaxLength = 15;
            this.txtTotDoc.Name = "txtTotDoc";
            this.txtTotDoc.ReadOnly = true;
            this.txtTotDoc.Size = new System.Drawing.Size(73, 22);
            this.txtTotDoc.TabIndex = 0;
            this.txtTotDoc.Text = "987.000,00";
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.label9.Location = new System.Drawing.Point(65, 42);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(80, 16);
            this.label9.Text = "Totale Doc.";
            // 
            // txtTotIva
            // 
            this.txtTotIva.Location = new System.Drawing.Point(151, 17);
            this.txtTotIva.MaxLength = 15;
            this.txtTotIva.Name = "txtTotIva";
            this.txtTotIva.ReadOnly = true;
            this.txtTotIva.Size = new System.Drawing.Size(73, 21);
            this.txtTotIva.TabIndex = 2;
            this.txtTotIva.Text = "50.000,00";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(113, 19);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(36, 16);
            this.label8.Text = "Iva";
            // 
            // txtTotImp
            // 
            this.txtTotImp.Location = new System.Drawing.Point(34, 17);
            this.txtTotImp.MaxLength = 15;
            this.txtTotImp.Name = "txtTotImp";
            this.txtTotImp.ReadOnly = true;
            this.txtTotImp.Size = new System.Drawing.Size(73, 21);
            this.txtTotImp.TabIndex = 4;
            this.txtTotImp.Text = "50.000,00";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(3, 19);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(46, 16);
            this.label7.Text = "Imp";
            // 
            // tabPag
            // 
            this.tabPag.Controls.Add(this.label1);
            this.tabPag.Controls.Add(this.txtAbiCab_des);
            this.tabPag.Controls.Add(this.groupBox5);
            this.tabPag.Location = new System.Drawing.Point(0, 0);
            this.tabPag.Name = "tabPag";
            this.tabPag.Size = new System.Drawing.Size(232, 239);
            this.tabPag.Text = "Pag";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 221);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 16);
            this.label1.Text = "Banca";
            // 
            // txtAbiCab_des
            // 
            this.txtAbiCab_des.Location = new System.Drawing.Point(64, 220);
            this.txtAbiCab_des.Name = "txtAbiCab_des";
            this.txtAbiCab_des.ReadOnly = true;
            this.txtAbiCab_des.Size = new System.Drawing.Size(156, 21);
            this.txtAbiCab_des.TabIndex = 1;
            this.txtAbiCab_des.Text = "Banca Esempio di Prova";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label31);
            this.groupBox5.Controls.Add(this.txtTotSosp);
            this.groupBox5.Controls.Add(this.cmdSaldaSospesi);
            this.groupBox5.Controls.Add(this.label29);
            this.groupBox5.Controls.Add(this.txtTotDdtSosp);
            this.groupBox5.Controls.Add(this.txtImpPagSosp);
            this.groupBox5.Controls.Add(this.label30);
            this.groupBox5.Controls.Add(this.cmdSaldaDoc);
            this.groupBox5.Controls.Add(this.label24);
            this.groupBox5.Controls.Add(this.lnkImpPagIns);
            this.groupBox5.Controls.Add(this.lnkImpPagFat);
            this.groupBox5.Controls.Add(this.label27);
            this.groupBox5.Controls.Add(this.txtTotPag);
            this.groupBox5.Controls.Add(this.txtImpPagIns);
            this.groupBox5.Controls.Add(this.txtImpPagFat);
            this.groupBox5.Controls.Add(this.txtTotIns);
            this.groupBox5.Controls.Add(this.label26);
            this.groupBox5.Controls.Add(this.txtTotFat);
            this.groupBox5.Controls.Add(this.txtTotDocDaPag);
            this.groupBox5.Controls.Add(this.label25);
            this.groupBox5.Controls.Add(this.txtImpPag);
            this.groupBox5.Controls.Add(this.label23);
            this.groupBox5.Location = new System.Drawing.Point(0, 0);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(240, 218);
            this.groupBox5.TabIndex = 2;
            // 
            // label31
            // 
            this.label31.Location = new System.Drawing.Point(16, 178);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(96, 16);
            this.label31.Text = "Tot sospesi";
            // 
            // txtTotSosp
            // 
            this.txtTotSosp.Location = new System.Drawing.Point(16, 194);
            this.txtTotSosp.Name = "txtTotSosp";
            this.txtTotSosp.ReadOnly = true;
            this.txtTotSosp.Size = new System.Drawing.Size(80, 21);
            this.txtTotSosp.TabIndex = 26;
            this.txtTotSosp.Text = "500.000,00";
            // 
            // cmdSaldaSospesi
            // 
            this.cmdSaldaSospesi.Location = new System.Drawing.Point(110, 66);
            this.cmdSaldaSospesi.Name = "cmdSaldaSospesi";
            this.cmdSaldaSospesi.Size = new System.Drawing.Size(16, 21);
            this.cmdSaldaSospesi.TabIndex = 17;
            this.cmdSaldaSospesi.Text = "S";
            this.cmdSaldaSospesi.Click += new System.EventHandler(this.cmdSaldaSospesi_Click);
            // 
            // label29
            // 
            this.label29.Location = new System.Drawing.Point(128, 48);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(105, 16);
            this.label29.Text = "Incassato sospeso";
            // 
            // txtTotDdtSosp
            // 
            this.txtTotDdtSosp.Location = new System.Drawing.Point(16, 66);
            this.txtTotDdtSosp.Name = "txtTotDdtSosp";
            this.txtTotDdtSosp.ReadOnly = true;
            this.txtTotDdtSosp.Size = new System.Drawing.Size(80, 21);
            this.txtTotDdtSosp.TabIndex = 18;
            this.txtTotDdtSosp.Text = "0,00";
            // 
            // txtImpPagSosp
            // 
            this.txtImpPagSosp.Location = new System.Drawing.Point(128, 66);
            this.txtImpPagSosp.MaxLength = 15;
            this.txtImpPagSosp.Name = "txtImpPagSosp";
            this.txtImpPagSosp.Size = new System.Drawing.Size(80, 21);
            this.txtImpPagSosp.TabIndex = 19;
            this.txtImpPagSosp.Text = "0,00";
            this.txtImpPagSosp.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtImpPagSosp.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // label30
            // 
            this.label30.Location = new System.Drawing.Point(16, 48);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(80, 16);
            this.label30.Text = "Tot DDT sospesi";
            // 
            // cmdSaldaDoc
            // 
            this.cmdSaldaDoc.Location = new System.Drawing.Point(110, 24);
            this.cmdSaldaDoc.Name = "cmdSaldaDoc";
            this.cmdSaldaDoc.Size = new System.Drawing.Size(16, 21);
            this.cmdSaldaDoc.TabIndex = 0;
            this.cmdSaldaDoc.Text = "S";
            this.cmdSaldaDoc.Click += new System.EventHandler(this.cmdSaldaDoc_Click);
            // 
            // label24
            // 
            this.label24.Location = new System.Drawing.Point(128, 6);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(92, 16);
            this.label24.Text = "Incassato doc";
            // 
            // lnkImpPagIns
            // 
            this.lnkImpPagIns.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkImpPagIns.Location = new System.Drawing.Point(128, 133);
            this.lnkImpPagIns.Name = "lnkImpPagIns";
            this.lnkImpPagIns.Size = new System.Drawing.Size(85, 16);
            this.lnkImpPagIns.TabIndex = 2;
            this.lnkImpPagIns.Text = "Incasso ins.";
            this.lnkImpPagIns.Click += new System.EventHandler(this.lnkImpPag_Click);
            // 
            // lnkImpPagFat
            // 
            this.lnkImpPagFat.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkImpPagFat.Location = new System.Drawing.Point(128, 88);
            this.lnkImpPagFat.Name = "lnkImpPagFat";
            this.lnkImpPagFat.Size = new System.Drawing.Size(85, 16);
            this.lnkImpPagFat.TabIndex = 3;
            this.lnkImpPagFat.Text = "Incasso fatt.";
            this.lnkImpPagFat.Click += new System.EventHandler(this.lnkImpPag_Click);
            // 
            // label27
            // 
            this.label27.Location = new System.Drawing.Point(128, 177);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(96, 16);
            this.label27.Text = "Tot incassato";
            // 
            // txtTotPag
            // 
            this.txtTotPag.Location = new System.Drawing.Point(128, 194);
            this.txtTotPag.Name = "txtTotPag";
            this.txtTotPag.ReadOnly = true;
            this.txtTotPag.Size = new System.Drawing.Size(80, 21);
            this.txtTotPag.TabIndex = 5;
            this.txtTotPag.Text = "500.000,00";
            // 
            // txtImpPagIns
            // 
            this.txtImpPagIns.Location = new System.Drawing.Point(128, 152);
            this.txtImpPagIns.MaxLength = 15;
            this.txtImpPagIns.Name = "txtImpPagIns";
            this.txtImpPagIns.ReadOnly = true;
            this.txtImpPagIns.Size = new System.Drawing.Size(80, 21);
            this.txtImpPagIns.TabIndex = 6;
            this.txtImpPagIns.Text = "500.000,00";
            // 
            // txtImpPagFat
            // 
            this.txtImpPagFat.Location = new System.Drawing.Point(128, 107);
            this.txtImpPagFat.MaxLength = 15;
            this.txtImpPagFat.Name = "txtImpPagFat";
            this.txtImpPagFat.ReadOnly = true;
            this.txtImpPagFat.Size = new System.Drawing.Size(80, 21);
            this.txtImpPagFat.TabIndex = 7;
            this.txtImpPagFat.Text = "500.000,00";
            // 
            // txtTotIns
            // 
            this.txtTotIns.Location = new System.Drawing.Point(16, 152);
            this.txtTotIns.Name = "txtTotIns";
            this.txtTotIns.ReadOnly = true;
            this.txtTotIns.Size = new System.Drawing.Size(80, 21);
            this.txtTotIns.TabIndex = 8;
            this.txtTotIns.Text = "500.000,00";
            // 
            // label26
            // 
            this.label26.Location = new System.Drawing.Point(16, 134);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(88, 16);
            this.label26.Text = "Tot insoluti";
            // 
            // txtTotFat
            // 
            this.txtTotFat.Location = new System.Drawing.Point(16, 107);
            this.txtTotFat.Name = "txtTotFat";
            this.txtTotFat.ReadOnly = true;
            this.txtTotFat.Size = new System.Drawing.Size(80, 21);
            this.txtTotFat.TabIndex = 10;
            this.txtTotFat.Text = "500.000,00";
            // 
            // txtTotDocDaPag
            // 
            this.txtTotDocDaPag.Location = new System.Drawing.Point(16, 24);
            this.txtTotDocDaPag.Name = "txtTotDocDaPag";
            this.txtTotDocDaPag.ReadOnly = true;
            this.txtTotDocDaPag.Size = new System.Drawing.Size(80, 21);
            this.txtTotDocDaPag.TabIndex = 11;
            this.txtTotDocDaPag.Text = "500.000,00";
            // 
            // label25
            // 
            this.label25.Location = new System.Drawing.Point(16, 91);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(88, 16);
            this.label25.Text = "Tot fatture";
            // 
            // txtImpPag
            // 
            this.txtImpPag.Location = new System.Drawing.Point(128, 24);
            this.txtImpPag.MaxLength = 15;
            this.txtImpPag.Name = "txtImpPag";
            this.txtImpPag.Size = new System.Drawing.Size(80, 21);
            this.txtImpPag.TabIndex = 13;
            this.txtImpPag.Text = "0,00";
            this.txtImpPag.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtImpPag.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(16, 6);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(95, 16);
            this.label23.Text = "Tot documento";
            // 
            // tabNote
            // 
            this.tabNote.Controls.Add(this.lnkNote);
            this.tabNote.Controls.Add(this.lnkFirma);
            this.tabNote.Controls.Add(this.txtTesNote);
            this.tabNote.Location = new System.Drawing.Point(0, 0);
            this.tabNote.Name = "tabNote";
            this.tabNote.Size = new System.Drawing.Size(232, 239);
            this.tabNote.Text = "Not";
            // 
            // lnkNote
            // 
            this.lnkNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkNote.Location = new System.Drawing.Point(4, 0);
            this.lnkNote.Name = "lnkNote";
            this.lnkNote.Size = new System.Drawing.Size(100, 16);
            this.lnkNote.TabIndex = 3;
            this.lnkNote.Text = "Note";
            this.lnkNote.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkFirma
            // 
            this.lnkFirma.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Underline | System.Drawing.FontStyle.Regular));
            this.lnkFirma.Location = new System.Drawing.Point(4, 216);
            this.lnkFirma.Name = "lnkFirma";
            this.lnkFirma.Size = new System.Drawing.Size(100, 16);
            this.lnkFirma.TabIndex = 0;
            this.lnkFirma.Text = "Firma";
            this.lnkFirma.Visible = false;
            this.lnkFirma.Click += new System.EventHandler(this.lnkFirma_Click);
            // 
            // txtTesNote
            // 
            this.txtTesNote.Location = new System.Drawing.Point(4, 16);
            this.txtTesNote.Multiline = true;
            this.txtTesNote.Name = "txtTesNote";
            this.txtTesNote.Size = new System.Drawing.Size(233, 157);
            this.txtTesNote.TabIndex = 2;
            this.txtTesNote.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtTes_ShowKeyboardClosed);
            this.txtTesNote.Validated += new System.EventHandler(this.txtTes_Validated);
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnSave);
            this.toolBar1.Buttons.Add(this.toolBarButton1);
            this.toolBar1.Buttons.Add(this.toolBarButton2);
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.Buttons.Add(this.toolBarButton4);
            this.toolBar1.Buttons.Add(this.btnDel);
            this.toolBar1.Buttons.Add(this.toolBarButton3);
            this.toolBar1.Buttons.Add(this.btnGrid);
            this.toolBar1.Buttons.Add(this.btnDetail);
            this.toolBar1.Buttons.Add(this.btnShrink);
            this.toolBar1.Buttons.Add(this.btnZoomPlus);
            this.toolBar1.Buttons.Add(this.btnZoomMin);
            this.toolBar1.Buttons.Add(this.btnSetting);
            this.toolBar1.Name = "toolBar1";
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
            // toolBarButton4
            // 
            this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // inputBox2
            // 
            this.inputBox2.Location = new System.Drawing.Point(4, 54);
            this.inputBox2.MaxLength = 8;
            this.inputBox2.Name = "inputBox2";
            this.inputBox2.Size = new System.Drawing.Size(67, 21);
            this.inputBox2.TabIndex = 0;
            this.inputBox2.Text = "9999999";
            // 
            // inputBox1
            // 
            this.inputBox1.Location = new System.Drawing.Point(74, 54);
            this.inputBox1.Name = "inputBox1";
            this.inputBox1.ReadOnly = true;
            this.inputBox1.Size = new System.Drawing.Size(163, 21);
            this.inputBox1.TabIndex = 0;
            this.inputBox1.Text = "Sample Trading Srl";
            // 
            // frmDoc
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolBar1);
            this.Name = "frmDoc";
            this.Text = "Documenti";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmDoc_Closing);
            this.tabControl1.ResumeLayout(false);
            this.tabTes.ResumeLayout(false);
            this.tabRig.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEx)).EndInit();
            this.pnlDetail.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.pnlCmdRow.ResumeLayout(false);
            this.tabFoot.ResumeLayout(false);
            this.groupBoxStampe.ResumeLayout(false);
            this.tabTot.ResumeLayout(false);
            this.groupBoxBudget.ResumeLayout(false);
            this.groupBoxResoMese.ResumeLayout(false);
            this.groupBoxOmaggi.ResumeLayout(false);
            this.groupBoxTotali.ResumeLayout(false);
            this.tabPag.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.tabNote.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
