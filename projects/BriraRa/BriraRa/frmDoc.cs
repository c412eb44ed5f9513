/*
 * Holds the state of a Windows Forms document form derived from FormStack. Its fields cover a tab
 * control with pages tabTes, tabRig, tabFoot, tabTot, tabNote and tabPag, a toolbar, code input
 * boxes paired with _des boxes and link labels, row-entry controls and totals boxes. It also keeps
 * the current Documenti and RigaDoc objects and fixed sizes for a grid and a detail panel, each
 * paired with a PanelStates field. The only code that runs here is field initialization, which
 * happens each time an instance is built, before the empty constructor body.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BriraRa
{
	public partial class frmDoc : FormStack
	{
		/// <summary>
		/// Because this is a const, its value "DocRig" is fixed at compile time and copied into
		/// each place in this class that uses it.
		/// </summary>
		private const string MAPP_NAME = "DocRig";
		/// <summary>
		/// Neither flag has an initializer, so both start false on every new instance.
		/// </summary>
		private bool showQtaKeyboard;
		private bool inValidateRig;
		private TabControl tabControl1;
		private Label label5;
		private Label label4;
		private Label label3;
		private ToolBar toolBar1;
		private ToolBarButton btnSave;
		private ToolBarButton btnCanc;
		private ToolBarButton toolBarButton3;
		private ToolBarButton btnGrid;
		private TabPage tabTes;
		private TabPage tabRig;
		private TabPage tabFoot;
		private TabPage tabTot;
		private TabPage tabNote;
		/// <summary>
		/// Inside namespace BriraRa, controls.DateTimePicker refers to
		/// BriraRa.controls.DateTimePicker, not System.Windows.Forms.DateTimePicker.
		/// </summary>
		private controls.DateTimePicker dtpData;
		private controls.InputBox txtCodDest_des;
		private controls.InputBox txtAnaCod_des;
		private controls.InputBox txtCodDest;
		private controls.InputBox txtAnaCod;
		private controls.InputBox txtNr;
		private controls.InputBox txtSerie;
		private controls.InputBox txtAnno;
		private controls.InputBox txtTipo;
		private controls.InputBox txtCodAge_des;
		private controls.InputBox txtCodList;
		private controls.InputBox txtCodAge;
		private controls.InputBox txtTesSco1;
		private controls.InputBox txtTesScoComm;
		private controls.InputBox txtCodPorto_des;
		private controls.InputBox txtCodPorto;
		private controls.InputBox txtCodVett_des;
		private controls.InputBox txtCodVett;
		private ComboBox cmbCodSped;
		private controls.InputBox txtCodCauTra_des;
		private controls.InputBox txtCodCauTra;
		private controls.InputBox txtCodPag_des;
		private controls.InputBox txtCodPag;
		private controls.InputBox txtTesNote;
		private ToolBarButton btnDel;
		private LinkLabel lnkCodList;
		private LinkLabel lnkCodDest;
		private LinkLabel lnkAnaCod;
		private LinkLabel lnkCodAge;
		private LinkLabel lnkCodPorto;
		private LinkLabel lnkCodVett;
		private LinkLabel lnkCodCauTra;
		private LinkLabel lnkCodPag;
		private ToolBarButton btnShrink;
		private ToolBarButton btnZoomPlus;
		private ToolBarButton btnZoomMin;
		private ToolBarButton btnSetting;
		private PictureBox btnNewRow;
		private PictureBox btnDelRow;
		private PictureBox btnSaveRow;
		private Label lblRiga;
		private Panel pnlCmdRow;
		private LinkLabel lnkCodBudget;
		private controls.InputBox txtCodBudget;
		private controls.GroupBox groupBoxStampe;
		private controls.GroupBox groupBoxTotali;
		private controls.InputBox txtTotDoc;
		private Label label9;
		private controls.InputBox txtTotIva;
		private Label label8;
		private controls.InputBox txtTotImp;
		private Label label7;
		private controls.GroupBox groupBoxOmaggi;
		private controls.InputBox txtTotOmag;
		private Label label12;
		private controls.InputBox txtImpOmag;
		private Label label11;
		private controls.InputBox txtBudget;
		private Label label14;
		private controls.InputBox txtResiduo;
		private Label label15;
		private CheckBox chkFlgInvioEmail;
		private CheckBox chkFlgInvioFax;
		private ToolBarButton toolBarButton1;
		private ToolBarButton toolBarButton2;
		private Label label16;
		private LinkLabel lnkSconti;
		private LinkLabel lnkPrezzo;
		private PictureBox btnZoomArtCat;
		private PictureBox btnZoomArtFreq;
		private PictureBox btnZoomArt;
		private controls.InputBox txtRigSco3;
		private controls.InputBox txtRigSco2;
		private controls.InputBox txtRigSco1;
		private controls.InputBox txtPrz;
		private controls.InputBox txtQta;
		private controls.InputBox txtDesArt;
		private controls.InputBox txtCodArt;
		private Label label13;
		private ComboBox cmbTipoOmag;
		private controls.DateTimePicker dtpDataCons;
		private controls.InputBox txtImp;
		/// <summary>
		/// No initializer, so doc is null until something assigns it. The same holds for riga
		/// below.
		/// </summary>
		private Documenti doc;
		/// <summary>
		/// System.Windows.Forms.Label is the same type as the bare Label used elsewhere, because of
		/// the using directive at the top.
		/// </summary>
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label6;
		private ToolBarButton btnDetail;
		private RigaDoc riga;
		private controls.InputBox txtQtaMag;

		private ComboBox cmbCaus;
		private Label label10;
		private controls.GroupBox groupBox4;
		private controls.InputBox txtCodCauContr;
		private controls.InputBox txtCodMagContr;
		private controls.InputBox txtCodMag;
		private controls.InputBox txtCodCau;
		private ComboBox cmbCodUm;
		private Label lblUmMag;
		private LinkLabel lnkCodCaus;
		private LinkLabel lnkCodMag;
		private LinkLabel lnkCodMagContr;
		private LinkLabel lnkCodCausContr;
		private System.Windows.Forms.PictureBox buttonRowClicked;
		private controls.InputBox txtCodIva;
		private controls.InputBox txtRigSco5;
		private controls.InputBox txtRigSco4;
		private System.Windows.Forms.Label label19;
		private controls.InputBox txtTesSco2;
		private System.Windows.Forms.Label lblDesDoc;
		private System.Windows.Forms.CheckBox chkNoFat;
		private controls.InputBox txtTarga;
		private System.Windows.Forms.LinkLabel lnkFirma;
		private System.Windows.Forms.Button cmdLotti;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.TabPage tabPag;
		private controls.GroupBox groupBox5;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.Label label27;
		/// <summary>
		/// BriraRa.controls.InputBox is the same type as the shorter controls.InputBox used above,
		/// because the short form resolves within namespace BriraRa.
		/// </summary>
		private BriraRa.controls.InputBox txtTotPag;
		private BriraRa.controls.InputBox txtImpPagIns;
		private BriraRa.controls.InputBox txtImpPagFat;
		private BriraRa.controls.InputBox txtTotIns;
		private BriraRa.controls.InputBox txtTotFat;
		private BriraRa.controls.InputBox txtTotDocDaPag;
		private System.Windows.Forms.CheckBox chkFlgInvioStampa;
		private System.Windows.Forms.LinkLabel lnkGiroVisita;
		private System.Windows.Forms.Label label24;
		private BriraRa.controls.InputBox txtImpPag;
		private System.Windows.Forms.LinkLabel lnkImpPagIns;
		private System.Windows.Forms.LinkLabel lnkImpPagFat;
		/// <summary>
		/// Both grid rectangles share X = 3 and width = 234. GRID_MAX spans Y 25 to 242 (25 + 217),
		/// while GRID_MIN spans Y 160 to 243 (160 + 83). Their lower edges therefore differ by only
		/// one pixel.
		/// </summary>
		readonly System.Drawing.Rectangle GRID_MAX = new System.Drawing.Rectangle(3, 25, 234, 217);
		readonly System.Drawing.Rectangle GRID_MIN = new System.Drawing.Rectangle(3, 160, 234, 83);
		/// <summary>
		/// DETAIL_MAX exceeds DETAIL_MIN by 88 (225 − 137). These are readonly instance fields, so
		/// each form instance gets its own copy, set during construction.
		/// </summary>
		readonly int DETAIL_MAX = 225;
		readonly int DETAIL_MIN = 137;
		private Label labelTesDataCons;
		private controls.DateTimePicker dtpDataConsTes;
		private controls.DataGrid dataGridEx;
		private CheckBox chkTastiera;
		private Button buttonNota;
		private Button cmdSaldaDoc;
		private LinkLabel lnkQta;
		private LinkLabel lnkAnaCodCes;
		private controls.InputBox txtAnaCodCes;
		private Button buttonStorico;
		private Button btnZoomRiord;
		private controls.GroupBox groupBoxBudget;
		private controls.GroupBox groupBoxResoMese;
		private controls.InputBox txtResoUsato;
		private controls.InputBox txtResoDoc;
		private controls.InputBox txtResoMaxAmm;
		private Label label20;
		private Label label18;
		private Label label17;
		private controls.InputBox txtTotColli;
		private Label label71;
		private Label label1;
		private controls.InputBox txtAbiCab_des;
		private LinkLabel lnkCodDocPro;
		private controls.InputBox txtDesCodDocPro;
		private controls.InputBox txtCodDocPro;
		private controls.InputBox inputBox2;
		private controls.InputBox inputBox1;
		private PictureBox btnZoomArtRiass;
		private controls.InputBox txtScoPag;
		private Button cmdSaldaSospesi;
		private Label label29;
		private controls.InputBox txtTotDdtSosp;
		private controls.InputBox txtImpPagSosp;
		private Label label30;
		private Label label31;
		private controls.InputBox txtTotSosp;
		private LinkLabel lnkIva;
		private LinkLabel lnkNote;
		private ToolBarButton toolBarButton4;
		private Panel pnlDetail;
		/// <summary>
		/// With no initializer, each state field holds the default value of PanelStates until it is
		/// assigned.
		/// </summary>
		PanelStates DetailState;
		PanelStates GridState;
		private Label labelCodGCons;
		private CheckBox chkInvEmAge;
		/// <summary>
		/// Starts true on every instance, because its initializer runs before the constructor body.
		/// </summary>
		bool barcodeAutoRowSave = true;

		/// <summary>
		/// OneData.Data is read once per form instance, during field initialization and before the
		/// constructor body runs.
		/// </summary>
		private OneData data = OneData.Data;

		/// <summary>
		/// The body is empty, but the field initializers above still run first. After this
		/// constructor alone, the control fields stay null, because nothing here creates them.
		/// </summary>
		public frmDoc()
		{
		}
	}
}
