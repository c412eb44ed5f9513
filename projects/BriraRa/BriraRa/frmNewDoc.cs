/*
 * Lets the user choose the key of a new document (type, year, series and number) and returns it in
 * ReturnKey when the dialog closes with OK. The quick-choice tab holds a panel of image buttons,
 * one for each document type the agent may use, and a button fills the key and confirms at once.
 * The Tipi tab holds the four fields with lookup links. InitUI and the handlers read data and
 * nume, which only LoadDataThread assigns. When type, year or series change, GetMaxNr proposes the
 * next number and leaves its counter in nume, which the OK path then passes to
 * Documenti.ValidateKey.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
    public class frmNewDoc : FormStack
    {
        private TabControl tabMain;
        private ToolBar toolBar1;
        private ToolBarButton btnOk;
        private ToolBarButton btnCanc;
        private System.Windows.Forms.TabPage tabRapid;
        private System.Windows.Forms.TabPage tabTipi;
        private BriraRa.controls.GroupBox groupBox1;
        private LinkLabel lnkNr;
        private LinkLabel lnkSerie;
        private LinkLabel lnkAnno;
        private LinkLabel lnkTipo;
        private BriraRa.controls.InputBox txtTipo;
        private BriraRa.controls.InputBox txtNr;
        private BriraRa.controls.InputBox txtSerie;
        private BriraRa.controls.InputBox txtAnno;
        private Label lblNumInesis;

        /// <summary>
        /// Filled from the fields when OK is pressed and before validation runs. It therefore keeps
        /// the last attempted key even when validation fails and the dialog stays open.
        /// </summary>
        public Documenti.KeyDoc ReturnKey;
        #region General
        private OneData data;
        /// <summary>
        /// Counter record last read by GetMaxNr; its Nr and Data are handed to ValidateKey on OK.
        /// </summary>
        private TbNume nume;

        /// <summary>
        /// Slots for the quick-choice buttons; their count caps how many types get a button.
        /// </summary>
        ArrayList tasti;

        /// <summary>
        /// Images and position of one quick-choice button slot.
        /// </summary>
        private class Tasto
        {
            public int PosX;
            public int PosY;
            public string ImgUp;
            public string ImgDown;
            public Tasto(string imgUp, string imgDn, int posX, int posY)
            {
                PosX = posX; PosY = posY; ImgUp = imgUp; ImgDown = imgDn;
            }
        }

        public frmNewDoc()
        {
            // Eight slots: three columns at x 20, 100 and 180 on rows y 15 and y 85, plus two more
            // on row y 150.
            tasti = new ArrayList();
            Tasto tst;
            tst = new Tasto("folder_orangeup.bmp", "folder_orangedn.bmp", 20, 15);
            tasti.Add(tst);
            tst = new Tasto("folder_cyanup.bmp", "folder_cyandn.bmp", 100, 15);
            tasti.Add(tst);
            tst = new Tasto("folder_greenup.bmp", "folder_greendn.bmp", 180, 15);
            tasti.Add(tst);
            tst = new Tasto("folder_yellowup.bmp", "folder_yellowdn.bmp", 20, 85);
            tasti.Add(tst);
            tst = new Tasto("folder_blueup.bmp", "folder_bluedn.bmp", 100, 85);
            tasti.Add(tst);
            tst = new Tasto("folder_redup.bmp", "folder_reddn.bmp", 180, 85);
            tasti.Add(tst);
            tst = new Tasto("folder_violetup.bmp", "folder_violetdn.bmp", 20, 150);
            tasti.Add(tst);
            tst = new Tasto("folder_greyup.bmp", "folder_greydn.bmp", 100, 150);
            tasti.Add(tst);

        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabRapid = new System.Windows.Forms.TabPage();
            this.tabTipi = new System.Windows.Forms.TabPage();
            this.groupBox1 = new BriraRa.controls.GroupBox();
            this.lblNumInesis = new System.Windows.Forms.Label();
            this.lnkNr = new System.Windows.Forms.LinkLabel();
            this.lnkSerie = new System.Windows.Forms.LinkLabel();
            this.lnkAnno = new System.Windows.Forms.LinkLabel();
            this.lnkTipo = new System.Windows.Forms.LinkLabel();
            this.txtTipo = new BriraRa.controls.InputBox();
            this.txtNr = new BriraRa.controls.InputBox();
            this.txtSerie = new BriraRa.controls.InputBox();
            this.txtAnno = new BriraRa.controls.InputBox();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnOk = new System.Windows.Forms.ToolBarButton();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tabRapid);
            this.tabMain.Controls.Add(this.tabTipi);
            this.tabMain.Location = new System.Drawing.Point(0, 0);
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(240, 268);
            this.tabMain.SelectedIndexChanged += new System.EventHandler(this.tabMain_SelectedIndexChanged);
            // 
            // tabRapid
            // 
            this.tabRapid.Location = new System.Drawing.Point(0, 0);
            this.tabRapid.Size = new System.Drawing.Size(240, 245);
            this.tabRapid.Text = "Scelta rapida";
            // 
            // tabTipi
            // 
            this.tabTipi.Controls.Add(this.groupBox1);
            this.tabTipi.Location = new System.Drawing.Point(0, 0);
            this.tabTipi.Size = new System.Drawing.Size(232, 242);
            this.tabTipi.Text = "Tipi";
            // 
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.lblNumInesis);
            this.groupBox1.Controls.Add(this.lnkNr);
            this.groupBox1.Controls.Add(this.lnkSerie);
            this.groupBox1.Controls.Add(this.lnkAnno);
            this.groupBox1.Controls.Add(this.lnkTipo);
            this.groupBox1.Controls.Add(this.txtTipo);
            this.groupBox1.Controls.Add(this.txtNr);
            this.groupBox1.Controls.Add(this.txtSerie);
            this.groupBox1.Controls.Add(this.txtAnno);
            this.groupBox1.Location = new System.Drawing.Point(32, 26);
            this.groupBox1.Size = new System.Drawing.Size(176, 153);
            this.groupBox1.Text = "Estremi documento";
            // 
            // lblNumInesis
            //
            this.lblNumInesis.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.lblNumInesis.ForeColor = System.Drawing.Color.Red;
            this.lblNumInesis.Location = new System.Drawing.Point(150, 117);
            this.lblNumInesis.Size = new System.Drawing.Size(23, 23);
            this.lblNumInesis.Text = "*";
            this.lblNumInesis.Visible = false;
            // 
            // lnkNr
            // 
            this.lnkNr.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkNr.Location = new System.Drawing.Point(16, 120);
            this.lnkNr.Size = new System.Drawing.Size(56, 16);
            this.lnkNr.Text = "Numero";
            this.lnkNr.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkSerie
            // 
            this.lnkSerie.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkSerie.Location = new System.Drawing.Point(16, 89);
            this.lnkSerie.Size = new System.Drawing.Size(56, 16);
            this.lnkSerie.Text = "Serie";
            this.lnkSerie.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkAnno
            // 
            this.lnkAnno.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkAnno.Location = new System.Drawing.Point(16, 58);
            this.lnkAnno.Size = new System.Drawing.Size(56, 16);
            this.lnkAnno.Text = "Anno";
            this.lnkAnno.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // lnkTipo
            // 
            this.lnkTipo.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkTipo.Location = new System.Drawing.Point(16, 27);
            this.lnkTipo.Size = new System.Drawing.Size(56, 16);
            this.lnkTipo.Text = "Tipo";
            this.lnkTipo.Click += new System.EventHandler(this.lnkZoom_Click);
            // 
            // txtTipo
            // 
            this.txtTipo.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtTipo.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtTipo.Location = new System.Drawing.Point(96, 24);
            this.txtTipo.MaxLength = 4;
            this.txtTipo.Size = new System.Drawing.Size(48, 23);
            this.txtTipo.Text = "OV";
            this.txtTipo.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtField_ShowKeyboardClosed);
            this.txtTipo.Validated += new EventHandler(this.txtField_Validated);
            // 
            // txtNr
            // 
            this.txtNr.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtNr.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtNr.Location = new System.Drawing.Point(96, 117);
            this.txtNr.MaxLength = 8;
            this.txtNr.Size = new System.Drawing.Size(48, 23);
            this.txtNr.Text = "999999";
            this.txtNr.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtField_ShowKeyboardClosed);
            this.txtNr.Validated += new EventHandler(this.txtField_Validated);
            // 
            // txtSerie
            // 
            this.txtSerie.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtSerie.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtSerie.Location = new System.Drawing.Point(96, 86);
            this.txtSerie.MaxLength = 2;
            this.txtSerie.Size = new System.Drawing.Size(48, 23);
            this.txtSerie.Text = "AA";
            this.txtSerie.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtField_ShowKeyboardClosed);
            this.txtSerie.Validated += new EventHandler(this.txtField_Validated);
            // 
            // txtAnno
            // 
            this.txtAnno.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtAnno.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAnno.Location = new System.Drawing.Point(96, 55);
            this.txtAnno.MaxLength = 4;
            this.txtAnno.Size = new System.Drawing.Size(48, 23);
            this.txtAnno.Text = "2005";
            this.txtAnno.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtField_ShowKeyboardClosed);
            this.txtAnno.Validated += new EventHandler(this.txtField_Validated);
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnOk);
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // frmNewDoc
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.toolBar1);
            this.Text = "Nuovo documento";
        }
        #endregion
        #region MEBControlBase Interface

        /// <summary>
        /// Exposes toolBar1 to the base form as its standard toolbar.
        /// </summary>
        protected override ToolBar StandardToolBar
        {
            get { return toolBar1; }
        }

        public override void InitUI()
        {
            InitializeComponent();

            // Leaves 32 pixels free above the tabs when the big toolbar is in use.
            if (Shared.UseBigToolBar)
            {
                tabMain.Top += 32;
                tabMain.Height -= 32;
            }

            #region ControlTuning

            base.InitUI();
            this.txtTipo.ShowKeyboard = Shared.ShowKeyboardAlpha;
            this.txtAnno.ShowKeyboard = Shared.ShowKeyboardNumeric;
            this.txtSerie.ShowKeyboard = Shared.ShowKeyboardAlpha;
            this.txtNr.ShowKeyboard = Shared.ShowKeyboardNumeric;
            this.txtAnno.Numeric = true;
            this.txtNr.Numeric = true;

            this.btnOk.ImageIndex = Shared.ToolBarButton.Apply;
            this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
            // The panel draws 48 by 48 buttons on the quick-choice tab.
            pnl = new MenuPanel(tabRapid, 48, 48, new string[0]);
            pnl.Click -= new MenuPanel.ClickEventHandler(this.pnl_Click);
            pnl.Click += new MenuPanel.ClickEventHandler(this.pnl_Click);
            int i = 0;
            // i counts only the buttons actually placed, so types without privilege leave no gap,
            // and slot i gets button number i + 1. With nine privileged types, the ninth shows the
            // message and the loop stops, so that type can be reached only from the Tipi tab.
            foreach (Shared.ComboBoxClass dg in TbDocTipo.GetListDoc(data))
            {
                if (Shared.Agenti.HasPrivDocTipo(dg.Cod))
                {
                    if (i < tasti.Count)
                    {
                        Tasto t = (Tasto)tasti[i];
                        pnl.AddButton(dg.Cod, i + 1, dg.Des, t.ImgUp, t.ImgDown, t.PosX, t.PosY, 0, 0);
                        i++;
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("I tasti shortcut eccedono le " + tasti.Count.ToString() + " posizioni", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        break;
                    }
                }
            }

            pnl.Show();

            #endregion
        }

        /// <summary>
        /// Sets only data and nume, which InitUI and every handler read.
        /// </summary>
        public override void LoadDataThread()
        {
            this.data = OneData.Data;
            this.nume = new TbNume(data);
        }

        public override void Populate()
        {
            WaitCursor.Show(true);
            // Index 0 is the quick-choice tab, which is added first. OK stays disabled there
            // because a panel button confirms on its own.
            this.tabMain.SelectedIndex = 0;
            this.toolBar1.Buttons[0].Enabled = false;
            // Only the year is preset; type, series and number are filled as the user picks them.
            this.txtAnno.Text = DateTime.Now.Year.ToString();
            WaitCursor.Show(false);
        }
        #endregion

        #region Private Member
        /// <summary>
        /// The counter code comes from the document type, and year and series complete the counter
        /// key. If that counter row exists, the proposal is its Nr + 1, so 41 gives 42. Otherwise
        /// the red asterisk is shown, and the proposal is one past the highest number already
        /// stored for that type, year and series. Errors are reported and give 0.
        /// </summary>
        private int GetMaxNr(string tipo, short anno, string serie)
        {
            try
            {
                // Prendo il contatore dall'anagrafica del documento (determinata solo dal tipo)
                // Se non esiste prendo il massimo +1 dalla tabella dei documenti.
                TbDocTipo doc = new TbDocTipo(data);
                doc.Leggi(tipo);
                nume.Cod = doc.CodNume;
                nume.Anno = anno;
                nume.Serie = serie;
                if (!nume.Leggi())
                {
                    // The asterisk shows that no counter row exists for this key.
                    lblNumInesis.Visible = true;
                    return Documenti.GetMaxNr(data, tipo, anno, serie) + 1;
                }

                lblNumInesis.Visible = false;
                return nume.Nr + 1;
            }
            catch (Exception err)
            {
                Shared.HandleError(this, err);
            }
            return 0;
        }
        #endregion

        #region Form Events

        private void txtField_Validated(object sender, EventArgs e)
        {
            Validate(sender);
        }

        /// <summary>
        /// Closing the keyboard with Cancel changes nothing.
        /// </summary>
        private void txtField_ShowKeyboardClosed(object sender, bool CancelPressed)
        {
            if (!CancelPressed)
            {
                Validate(sender);
            }
        }

        /// <summary>
        /// A new type proposes its series and then a number, while a new year or series recomputes
        /// only the number. Editing the number itself triggers nothing, so a typed number is kept.
        /// </summary>
        private void Validate(object obj)
        {
            if (obj.Equals(this.txtTipo))
            {
                this.txtSerie.Text = Documenti.PropSerie(data, this.txtTipo.Text);
                this.txtNr.Text = GetMaxNr(this.txtTipo.Text, Conversions.ToShort(this.txtAnno.Text), this.txtSerie.Text).ToString();
                return;
            }
            else if (!obj.Equals(this.txtNr))
            {
                this.txtNr.Text = GetMaxNr(this.txtTipo.Text, Conversions.ToShort(this.txtAnno.Text), this.txtSerie.Text).ToString();
            }
        }

        #endregion

        #region Controls Events

        /// <summary>
        /// Each link opens a lookup narrowed by the fields above it: type alone for year, type and
        /// year for series, and all three for number. Only the type branch goes through GetMaxNr.
        /// The other branches fill the fields from the chosen counter key with Nr + 1 and leave
        /// nume and the asterisk as they were.
        /// </summary>
        private void lnkZoom_Click(object sender, EventArgs e)
        {
            string value;
            Documenti.KeyDoc key;
            if (sender.Equals(this.lnkTipo))
            {
                value = TbDocTipo.Zoom();
                if (value != string.Empty)
                {
                    this.txtTipo.Text = value;
                    this.txtSerie.Text = Documenti.PropSerie(data, this.txtTipo.Text);
                    this.txtNr.Text = this.GetMaxNr(this.txtTipo.Text, Conversions.ToShort(this.txtAnno.Text), this.txtSerie.Text).ToString();
                    return;
                }
            }
            else if (sender.Equals(this.lnkAnno))
            {
                key = TbNume.Zoom(this.txtTipo.Text);
                if (key != null)
                {
                    this.txtAnno.Text = key.Anno.ToString();
                    this.txtSerie.Text = key.Serie;
                    this.txtNr.Text = (key.Nr + 1).ToString();
                    return;
                }
            }
            else if (sender.Equals(this.lnkSerie))
            {
                key = TbNume.Zoom(this.txtTipo.Text, Conversions.ToShort(this.txtAnno.Text));
                if (key != null)
                {
                    this.txtSerie.Text = key.Serie;
                    this.txtNr.Text = (key.Nr + 1).ToString();
                    return;
                }
            }
            else if (sender.Equals(this.lnkNr))
            {
                key = TbNume.Zoom(this.txtTipo.Text, Conversions.ToShort(this.txtAnno.Text), this.txtSerie.Text);
                if (key != null)
                {
                    this.txtNr.Text = (key.Nr + 1).ToString();
                }
            }
        }
        #endregion

        #region Toolbar
        /// <summary>
        /// Index 0 is OK and index 1 is Cancel, following the order in which the buttons are added
        /// to toolBar1.
        /// </summary>
        private void ToolbarManager(int idx)
        {
            switch (idx)
            {
                case 0:
                    // The privilege check runs on whatever type is in the field, because the Tipi
                    // tab accepts any typed code.
                    if (!Shared.Agenti.HasPrivDocTipo(this.txtTipo.Text))
                    {
                        System.Windows.Forms.MessageBox.Show("Impossibile aprire il documento.\r\n\r\nPrivilegi insufficienti", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        return;
                    }
                    this.ReturnKey = new Documenti.KeyDoc();
                    this.ReturnKey.Az = Shared.AZIENDA;
                    this.ReturnKey.Tipo = this.txtTipo.Text;
                    this.ReturnKey.Anno = Conversions.ToShort(this.txtAnno.Text);
                    this.ReturnKey.Serie = this.txtSerie.Text;
                    this.ReturnKey.Nr = Conversions.ToInt(this.txtNr.Text);
                    // The dialog closes only when validation passes; otherwise it stays open with
                    // ReturnKey already set.
                    if (Documenti.ValidateKey(data, ReturnKey, this.nume.Nr, this.nume.Data))
                    {
                        // Without caching, the toolbar image list is detached before the dialog
                        // result is set.
                        if (!this.EnableCache)
                        {
                            this.toolBar1.ImageList = null;
                        }
                        this.DialogResult = DialogResult.OK;
                    }
                    break;
                case 1:
                    if (!this.EnableCache)
                    {
                        this.toolBar1.ImageList = null;
                    }
                    this.DialogResult = DialogResult.Cancel;
                    break;
                default:
                    break;
            }
        }

        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            this.ToolbarManager(this.toolBar1.Buttons.IndexOf(e.Button));
        }
        #endregion

        string tipoScelto = string.Empty;
        MenuPanel pnl;

        private void pnl_Click(ImgButton btn)
        {
            // Fills all key fields the way the Tipi tab would, then runs the OK path at once, so
            // one tap confirms the dialog when the key validates.
            tipoScelto = btn.Key;
            this.txtTipo.Text = tipoScelto;
            this.txtSerie.Text = Documenti.PropSerie(data, this.tipoScelto);
            this.txtNr.Text = this.GetMaxNr(this.txtTipo.Text, Conversions.ToShort(this.txtAnno.Text), this.txtSerie.Text).ToString();
            ToolbarManager(0);
        }

        private void tabMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            // OK is enabled only away from the quick-choice tab.
            if (tabMain.SelectedIndex == tabMain.TabPages.IndexOf(tabRapid))
            {
                toolBar1.Buttons[0].Enabled = false;
            }
            else
            {
                toolBar1.Buttons[0].Enabled = true;
            }
        }
    }
}
