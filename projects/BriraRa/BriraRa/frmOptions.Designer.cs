namespace BriraRa
{
    partial class frmOptions
    {
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxValue = new BriraRa.controls.InputBox();
            this.label2 = new System.Windows.Forms.Label();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.listViewKey = new System.Windows.Forms.ListView();
            this.labelDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxValue
            // 
            this.textBoxValue.Location = new System.Drawing.Point(101, 242);
            this.textBoxValue.MaxLength = 50;
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new System.Drawing.Size(131, 20);
            this.textBoxValue.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 244);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(87, 16);
            this.label2.Text = "Valore chiave";
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // listViewKey
            // 
            this.listViewKey.Location = new System.Drawing.Point(8, 3);
            this.listViewKey.Name = "listViewKey";
            this.listViewKey.Size = new System.Drawing.Size(224, 143);
            this.listViewKey.TabIndex = 0;
            this.listViewKey.View = System.Windows.Forms.View.Details;
            this.listViewKey.SelectedIndexChanged += new System.EventHandler(this.listViewKey_SelectedIndexChanged);
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(8, 149);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(224, 87);
            this.labelDescription.Text = "label3";
            // 
            // frmOptions
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.listViewKey);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxValue);
            this.Controls.Add(this.toolBar1);
            this.MinimizeBox = false;
            this.Name = "frmOptions";
            this.Text = "Opzioni";
            this.ResumeLayout(false);
        }

        #endregion

        private BriraRa.controls.InputBox textBoxValue;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton btnCanc;
        private System.Windows.Forms.ListView listViewKey;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label label2;
        protected override System.Windows.Forms.ToolBar StandardToolBar
        {
            get { return this.toolBar1; }
        }

    }
}
