/*
 * Sets up a sync screen where the user picks a mode (plain sync, upload only, an XE load or unload
 * document with a date, or end-of-day closing) and then starts a sync by pressing one of the
 * shortcut buttons built from the configured connections. The constructor runs InitUI, which
 * builds the controls, the buttons and the per-connection "Test conn." menu items, and then
 * Populate, which resets the choices and counters. panelSync_Click loads the chosen connection,
 * turns the controls into sync options and runs SyncBriraRaClient.SyncAll. The client's events
 * feed a progress window and, through Invoke, the counters in grpStato. The form stays disabled
 * from the start of a sync until that progress window closes.
 */
using System;
using System.Net;

using System.Drawing;
using System.Windows.Forms;

using BriraRa.controls;
using LorleTec.Core.Config;
using One.Core.Exceptions;
using One.Sync;


namespace BriraRa {
    /// <summary>
    /// Screen built on FormStack; the base form gets its toolbar through the StandardToolBar
    /// override.
    /// </summary>
    public class frmSync : FormStack {

        private BriraRa.controls.GroupBox grpStato;

        private Label label2;
        private InputBox txtInviati;
        private InputBox txtRicevuti;
        private InputBox txtConflitti;
        private InputBox txtTempo;
        private ToolBar toolBar1;
        private ToolBarButton toolBarButtonExtraMenu;
        private ToolBarButton btnCanc;

        private BriraRa.controls.GroupBox grpTipo;

        private Label label3;
        private Label label5;

        private RadioButton optSync;
        private RadioButton optXECar;
        private RadioButton optXEScar;
        private RadioButton optFineGior;
        private BriraRa.controls.DateTimePicker dtpDataXECar;
        private BriraRa.controls.DateTimePicker dtpDataXEScar;
        private Label label1;
        private CheckBox chkInviaSolo;
        private System.Windows.Forms.Panel pnlTasti;
        private ComboBox comboBoxSyncImage;
        private Label label4;
        private System.Windows.Forms.ContextMenu contextMenu;

        private MenuPanel pnl;
        /// <summary>
        /// Holds Tasto entries whose index order matches the order of the connections; its Count
        /// (three) caps how many shortcut buttons are created.
        /// </summary>
        private System.Collections.ArrayList tasti;

        public delegate void SyncTerminateEventHandler(SyncTerminatedEventArgs e);

        /// <summary>
        /// Cached delegate so the SyncTerminated handler can pass updateUITerminate to Invoke and
        /// run it on the form's thread.
        /// </summary>
        private SyncTerminateEventHandler syncTerminate;

        /// <summary>
        /// InitUI must come before Populate, because Populate writes to controls that only exist
        /// once InitializeComponent has run inside InitUI.
        /// </summary>
        public frmSync() {

            this.EnableCache = false;
            this.InitUI();
            this.Populate();

            this.syncTerminate = new SyncTerminateEventHandler(this.updateUITerminate);
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout; sample texts such as "241.430" and "14:24.30" are overwritten by
        /// Populate. The order of the comboBoxSyncImage items matters because its SelectedIndex is
        /// cast straight to SyncFilesMode.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTasti = new System.Windows.Forms.Panel();
            this.grpStato = new BriraRa.controls.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTempo = new BriraRa.controls.InputBox();
            this.txtConflitti = new BriraRa.controls.InputBox();
            this.txtRicevuti = new BriraRa.controls.InputBox();
            this.txtInviati = new BriraRa.controls.InputBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxSyncImage = new System.Windows.Forms.ComboBox();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonExtraMenu = new System.Windows.Forms.ToolBarButton();
            this.grpTipo = new BriraRa.controls.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkInviaSolo = new System.Windows.Forms.CheckBox();
            this.dtpDataXEScar = new BriraRa.controls.DateTimePicker();
            this.dtpDataXECar = new BriraRa.controls.DateTimePicker();
            this.optFineGior = new System.Windows.Forms.RadioButton();
            this.optXEScar = new System.Windows.Forms.RadioButton();
            this.optXECar = new System.Windows.Forms.RadioButton();
            this.optSync = new System.Windows.Forms.RadioButton();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.grpStato.SuspendLayout();
            this.grpTipo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTasti
            // 
            this.pnlTasti.Location = new System.Drawing.Point(0, 196);
            this.pnlTasti.Name = "pnlTasti";
            this.pnlTasti.Size = new System.Drawing.Size(240, 72);
            // 
            // grpStato
            // 
            this.grpStato.Controls.Add(this.label1);
            this.grpStato.Controls.Add(this.label5);
            this.grpStato.Controls.Add(this.label3);
            this.grpStato.Controls.Add(this.txtTempo);
            this.grpStato.Controls.Add(this.txtConflitti);
            this.grpStato.Controls.Add(this.txtRicevuti);
            this.grpStato.Controls.Add(this.txtInviati);
            this.grpStato.Controls.Add(this.label2);
            this.grpStato.Location = new System.Drawing.Point(8, 136);
            this.grpStato.Name = "grpStato";
            this.grpStato.Size = new System.Drawing.Size(224, 59);
            this.grpStato.TabIndex = 0;
            this.grpStato.Text = "Stato";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(162, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.Text = "Tempo";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label5.Location = new System.Drawing.Point(110, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 16);
            this.label5.Text = "Conflitti";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(59, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 16);
            this.label3.Text = "Ricevuti";
            // 
            // txtTempo
            // 
            this.txtTempo.Enabled = false;
            this.txtTempo.Location = new System.Drawing.Point(162, 32);
            this.txtTempo.Name = "txtTempo";
            this.txtTempo.Size = new System.Drawing.Size(58, 21);
            this.txtTempo.TabIndex = 3;
            this.txtTempo.Text = "14:24.30";
            // 
            // txtConflitti
            // 
            this.txtConflitti.Enabled = false;
            this.txtConflitti.Location = new System.Drawing.Point(110, 32);
            this.txtConflitti.Name = "txtConflitti";
            this.txtConflitti.Size = new System.Drawing.Size(48, 21);
            this.txtConflitti.TabIndex = 4;
            this.txtConflitti.Text = "241.430";
            // 
            // txtRicevuti
            // 
            this.txtRicevuti.Enabled = false;
            this.txtRicevuti.Location = new System.Drawing.Point(59, 32);
            this.txtRicevuti.Name = "txtRicevuti";
            this.txtRicevuti.Size = new System.Drawing.Size(48, 21);
            this.txtRicevuti.TabIndex = 5;
            this.txtRicevuti.Text = "241.430";
            // 
            // txtInviati
            // 
            this.txtInviati.Enabled = false;
            this.txtInviati.Location = new System.Drawing.Point(8, 32);
            this.txtInviati.Name = "txtInviati";
            this.txtInviati.Size = new System.Drawing.Size(48, 21);
            this.txtInviati.TabIndex = 6;
            this.txtInviati.Text = "241.430";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(8, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 16);
            this.label2.Text = "Inviati";
            // 
            // comboBoxSyncImage
            // 
            this.comboBoxSyncImage.Items.Add("Non scaricare");
            this.comboBoxSyncImage.Items.Add("Scarica solo nuove/variate");
            this.comboBoxSyncImage.Items.Add("Riscarica tutte");
            this.comboBoxSyncImage.Location = new System.Drawing.Point(71, 101);
            this.comboBoxSyncImage.Name = "comboBoxSyncImage";
            this.comboBoxSyncImage.Size = new System.Drawing.Size(144, 22);
            this.comboBoxSyncImage.TabIndex = 9;
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.Buttons.Add(this.toolBarButtonExtraMenu);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButtonExtraMenu
            // 
            this.toolBarButtonExtraMenu.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.toolBarButtonExtraMenu.DropDownMenu = this.contextMenu;
            // 
            // grpTipo
            // 
            this.grpTipo.Controls.Add(this.comboBoxSyncImage);
            this.grpTipo.Controls.Add(this.label4);
            this.grpTipo.Controls.Add(this.chkInviaSolo);
            this.grpTipo.Controls.Add(this.dtpDataXEScar);
            this.grpTipo.Controls.Add(this.dtpDataXECar);
            this.grpTipo.Controls.Add(this.optFineGior);
            this.grpTipo.Controls.Add(this.optXEScar);
            this.grpTipo.Controls.Add(this.optXECar);
            this.grpTipo.Controls.Add(this.optSync);
            this.grpTipo.Location = new System.Drawing.Point(8, 5);
            this.grpTipo.Name = "grpTipo";
            this.grpTipo.Size = new System.Drawing.Size(224, 126);
            this.grpTipo.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(8, 105);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(67, 16);
            this.label4.Text = "Immagini:";
            // 
            // chkInviaSolo
            // 
            this.chkInviaSolo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.chkInviaSolo.Location = new System.Drawing.Point(126, 7);
            this.chkInviaSolo.Name = "chkInviaSolo";
            this.chkInviaSolo.Size = new System.Drawing.Size(89, 16);
            this.chkInviaSolo.TabIndex = 0;
            this.chkInviaSolo.Text = "Invia solo";
            // 
            // dtpDataXEScar
            // 
            this.dtpDataXEScar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.dtpDataXEScar.Location = new System.Drawing.Point(128, 54);
            this.dtpDataXEScar.Name = "dtpDataXEScar";
            this.dtpDataXEScar.Size = new System.Drawing.Size(88, 21);
            this.dtpDataXEScar.TabIndex = 10;
            // 
            // dtpDataXECar
            // 
            this.dtpDataXECar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.dtpDataXECar.Location = new System.Drawing.Point(128, 30);
            this.dtpDataXECar.Name = "dtpDataXECar";
            this.dtpDataXECar.Size = new System.Drawing.Size(88, 21);
            this.dtpDataXECar.TabIndex = 11;
            // 
            // optFineGior
            // 
            this.optFineGior.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.optFineGior.Location = new System.Drawing.Point(8, 80);
            this.optFineGior.Name = "optFineGior";
            this.optFineGior.Size = new System.Drawing.Size(112, 16);
            this.optFineGior.TabIndex = 12;
            this.optFineGior.Text = "Fine giornata";
            // 
            // optXEScar
            // 
            this.optXEScar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.optXEScar.Location = new System.Drawing.Point(8, 56);
            this.optXEScar.Name = "optXEScar";
            this.optXEScar.Size = new System.Drawing.Size(112, 16);
            this.optXEScar.TabIndex = 13;
            this.optXEScar.Text = "Crea XE scarico";
            // 
            // optXECar
            // 
            this.optXECar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.optXECar.Location = new System.Drawing.Point(8, 32);
            this.optXECar.Name = "optXECar";
            this.optXECar.Size = new System.Drawing.Size(112, 16);
            this.optXECar.TabIndex = 14;
            this.optXECar.Text = "Crea XE carico";
            // 
            // optSync
            // 
            this.optSync.Checked = true;
            this.optSync.Location = new System.Drawing.Point(8, 7);
            this.optSync.Name = "optSync";
            this.optSync.Size = new System.Drawing.Size(112, 16);
            this.optSync.TabIndex = 15;
            this.optSync.Text = "Solo sincronia";
            // 
            // frmSync
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.grpStato);
            this.Controls.Add(this.pnlTasti);
            this.Controls.Add(this.grpTipo);
            this.Controls.Add(this.toolBar1);
            this.Name = "frmSync";
            this.Text = "Sincronizzazione";
            this.grpStato.ResumeLayout(false);
            this.grpTipo.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        protected override ToolBar StandardToolBar {
            get {
                return toolBar1;
            }
        }

        /// <summary>
        /// Controls are created first so that base.InitUI and the lines after it find them in
        /// place.
        /// </summary>
        public override void InitUI() {
            InitializeComponent();

            base.InitUI();
            // The combo is set to index 0 and hidden, so from this form every sync sends the
            // SyncFilesMode value that index 0 casts to.
            this.comboBoxSyncImage.SelectedIndex = 0;
            this.comboBoxSyncImage.Visible = false;
            this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
            this.toolBarButtonExtraMenu.ImageIndex = Shared.ToolBarButton.Info;

            // Three slots at x 24, 96 and 168, all at y 3, spaced 72 pixels apart for 48-pixel
            // buttons inside the 240-wide pnlTasti.
            this.tasti = new System.Collections.ArrayList();
            // Inizializzo assocazioni immagini ai tasti
            Tasto tasto = new Tasto("folder_orangeup.bmp", "folder_orangedn.bmp", 24, 3);
            this.tasti.Add(tasto);
            tasto = new Tasto("folder_cyanup.bmp", "folder_cyandn.bmp", 96, 3);
            this.tasti.Add(tasto);
            tasto = new Tasto("folder_greenup.bmp", "folder_greendn.bmp", 168, 3);
            this.tasti.Add(tasto);

            this.pnl = new MenuPanel(pnlTasti, 48, 48, new string[0]);
            // Removing the handler before adding it keeps a repeated InitUI from wiring
            // panelSync_Click twice.
            this.pnl.Click -= this.panelSync_Click;
            this.pnl.Click += this.panelSync_Click;

            int i = 0;
            string txt;
            System.Windows.Forms.MenuItem menuItem;

            // Inizializzo connessioni
            foreach (Shared.ComboBoxClass c in Shared.GetCurrentParamAz.GetListCon()) {
                // menu_Click strips the "Test conn.: " prefix and TestConnection reads the id
                // after the last '-', so Cod must parse as an int.
                txt = string.Format("Test conn.: {0} - {1}", c.Des, c.Cod);
                menuItem = new System.Windows.Forms.MenuItem { Text = txt, };
                menuItem.Click += this.menu_Click;
                this.contextMenu.MenuItems.Add(menuItem);
                if (i < this.tasti.Count) {
                    tasto = (Tasto)this.tasti[i];
                    // The button key is c.Cod, which panelSync_Click later parses as the
                    // connection id.
                    this.pnl.AddButton(c.Cod, i + 1, c.Des, tasto.ImgUp, tasto.ImgDown, tasto.PosX, tasto.PosY, 0, 0);
                    i += 1;
                    
                }
                else {
                    MessageBox.Show("I tasti shortcut eccedono le " + this.tasti.Count + " posizioni", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    break;
                }
            }

            this.pnl.Show();
        }

        /// <summary>
        /// Resets the mode to plain sync, both dates to today and the counters to zero; any error
        /// goes to Shared.HandleError and the cursor is always restored.
        /// </summary>
        public override void Populate() {
            WaitCursor.Show(true);
            try {

                this.optSync.Checked = true;

                // MostraInviaSolo
                if (Shared.Options.ReadValue("Mostra 'Invia solo'", 0, "BriraRa", "Globali").AsInt == 1) {
                    this.chkInviaSolo.Visible = true;
                    this.chkInviaSolo.Checked = Shared.Options.ReadValue("InviaSolo", false, "BriraRa", "Preference").AsBool;
                }
                else {
                    this.chkInviaSolo.Visible = false;
                    this.chkInviaSolo.Checked = false;
                }

                this.dtpDataXECar.Value = System.DateTime.Now.Date;
                this.dtpDataXEScar.Value = System.DateTime.Now.Date;
                this.txtRicevuti.Text = "0";
                this.txtInviati.Text = "0";
                this.txtConflitti.Text = "0";
                this.txtTempo.Text = "00:00.00";
                this.grpStato.Text = "Stato";

            } catch (Exception e) {
                Shared.HandleError(this, e);
            }
            finally {
                WaitCursor.Show(false);
            }
        }

        /// <summary>
        /// Runs one full sync for the connection behind the pressed button after a confirmation
        /// that defaults to No; the typed catches at the end turn network failures into messages.
        /// </summary>
        private void panelSync_Click(ImgButton btn) {
            try {
                if (MessageBox.Show("Proseguire con la sincronizzazione", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
                    BriraRa.Sync.SyncBriraRaClient syncClient;

                    // Disabiliti il form durante il sync.
                    this.Enabled = false;

                    MessageStatus frmProgress = new MessageStatus(this, "Sincronizzazione dati in corso...");
                    frmProgress.Closed += this.messageStatus_Closed;
                    try {                        
                        // Ripristino i valori in UI
                        this.txtRicevuti.Text = "0";
                        this.txtInviati.Text = "0";
                        this.txtConflitti.Text = "0";
                        this.txtTempo.Text = "00:00.00";

                        // Lets the zeroed counters and the progress window paint before the
                        // blocking work starts.
                        System.Windows.Forms.Application.DoEvents();
                        // A non-numeric key throws here, which closes the progress window and ends
                        // in the generic handler.
                        int id = int.Parse( btn.Key );
                        // Loads the chosen connection into the current parameters; IISServer is
                        // read from them afterwards.
                        Shared.GetCurrentParamAz.LeggiCon( Shared.GetCurrentParamAz.Cod,id );
                        
                        frmProgress.UpdateMessage("controllo connettività...");
                        // The connection is opened explicitly only when the server address is
                        // public.
                        if ( ConnectionManager.IsPublicAddress( Shared.GetCurrentParamAz.IISServer ) ) {
                            frmProgress.UpdateMessage("apertura connessione...");
                            var cm = new ConnectionManager();
                            cm.Connect();
                        }
                        
                        // try..finally per messaggio di fine sync
                        try {
                            var syncOptions = Shared.CreateSyncOptions(Shared.GetCurrentParamAz.IISServer);

                            // Sync Mode
                            syncOptions.SyncDirection = this.chkInviaSolo.Checked 
                                ? One.Common.Constants.SyncMode.Upload
                                : One.Common.Constants.SyncMode.Both;
                            // Relies on the SyncFilesMode values following the same order as the
                            // combo items.
                            syncOptions.SyncFiles = (One.Common.Constants.SyncFilesMode)comboBoxSyncImage.SelectedIndex;

                            syncOptions.CloseWorkShift = this.optFineGior.Checked;

                            // When neither XE option is chosen, XEType and XEDocumentDate still
                            // fall back to Carico and dtpDataXECar, but CreateXEDocument is false.
                            syncOptions.CreateXEDocument = this.optXECar.Checked || this.optXEScar.Checked;
                            syncOptions.XEType = this.optXEScar.Checked ? One.Common.Constants.DocXETipo.Scarico : One.Common.Constants.DocXETipo.Carico;
                            syncOptions.XEDocumentDate = this.optXEScar.Checked ? this.dtpDataXEScar.Value : this.dtpDataXECar.Value;

                            syncClient = new BriraRa.Sync.SyncBriraRaClient(syncOptions);

                            // Eventi
                            syncClient.StatusMessage += (sender, e) => {
                                frmProgress.UpdateMessage(e.Message);
                            };

                            // On an initial session the subscriber's schema version is stored
                            // locally before the counters are updated on the form's thread.
                            syncClient.SyncTerminated += (sender, e) => {
                                if (e.SyncSessionInfo.IsInit) {
                                    Shared.Options.WriteValue(
                                        new LorleTec.Core.Config.OptionValue("BriraRa", "LocalSchemaVer", syncOptions.SubscriberPublicationMetadata.SchemaVer),
                                    "Preference");
                                }

                                this.Invoke(this.syncTerminate, e);
                            };

                            syncClient.SyncSessionReadOnly += new EventHandler(this.syncClient_SyncSessionReadOnly);

                            // Recreates every application table in the sync storage once the
                            // system tables exist.
                            syncClient.SyncSysTableCreated += (object s, SyncSessionEventArgs estc) => {
                                OneData.CreateAllTables(syncOptions.Storage);
                            };

                            frmProgress.UpdateMessage("preparazione documenti...");
                            // Temporary progress tables are emptied before SyncAll.
                            OneData.Data.ClearProgMagTmp();
                            OneData.Data.ClearProgrAnagTmp();
                            frmProgress.UpdateMessage("controllo azioni...");
                            syncClient.SyncAll();
                            // Runs only after SyncAll returns normally. The agent is reloaded
                            // before the warehouse because the warehouse code comes from
                            // Agenti.CodMag.
                            Shared.GetCurrentParamAz.LastSync = DateTime.Now;
                            Shared.GetCurrentParamAz.Salva();
                            Shared.ProfilesData.BackupRotate();
                            Shared.Agenti.Leggi(Shared.GetCurrentParamAz.CodAge);
                            Shared.Magaz.Leggi(Shared.Agenti.CodMag);
                            this.optSync.Checked = true;
                        } catch (Exception ex) {
                            throw ex;
                        } finally {
                            // Reached on both success and failure, so the progress window always
                            // gets its final message.
                            frmProgress.Complete("Sincronia completata");
                        }

                        // Asks about going back to the menu only when the MenuAfterSync option is
                        // on, and only after a sync without exceptions.
                        if (OptionGlobal.MenuAfterSync) {
                            if (MessageBox.Show("Dati ricevuti ed inviati correttamente.\r\nTornare al menù principale?", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                                this.SaveAndClose();
                            }
                        }
                    } catch {
                        frmProgress.Close();
                        throw;
                    }
                }
            } catch (WebException sePwe) {
                // Only a failed connect gets the "no link to head office" text; other web errors
                // go to HandleError.
                if (sePwe.Status == WebExceptionStatus.ConnectFailure) {
                    MessageBox.Show("Nessun collegamento con la SEDE centrale." + "\n\n" + "ERR_NO_INTERNET", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                } else {
                    Shared.HandleError(this, sePwe);
                }
            } catch (TimeoutException) {
                MessageBox.Show("Connesione col server interrotta.\n\nControllare la connessione DATI e riprovare.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            } catch (ConnectionRefusedException crs) {
                MessageBox.Show(crs.Message, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            } catch (NoDataException) {
                MessageBox.Show("Nessuna risposta ricevuta.\n\nControllare la connessione DATI e riprovare.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            } catch (Exception e) {
                Shared.HandleError(this, e);
            }
        }

        /// <summary>
        /// Counterpart of the Enabled = false in panelSync_Click.
        /// </summary>
        void messageStatus_Closed(object sender, EventArgs e) {
            this.Enabled = true;
        }

        private void updateUITerminate(SyncTerminatedEventArgs e) {
            // With "#,###,##0", 1234567 shows as "1,234,567" (the separators follow the current
            // culture), and 0 shows as "0".
            this.txtRicevuti.Text = e.SyncSessionInfo.RecordReceived.ToString("#,###,##0");
            this.txtInviati.Text = e.SyncSessionInfo.RecordSent.ToString("#,###,##0");
            this.txtConflitti.Text = e.SyncSessionInfo.RecordConflict.ToString("#,###,##0");
            // Shows hours:minutes.seconds, so 1 h 5 min 9 s gives "01:05.09"; whole days in
            // ElapsedTime are not shown.
            this.txtTempo.Text = string.Format("{0:d2}:{1:d2}.{2:d2}", e.SyncSessionInfo.ElapsedTime.Hours, e.SyncSessionInfo.ElapsedTime.Minutes, e.SyncSessionInfo.ElapsedTime.Seconds);

            // A server message, if there is one, is shown after the counters are updated.
            if (!string.IsNullOrEmpty(e.SyncSessionInfo.ServerMessage)) {
                MessageBox.Show(e.SyncSessionInfo.ServerMessage, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Keeps the form disabled during the test and restores it in finally, whatever
        /// TestConnection does.
        /// </summary>
        private void menu_Click(object sender, EventArgs e) {
            System.Windows.Forms.MenuItem item = (System.Windows.Forms.MenuItem)sender;
            if (item != null) {
                this.Enabled = false;
                try {
                    this.TestConnection(item.Text.Substring("Test conn.: ".Length));
                } catch (Exception) {
                    MessageBox.Show("Impossibile determinare l'id di connessione");
                }
                finally {
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// For "Sede - 2" the split gives "Sede " and " 2", TrimStart leaves "2", so the id is 2.
        /// Hyphens inside the description do no harm because only the last part is read.
        /// </summary>
        private void TestConnection(string connection) {
            if (MessageBox.Show(string.Format("Eseguo il test per la connessione '{0}'?", connection), "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
                WaitCursor.Show(true);
                try {
                    string[] parts = connection.Split( '-' );
                    int id = int.Parse( parts[parts.Length - 1].TrimStart() );
                    Shared.GetCurrentParamAz.LeggiCon( Shared.GetCurrentParamAz.Cod,id );

                    if ( ConnectionManager.IsPublicAddress( Shared.GetCurrentParamAz.IISServer ) ) {
                        var cm = new ConnectionManager();
                        cm.Connect();
                    }

                    var syncOptions = Shared.CreateSyncOptions( Shared.GetCurrentParamAz.IISServer );
                    var syncClient = new BriraRa.Sync.SyncBriraRaClient(syncOptions);

                    // The ping comes back in milliseconds and is shown in seconds, so 1500 gives
                    // "1.5s".
                    double t = syncClient.MessagePing();
                    MessageBox.Show(string.Format("Test eseguito tempo impiegato: {0}s", t / 1000), "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                } catch (NoDataException) {
                    MessageBox.Show(string.Format("Test fallito: nessun dato ricevuto"), "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                } catch (Exception e) {
                    MessageBox.Show(string.Format("Test fallito: {0}", e.Message), "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
                finally {
                    WaitCursor.Show(false);
                }
            }
        }

        /// <summary>
        /// Any button other than the drop-down menu, which here means btnCanc, saves and closes the
        /// form.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {            
            if (e.Button != this.toolBarButtonExtraMenu) {
                this.SaveAndClose();
            }
        }

        private void SaveAndClose() {
            // The preference is written only while the checkbox is visible, so a hidden checkbox
            // never overwrites the stored value.
            if (this.chkInviaSolo.Visible) {
                Shared.Options.WriteValue(new LorleTec.Core.Config.OptionValue("BriraRa", "InviaSolo", this.chkInviaSolo.Checked), "Preference");
            }
            this.Close();
        }

        private void syncClient_SyncSessionReadOnly(object sender, EventArgs e) {
            // Marshalled through Invoke onto the form's thread, as the SyncTerminated handler is.
            this.Invoke(new Action(() => {
                MessageBox.Show("Attenzione il server ha impostato la sessione 'in sola lettura',\r\ni dati inseriti non saranno inviati.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }));
        }

        /// <summary>
        /// Up and down image names plus the panel position for one shortcut button slot.
        /// </summary>
        private class Tasto {

            public int PosX;
            public int PosY;
            public string ImgUp;
            public string ImgDown;

            public Tasto(string imgUp, string imgDn, int posX, int posY) {
                this.PosX = posX;
                this.PosY = posY;
                this.ImgUp = imgUp;
                this.ImgDown = imgDn;
            }
        }
    }
}
