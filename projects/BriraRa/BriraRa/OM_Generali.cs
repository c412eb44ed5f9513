/*
 * Two dialog forms built on FormStack are defined here: a numeric keypad that edits one decimal
 * value in a text box, and an error box that shows a message passed in through args. Neither
 * constructor builds any controls; InitializeComponent runs inside the InitUI override, so control
 * fields stay null until InitUI is called. On the keypad, the caller sets NumInput before showing
 * the form and reads it back after OK. Digit keys and function keys each share one click handler,
 * which works on txtInput's text and caret.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
	//*****************************************
	#region frmTastNum	
	//*****************************************
	public class frmTastNum : FormStack
	{
		private Button btn1Min;
		private Button btn1Plus;
		private Button btn5Min;
		private Button btn5Plus;
		private Button btn10Min;
		private Button btn10Plus;
		private Button btnComma;
		private Button button45;
		private Button button44;
		private Button button43;
		private Button button42;
		private Button button41;
		private Button button40;
		private Button button39;
		private Button button38;
		private Button button37;
		private Button button36;
		private Button btnDel;
		private Button btnBack;
		private TextBox txtInput;
		private Button btnCanc;
		private Button btnMinus;
		private Label labelInfo;
		private Button btnOK;

		/// <summary>
		/// This is applied only when NumInput is set, so set it first; the default '\0' leaves the
		/// input readable.
		/// </summary>
		public char PasswordChar;
		public override string Text
		{
			get
			{
				// Mono's Form constructor reads and sets Text before InitUI builds labelInfo.
				return labelInfo == null ? base.Text : labelInfo.Text;
			}
			set
			{
				base.Text = value;
				if (labelInfo == null)
					return;
				// The placeholder title "Business Mobile" leaves the info label blank, but
				// base.Text still gets the full value.
				if (value == "Business Mobile")
					labelInfo.Text = "";
				else labelInfo.Text = value;
			}
		}

		public frmTastNum()
		{
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btn1Min = new Button();
			this.btn1Plus = new Button();
			this.btn5Min = new Button();
			this.btn10Min = new Button();
			this.btn10Plus = new Button();
			this.btn5Plus = new Button();
			this.btnComma = new Button();
			this.button45 = new Button();
			this.button44 = new Button();
			this.button43 = new Button();
			this.button42 = new Button();
			this.button41 = new Button();
			this.button40 = new Button();
			this.button39 = new Button();
			this.button38 = new Button();
			this.button37 = new Button();
			this.button36 = new Button();
			this.btnDel = new Button();
			this.btnBack = new Button();
			this.txtInput = new System.Windows.Forms.TextBox();
			this.btnCanc = new Button();
			this.btnOK = new Button();
			this.btnMinus = new Button();
			this.labelInfo = new System.Windows.Forms.Label();
			base.SuspendLayout();
			this.btn1Min.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)7, System.Drawing.FontStyle.Regular);
			this.btn1Min.Location = new System.Drawing.Point(0x90, 0x72);
			this.btn1Min.Name = "btn1Min";
			this.btn1Min.Size = new System.Drawing.Size(30, 30);
			this.btn1Min.TabIndex = 1;
			this.btn1Min.Text = "-1";
			this.btn1Min.Click += new EventHandler(this.btnFunc_Click);
			this.btn1Plus.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)7, System.Drawing.FontStyle.Regular);
			this.btn1Plus.Location = new System.Drawing.Point(0x70, 0x72);
			this.btn1Plus.Name = "btn1Plus";
			this.btn1Plus.Size = new System.Drawing.Size(30, 30);
			this.btn1Plus.TabIndex = 2;
			this.btn1Plus.Text = "+1";
			this.btn1Plus.Click += new EventHandler(this.btnFunc_Click);
			this.btn5Min.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)7, System.Drawing.FontStyle.Regular);
			this.btn5Min.Location = new System.Drawing.Point(0x90, 0x52);
			this.btn5Min.Name = "btn5Min";
			this.btn5Min.Size = new System.Drawing.Size(30, 30);
			this.btn5Min.TabIndex = 3;
			this.btn5Min.Text = "-5";
			this.btn5Min.Click += new EventHandler(this.btnFunc_Click);
			this.btn5Plus.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)7, System.Drawing.FontStyle.Regular);
			this.btn5Plus.Location = new System.Drawing.Point(0x70, 0x52);
			this.btn5Plus.Name = "btn5Plus";
			this.btn5Plus.Size = new System.Drawing.Size(30, 30);
			this.btn5Plus.TabIndex = 4;
			this.btn5Plus.Text = "+5";
			this.btn5Plus.Click += new EventHandler(this.btnFunc_Click);
			this.btn10Min.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)7, System.Drawing.FontStyle.Regular);
			this.btn10Min.Location = new System.Drawing.Point(0x90, 0x32);
			this.btn10Min.Name = "btn10Min";
			this.btn10Min.Size = new System.Drawing.Size(30, 30);
			this.btn10Min.TabIndex = 5;
			this.btn10Min.Text = "-10";
			this.btn10Min.Click += new EventHandler(this.btnFunc_Click);
			this.btn10Plus.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)7, System.Drawing.FontStyle.Regular);
			this.btn10Plus.Location = new System.Drawing.Point(0x70, 0x32);
			this.btn10Plus.Name = "btn10Plus";
			this.btn10Plus.Size = new System.Drawing.Size(30, 30);
			this.btn10Plus.TabIndex = 6;
			this.btn10Plus.Text = "+10";
			this.btn10Plus.Click += new EventHandler(this.btnFunc_Click);
			this.btnComma.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.btnComma.Location = new System.Drawing.Point(0x48, 0x92);
			this.btnComma.Name = "btnComma";
			this.btnComma.Size = new System.Drawing.Size(30, 30);
			this.btnComma.TabIndex = 7;
			this.btnComma.Text = ",";
			this.btnComma.Click += new EventHandler(this.btnFunc_Click);
			this.button45.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button45.Location = new System.Drawing.Point(8, 0x92);
			this.button45.Name = "button45";
			this.button45.Size = new System.Drawing.Size(30, 30);
			this.button45.TabIndex = 8;
			this.button45.Text = "0";
			this.button45.Click += new EventHandler(this.btnNum_Click);
			this.button44.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button44.Location = new System.Drawing.Point(0x48, 0x32);
			this.button44.Name = "button44";
			this.button44.Size = new System.Drawing.Size(30, 30);
			this.button44.TabIndex = 9;
			this.button44.Text = "9";
			this.button44.Click += new EventHandler(this.btnNum_Click);
			this.button43.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button43.Location = new System.Drawing.Point(40, 50);
			this.button43.Name = "button43";
			this.button43.Size = new System.Drawing.Size(30, 30);
			this.button43.TabIndex = 10;
			this.button43.Text = "8";
			this.button43.Click += new EventHandler(this.btnNum_Click);
			this.button42.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button42.Location = new System.Drawing.Point(8, 50);
			this.button42.Name = "button42";
			this.button42.Size = new System.Drawing.Size(30, 30);
			this.button42.TabIndex = 11;
			this.button42.Text = "7";
			this.button42.Click += new EventHandler(this.btnNum_Click);
			this.button41.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button41.Location = new System.Drawing.Point(0x48, 0x52);
			this.button41.Name = "button41";
			this.button41.Size = new System.Drawing.Size(30, 30);
			this.button41.TabIndex = 12;
			this.button41.Text = "6";
			this.button41.Click += new EventHandler(this.btnNum_Click);
			this.button40.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button40.Location = new System.Drawing.Point(40, 82);
			this.button40.Name = "button40";
			this.button40.Size = new System.Drawing.Size(30, 30);
			this.button40.TabIndex = 13;
			this.button40.Text = "5";
			this.button40.Click += new EventHandler(this.btnNum_Click);
			this.button39.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button39.Location = new System.Drawing.Point(8, 82);
			this.button39.Name = "button39";
			this.button39.Size = new System.Drawing.Size(30, 30);
			this.button39.TabIndex = 14;
			this.button39.Text = "4";
			this.button39.Click += new EventHandler(this.btnNum_Click);
			this.button38.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button38.Location = new System.Drawing.Point(0x48, 0x72);
			this.button38.Name = "button38";
			this.button38.Size = new System.Drawing.Size(30, 30);
			this.button38.TabIndex = 15;
			this.button38.Text = "3";
			this.button38.Click += new EventHandler(this.btnNum_Click);
			this.button37.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button37.Location = new System.Drawing.Point(40, 114);
			this.button37.Name = "button37";
			this.button37.Size = new System.Drawing.Size(30, 30);
			this.button37.TabIndex = 0x10;
			this.button37.Text = "2";
			this.button37.Click += new EventHandler(this.btnNum_Click);
			this.button36.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.button36.Location = new System.Drawing.Point(8, 114);
			this.button36.Name = "button36";
			this.button36.Size = new System.Drawing.Size(30, 30);
			this.button36.TabIndex = 0x11;
			this.button36.Text = "1";
			this.button36.Click += new EventHandler(this.btnNum_Click);
			this.btnDel.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)10, System.Drawing.FontStyle.Regular);
			this.btnDel.Location = new System.Drawing.Point(0x90, 0x92);
			this.btnDel.Name = "btnDel";
			this.btnDel.Size = new System.Drawing.Size(30, 30);
			this.btnDel.TabIndex = 0x12;
			this.btnDel.Text = "C";
			this.btnDel.Click += new EventHandler(this.btnFunc_Click);
			this.btnBack.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)6, System.Drawing.FontStyle.Regular);
			this.btnBack.Location = new System.Drawing.Point(0x70, 0x92);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(30, 30);
			this.btnBack.TabIndex = 0x13;
			this.btnBack.Text = "<-";
			this.btnBack.Click += new EventHandler(this.btnFunc_Click);
			this.txtInput.Location = new System.Drawing.Point(8, 0x19);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(166, 21);
			this.txtInput.TabIndex = 20;
			this.btnCanc.Location = new System.Drawing.Point(0x66, 180);
			this.btnCanc.Name = "btnCanc";
			this.btnCanc.Size = new System.Drawing.Size(72, 0x19);
			this.btnCanc.TabIndex = 0x15;
			this.btnCanc.Text = "Annulla";
			this.btnCanc.Click += new EventHandler(this.btnCanc_Click);
			this.btnOK.Location = new System.Drawing.Point(8, 180);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 0x19);
			this.btnOK.TabIndex = 0x16;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			this.btnMinus.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)12, System.Drawing.FontStyle.Regular);
			this.btnMinus.Location = new System.Drawing.Point(40, 0x92);
			this.btnMinus.Name = "btnMinus";
			this.btnMinus.Size = new System.Drawing.Size(30, 30);
			this.btnMinus.TabIndex = 0;
			this.btnMinus.Text = "-";
			this.btnMinus.Click += new EventHandler(this.btnFunc_Click);
			this.labelInfo.BackColor = System.Drawing.Color.FromArgb(0xe0, 0xe0, 0xe0);
			this.labelInfo.Location = new System.Drawing.Point(8, 2);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(166, 0x13);
			this.labelInfo.TextAlign = ContentAlignment.TopCenter;
			base.AutoScaleMode = AutoScaleMode.Inherit;
			base.ClientSize = new System.Drawing.Size(182, 0xd0);
			base.ControlBox = false;
			base.Controls.Add(this.labelInfo);
			base.Controls.Add(this.btnMinus);
			base.Controls.Add(this.btn1Min);
			base.Controls.Add(this.btn1Plus);
			base.Controls.Add(this.btn5Min);
			base.Controls.Add(this.btn5Plus);
			base.Controls.Add(this.btn10Min);
			base.Controls.Add(this.btn10Plus);
			base.Controls.Add(this.btnComma);
			base.Controls.Add(this.button45);
			base.Controls.Add(this.button44);
			base.Controls.Add(this.button43);
			base.Controls.Add(this.button42);
			base.Controls.Add(this.button41);
			base.Controls.Add(this.button40);
			base.Controls.Add(this.button39);
			base.Controls.Add(this.button38);
			base.Controls.Add(this.button37);
			base.Controls.Add(this.button36);
			base.Controls.Add(this.btnDel);
			base.Controls.Add(this.btnBack);
			base.Controls.Add(this.txtInput);
			base.Controls.Add(this.btnCanc);
			base.Controls.Add(this.btnOK);
			base.FormBorderStyle = FormBorderStyle.None;
			base.Name = "frmTastNum";
			this.Text = "Tastiera Numerica";
			base.Paint += new System.Windows.Forms.PaintEventHandler(this.frmTastNum_Paint);
			base.Activated += new EventHandler(this.frmTastNum_Activated);
			base.ResumeLayout(false);
		}

		public override void InitUI()
		{
			// Controls must exist before base.InitUI and CenterForm run, and before the comma
			// key's text is replaced below.
			InitializeComponent();

			this.ClientSize = new System.Drawing.Size(182, 208);

			base.InitUI();
			Shared.CenterForm(this);

			// The comma key shows the current culture's currency decimal separator, the same
			// string InsComma inserts, so the label always matches what it types.
			btnComma.Text = System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;

			// btnMinus also has TabIndex 0; these lines make txtInput a tab stop and add Enter and
			// Escape handling to it.
			txtInput.TabIndex = 0;
			txtInput.TabStop = true;
			txtInput.KeyDown += new KeyEventHandler(txtInput_KeyDown);


		}

		private void txtInput_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Keys.Enter and Keys.Return are the same value. Setting DialogResult closes a form
			// shown with ShowDialog, so these keys act like OK and Cancel.
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
				this.DialogResult = DialogResult.OK;
			else if (e.KeyCode == Keys.Escape)
				this.DialogResult = DialogResult.Cancel;
		}

		private void frmTastNum_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the right
			// and bottom border lines visible.
			Rectangle pib = this.ClientRectangle;
			pib.Height -= 1;
			pib.Width -= 1;
			Pen px = new Pen(Color.Black);
			e.Graphics.DrawRectangle(px, pib);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void btnCanc_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// With a selection, the digit replaces the selected text. With the caret after position 0,
		/// it is inserted there. At position 0 it is appended, so "12" with the caret at 0 becomes
		/// "123".
		/// </summary>
		private void btnNum_Click(object sender, System.EventArgs e)
		{
			// Only the ten digit buttons use this handler, so the button text is always a single
			// digit.
			Button a = (Button)sender;

			int ns = txtInput.SelectionStart;

			if (txtInput.SelectionLength > 0)
			{
				txtInput.Text = txtInput.Text.Remove(ns, txtInput.SelectionLength).Insert(ns, a.Text);
				// Assigning Text moves the caret, so it is put back just after the new digit.
				txtInput.SelectionStart = ns + 1;
				return;
			}

			if (ns > 0)
			{
				txtInput.Text = txtInput.Text.Insert(ns, a.Text);
				txtInput.SelectionStart = ns + 1;
				return;
			}

			txtInput.Text += a.Text;
		}

		private void btnFunc_Click(object sender, System.EventArgs e)
		{
			// One handler serves every function key and picks the action by comparing the sender
			// with each button field.
			if (sender.Equals(btn10Plus))
				txtInput.Text = Calculate(10);
			else if (sender.Equals(btn10Min))
				txtInput.Text = Calculate(-10);
			else if (sender.Equals(btn5Plus))
				txtInput.Text = Calculate(5);
			else if (sender.Equals(btn5Min))
				txtInput.Text = Calculate(-5);
			else if (sender.Equals(btn1Plus))
				txtInput.Text = Calculate(1);
			else if (sender.Equals(btn1Min))
				txtInput.Text = Calculate(-1);
			else if (sender.Equals(btnBack))
				Back();
			else if (sender.Equals(btnDel))
				Del();
			else if (sender.Equals(btnComma))
				InsComma();
			else if (sender.Equals(btnMinus))
				InsMinus();
		}

		/// <summary>
		/// The sum is formatted with the current culture, so the separator matches the one InsComma
		/// inserts.
		/// </summary>
		private string Calculate(decimal val)
		{
			// The step is added to the parsed text, so "7" with the -10 key becomes "-3".
			return (Conversions.ToDecimal(txtInput.Text) + val).ToString();
		}

		private void InsComma()
		{
			// Only one separator is allowed. It is always appended at the end, whatever the caret
			// position.
			if (txtInput.Text.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator) == -1)
				txtInput.Text += System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
		}

		/// <summary>
		/// This only adds a leading sign and never removes one.
		/// </summary>
		private void InsMinus()
		{
			// A '-' anywhere in the text blocks this, not only a leading one.
			if (txtInput.Text.IndexOf('-') == -1)
				txtInput.Text = "-" + txtInput.Text;
		}

		/// <summary>
		/// Selecting the "0" lets the next digit replace it through the selection branch of
		/// btnNum_Click.
		/// </summary>
		private void Del()
		{
			txtInput.Text = "0";
			txtInput.SelectAll();
		}

		/// <summary>
		/// This removes the character before the caret, or SelectionLength characters starting one
		/// before the selection. For example, "1234" with the caret at 2 becomes "134". A caret at
		/// 0 does nothing, and text of one character or less resets to "0".
		/// </summary>
		private void Back()
		{
			if (txtInput.Text.Length > 1)
			{
				if (txtInput.SelectionStart > 0)
				{
					int s = txtInput.SelectionStart - 1;
					int l = (txtInput.SelectionLength == 0 ? 1 : txtInput.SelectionLength);
					txtInput.Text = txtInput.Text.Remove(s, l);
					txtInput.SelectionStart = s;
				}
			}
			else Del();
		}

		public decimal NumInput
		{
			get
			{
				// This parses whatever the box holds now, so callers should read it only after the
				// dialog returns OK.
				return Conversions.ToDecimal(txtInput.Text);
			}
			set
			{
				// When masked, one PasswordChar is shown per character of the formatted value, so
				// 12.5 shows four.
				if (PasswordChar != '\0')
					txtInput.PasswordChar = PasswordChar;
				// The value is formatted with the current culture, matching the separator the keys
				// insert.
				txtInput.Text = value.ToString();
				txtInput.SelectAll();
			}
		}

		private void frmTastNum_Activated(object sender, System.EventArgs e)
		{
		}

		#endregion frmTastNum
	}

	#region frmError
	//*****************************************
	public class frmError : FormStack
	{
		private Label label1;
		private Button cmdOK;
		private TextBox textError;


		public frmError()
		{
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.textError = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cmdOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// textError
			//
			this.textError.Location = new System.Drawing.Point(8, 32);
			this.textError.Multiline = true;
			this.textError.Name = "textError";
			this.textError.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textError.Size = new System.Drawing.Size(224, 224);
			this.textError.TabIndex = 2;
			//
			// label1
			//
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Si  verificato il seguente errore:";
			//
			// cmdOK
			//
			this.cmdOK.Location = new System.Drawing.Point(80, 264);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(72, 24);
			this.cmdOK.TabIndex = 0;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			//
			// frmError
			//
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(240, 295);
			this.ControlBox = false;
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textError);
			this.Name = "frmError";
			this.Text = "Error";
			this.ResumeLayout(false);

		}

		public override void InitUI()
		{
			// This follows the same order as the keypad: controls first, then the base setup.
			InitializeComponent();

			base.InitUI();
		}

		public override void Populate()
		{

			// Populate needs args set beforehand. Only the first element is shown, as its ToString
			// text.
			if (args == null)
				throw new ArgumentException
					("Argomenti non assegnati");
			{
				textError.Text = args[0].ToString();
			}
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// The shared flag is set before DialogResult, so it is already true when the caller of
			// the dialog resumes.
			Shared.CanExit = true;
			this.DialogResult = DialogResult.OK;
		}

		#endregion frmError

	}
}
