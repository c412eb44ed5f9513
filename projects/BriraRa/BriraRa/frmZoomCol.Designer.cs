namespace BriraRa
{
    partial class frmZoomCol
    {
        private System.Windows.Forms.ToolBar toolBar1;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo richiesto per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnOK = new System.Windows.Forms.ToolBarButton();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.btnDefault = new System.Windows.Forms.ToolBarButton();
            this.lsvCol = new System.Windows.Forms.ListView();
            this.btnUp = new System.Windows.Forms.PictureBox();
            this.btnDown = new System.Windows.Forms.PictureBox();
            this.btnRename = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnOK);
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.Buttons.Add(this.toolBarButton1);
            this.toolBar1.Buttons.Add(this.btnDefault);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // lsvCol
            // 
            this.lsvCol.CheckBoxes = true;
            this.lsvCol.FullRowSelect = true;
            this.lsvCol.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lsvCol.Location = new System.Drawing.Point(8, 8);
            this.lsvCol.Name = "lsvCol";
            this.lsvCol.Size = new System.Drawing.Size(192, 256);
            this.lsvCol.TabIndex = 2;
            this.lsvCol.View = System.Windows.Forms.View.Details;
            // 
            // btnUp
            // 
            this.btnUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUp.Location = new System.Drawing.Point(206, 8);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(24, 24);
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDown.Location = new System.Drawing.Point(206, 47);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(24, 24);
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnRename
            // 
            this.btnRename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRename.Location = new System.Drawing.Point(206, 87);
            this.btnRename.Name = "btnRename";
            this.btnRename.Size = new System.Drawing.Size(24, 24);
            this.btnRename.Click += new System.EventHandler(this.btnRename_Click);
            // 
            // frmZoomCol
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.btnRename);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.lsvCol);
            this.Controls.Add(this.toolBar1);
            this.Name = "frmZoomCol";
            this.Text = "Zoom setting";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.ListView lsvCol;
        private System.Windows.Forms.ToolBarButton btnOK;
        private System.Windows.Forms.PictureBox btnUp;
        private System.Windows.Forms.PictureBox btnDown;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton btnDefault;
        private System.Windows.Forms.PictureBox btnRename;
        private System.Windows.Forms.ToolBarButton btnCanc;

        protected override System.Windows.Forms.ToolBar StandardToolBar
        {
            get { return this.toolBar1; }
        }

        private ProfileGrid profgrid;
        private System.Data.DataTable dtSchema;
    }
}
