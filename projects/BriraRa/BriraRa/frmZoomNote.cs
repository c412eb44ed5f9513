/*
 * Lets the user edit a note's text, with a drop-down of stored notes for a note type and an entity
 * (anaTipo, anaCod). A stored note can be appended to the text, and the current text can be saved
 * as a new stored note. InitUI builds the controls, LoadDataThread unpacks four arguments into
 * fields, and Populate uses those fields to fill the text box and the list. Two picture boxes act
 * as buttons, and their shared mouse handlers record the pressed one so the paint handler can
 * frame it. The toolbar closes the form with OK or Cancel, and the caller reads the edited text
 * through GetValue.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using BriraRa;
using BriraRa.controls;

namespace BriraRa
{
	/// <summary>
	/// Zoom per editare le note
	/// </summary>
	public class frmZoomNote : FormStack
	{
		private string nota = "";
		private TbNote.TipoNota tipo;
		private string anaTipo = "";
		private int anaCod;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnOK;
		private System.Windows.Forms.ComboBox cmbNote;
		private BriraRa.controls.InputBox txtNota;
		private System.Windows.Forms.PictureBox btnSave;

		private System.Windows.Forms.PictureBox btnAdd;

		private System.Windows.Forms.ToolBarButton btnCanc;

		/// <summary>
		/// Picture box currently held down, or null; MouseDown sets it, MouseUp clears it, and
		/// btnNote_Paint reads it to draw the pressed frame.
		/// </summary>
		private PictureBox buttonRowClicked;

		public frmZoomNote()
		{
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);

		}


		private void InitializeComponent() 
		{
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnOK = new System.Windows.Forms.ToolBarButton();
			this.btnCanc = new System.Windows.Forms.ToolBarButton();
			this.cmbNote = new System.Windows.Forms.ComboBox();
			this.txtNota = new BriraRa.controls.InputBox();
			this.btnSave = new System.Windows.Forms.PictureBox();
			this.btnAdd = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.Add(this.btnOK);
			this.toolBar1.Buttons.Add(this.btnCanc);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// cmbNote
			// 
			this.cmbNote.Location = new System.Drawing.Point(8, 11);
			this.cmbNote.Name = "cmbNote";
			this.cmbNote.Size = new System.Drawing.Size(160, 22);
			this.cmbNote.TabIndex = 1;
			// 
			// txtNota
			// 
			this.txtNota.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.txtNota.Location = new System.Drawing.Point(8, 39);
			this.txtNota.Name = "txtNota";
			this.txtNota.Size = new System.Drawing.Size(223, 219);
			this.txtNota.TabIndex = 2;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(210, 13);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(20, 20);
			this.btnSave.Click += new System.EventHandler(this.btnNote_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(180, 11);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(22, 22);
			this.btnAdd.Click += new System.EventHandler(this.btnNote_Click);
			// 
			// frmZoomNote
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.txtNota);
			this.Controls.Add(this.cmbNote);
			this.Controls.Add(this.toolBar1);
			this.Name = "frmZoomNote";
			this.Text = "Zoom note";
			this.ResumeLayout(false);

		}

		protected override System.Windows.Forms.ToolBar StandardToolBar
		{
			get 
			{
				return toolBar1;
			}
		}

		public override void InitUI()
		{
			
			// Controls are created here rather than in the constructor, so they exist only after
			// InitUI has run.
			InitializeComponent();

			base.InitUI();
			txtNota.ShowKeyboard = Shared.ShowKeyboardAlpha;

			// On big screens the "32_" prefix selects the larger image resources.
			string subPath = "";
			if (Shared.IsBigScreen)
				subPath = "32_";
			btnOK.ImageIndex = Shared.ToolBarButton.Apply;
			btnCanc.ImageIndex = Shared.ToolBarButton.Undo;

			btnAdd.Image = ResourceManager.GetImage(subPath + "down.bmp");
			btnSave.Image = ResourceManager.GetImage(subPath + "filesave.bmp");

			this.btnAdd.Paint += new PaintEventHandler(btnNote_Paint);
			this.btnSave.Paint += new PaintEventHandler(btnNote_Paint);
			this.btnAdd.MouseDown += new MouseEventHandler(btnNote_MouseDown);
			this.btnSave.MouseDown += new MouseEventHandler(btnNote_MouseDown);
			this.btnAdd.MouseUp += new MouseEventHandler(btnNote_MouseUp);
			this.btnSave.MouseUp += new MouseEventHandler(btnNote_MouseUp);
		}

		public override void LoadDataThread()
		{
			if (args == null)
				throw new ArgumentException("Argomenti non assegnati");

			// Expected order is note text, note type, anaTipo string and anaCod int; a wrong type
			// at any position makes its cast below throw.
			if (args.Length != 4)
				throw new ArgumentException("Numero parametri errato");

			nota = (string)this.args[0];
			tipo = (TbNote.TipoNota)this.args[1];
			anaTipo = (string)this.args[2];
			anaCod = (int)this.args[3];

			base.LoadDataThread();
		}

		public override void Populate()
		{
			txtNota.Text = nota;
			cmbNote.DataSource = TbNote.GetList(tipo, anaTipo, anaCod);
		}

		public string GetValue()
		{
			return txtNota.Text;
		}

		private void btnNote_Click(object sender, System.EventArgs e)
		{
			if (sender.Equals(btnAdd))
			{
				// Appends the selected stored note after a space, so "abc" plus "def" gives "abc
				// def".
				txtNota.Text = txtNota.Text + " " + cmbNote.Text;
			}
			else if (sender.Equals(btnSave))
			{
				TbNote.AddNote(tipo, txtNota.Text);
				// Reloads the list so the note just saved appears in the drop-down.
				cmbNote.DataSource = TbNote.GetList(tipo, anaTipo, anaCod);
			}
		}
		private void btnNote_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (sender.Equals(buttonRowClicked))
			{
				Rectangle Rect = ((PictureBox)sender).ClientRectangle;
				// DrawRectangle covers width+1 by height+1 pixels, so shrinking by one keeps the
				// right and bottom edges inside the box.
				Rect.Height = Rect.Height - 1;
				Rect.Width = Rect.Width - 1;
				Pen p = new Pen(Color.Black);
				e.Graphics.DrawRectangle(p, Rect);
			}
		}
		private void btnNote_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			buttonRowClicked = null;
			((PictureBox)sender).Invalidate();
		}
		private void btnNote_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			buttonRowClicked = (PictureBox)sender;
			((PictureBox)sender).Invalidate();
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The button's position in the toolbar picks the action: 0 is OK and 1 is Cancel.
			ToolbarManager(toolBar1.Buttons.IndexOf(e.Button));
		}

		private void ToolbarManager(int buttonIndex)
		{
			switch (buttonIndex)
			{
				case 0:
					this.DialogResult = DialogResult.OK;
					break;
				case 1:
					this.DialogResult = DialogResult.Cancel;
					break;
			}
		}
	}
}
