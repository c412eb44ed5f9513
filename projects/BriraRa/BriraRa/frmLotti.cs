/*
 * Edits the lots attached to the current line of a document: it shows the line's article and
 * quantities, lets the user type or pick a lot code with a quantity and a warehouse quantity,
 * saves them into the line's lot collection, and moves between document lines. InitUI builds the
 * controls and reads the options. LoadDataThread takes the document and the optional starting
 * values from args. Populate then attaches the current line's lot object, selects or creates a lot
 * row, builds the grid profile and fills the labels. Before each line move and on Applica/Chiudi,
 * a pending new lot row is saved or cancelled, non-zero lot totals are copied into the line, and
 * the line is saved. On a move the lot object is then detached and attached again for the new
 * line. The fields lotti, doc and codAlt are the state shared by all these steps.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LorleTec.Core.Config;
using LorleTec.Core;

namespace BriraRa
{
    public class frmLotti : FormStack
    {
        private ToolBar toolBar1;
        private Label lblDesArt;
        private ToolBarButton btnOK;
        private ToolBarButton toolBarButton1;
        private ToolBarButton btnRemove;
        private controls.InputBox txtLotto;
        private ToolBarButton btnSave;
        private Label label2;
        private controls.InputBox txtQta;
        private ToolBarButton btnNew;
        private controls.DataGrid dataGridEx;
        private PictureBox pctFirst;
        private PictureBox pctPrev;
        private PictureBox pctLast;
        private PictureBox pctNext;
        private Button btnRow;
        private Label lblQtaArt;
        private Label lblTotQtaLotto;
        private controls.InputBox txtQtaMag;
        private Label lblQtaMag;
        private CheckBox chkTastiera;
        private LinkLabel lnkLotto;
        /// <summary>
        /// Lot collection of the document's current line; AttachObjects replaces it after every
        /// line move and DetachObjects disposes it.
        /// </summary>
        private LottiDoc lotti;
        Documenti doc;
        /// <summary>
        /// Starting values from the caller; Populate applies them once, to the selected or new lot
        /// row.
        /// </summary>
        private decimal propQta;
        private decimal propQtaMag;
        string propCodLotto = "";
        /// <summary>
        /// Alternative code of the lot being edited. It is loaded from lotti.CodAlt on each lot row
        /// change, cleared by CheckCodLotto when the typed code differs from the current lot, and
        /// set to the typed text when that text resolves to a lot code.
        /// </summary>
        private string codAlt = "";
        private ToolBarButton btnCanc;
        /// <summary>
        /// Option "Codice Alt. Lotti": 1 turns on the alternative-code lookup in CheckCodLotto, and
        /// any non-zero value selects the second list of default visible grid fields.
        /// </summary>
        private int codAltLotti;
        /// <summary>
        /// Option "Gestione Lotti": when 1, line navigation skips lines whose article has GesLotti
        /// false.
        /// </summary>
        private int gestLotti;

        public frmLotti()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnOK = new System.Windows.Forms.ToolBarButton();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.btnNew = new System.Windows.Forms.ToolBarButton();
            this.btnSave = new System.Windows.Forms.ToolBarButton();
            this.btnRemove = new System.Windows.Forms.ToolBarButton();
            this.lblDesArt = new System.Windows.Forms.Label();
            this.txtLotto = new BriraRa.controls.InputBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtQta = new BriraRa.controls.InputBox();
            this.dataGridEx = new BriraRa.controls.DataGrid();
            this.pctFirst = new System.Windows.Forms.PictureBox();
            this.pctPrev = new System.Windows.Forms.PictureBox();
            this.pctLast = new System.Windows.Forms.PictureBox();
            this.pctNext = new System.Windows.Forms.PictureBox();
            this.btnRow = new System.Windows.Forms.Button();
            this.lblQtaArt = new System.Windows.Forms.Label();
            this.lblTotQtaLotto = new System.Windows.Forms.Label();
            this.txtQtaMag = new BriraRa.controls.InputBox();
            this.lblQtaMag = new System.Windows.Forms.Label();
            this.chkTastiera = new System.Windows.Forms.CheckBox();
            this.lnkLotto = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEx)).BeginInit();
            this.SuspendLayout();
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnOK);
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.Buttons.Add(this.toolBarButton1);
            this.toolBar1.Buttons.Add(this.btnNew);
            this.toolBar1.Buttons.Add(this.btnSave);
            this.toolBar1.Buttons.Add(this.btnRemove);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new ToolBarButtonClickEventHandler(toolBar1_ButtonClick);
            // 
            // btnCanc
            // 
            this.btnCanc.Visible = false;
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // lblDesArt
            // 
            this.lblDesArt.Location = new System.Drawing.Point(8, 32);
            this.lblDesArt.Name = "lblDesArt";
            this.lblDesArt.Size = new System.Drawing.Size(224, 16);
            // 
            // txtLotto
            // 
            this.txtLotto.Location = new System.Drawing.Point(63, 71);
            this.txtLotto.MaxLength = 20;
            this.txtLotto.Multiline = false;
            this.txtLotto.Name = "txtLotto";
            this.txtLotto.Numeric = false;
            this.txtLotto.PasswordChar = '\0';
            this.txtLotto.ReadOnly = false;
            this.txtLotto.SelectionLength = 0;
            this.txtLotto.SelectionStart = 0;
            this.txtLotto.ShowKeyboard = false;
            this.txtLotto.Size = new System.Drawing.Size(99, 20);
            this.txtLotto.TabIndex = 10;
            this.txtLotto.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtLotto_KeyUp);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(168, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(24, 16);
            this.label2.Text = "Qta";
            // 
            // txtQta
            // 
            this.txtQta.Location = new System.Drawing.Point(192, 71);
            this.txtQta.MaxLength = 15;
            this.txtQta.Multiline = false;
            this.txtQta.Name = "txtQta";
            this.txtQta.Numeric = false;
            this.txtQta.PasswordChar = '\0';
            this.txtQta.ReadOnly = false;
            this.txtQta.SelectionLength = 0;
            this.txtQta.SelectionStart = 0;
            this.txtQta.ShowKeyboard = false;
            this.txtQta.Size = new System.Drawing.Size(40, 20);
            this.txtQta.TabIndex = 8;
            this.txtQta.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtQta_ShowKeyboardClosed);
            this.txtQta.Validated += new System.EventHandler(this.txtQta_Validated);
            // 
            // dataGridEx
            // 
            this.dataGridEx.Location = new System.Drawing.Point(8, 123);
            this.dataGridEx.Name = "dataGridEx";
            this.dataGridEx.Size = new System.Drawing.Size(224, 141);
            this.dataGridEx.TabIndex = 7;
            // 
            // pctFirst
            // 
            this.pctFirst.Location = new System.Drawing.Point(29, 7);
            this.pctFirst.Name = "pctFirst";
            this.pctFirst.Size = new System.Drawing.Size(16, 16);
            this.pctFirst.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // pctPrev
            // 
            this.pctPrev.Location = new System.Drawing.Point(59, 7);
            this.pctPrev.Name = "pctPrev";
            this.pctPrev.Size = new System.Drawing.Size(16, 16);
            this.pctPrev.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // pctLast
            // 
            this.pctLast.Location = new System.Drawing.Point(197, 7);
            this.pctLast.Name = "pctLast";
            this.pctLast.Size = new System.Drawing.Size(16, 16);
            this.pctLast.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // pctNext
            // 
            this.pctNext.Location = new System.Drawing.Point(167, 7);
            this.pctNext.Name = "pctNext";
            this.pctNext.Size = new System.Drawing.Size(16, 16);
            this.pctNext.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // btnRow
            // 
            this.btnRow.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.btnRow.Location = new System.Drawing.Point(89, 3);
            this.btnRow.Name = "btnRow";
            this.btnRow.Size = new System.Drawing.Size(64, 24);
            this.btnRow.TabIndex = 6;
            this.btnRow.Text = "999/999";
            this.btnRow.Click += new System.EventHandler(this.pctMove_Click);
            // 
            // lblQtaArt
            // 
            this.lblQtaArt.Location = new System.Drawing.Point(8, 51);
            this.lblQtaArt.Name = "lblQtaArt";
            this.lblQtaArt.Size = new System.Drawing.Size(117, 16);
            this.lblQtaArt.Text = "[NR] art: 999,99";
            // 
            // lblTotQtaLotto
            // 
            this.lblTotQtaLotto.Location = new System.Drawing.Point(131, 51);
            this.lblTotQtaLotto.Name = "lblTotQtaLotto";
            this.lblTotQtaLotto.Size = new System.Drawing.Size(101, 16);
            this.lblTotQtaLotto.Text = "Tot. lotti: 99,99";
            // 
            // txtQtaMag
            // 
            this.txtQtaMag.Location = new System.Drawing.Point(192, 97);
            this.txtQtaMag.MaxLength = 15;
            this.txtQtaMag.Multiline = false;
            this.txtQtaMag.Name = "txtQtaMag";
            this.txtQtaMag.Numeric = false;
            this.txtQtaMag.PasswordChar = '\0';
            this.txtQtaMag.ReadOnly = false;
            this.txtQtaMag.SelectionLength = 0;
            this.txtQtaMag.SelectionStart = 0;
            this.txtQtaMag.ShowKeyboard = false;
            this.txtQtaMag.Size = new System.Drawing.Size(40, 20);
            this.txtQtaMag.TabIndex = 15;
            this.txtQtaMag.ShowKeyboardClosed +=new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(txtQtaMag_ShowKeyboardClosed);
            this.txtQtaMag.Validated +=new EventHandler(txtQtaMag_Validated);
            // 
            // lblQtaMag
            // 
            this.lblQtaMag.Location = new System.Drawing.Point(145, 99);
            this.lblQtaMag.Name = "lblQtaMag";
            this.lblQtaMag.Size = new System.Drawing.Size(47, 16);
            this.lblQtaMag.Text = "Qta KG";
            // 
            // chkTastiera
            // 
            this.chkTastiera.Location = new System.Drawing.Point(41, 71);
            this.chkTastiera.Name = "chkTastiera";
            this.chkTastiera.Size = new System.Drawing.Size(20, 20);
            this.chkTastiera.TabIndex = 27;
            this.chkTastiera.TabStop = false;
            this.chkTastiera.Click += new System.EventHandler(this.chkTastiera_Click);
            // 
            // lnkLotto
            // 
            this.lnkLotto.Location = new System.Drawing.Point(7, 72);
            this.lnkLotto.Name = "lnkLotto";
            this.lnkLotto.Size = new System.Drawing.Size(49, 20);
            this.lnkLotto.TabIndex = 28;
            this.lnkLotto.Text = "Lotto";
            this.lnkLotto.Click += new System.EventHandler(this.lnkLotto_Click);
            // 
            // frmLotti
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.chkTastiera);
            this.Controls.Add(this.lnkLotto);
            this.Controls.Add(this.txtQtaMag);
            this.Controls.Add(this.lblQtaMag);
            this.Controls.Add(this.lblTotQtaLotto);
            this.Controls.Add(this.lblQtaArt);
            this.Controls.Add(this.pctFirst);
            this.Controls.Add(this.pctPrev);
            this.Controls.Add(this.pctLast);
            this.Controls.Add(this.pctNext);
            this.Controls.Add(this.btnRow);
            this.Controls.Add(this.dataGridEx);
            this.Controls.Add(this.txtQta);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtLotto);
            this.Controls.Add(this.lblDesArt);
            this.Controls.Add(this.toolBar1);
            this.Name = "frmLotti";
            this.Text = "Lotti";
            this.Closed += new System.EventHandler(this.frmLotti_Closed);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEx)).EndInit();
            this.ResumeLayout(false);

        }

        protected override ToolBar StandardToolBar
        {
            get
            {
                return toolBar1;
            }
        }

        public override void InitUI()
        {
            // The controls configured below exist only after InitializeComponent has created them,
            // so it has to run first.
            InitializeComponent();
            base.InitUI();

            // On big screens the "32_" prefix selects the larger icons, e.g. "32_start.bmp"
            // instead of "start.bmp".
            string p = "";
            if (Shared.IsBigScreen)
                p = "32_";

            pctFirst.Image = ResourceManager.GetImage(p + "start.bmp");
            pctPrev.Image = ResourceManager.GetImage(p + "prev.bmp");
            pctNext.Image = ResourceManager.GetImage(p + "next.bmp");
            pctLast.Image = ResourceManager.GetImage(p + "end.bmp");

            txtLotto.ShowKeyboard = Shared.ShowKeyboardAlpha;
            txtQta.ShowKeyboard = Shared.ShowKeyboardNumeric;
            txtQtaMag.ShowKeyboard = Shared.ShowKeyboardNumeric;

            txtQta.Numeric = true;
            txtQtaMag.Numeric = true;

            // Only with these keyboard options is the checkbox usable. Its saved "CodLottoTast"
            // preference then decides the on-screen keyboard for the lot code, where checked means
            // no keyboard. chkTastiera.Enabled also gates the Enter/Up/Down keys in
            // txtLotto_KeyUp.
            if (OptionGlobal.ReadTastiera() == OptionGlobal.OpzTastiera.Enable || OptionGlobal.ReadTastiera() == OptionGlobal.OpzTastiera.OnlyAlphaNumeric)
            {
                chkTastiera.Enabled = true;
                chkTastiera.Checked = Shared.Options.ReadValue("CodLottoTast", false, "Preference").AsBool;
                txtLotto.ShowKeyboard = !chkTastiera.Checked;
            }
            else
            {
                chkTastiera.Enabled = false;
            }

            // Both options are read as integers with "0" as the default.
            codAltLotti = Shared.Options.ReadValue("Codice Alt. Lotti", "0", "Globali").AsInt;
            gestLotti = Shared.Options.ReadValue("Gestione Lotti", "0", "Globali").AsInt;

            this.btnOK.ImageIndex = Shared.ToolBarButton.Apply;
            this.btnNew.ImageIndex = Shared.ToolBarButton.FileNew;
            this.btnSave.ImageIndex = Shared.ToolBarButton.FileSave;
            this.btnRemove.ImageIndex = Shared.ToolBarButton.FileElimina;
           
        }

        public override void LoadDataThread()
        {
            // args[0] is the document and is required. args[1] is an optional lot code, and null
            // is allowed. args[2] and args[3] are decimal quantities, read only when there are at
            // least four elements, so three elements leave both quantities at 0.
            if (this.args == null) throw new ArgumentException("Argomenti non assegnati");

            doc = (Documenti)args[0];
            propCodLotto = "";
            propQta = 0;
            propQtaMag = 0;	

            if (args.Length > 1 && args[1] != null)
                propCodLotto = (string)args[1];
            if (args.Length > 3)
            {
                propQta = (decimal)args[2];
                propQtaMag = (decimal)args[3];
            }

            // ClosedForm removes this subscription again.
            doc.RowChanged += new Documenti.OnRowChanged(doc_RowChanghed);

            base.LoadDataThread();
        }

        public override void Populate()
        {
            AttachObjects();

            // With a lot code, an existing row is selected by FindRow, and otherwise a new row is
            // created carrying that code. Without a code, a new row is created with the empty
            // code.
            if (!string.IsNullOrEmpty(propCodLotto))
            {
                if (!lotti.FindRow(propCodLotto))
                {
                    lotti.NewRow();
                    lotti.CodLotto = propCodLotto;
                }
            }
            else
            {
                lotti.NewRow();

                lotti.CodLotto = propCodLotto;
            }
            // A zero passed value leaves the selected lot's quantity as it is.
            if (propQta != 0)
            {
                lotti.Qta = propQta;
            }

            if (propQtaMag != 0)
            {
                lotti.QtaMag = propQtaMag;
            }



            // FieldsMetadata is consumed in pairs: the first string of each pair is held in
            // fieldName and passed with the second to AddField. Elements A, B, C, D give
            // AddField(A, B) and AddField(C, D), and an odd trailing element is ignored.
            ProfileGrid profileGrid = new ProfileGrid("DocLotti");
            string fieldName = null;
            int idx = codAltLotti == 0 ? 0 : 1;

            foreach (string currName in LottiDoc.FieldsMetadata)
            {
                if (fieldName == null)
                {
                    fieldName = currName;
                }
                else
                {
                    // Cerca se campo visibile
                    bool visible = false;

                    foreach (string str in LottiDoc.DefaultVisibleFields[idx])
                    {
                        // Field names match the visible-field list without regard to case.
                        if (string.Compare(str, fieldName, true) == 0)
                        {
                            visible = true;
                            break;
                        }
                    }

                    profileGrid.AddField(fieldName, currName, visible ? ProfileGrid.FieldOptions.Visible : ProfileGrid.FieldOptions.None);
                    fieldName = null;
                }
            }

            // The profile goes through ProfileGrid.Load before the grid is initialised with it.
            ProfileGrid.Load(profileGrid);
            dataGridEx.Init(profileGrid);
            // The labels and text boxes are filled once explicitly for the line and lot row
            // selected above.
            doc_RowChanghed(doc.ClsRiga);
            lotti_RowChanghed();

            // When a lot code is already shown, focus goes straight to the quantity.
            if (!string.IsNullOrEmpty(txtLotto.Text))
                txtQta.Focus();
            else
                txtLotto.Focus();
        }

        /// <summary>
        /// Binds the current line's lot object: it subscribes to its row changes, binds its table
        /// to the grid, and hands it the form's binding manager for that data source. Because
        /// doc.ClsRiga changes on each move, this runs in Populate and again after every line move.
        /// </summary>
        void AttachObjects()
        {
            this.lotti = doc.ClsRiga.ClsLotti;
            this.lotti.RowChanghed += new LottiDoc.OnRowChanghed(lotti_RowChanghed);
            // Mono's DataGrid refuses to move its current row before its window exists.
            IntPtr gridHandle = this.dataGridEx.Handle;
            this.dataGridEx.DataSource = lotti.DtLotti;
            this.lotti.BindingManagerBase = this.BindingContext[this.dataGridEx.DataSource];
        }

        /// <summary>
        /// Counterpart of AttachObjects, run before a line move and on close; the lot object is
        /// disposed after it is unsubscribed.
        /// </summary>
        void DetachObjects()
        {
            this.lotti.RowChanghed -= new LottiDoc.OnRowChanghed(lotti_RowChanghed);
            this.lotti.Dispose();
        }

        void doc_RowChanghed(RigaDoc riga)
        {
            // RowPosition is 1-based here, so the third of ten lines shows "3/10".
            btnRow.Text = string.Format("{0}/{1}", this.doc.RowPosition, doc.RowCount);
            lblDesArt.Text = string.Format("{0} - {1}", riga.CodArt, riga.DesArt);
            lblQtaArt.Text = string.Format("[{0}] art: ", riga.CodUm) + riga.Qta.ToString(FormatToVideo.FORMAT_QTA);
            lblQtaMag.Text = string.Format("Qta {0}", riga.CodUmMag);
        }

        /// <summary>
        /// Copies the current lot row into the text boxes and into codAlt, and recomputes the
        /// line's lot total.
        /// </summary>
        void lotti_RowChanghed()
        {
            lblTotQtaLotto.Text = "Tot. lotti: " + this.lotti.TotQtaLottiRiga.ToString(FormatToVideo.FORMAT_QTA);
            this.txtLotto.Text = this.lotti.CodLotto;
            this.codAlt = lotti.CodAlt;
            this.txtQta.Text = this.lotti.Qta.ToString(FormatToVideo.FORMAT_QTA);
            this.txtQtaMag.Text = this.lotti.QtaMag.ToString(FormatToVideo.FORMAT_QTA);
        }

        #region Handler Eventi

        #region Varie

        private void chkTastiera_Click(object sender, EventArgs e)
        {
            // A checked box means the lot code is typed without the on-screen keyboard.
            txtLotto.ShowKeyboard = !chkTastiera.Checked;
        }

        #endregion

        #region Textbox

        private void txtLotto_KeyUp(object sender, KeyEventArgs e)
        {
            // Keys are handled only when the keyboard checkbox is enabled. Enter saves with addQta
            // true, adding to an existing lot's quantities. Up and Down move to the previous or
            // next document line, not to another lot row.
            if (chkTastiera.Enabled)
            {
                if (e.KeyCode == Keys.Enter)
                {
                    SaveLotto(true);
                }
                else if (e.KeyCode == Keys.Up)
                {
                    MoveRow(MoveDirection.Previous);
                }
                else if (e.KeyCode == Keys.Down)
                {
                    MoveRow(MoveDirection.Next);
                }
            }
        }

        /// <summary>
        /// Validated and keyboard-closed events of both quantity boxes all go to ValidateQta, which
        /// uses the sender to tell the boxes apart.
        /// </summary>
        private void txtQta_Validated(object sender, EventArgs e)
        {
            ValidateQta(sender);
        }

        private void txtQtaMag_Validated(object sender, EventArgs e)
        {
            ValidateQta(sender);
        }

        private void txtQta_ShowKeyboardClosed(object sender, bool CancelPressed)
        {
            ValidateQta(sender);
        }

		private void txtQtaMag_ShowKeyboardClosed(object sender, bool CancelPressed)
        {
			ValidateQta(sender);
        }

        #endregion

        #region LinkLabel

        private void lnkLotto_Click(object sender, EventArgs e)
        {
            // Lot lookup for the line's warehouse and article. A non-empty choice becomes the lot
            // code and is saved adding its quantities, as with Enter.
            string tmp = ArticoliLotti.Zoom(doc.ClsRiga.CodMag, doc.ClsRiga.CodArt);
            if (tmp != "")
            {
                txtLotto.Text = tmp;
                SaveLotto(true);
            }
        }

        #endregion

        #region Metodiche gestione lotto

        /// <summary>
        /// Writes the edited quantity into the lot object and then reads the other quantity back
        /// from it, so any value the object derives from the new one shows in the other box.
        /// </summary>
        private void ValidateQta(object obj)
        {
            if (obj.Equals(txtQta))
            {
                this.lotti.Qta = Conversions.ToDecimal(txtQta.Text);
                this.txtQtaMag.Text = this.lotti.QtaMag.ToString(FormatToVideo.FORMAT_QTA);
            }
            else if (obj.Equals(txtQtaMag))
            {
                this.lotti.QtaMag = Conversions.ToDecimal(txtQtaMag.Text);
                this.txtQta.Text = this.lotti.Qta.ToString(FormatToVideo.FORMAT_QTA);
            }
        }
        
        /// <summary>
        /// Returns false and changes nothing when ValidateRow fails. For a new lot the typed
        /// quantities are stored as they are. For an existing lot, addQta true adds them and false
        /// replaces them: with Qta 5 and 3 typed, adding gives 8 and replacing gives 3.
        /// </summary>
        private bool SaveLotto(bool addQta)
        {
            if (ValidateRow())
            {
                // The values are read after ValidateRow because CheckCodLotto may have replaced
                // txtLotto.Text and codAlt.
                string codLotto = txtLotto.Text;
                decimal qta = Conversions.ToDecimal(this.txtQta.Text);
				decimal qtaMag = Conversions.ToDecimal(this.txtQtaMag.Text);
                string codAlt = this.codAlt;

                if (!lotti.FindRow(codLotto))
                {
                    lotti.NewRow();
                    lotti.CodLotto = codLotto;
                    lotti.Qta = qta;
					lotti.QtaMag = qtaMag;
                    lotti.CodAlt = codAlt;
                    lotti.SaveRow(true);
                }
                else
                {
                    // An ordinary code keeps the alternative code the lot already has.
                    if (codAlt != "")
                        lotti.CodAlt = codAlt;

                    // Modifico Qta lotto
                    if (addQta)
                    {
                        lotti.Qta += qta;
						lotti.QtaMag += qtaMag;
                    }
                    else
                    {
                        lotti.Qta = qta;
						lotti.QtaMag = qtaMag;
                    }

                    lotti.SaveRow(true);
                }
				return true;
            }
            return false;
        }

        /// <summary>
        /// Checks in order a non-blank lot code, a non-zero Qta and a non-zero warehouse quantity.
        /// The first failure shows a message and focuses that box, and only when all three pass
        /// does CheckCodLotto decide.
        /// </summary>
        bool ValidateRow()
        {
            bool valid = false;
            if (txtLotto.Text.Trim() == "")
            {
                MessageBox.Show("Indicare il lotto", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtLotto.Focus();
            }
            else if (Conversions.ToDecimal(txtQta.Text) == 0)
            {
                MessageBox.Show("Indicare la quantità", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtQta.Focus();
            }
			else if (Conversions.ToDecimal(txtQtaMag.Text) == 0)
            {
                MessageBox.Show("Indicare la quantità mag.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtQtaMag.Focus();
            }
            else
            {
                valid = CheckCodLotto();
                txtLotto.Focus();
            }

            return valid;
        }

        /// <summary>
        /// Returns false only in the two blocking cases. An exception goes to Shared.HandleError,
        /// and retval keeps the value it had at that point.
        /// </summary>
        private bool CheckCodLotto()
        {
            bool retval = true;
            try
            {
                string codLotto = txtLotto.Text;
                // A code different from the current lot's drops the alternative code loaded with
                // that lot.
                if (codLotto != lotti.CodLotto)
                    this.codAlt = "";
                bool check = true;
                // With the alternative-code option, the typed text is first looked up as an
                // alternative code. On a match, the typed text is kept in codAlt, the box shows
                // the resolved lot code, and the existence check below is skipped.
                if (codAltLotti == 1)
                {
                    string nuovoLotto = lotti.GetCodLottoFromCodAlt(codLotto);
                    if (nuovoLotto != "")
                    {
                        check = false;
                        this.codAlt = codLotto;
                        codLotto = nuovoLotto;
                        txtLotto.Text = codLotto;
                    }
                }
                if (check)
                {
                    // The lot counts as missing when CheckArticoliLotti returns false.
                    check = !lotti.CheckArticoliLotti(codLotto);
                }

                if (check)
                {
                    string msg = "Lotto inesistente.";

                    // Avverti only warns, and Blocca warns and rejects. The two Vendita variants
                    // act only when the line's movement cause has Esis "-". Any other option value
                    // accepts the lot silently.
                    switch (OptionGlobal.ReadCheckLotti())
                    {
                        case OptionGlobal.OpzCheckLotti.Avverti:
                            MessageBox.Show(msg, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                        case OptionGlobal.OpzCheckLotti.AvvertiVendita:
                            if (doc.ClsRiga.ClsTbCauMag.Esis == "-")
                                MessageBox.Show(msg, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                        case OptionGlobal.OpzCheckLotti.Blocca:
                            MessageBox.Show(msg, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            retval = false;
                            break;
                        case OptionGlobal.OpzCheckLotti.BloccaVendita:
                            if (doc.ClsRiga.ClsTbCauMag.Esis == "-")
                            {
                                MessageBox.Show(msg, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                retval = false;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }

            return retval;
        }

        #endregion

        #region Metodiche menù

        #region HelpBar

        /// <summary>
        /// All five navigation controls share this handler, and the sender picks the direction.
        /// </summary>
        private void pctMove_Click(object sender, EventArgs e)
        {
            if (sender.Equals(this.pctFirst))
            {
                MoveRow(MoveDirection.First);
            }
            else if (sender.Equals(this.pctPrev))
            {
                MoveRow(MoveDirection.Previous);
            }
            else if (sender.Equals(this.pctNext))
            {
                MoveRow(MoveDirection.Next);
            }
            else if (sender.Equals(this.pctLast))
            {
                MoveRow(MoveDirection.Last);
            }
            else if (sender.Equals(this.btnRow))
            {
                MoveRow(MoveDirection.MoveTo);
            } 
        }

        enum MoveDirection { First, Previous, Next, Last, MoveTo }

        /// <summary>
        /// The order matters: save or cancel the pending lot row, copy non-zero lot totals into the
        /// line, save the line, detach the lots, move, then attach the new line's lots. With totals
        /// 12 and 0, only Qta becomes 12 and QtaMag keeps its value.
        /// </summary>
        private void MoveRow(MoveDirection direction)
        {
            try
            {
                WaitCursor.Show(true);

                this.CheckPendingRow();

                // Calcolo totali lotti
                decimal qtaLotti = this.lotti.TotQtaLottiRiga;
                decimal qtaLottiMag = this.lotti.TotQtaMagLottiRiga;

                // Se totale lotti diverso da 0 > assegnalo alla riga e salvala
                if (qtaLotti != 0)
                {
                    this.doc.ClsRiga.Qta = qtaLotti;
                }
                if (qtaLottiMag != 0)
                {
                    this.doc.ClsRiga.QtaMag = qtaLottiMag;
                }
                this.doc.SaveRow();

                this.DetachObjects();

                if (direction == MoveDirection.First)
                {
                    MoveFirstArtLotti();
                }
                else if (direction == MoveDirection.Previous)
                {
                    MovePrevArtLotti();
                }
                else if (direction == MoveDirection.Next)
                {
                    MoveNextArtLotti();
                }
                else if (direction == MoveDirection.Last)
                {
                    MoveLastArtLotti();
                }
                else if (direction == MoveDirection.MoveTo)
                {
                    string posidx = "";
                    // The line is searched with the typed text, at most 20 characters. oldPos is
                    // 0-based for RowMoveTo, so a line found without lot management sends the
                    // document back to where it was.
                    if (Shared.TastieraEx("Numero riga", 20, ref posidx))
                    {
                        int oldPos = this.doc.RowPosition - 1;
                        if (!this.doc.FindRow(posidx))
                        {
                            MessageBox.Show("Articolo non presente nel documento.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else if (gestLotti == 1 && !this.doc.ClsRiga.ClsArticoli.GesLotti)
                        {
                            MessageBox.Show("Articolo non gestito a lotti.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            this.doc.RowMoveTo(oldPos);
                        }
                    }
                }

                AttachObjects();

                WaitCursor.Show(false);
            }
            catch (Exception e)
            {
                Shared.HandleError(this, e);
            }
        }

        /// <summary>
        /// Acts only while the lot object is adding a new row. A non-blank code is saved replacing
        /// quantities and the new row is then cancelled. A blank code cancels directly, and a
        /// failed save leaves the new row in place.
        /// </summary>
        private void CheckPendingRow()
        {
            if (this.lotti.IsInAddnew)
            {
                if (txtLotto.Text.Trim() != "")
                {
                    if (SaveLotto(false))
                    {
                        this.lotti.CancelNewRow();
                    }
                }
                else
                {
                    this.lotti.CancelNewRow();
                }
            }
        }

        private void MoveNextArtLotti()
        {
            if (gestLotti == 1)
            {
                int oldPos = this.doc.RowPosition - 1;
                do
                {
                    doc.RowMoveNext();
                } while (!this.doc.ClsRiga.ClsArticoli.GesLotti && (this.doc.RowPosition != this.doc.RowCount));

                if (!this.doc.ClsRiga.ClsArticoli.GesLotti)
                {
                    MessageBox.Show("Nel documento non sono presenti ulteriori articoli gestiti a lotti.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.doc.RowMoveTo(oldPos);
                }
            }
            else
                doc.RowMoveNext();
        }

        private void MovePrevArtLotti()
        {
            if (gestLotti == 1)
            {
                int oldPos = this.doc.RowPosition - 1;
                do
                {
                    doc.RowMovePrevious();
                } while (!this.doc.ClsRiga.ClsArticoli.GesLotti && (this.doc.RowPosition != 1));

                if (!this.doc.ClsRiga.ClsArticoli.GesLotti)
                {
                    MessageBox.Show("Nel documento non sono presenti ulteriori articoli gestiti a lotti.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.doc.RowMoveTo(oldPos);
                }
            }
            else
                doc.RowMovePrevious();
        }

        private void MoveFirstArtLotti()
        {
            // Goes to the first lot-managed line. When none exists, it stops on the last line
            // without a message.
            this.doc.RowMoveFirst();
            if (gestLotti == 1)
            {
                while (!doc.ClsRiga.ClsArticoli.GesLotti && (doc.RowPosition != doc.RowCount))
                {
                    doc.RowMoveNext();
                }
            }
        }

        private void MoveLastArtLotti()
        {
            this.doc.RowMoveLast();
            if (gestLotti == 1)
            {
                while (!doc.ClsRiga.ClsArticoli.GesLotti && (doc.RowPosition != 1))
                {
                    doc.RowMovePrevious();
                }
            }
        }
        #endregion

        #region Toolbar

        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // The index follows the Buttons order: 0 btnOK, 1 btnCanc (hidden), 2 separator, 3
            // btnNew, 4 btnSave, 5 btnRemove.
            ToolbarManager(this.toolBar1.Buttons.IndexOf(e.Button));
        }

        #endregion

        private void frmLotti_Closed(object sender, EventArgs e)
        {
            this.ClosedForm();
        }

        /// <summary>
        /// Undoes what LoadDataThread and AttachObjects set up. The checkbox preference is saved
        /// only under the same keyboard options that made it usable in InitUI.
        /// </summary>
        void ClosedForm()
        {
            DetachObjects();

            doc.RowChanged -= new Documenti.OnRowChanged(doc_RowChanghed);

            if (OptionGlobal.ReadTastiera() == OptionGlobal.OpzTastiera.Enable || OptionGlobal.ReadTastiera() == OptionGlobal.OpzTastiera.OnlyAlphaNumeric)
            {
                Shared.Options.WriteValue(new OptionValue("BriraRa", "CodLottoTast", this.chkTastiera.Checked), "Preference");
            }
        }

        private void ToolbarManager(int idx)
        {
            try
            {
                switch (idx)
                {
                    // Applica and Chiudi both save the pending lot row and write the non-zero lot
                    // totals into the line before setting the dialog result. They differ only in
                    // OK versus Cancel.
                    case 0: // Applica
                    case 1: // Chiudi
                        // Salva lotti in corso
                        CheckPendingRow();
                        decimal qta = this.lotti.TotQtaLottiRiga;
						decimal qtaMag = this.lotti.TotQtaMagLottiRiga;
                        
						// Assegna totali lotti
                        if (qta != 0)
                            this.doc.ClsRiga.Qta = qta;
						if (qtaMag != 0)
                            this.doc.ClsRiga.QtaMag = qtaMag;
                        this.doc.SaveRow();

                        // Pending messages are processed around BringToFront before the dialog
                        // result is set.
                        Application.DoEvents();
                        this.BringToFront();
                        Application.DoEvents();


                        if (idx == 0) // Applica
                        {
                            this.DialogResult = DialogResult.OK;
                        }
                        else if (idx == 1) // Chiudi
                        {
                            this.DialogResult = DialogResult.Cancel;
                        }

                        break;
                    case 3: // Nuovo
                        this.lotti.NewRow();
                        break;
                    // Unlike Enter and the lot lookup, Salva replaces an existing lot's quantities
                    // instead of adding to them.
                    case 4: // Salva
                            // Salva o aggiorna
                        SaveLotto(false);
                        break;
                    case 5: // Elimina
                        this.lotti.DeleteRow();

                        break;
                }

            }
            catch (Exception e)
            {
                Shared.HandleError(this, e);
            }
        }
        #endregion

        #endregion

    }
}
