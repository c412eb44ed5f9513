/*
 * Shows a product catalog one page at a time, with a page image, a grid of that page's articles
 * and a tab for choosing the catalog. InitUI builds the controls and makes sure the image folder
 * exists. LoadDataThread takes the grid profile and the base query. Populate then opens the
 * catalog named in Shared.Agenti.PropCodCatal. UpdateUI loads a catalog's pages, and MoveToCurPage
 * shows one page; each page change first copies the grid's ticked rows into selectedValues, so
 * GetSelectedValue returns article codes with quantities gathered from every page visited.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BriraRa.controls;
using LorleTec.Core;

#endregion

namespace BriraRa
{
    public class frmCatalogo : FormStack
    {
        #region Variabili private

        private ToolBar toolBar1;
        private ToolBarButton btnOK;
        private ToolBarButton btnCanc;
        private ToolBarButton toolBarButton3;
        private ToolBarButton btnShrink;
        private ToolBarButton btnZoomPlus;
        private ToolBarButton btnZoomMin;
        private ToolBarButton toolBarButton7;
        private ToolBarButton btnSetting;
        private TabControl tabControl1;
        private TabPage tabImg;
        private TabPage tabGrid;
        private TabPage tabCataloghi;
        private Button btnPag;
        private PictureBox pctNext;
        private PictureBox pctLast;
        private PictureBox pctPrev;
        private PictureBox pctFirst;
        private InputBox txtCod;
        private InputBox txtDes;
        private BriraRa.controls.GroupBox groupBox1;
        private InputBox txtDaData;
        private InputBox txtAData;
        private Label label2;
        private Label label3;
        private PictureBox pctImg;
        private BriraRa.controls.DataGrid dataGridEx;
        private LinkLabel lnkCod;
        /// <summary>
        /// Code of the catalog on screen; UpdateUI sets it and BuilSQL filters on it.
        /// </summary>
        private string codCatalogo=string.Empty;
        /// <summary>
        /// Root of the per-catalog image folders: PathCat combined with "Catalogo".
        /// </summary>
        private string imgpath=string.Empty;
        /// <summary>
        /// Folder of the current catalog's images, imgpath plus codCatalogo; page images are looked
        /// up here by page number.
        /// </summary>
        private string catpath=string.Empty;
        /// <summary>
        /// Base query from args[1]; BuilSQL appends the catalog and page filters to it.
        /// </summary>
        private string sql=string.Empty;
        private ProfileGrid profgrid;
        /// <summary>
        /// Article code to quantity for every ticked row seen so far; it survives page changes and
        /// is replaced only by UpdateUI.
        /// </summary>
        private Hashtable selectedValues;
        /// <summary>
        /// Page numbers (boxed ints) of the catalog, not indexes; with pages = [1, 2, 5], curpag 2
        /// means page 5.
        /// </summary>
        private ArrayList pages;
        private Image imgnotfound;
        /// <summary>
        /// Last valid index into pages, Count - 1, so -1 for a catalog with no pages.
        /// </summary>
        private int maxpag;
        private int curpag;
        private LocalStorage localstorage;

        #endregion

        /// <summary>
        /// Controls are not built here; InitUI calls InitializeComponent.
        /// </summary>
        public frmCatalogo()
        {

        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of the toolbar buttons fixes the indexes ToolbarManager switches on, with
        /// separators at 2 and 6.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnOK = new System.Windows.Forms.ToolBarButton();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.btnShrink = new System.Windows.Forms.ToolBarButton();
            this.btnZoomPlus = new System.Windows.Forms.ToolBarButton();
            this.btnZoomMin = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton7 = new System.Windows.Forms.ToolBarButton();
            this.btnSetting = new System.Windows.Forms.ToolBarButton();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabImg = new System.Windows.Forms.TabPage();
            this.pctImg = new System.Windows.Forms.PictureBox();
            this.tabGrid = new System.Windows.Forms.TabPage();
            this.dataGridEx = new BriraRa.controls.DataGrid();
            this.tabCataloghi = new System.Windows.Forms.TabPage();
            this.lnkCod = new System.Windows.Forms.LinkLabel();
            this.groupBox1 = new BriraRa.controls.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtAData = new BriraRa.controls.InputBox();
            this.txtDaData = new BriraRa.controls.InputBox();
            this.txtDes = new BriraRa.controls.InputBox();
            this.txtCod = new BriraRa.controls.InputBox();
            this.btnPag = new System.Windows.Forms.Button();
            this.pctNext = new System.Windows.Forms.PictureBox();
            this.pctLast = new System.Windows.Forms.PictureBox();
            this.pctPrev = new System.Windows.Forms.PictureBox();
            this.pctFirst = new System.Windows.Forms.PictureBox();
            this.tabControl1.SuspendLayout();
            this.tabImg.SuspendLayout();
            this.tabGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEx)).BeginInit();
            this.tabCataloghi.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnOK);
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.Buttons.Add(this.toolBarButton3);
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
            // toolBarButton7
            // 
            this.toolBarButton7.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabImg);
            this.tabControl1.Controls.Add(this.tabGrid);
            this.tabControl1.Controls.Add(this.tabCataloghi);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 234);
            this.tabControl1.TabIndex = 5;
            // 
            // tabImg
            // 
            this.tabImg.Controls.Add(this.pctImg);
            this.tabImg.Location = new System.Drawing.Point(0, 0);
            this.tabImg.Name = "tabImg";
            this.tabImg.Size = new System.Drawing.Size(240, 211);
            this.tabImg.Text = "Immagine";
            // 
            // pctImg
            // 
            this.pctImg.Location = new System.Drawing.Point(0, 0);
            this.pctImg.Name = "pctImg";
            this.pctImg.Size = new System.Drawing.Size(240, 211);
            // 
            // tabGrid
            // 
            this.tabGrid.Controls.Add(this.dataGridEx);
            this.tabGrid.Location = new System.Drawing.Point(0, 0);
            this.tabGrid.Name = "tabGrid";
            this.tabGrid.Size = new System.Drawing.Size(240, 211);
            this.tabGrid.Text = "Articoli";
            // 
            // dataGridEx
            // 
            this.dataGridEx.Location = new System.Drawing.Point(4, 3);
            this.dataGridEx.Name = "dataGridEx";
            this.dataGridEx.Size = new System.Drawing.Size(224, 202);
            this.dataGridEx.TabIndex = 0;
            // 
            // tabCataloghi
            // 
            this.tabCataloghi.Controls.Add(this.lnkCod);
            this.tabCataloghi.Controls.Add(this.groupBox1);
            this.tabCataloghi.Controls.Add(this.txtDes);
            this.tabCataloghi.Controls.Add(this.txtCod);
            this.tabCataloghi.Location = new System.Drawing.Point(0, 0);
            this.tabCataloghi.Name = "tabCataloghi";
            this.tabCataloghi.Size = new System.Drawing.Size(240, 211);
            this.tabCataloghi.Text = "Seleziona catalogo";
            // 
            // lnkCod
            // 
            this.lnkCod.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Underline);
            this.lnkCod.Location = new System.Drawing.Point(16, 28);
            this.lnkCod.Name = "lnkCod";
            this.lnkCod.Size = new System.Drawing.Size(56, 16);
            this.lnkCod.TabIndex = 0;
            this.lnkCod.Text = "Codice";
            this.lnkCod.Click += new System.EventHandler(this.lnkCod_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.txtAData);
            this.groupBox1.Controls.Add(this.txtDaData);
            this.groupBox1.Text = "Filtro validità";
            this.groupBox1.Location = new System.Drawing.Point(16, 88);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(208, 72);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(120, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 16);
            this.label3.Text = "A data";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(16, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 16);
            this.label2.Text = "Da data";
            // 
            // txtAData
            // 
            this.txtAData.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.txtAData.Location = new System.Drawing.Point(120, 40);
            this.txtAData.Name = "txtAData";
            this.txtAData.ReadOnly = true;
            this.txtAData.Size = new System.Drawing.Size(72, 24);
            this.txtAData.TabIndex = 2;
            this.txtAData.Text = "01/01/2005";
            // 
            // txtDaData
            // 
            this.txtDaData.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.txtDaData.Location = new System.Drawing.Point(16, 40);
            this.txtDaData.Name = "txtDaData";
            this.txtDaData.ReadOnly = true;
            this.txtDaData.Size = new System.Drawing.Size(72, 24);
            this.txtDaData.TabIndex = 3;
            this.txtDaData.Text = "01/01/2005";
            // 
            // txtDes
            // 
            this.txtDes.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtDes.Location = new System.Drawing.Point(72, 48);
            this.txtDes.MaxLength = 5;
            this.txtDes.Name = "txtDes";
            this.txtDes.ReadOnly = true;
            this.txtDes.Size = new System.Drawing.Size(152, 23);
            this.txtDes.TabIndex = 2;
            // 
            // txtCod
            // 
            this.txtCod.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtCod.Location = new System.Drawing.Point(16, 48);
            this.txtCod.MaxLength = 5;
            this.txtCod.Name = "txtCod";
            this.txtCod.Size = new System.Drawing.Size(48, 23);
            this.txtCod.TabIndex = 3;
            this.txtCod.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtCod_ShowKeyboardClosed);
            this.txtCod.Validated += new System.EventHandler(this.txtCod_Validated);
            // 
            // btnPag
            // 
            this.btnPag.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.btnPag.Location = new System.Drawing.Point(92, 240);
            this.btnPag.Name = "btnPag";
            this.btnPag.Size = new System.Drawing.Size(64, 24);
            this.btnPag.TabIndex = 4;
            this.btnPag.Text = "999/999";
            this.btnPag.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // pctNext
            // 
            this.pctNext.Location = new System.Drawing.Point(170, 244);
            this.pctNext.Name = "pctNext";
            this.pctNext.Size = new System.Drawing.Size(16, 16);
            this.pctNext.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // pctLast
            // 
            this.pctLast.Location = new System.Drawing.Point(200, 244);
            this.pctLast.Name = "pctLast";
            this.pctLast.Size = new System.Drawing.Size(16, 16);
            this.pctLast.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // pctPrev
            // 
            this.pctPrev.Location = new System.Drawing.Point(62, 244);
            this.pctPrev.Name = "pctPrev";
            this.pctPrev.Size = new System.Drawing.Size(16, 16);
            this.pctPrev.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // pctFirst
            // 
            this.pctFirst.Location = new System.Drawing.Point(32, 244);
            this.pctFirst.Name = "pctFirst";
            this.pctFirst.Size = new System.Drawing.Size(16, 16);
            this.pctFirst.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // frmCatalogo
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.pctFirst);
            this.Controls.Add(this.pctPrev);
            this.Controls.Add(this.pctLast);
            this.Controls.Add(this.pctNext);
            this.Controls.Add(this.btnPag);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolBar1);
            this.Name = "frmCatalogo";
            this.Text = "Catalogo";
            this.tabControl1.ResumeLayout(false);
            this.tabImg.ResumeLayout(false);
            this.tabGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEx)).EndInit();
            this.tabCataloghi.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        protected override ToolBar StandardToolBar
        {
            // Hands toolBar1 to the FormStack base as the form's standard toolbar.
            get { return toolBar1; }
        }

        public override void InitUI()
        {
            WaitCursor.Show(true);
            // Runs before base.InitUI and before the lines below, because every control field is
            // null until it has run.
            InitializeComponent();
            base.InitUI();

            txtCod.ShowKeyboard = BriraRa.Shared.ShowKeyboardAlpha;
            btnOK.ImageIndex = BriraRa.Shared.ToolBarButton.Apply;
            btnCanc.ImageIndex = BriraRa.Shared.ToolBarButton.Undo;
            btnShrink.ImageIndex = BriraRa.Shared.ToolBarButton.Reload;
            btnZoomPlus.ImageIndex = BriraRa.Shared.ToolBarButton.ViewmagPlus;
            btnZoomMin.ImageIndex = BriraRa.Shared.ToolBarButton.ViewmagMinus;
            btnSetting.ImageIndex = BriraRa.Shared.ToolBarButton.MenuEdit;
            dataGridEx.CheckBoxClick += new BriraRa.controls.DataGrid.CheckBoxClickEventHandler(dataGridEx_CheckBoxClick);
            string percorso = "";
            string percorso2 = "";
            // On big screens the navigation images get a "32_" prefix and the not-found image a
            // "_big" suffix, e.g. "32_start.bmp" and "notfound_big.gif".
            if (Shared.IsBigScreen)
            {
                percorso = "32_";
                percorso2 = "_big";
            }
            pctFirst.Image = ResourceManager.GetImage(percorso + "start.bmp");
            pctPrev.Image = ResourceManager.GetImage(percorso + "prev.bmp");
            pctNext.Image = ResourceManager.GetImage(percorso + "next.bmp");
            pctLast.Image = ResourceManager.GetImage(percorso + "end.bmp");
            this.imgnotfound = ResourceManager.GetImage("notfound"+percorso2+".gif");
            imgpath = System.IO.Path.Combine(Shared.GetCurrentParamAz.PathCat, "Catalogo");
            if (imgpath.Trim() != string.Empty && !System.IO.Directory.Exists(imgpath.Trim()))
            {
                CreateFolder(imgpath.Trim());
            }
            WaitCursor.Show(false);
        }

        /// <summary>
        /// Expects exactly two arguments, a ProfileGrid and the SQL text; any other count throws
        /// ArgumentException before any state is set.
        /// </summary>
        public override void LoadDataThread()
        {
            if (args == null)
            {
                throw new ArgumentException("Argomenti non assegnati");
            }
            if (args.Length != 2)
            {
                throw new ArgumentException("Numero parametri errato");
            }
            localstorage = Shared.GetLocalStorage(Shared.GetCurrentParamAz.PathDb);
            profgrid = (ProfileGrid)args[0];
            sql = args[1].ToString();
            ProfileGrid.Load(profgrid);
            base.LoadDataThread();
        }

        public override void Populate()
        {
            WaitCursor.Show(true);
            tabControl1.SelectedIndex = 0;   //immagine
            // Opens the catalog whose code is held in Shared.Agenti.PropCodCatal.
            UpdateUI(Shared.Agenti.PropCodCatal);
            dataGridEx.Init(profgrid);
            WaitCursor.Show(false);
        }


        #region Popolazione e Gestione Catalogo

        private void UpdateUI(string cod)
        {
            try
            {
                WaitCursor.Show(true);
                // Clearing the data source first makes the UpdateSelectedValues call inside
                // MoveToCurPage skip the old grid, so rows of the previous catalog do not enter
                // the new, empty selection.
                dataGridEx.DataSource = null;
                selectedValues = new Hashtable();
                codCatalogo = cod;
                catpath = System.IO.Path.Combine(imgpath, codCatalogo);
                if (catpath != string.Empty && !System.IO.Directory.Exists(catpath))
                {
                    CreateFolder(catpath);
                }
                txtCod.Text = codCatalogo;
                string des;
                DateTime dataInizio;
                DateTime dataFine;
                // Fills the description and validity dates shown on the selection tab.
                Catalogo.Decodifica(codCatalogo, out des, out dataInizio, out dataFine);
                txtDes.Text = des;
                txtDaData.Text = dataInizio.ToString(FormatToVideo.FORMAT_DATE);
                txtAData.Text = dataFine.ToString(FormatToVideo.FORMAT_DATE);
                pages = Catalogo.GetPagesList(codCatalogo);
                curpag = 0;
                // Three pages give maxpag 2; an empty list gives -1, which MoveToCurPage and
                // CurrentPage handle.
                maxpag = pages.Count - 1;
                MoveToCurPage();
                WaitCursor.Show(false);
            }
            catch (Exception ex)
            {
                BriraRa.Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// Adds the filters with " AND " if "WHERE" appears anywhere in the query, in any case,
        /// else with " WHERE ". The catalog table must be aliased c in the base query, e.g. "...
        /// FROM X c" becomes "... FROM X c WHERE  c.Cod = &lt;code&gt; AND c.Pag = &lt;page&gt;".
        /// </summary>
        private string BuilSQL()
        {
            string mySQL = sql;
            if (mySQL.ToUpper().IndexOf("WHERE") == -1)
            {
                mySQL = mySQL + " WHERE ";
            }
            else
            {
                mySQL = mySQL + " AND ";
            }
            //aggiunge il catalogo
            mySQL = mySQL + " c.Cod = " + LorleTec.Core.Conversions.ToSql(codCatalogo);
            mySQL = mySQL + " AND c.Pag = " + LorleTec.Core.Conversions.ToSql(CurrentPage());
            return mySQL;
        }

        public Hashtable GetSelectedValue()
        {
            // Copies the visible page's grid into the selection first, so edits not yet saved by a
            // page change are included.
            UpdateSelectedValues();
            return selectedValues;
        }

        #endregion

        #region Eventi

        /// <summary>
        /// Sets Qta on the grid's current row. Ticking sets it to 1 when it is 0 and keeps it
        /// otherwise (3 stays 3); unticking sets 0.
        /// </summary>
        void dataGridEx_CheckBoxClick(System.Windows.Forms.DataGrid.HitTestInfo info, Boolean value)
        {
            try
            {
                DataRow liner = ((DataRowView)(this.BindingContext[dataGridEx.DataSource].Current)).Row;
                if (value)
                    liner["Qta"] = (Conversions.ToDecimal(liner, "Qta") == 0 ? 1 : (Conversions.ToDecimal(liner, "Qta")));
                else
                    liner["Qta"] = 0;   //metto qta=0
            }
            catch (Exception ex)
            {
                BriraRa.Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// Shared by the four arrow images and the page button. Previous and next may step out of
        /// range, and MoveToCurPage clamps them.
        /// </summary>
        void pctMove_Click(Object sender, EventArgs e)
        {
            if (sender.Equals(pctFirst)) curpag = 0;
            if (sender.Equals(pctPrev)) curpag--;
            if (sender.Equals(pctNext)) curpag++;
            if (sender.Equals(pctLast)) curpag = maxpag;
            if (sender.Equals(btnPag))
            {
                decimal page = CurrentPage();
                if (BriraRa.Shared.TastieraNum("Numero pagina", ref page))
                {
                    // Maps the typed page number to its index. With pages = [1, 2, 5], typing 5
                    // gives 2; typing 3 gives -1 and falls back to the first page.
                    curpag = pages.IndexOf((int)page);
                    if (curpag == -1) curpag = 0;
                }
            }
            MoveToCurPage();
        }

        #endregion

        #region Funzioni private

        /// <summary>
        /// Clamps curpag into 0..maxpag. With no pages, maxpag is -1, so curpag becomes -1 and
        /// CurrentPage returns 0.
        /// </summary>
        private void MoveToCurPage()
        {
            if (curpag < 0)
            {
                curpag = 0;
            }
            else if (curpag > maxpag)
            {
                curpag = maxpag;
            }
            // Saves the outgoing page's ticks before the data source is replaced below.
            UpdateSelectedValues();
            try
            {
                WaitCursor.Show(true);
                dataGridEx.DataSource = localstorage.Execute(BuilSQL());
                // Restores tick and quantity for articles already chosen on an earlier visit.
                foreach (DataRow liner in ((DataTable)dataGridEx.DataSource).Rows)
                {
                    string codart = Conversions.ToString(liner, "CodArt");
                    if (selectedValues.ContainsKey(codart))
                    {
                        liner["SEL"] = "SI";
                        liner["Qta"] = selectedValues[codart];
                    }
                }
                // Shows page numbers, not indexes, e.g. "5/7".
                btnPag.Text = CurrentPage().ToString() + "/" + MaxPage().ToString();
                // Any file named after the page number, with any extension, matches, and only the
                // first match is used. Non-bitmap or JPEG formats raise a message and leave the
                // previous image shown.
                String[] files = System.IO.Directory.GetFiles(catpath, CurrentPage().ToString() + ".*");
                if (files.Length > 0)
                {
                    string estensione = System.IO.Path.GetExtension(files[0]).ToLower();
                    if (estensione != ".bmp" && estensione != ".jpg" && estensione != ".jpeg")
                    {
                        MessageBox.Show("Formato immagine non supportato",
                                "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        pctImg.Image = new Bitmap(files[0]);
                        pctImg.SizeMode = PictureBoxSizeMode.CenterImage;
                    }
                }
                else
                {
                    pctImg.Image = imgnotfound;
                    pctImg.SizeMode = PictureBoxSizeMode.CenterImage;
                }
                WaitCursor.Show(false);
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// Rows whose SEL is "SI" in any case are added or updated with their Qta; other rows are
        /// removed. Articles that are not in the current grid are left unchanged.
        /// </summary>
        private void UpdateSelectedValues()
        {
            try
            {
                WaitCursor.Show(true);
                if (dataGridEx.DataSource != null)
                {
                    foreach (DataRow liner in ((DataTable)dataGridEx.DataSource).Rows)
                    {
                        string codart = Conversions.ToString(liner, "CodArt");
                        decimal qta = Conversions.ToDecimal(liner, "Qta");
                        if (Conversions.ToString(liner, "SEL").ToUpper() == "SI")
                        {
                            if (selectedValues.ContainsKey(codart))
                            {
                                selectedValues[codart] = qta;
                            }
                            else
                            {
                                selectedValues.Add(codart, qta);
                            }
                        }
                        else
                        {
                            if (selectedValues.ContainsKey(codart))
                            {
                                selectedValues.Remove(codart);
                            }
                        }
                    }
                }
                WaitCursor.Show(false);
            }
            catch (Exception ex)
            {
                BriraRa.Shared.HandleError(this, ex);
            }
        }

        #endregion

        #region Gestione txtCod

        private void txtCod_Validated(object sender, EventArgs e)
        {
            // Reloads the whole catalog for the typed code, which also resets the selection.
            UpdateUI(txtCod.Text);
        }

        private void txtCod_ShowKeyboardClosed(object sender, bool CancelPressed)
        {
            // A keyboard closed with cancel leaves the current catalog in place.
            if (!CancelPressed)
            {
                UpdateUI(txtCod.Text);
            }
        }

        private void lnkCod_Click(object sender, EventArgs e)
        {
            // An empty result from the lookup leaves the current catalog unchanged.
            string cod = Catalogo.Zoom();
            if (cod != string.Empty)
            {
                txtCod.Text = cod;
                UpdateUI(cod);
            }
        }

        #endregion

        #region Gestione pagine

        /// <summary>
        /// Page number at curpag, or 0 when curpag is out of range, including when the catalog is
        /// empty.
        /// </summary>
        private int CurrentPage()
        {
            int result = 0;
            if (curpag >= 0 && curpag <= maxpag)
            {
                result = (int)pages[curpag];
            }
            return result;
        }

        /// <summary>
        /// Number of the last page, or 0 for an empty catalog.
        /// </summary>
        private int MaxPage()
        {
            int result = 0;
            if (pages.Count > 0)
            {
                result = (int)pages[maxpag];
            }
            return result;
        }
    
    #endregion

    #region Gestione toolbar

        /// <summary>
        /// Indexes follow the button order set in InitializeComponent; 2 and 6 are separators and
        /// do nothing.
        /// </summary>
        private void ToolbarManager(int buttonIndex)
        {
            switch (buttonIndex)
            {
                case 0:		//ok
                    DialogResult = DialogResult.OK;
                    break;
                case 1:		//esci
                    DialogResult = DialogResult.Cancel;
                    break;
                case 3:		//Autosize colonne
                    dataGridEx.AutoSizeColumns();
                    break;
                case 4:		//Zoom +
                    dataGridEx.ZoomFont(true);
                    break;
                case 5:		//Zoom -
                    dataGridEx.ZoomFont(false);
                    break;
                case 7:		//Personalizzazione griglia
                    dataGridEx.ShowTemplate();
                    break;
            }
        }

    #endregion
        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            ToolbarManager(toolBar1.Buttons.IndexOf(e.Button));
        }

        /// <summary>
        /// Shows a failure in a message box rather than throwing, so InitUI and UpdateUI carry on
        /// without the folder.
        /// </summary>
        private void CreateFolder(string folder)
        {
            try
            {
                System.IO.Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Errore nella creazione della cartella '{0}': {1}", folder, e.Message));
            }

        }

    }
}
