/*
 * Totals the payments collected within a date range and confirms their deposit. DiVers does the
 * reading: Read copies the two date pickers into it and calls its Read, and UpdateView shows its
 * ImpPagDoc, ImpPagSca and TotImpPag. Populate sets the default range, starting just after the end
 * of the last confirmed deposit when one is stored. Changing either date reloads the totals.
 * Confirming a deposit may print it, then stores the range end as the new last date and closes the
 * form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriraRa.controls;
using LorleTec.Core.Config;
using LorleTec.Core;

namespace BriraRa
{
    public class frmDiVers : FormStack 
	{
        private System.ComponentModel.IContainer components;
        private Label labelTotIncDoc;
        private Label lnkImpPagFat;
        private Label labelTotInc;
        private InputBox txtTotImpPag;
        private InputBox txtImpPagFat;
        private InputBox txtImpPag;
        private BriraRa.controls.GroupBox groupBoxFilter;
        private BriraRa.controls.GroupBox groupBoxInc;
        private System.Windows.Forms.DateTimePicker dateTimePickerDaData;
        private Label labelDaData;
        private System.Windows.Forms.DateTimePicker dateTimePickerAData;
        private Label labelAData;
        private ToolBar toolBar1;
        private ToolBarButton btnClose;
        private ToolBarButton btnReload;
        private ToolBarButton btnPrint;
        private ToolBarButton toolBarButton1;
        /// <summary>
        /// Created in LoadDataThread. Read uses it, so it must exist before Populate or any date
        /// change runs.
        /// </summary>
        private DiVers versamenti;
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls; the amount texts set here are overwritten by UpdateView.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelTotIncDoc = new System.Windows.Forms.Label();
            this.lnkImpPagFat = new System.Windows.Forms.Label();
            this.labelTotInc = new System.Windows.Forms.Label();
            this.txtTotImpPag = new BriraRa.controls.InputBox();
            this.txtImpPagFat = new BriraRa.controls.InputBox();
            this.txtImpPag = new BriraRa.controls.InputBox();
            this.groupBoxInc = new BriraRa.controls.GroupBox();
            this.groupBoxFilter = new BriraRa.controls.GroupBox();
            this.labelAData = new System.Windows.Forms.Label();
            this.dateTimePickerAData = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerDaData = new System.Windows.Forms.DateTimePicker();
            this.labelDaData = new System.Windows.Forms.Label();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnClose = new System.Windows.Forms.ToolBarButton();
            this.btnReload = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.btnPrint = new System.Windows.Forms.ToolBarButton();
            this.groupBoxInc.SuspendLayout();
            this.groupBoxFilter.SuspendLayout();
            base.SuspendLayout();
            // labelTotIncDoc
            this.labelTotIncDoc.Location = new System.Drawing.Point(14, 23);
            this.labelTotIncDoc.Name = "labelTotIncDoc";
            this.labelTotIncDoc.Size = new System.Drawing.Size(85, 16);
            this.labelTotIncDoc.Text = "Incassato doc";
            // lnkImpPagFat
            this.lnkImpPagFat.Location = new System.Drawing.Point(14, 52);
            this.lnkImpPagFat.Name = "lnkImpPagFat";
            this.lnkImpPagFat.Size = new System.Drawing.Size(85, 16);
            this.lnkImpPagFat.Text = "Incassato fatt.";
            // labelTotInc
            this.labelTotInc.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
            this.labelTotInc.Location = new System.Drawing.Point(14, 115);
            this.labelTotInc.Name = "labelTotInc";
            this.labelTotInc.Size = new System.Drawing.Size(92, 16);
            this.labelTotInc.Text = "Tot incassato";
            // txtTotImpPag
            this.txtTotImpPag.Location = new System.Drawing.Point(105, 113);
            this.txtTotImpPag.Name = "txtTotImpPag";
            this.txtTotImpPag.ReadOnly = true;
            this.txtTotImpPag.Size = new System.Drawing.Size(88, 21);
            this.txtTotImpPag.TabIndex = 18;
            this.txtTotImpPag.Text = "500.000,00";
            // txtImpPagFat
            this.txtImpPagFat.Location = new System.Drawing.Point(105, 50);
            this.txtImpPagFat.MaxLength = 15;
            this.txtImpPagFat.Name = "txtImpPagFat";
            this.txtImpPagFat.ReadOnly = true;
            this.txtImpPagFat.Size = new System.Drawing.Size(88, 21);
            this.txtImpPagFat.TabIndex = 20;
            this.txtImpPagFat.Text = "500.000,00";
            // txtImpPag
            this.txtImpPag.Location = new System.Drawing.Point(105, 21);
            this.txtImpPag.MaxLength = 15;
            this.txtImpPag.Name = "txtImpPag";
            this.txtImpPag.ReadOnly = true;
            this.txtImpPag.Size = new System.Drawing.Size(88, 21);
            this.txtImpPag.TabIndex = 21;
            this.txtImpPag.Text = "0,00";
            // groupBoxInc
            this.groupBoxInc.Controls.Add(this.txtTotImpPag);
            this.groupBoxInc.Controls.Add(this.labelTotIncDoc);
            this.groupBoxInc.Controls.Add(this.txtImpPag);
            this.groupBoxInc.Controls.Add(this.txtImpPagFat);
            this.groupBoxInc.Controls.Add(this.lnkImpPagFat);
            this.groupBoxInc.Controls.Add(this.labelTotInc);
            this.groupBoxInc.Location = new System.Drawing.Point(6, 76);
            this.groupBoxInc.Name = "groupBoxInc";
            this.groupBoxInc.Size = new System.Drawing.Size(228, 189);
            this.groupBoxInc.TabIndex = 22;
            // groupBoxFilter
            this.groupBoxFilter.Controls.Add(this.labelAData);
            this.groupBoxFilter.Controls.Add(this.dateTimePickerAData);
            this.groupBoxFilter.Controls.Add(this.dateTimePickerDaData);
            this.groupBoxFilter.Controls.Add(this.labelDaData);
            this.groupBoxFilter.Location = new System.Drawing.Point(6, 3);
            this.groupBoxFilter.Name = "groupBoxFilter";
            this.groupBoxFilter.Size = new System.Drawing.Size(228, 67);
            this.groupBoxFilter.TabIndex = 23;
            // labelAData
            this.labelAData.Location = new System.Drawing.Point(14, 39);
            this.labelAData.Name = "labelAData";
            this.labelAData.Size = new System.Drawing.Size(49, 16);
            this.labelAData.Text = "A Data";
            // dateTimePickerAData
            this.dateTimePickerAData.CustomFormat = "dd/MM/yyyy HH.mm";
            this.dateTimePickerAData.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerAData.Location = new System.Drawing.Point(69, 36);
            this.dateTimePickerAData.Name = "dateTimePickerAData";
            this.dateTimePickerAData.Size = new System.Drawing.Size(148, 22);
            this.dateTimePickerAData.TabIndex = 3;
            // dateTimePickerDaData
            this.dateTimePickerDaData.CustomFormat = "dd/MM/yyyy HH.mm";
            this.dateTimePickerDaData.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerDaData.Location = new System.Drawing.Point(69, 8);
            this.dateTimePickerDaData.Name = "dateTimePickerDaData";
            this.dateTimePickerDaData.Size = new System.Drawing.Size(148, 22);
            this.dateTimePickerDaData.TabIndex = 2;
            // labelDaData
            this.labelDaData.Location = new System.Drawing.Point(14, 12);
            this.labelDaData.Name = "labelDaData";
            this.labelDaData.Size = new System.Drawing.Size(49, 16);
            this.labelDaData.Text = "Da Data";
            // toolBar1
            this.toolBar1.Buttons.Add(this.btnClose);
            this.toolBar1.Buttons.Add(this.btnReload);
            this.toolBar1.Buttons.Add(this.toolBarButton1);
            this.toolBar1.Buttons.Add(this.btnPrint);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new ToolBarButtonClickEventHandler(toolBar1_ButtonClick);
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            base.ClientSize = new System.Drawing.Size(240, 268);
            base.Controls.Add(this.toolBar1);
            base.Controls.Add(this.groupBoxFilter);
            base.Controls.Add(this.groupBoxInc);
            this.Name = "frmDiVers";
            this.Text = "frmVers";
            this.groupBoxInc.ResumeLayout(false);
            this.groupBoxFilter.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        public frmDiVers()
		{
		}
        
        public override void InitUI()
        {
            WaitCursor.Show(true);

            this.InitializeComponent();

            // With the big toolbar, both group boxes move down 32 pixels and the lower one loses
            // 32 pixels of height, so its bottom edge stays in place.
            if (Shared.UseBigToolBar)
            {
                this.groupBoxFilter.Top += 32;
                this.groupBoxInc.Top += 32;
                this.groupBoxInc.Height -= 32;
            }

            base.InitUI();

            this.btnClose.ImageIndex = Shared.ToolBarButton.Undo;
            this.btnReload.ImageIndex = Shared.ToolBarButton.Reload;
            this.btnPrint.ImageIndex = Shared.ToolBarButton.FileSave;

            // Both pickers share one handler, so setting either value later, including in
            // Populate, re-reads the totals.
            this.dateTimePickerDaData.ValueChanged += new EventHandler(this.dateTimePickerDates_ValueChanged);
            this.dateTimePickerAData.ValueChanged += new EventHandler(this.dateTimePickerDates_ValueChanged);

            WaitCursor.Show(false);
        }
        
        public override void LoadDataThread()
        {
            this.versamenti = new DiVers(OneData.Data);
        }

        public override void Populate()
        {
            // Default range runs from midnight today to the current hour and minute; at 17:42 it
            // is 00:00 to 17:42. LoadLastPrintDate may then move the start.
            this.dateTimePickerDaData.Value = DateTime.Now.Date;
            this.dateTimePickerAData.Value = new DateTime(this.dateTimePickerDaData.Value.Year, this.dateTimePickerDaData.Value.Month, this.dateTimePickerDaData.Value.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);

            this.LoadLastPrintDate();

            this.Read();
            this.UpdateView();
            
            base.Populate();
        }
        
        protected override ToolBar StandardToolBar
        {
            get { return this.toolBar1; }
        }

        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e) 
		{
			// The button's position in toolBar1 picks the action, so the order of Buttons.Add in
			// InitializeComponent must match the cases below.
			this.ToolbarManager(this.toolBar1.Buttons.IndexOf(e.Button));
        }
        
        private void ToolbarManager(int buttonIndex)
        {
            try
            {
                switch (buttonIndex)
                {
                    case 0:
                        this.DoExit();
                        break;
                    case 1:
                        this.DoFind();
                        break;
                    // Index 2 is the separator button and does nothing.
                    case 2:
                        break;
                    case 3:
                        this.DoPrint();
                        break;
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

		private void DoPrint() 
		{
			try 
			{
                // After Yes, the last date is saved and the form closes whether or not the report
                // is printed, including when no report engine is configured.
                if (MessageBox.Show(string.Format("Confermi il versamento di {0}€?", this.versamenti.TotImpPag), "Conferma versamento", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // Port number read from the options, default 0. The print dialog may replace
                    // it with its own ComStampa before printing.
                    int num = Shared.Options.ReadValue("COM Bluetooth/IrDa", 0, "BriraRa", "Globali").AsInt;
                    if (OptionGlobal.ReadReportEngine() != OptionGlobal.OpzReportEngine.Disable)
                    {
                        frmStampaDoc fsPushForm = (frmStampaDoc)Shared.fs.PushForm(typeof(frmStampaDoc), new object[] { num });
                        fsPushForm.Message = "Stampare la distinta di versamento?";
                        DialogResult dlgResult = fsPushForm.ShowDialog();
                        num = fsPushForm.ComStampa;
                        Shared.fs.Pop();
                        if (dlgResult == DialogResult.OK)
                        {
                            Global.Print(num, 1, "divers", this.versamenti);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Nessun componente di stampa configurato. Impossibile stampare", "Stampa versamento");
                    }
                    this.SaveLastPrintDate();
                    this.DoExit();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void LoadLastPrintDate()
        {
            string text = "BriraRa.Preference.LastPrintDate." + this.Name;
            DateTime dateTime;
            if (Conversions.TryParseDateTime(Shared.Options.ReadValue(text, "").AsString, out dateTime))
            {
                // The next range starts one minute after the saved end, so a saved 17:42 gives
                // 17:43. A missing or unreadable value leaves the start unchanged.
                this.dateTimePickerDaData.Value = dateTime.AddMinutes(1.0);
            }
        }

        private void SaveLastPrintDate()
        {
            string key = "BriraRa.Preference.LastPrintDate." + this.Name;
            // Stored as DateTime.ToString text, which LoadLastPrintDate parses back through
            // Conversions.TryParseDateTime.
            string value = this.dateTimePickerAData.Value.ToString();
            Shared.Options.WriteValue(value, key);
        }

        private void DoFind()
        {
            try
            {
                this.Read();
                this.UpdateView();
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        private void DoExit()
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void dateTimePickerDates_ValueChanged(object sender, EventArgs e)
        {
            // When the start reaches or passes the end, the end moves to midnight after the
            // start's day: a start of 17:43 with an end of 17:42 gives an end of 00:00 the next
            // day. The handler is detached from the end picker while setting it, so the change
            // does not re-enter this method, and is then reattached.
            if (this.dateTimePickerDaData.Value >= this.dateTimePickerAData.Value)
            {
                this.dateTimePickerAData.ValueChanged -= new EventHandler(this.dateTimePickerDates_ValueChanged);
                DateTime dateTime = this.dateTimePickerDaData.Value.AddDays(1.0);
                this.dateTimePickerAData.Value = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
                this.dateTimePickerAData.ValueChanged += new EventHandler(this.dateTimePickerDates_ValueChanged);
            }
            this.Read();
            this.UpdateView();
        }

        private void Read()
        {
            this.versamenti.DaDataPag = this.dateTimePickerDaData.Value;
            this.versamenti.ADataPag = this.dateTimePickerAData.Value;
            this.versamenti.Read();
        }

        private void UpdateView()
        {
            this.txtImpPag.Text = this.versamenti.ImpPagDoc.ToString(FormatToVideo.FORMAT_IMPORTO);
            this.txtImpPagFat.Text = this.versamenti.ImpPagSca.ToString(FormatToVideo.FORMAT_IMPORTO);
            this.txtTotImpPag.Text = this.versamenti.TotImpPag.ToString(FormatToVideo.FORMAT_IMPORTO);
            // Printing is enabled only when the total is nonzero.
            this.btnPrint.Enabled = this.versamenti.TotImpPag != 0m;
        }
    }
}
