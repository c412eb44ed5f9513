/*
 * A borderless dialog that edits a date plus an hour and minute, exposed through the Data
 * property. InitUI builds the controls, fixes the size, runs the base setup and centres the form.
 * The OK and Annulla buttons only set DialogResult. Data can be read or set only after InitUI,
 * because the controls are created there.
 */
using BriraRa.controls;

namespace BriraRa
{
    /// <summary>
    /// Form in cui si inserisce la data di sistema.
    /// </summary>
    public class frmSettingDate : FormStack
    {
        private System.Windows.Forms.Button btnCanc;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDownHour;
        private System.Windows.Forms.NumericUpDown numericUpDownMin;
        private DateTimePicker dateTimePicker1;

        /// <summary>
        /// Costruttore esplicito. Disabilita la cache del form.
        /// </summary>
        public frmSettingDate()
        {
            EnableCache = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region " Windows Form Designer generated code "


        /// <summary>
        /// Inizializza od imposta le componenti del form
        /// </summary>
        private void InitializeComponent()
        {
            dateTimePicker1 = new DateTimePicker();
            this.btnCanc = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDownHour = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownMin = new System.Windows.Forms.NumericUpDown();
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Location = new System.Drawing.Point(8, 32);
            this.dateTimePicker1.Size = new System.Drawing.Size(77, 22);
            //
            // btnCanc
            // 
            this.btnCanc.Location = new System.Drawing.Point(124, 64);
            this.btnCanc.Size = new System.Drawing.Size(72, 25);
            this.btnCanc.Text = "Annulla";
            this.btnCanc.Click += new System.EventHandler(this.btnCanc_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(8, 64);
            this.btnOK.Size = new System.Drawing.Size(72, 25);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Size = new System.Drawing.Size(184, 16);
            this.label1.Text = "Inserire data/ora/minuti";
            // 
            // numericUpDownHour
            // 
            this.numericUpDownHour.Location = new System.Drawing.Point(89, 32);
            this.numericUpDownHour.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.numericUpDownHour.Size = new System.Drawing.Size(51, 22);
            // 
            // numericUpDownMin
            // 
            this.numericUpDownMin.Location = new System.Drawing.Point(145, 32);
            this.numericUpDownMin.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.numericUpDownMin.Size = new System.Drawing.Size(51, 22);
            // 
            // frmSettaData
            // 
            this.ClientSize = new System.Drawing.Size(202, 96);
            this.ControlBox = false;
            this.Controls.Add(this.numericUpDownMin);
            this.Controls.Add(this.numericUpDownHour);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCanc);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.dateTimePicker1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Text = "Imposta data sistema";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmSettaData_Paint);
        }

        public override void InitUI()
        {
            InitializeComponent();
            ClientSize = new System.Drawing.Size(202, 96);
            base.InitUI();
            Shared.CenterForm(this);
        }

        private void frmSettaData_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The rectangle is shrunk by one pixel in each direction so its right and bottom edges
            // stay inside the client area. This outline is the only border, since FormBorderStyle
            // is None.
            System.Drawing.Rectangle re = ClientRectangle;
            re.Height -= 1;
            re.Width -= 1;
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black);
            e.Graphics.DrawRectangle(pen, re);
        }

        #endregion

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            DialogResult = (System.Windows.Forms.DialogResult.OK);
        }
        private void btnCanc_Click(object sender, System.EventArgs e)
        {
            DialogResult = (System.Windows.Forms.DialogResult.Cancel);
        }
        /// <summary>
        /// restituisce o imposta la data del datetimepicker e o ore e minuti.
        /// </summary>
        public System.DateTime Data
        {
            // Seconds are always 0, and any time of day held by the picker is ignored: day D with
            // hour 9 and minute 5 gives D at 09:05:00.
            get { System.DateTime dt = dateTimePicker1.Value; return new System.DateTime(dt.Year, dateTimePicker1.Value.Month, dateTimePicker1.Value.Day, (int)numericUpDownHour.Value, (int)numericUpDownMin.Value, 0); }
            set
            {
                // The picker receives only the date part, while hour and minute go to the
                // spinners, whose maxima of 23 and 59 cover every value DateTime can hold.
                dateTimePicker1.Value = value.Date;
                numericUpDownHour.Value = value.Hour;
                numericUpDownMin.Value = value.Minute;
            }
        }
    }
}
