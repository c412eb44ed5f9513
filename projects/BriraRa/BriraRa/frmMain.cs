/*
 * Builds the main menu window of a handheld sales app and routes each menu button to the screen or
 * action it names. InitUI lays out the form, an optional full-screen splash and a three-page
 * MenuPanel whose button keys are the TASTO_ constants. A one-shot timer then hides the splash and
 * runs Startup, which locates the profiles database, checks company, clock, agent and login, and
 * then initialises the global data. After that, MenuPanel clicks reach ShowMenuItem through
 * pnl_Click, and page changes update curpage, which the Paint handler uses to draw the page
 * indicator. Shared.fs is used as a stack of pushed forms.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BriraRa.controls;
using LorleTec.Core.Utils;

namespace BriraRa
{
    public class frmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// X coordinates of the three menu button columns, passed straight to MenuPanel.AddButton.
        /// </summary>
        struct MenuPositionColumn
        {
            public const int PRIMA = 20;
            public const int SECONDA = 100;
            public const int TERZA = 180;
        }

        /// <summary>
        /// Y coordinates of the three button rows; some AddButton calls pass the literals 85 and
        /// 155, which equal PRIMA and SECONDA here.
        /// </summary>
        struct MenuPositionRow
        {
            public const int PRIMA = 85;
            public const int SECONDA = 155;
            public const int TERZA = 230;
        }

        /// <summary>
        /// Button keys: each one is both the key given to MenuPanel.AddButton and a case label in
        /// ShowMenuItem, so the two must stay equal.
        /// </summary>
        const string TASTO_CLIENTI = "CLIENTI";
        const string TASTO_GIROVISITE = "GIROVISITE";
        const string TASTO_ORDINI_NEW = "ORDININEW";
        const string TASTO_ORDINI_OPEN = "ORDINIOPEN";
        const string TASTO_ARTICOLI = "ARTICOLI";
        const string TASTO_FREQUENTI = "FREQUENTI";
        const string TASTO_CATALOGO = "CATALOGO";
        const string TASTO_AGENTE = "AGENTE";
        const string TASTO_OPZIONI = "OPZIONI";
        const string TASTO_CONNETTI = "CONNETTI";
        const string TASTO_SETTAGGI = "SETTAGGI";
        const string TASTO_UPDATE = "UPDATE";
        const string TASTO_INFO = "INFO";
        const string TASTO_SELAZ = "SELAZ";
        const string TASTO_LICENZA = "LICENZA";
        const string TASTO_STORICO = "STORICO";
        const string TASTO_PAGAMENTI = "PAGAMENTI";
        const string TASTO_VERSAMENTI = "VERSAMENTI";

        private BriraRa.controls.InputBox txtDescli;
        private System.Windows.Forms.PictureBox pictureBoxSplash;
        private System.Drawing.Image imgSplash;
        private System.Windows.Forms.Timer timerSplash;
        private System.Windows.Forms.Label labelSepBlack;
        private System.Windows.Forms.Label labelSepGray;
        /// <summary>
        /// Index of the menu page on screen (0 to 2), set by pnl_PageChanged and read by
        /// frmMain_Paint to pick the filled indicator dot.
        /// </summary>
        private int curpage = 0;

        public frmMain()
        {
            InitUI();
        }

        /// <summary>
        /// Sets the unscaled base layout (240x294 client area); InitUI scales it afterwards and may
        /// move and resize the splash picture box over the whole form.
        /// </summary>
        void InitializeComponent()
        {
            pictureBoxSplash = new PictureBox();
            labelSepBlack = new Label();
            labelSepGray = new Label();
            txtDescli = new BriraRa.controls.InputBox();
            SuspendLayout();
            pictureBoxSplash.Location = new Point(24, 82);
            pictureBoxSplash.Name = "pictureBoxSplash";
            pictureBoxSplash.Size = new Size(54, 53);
            labelSepBlack.BackColor = System.Drawing.Color.Black;
            labelSepBlack.Location = new Point(3, 224);
            labelSepBlack.Name = "labelSepBlack";
            labelSepBlack.Size = new Size(235, 1);
            labelSepBlack.Text = "label1";
            labelSepGray.BackColor = System.Drawing.Color.Silver;
            labelSepGray.Location = new Point(3, 225);
            labelSepGray.Name = "labelSepGray";
            labelSepGray.Size = new Size(235, 2);
            labelSepGray.Text = "label1";
            txtDescli.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            txtDescli.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold);
            txtDescli.Location = new Point(3, 22);
            txtDescli.Multiline = true;
            txtDescli.Name = "txtDescli";
            txtDescli.ReadOnly = true;
            txtDescli.Size = new Size(235, 54);
            txtDescli.TabIndex = 1;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            ClientSize = new Size(240, 294);
            ControlBox = false;
            Controls.Add(labelSepGray);
            Controls.Add(labelSepBlack);
            Controls.Add(pictureBoxSplash);
            Controls.Add(txtDescli);
            MinimizeBox = false;
            Name = "frmMain";
            Text = "Mobile";
            Closing += new CancelEventHandler(this.frmMain_Closing);
            ResumeLayout(false);
        }

        /// <summary>
        /// Draws the release text at the top-left and three indicator dots 14 units apart at y 234,
        /// 248 and 262, filling the one for curpage; a curpage outside 0 to 2 draws no dots.
        /// </summary>
        private void frmMain_Paint(object sender, PaintEventArgs e)
        {
            Point pos = new Point(4, 5);
            // Custom drawing is not moved by Form.Scale, so each coordinate is multiplied by
            // Shared.DisplayScaleRatio here.
            e.Graphics.DrawString("Rel. " + Shared.GetVersion(true), new Font("Microsoft Sans Serif", 7F, FontStyle.Bold), new SolidBrush(System.Drawing.Color.Black), pos.X * Shared.DisplayScaleRatio, pos.Y * Shared.DisplayScaleRatio);
            switch (this.curpage)
            {
                case 0:
                    this.FillEllipseScaled(e.Graphics, new SolidBrush(System.Drawing.Color.Black), 4, 234, 8, 8);
                    this.DrawEllipseScaled(e.Graphics, new Pen(System.Drawing.Color.Black, 1f), 4, 248, 8, 8);
                    this.DrawEllipseScaled(e.Graphics, new Pen(System.Drawing.Color.Black, 1f), 4, 262, 8, 8);
                    break;
                case 1:
                    this.DrawEllipseScaled(e.Graphics, new Pen(System.Drawing.Color.Black, 1f), 4, 234, 8, 8);
                    this.FillEllipseScaled(e.Graphics, new SolidBrush(System.Drawing.Color.Black), 4, 248, 8, 8);
                    this.DrawEllipseScaled(e.Graphics, new Pen(System.Drawing.Color.Black, 1f), 4, 262, 8, 8);
                    break;
                case 2:
                    this.DrawEllipseScaled(e.Graphics, new Pen(System.Drawing.Color.Black, 1f), 4, 234, 8, 8);
                    this.DrawEllipseScaled(e.Graphics, new Pen(System.Drawing.Color.Black, 1f), 4, 248, 8, 8);
                    this.FillEllipseScaled(e.Graphics, new SolidBrush(System.Drawing.Color.Black), 4, 262, 8, 8);
                    break;
            }
        }

        /// <summary>
        /// Scales position and size by the same ratio; with a ratio of 2, (4, 234, 8, 8) becomes
        /// (8, 468, 16, 16).
        /// </summary>
        private void FillEllipseScaled(Graphics g, System.Drawing.Brush brush, int x, int y, int width, int height)
        {
            g.FillEllipse(brush, x * Shared.DisplayScaleRatio, y * Shared.DisplayScaleRatio, width * Shared.DisplayScaleRatio, height * Shared.DisplayScaleRatio);
        }

        /// <summary>
        /// Outline twin of FillEllipseScaled, with the same scaling.
        /// </summary>
        private void DrawEllipseScaled(Graphics g, Pen pen, int x, int y, int width, int height)
        {
            g.DrawEllipse(pen, x * Shared.DisplayScaleRatio, y * Shared.DisplayScaleRatio, width * Shared.DisplayScaleRatio, height * Shared.DisplayScaleRatio);
        }

        /// <summary>
        /// Overlays the release text on the splash image; it is hooked up only when the splash is
        /// shown.
        /// </summary>
        void pictureBoxSplash_Paint(object sender, PaintEventArgs e)
        {
            using (Font MicrosoftSans_Serif = new Font("Microsoft Sans Serif", 7F, FontStyle.Bold))
            {
                using (Brush SolidBrush = new SolidBrush(System.Drawing.Color.Black))
                {
                    e.Graphics.DrawString("Release " + Shared.GetVersion(true), MicrosoftSans_Serif, SolidBrush, 30 * Shared.DisplayScaleRatio, 246 * Shared.DisplayScaleRatio);
                }
            }
        }

        /// <summary>
        /// Any exception from a menu action goes to Shared.HandleError, so it does not leave the
        /// MenuPanel click event.
        /// </summary>
        private void pnl_Click(ImgButton btn)
        {
            try
            {
				this.ShowMenuItem(btn.Key);
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// Records the page only; the dots reflect it the next time the form paints.
        /// </summary>
        private void pnl_PageChanged(int page)
        {
            curpage = page;
        }

        /// <summary>
        /// Runs the action for a button key; keys with no case, such as "LOAD_PAGE", do nothing
        /// here.
        /// </summary>
        private void ShowMenuItem(string key)
        {
            switch (key)
            {
                case TASTO_CLIENTI:
                    // Tipo and Cod are scoped to the whole switch, so the TASTO_GIROVISITE case
                    // assigns them again instead of redeclaring them.
                    string Tipo = "";
                    int Cod = 0;
                    // Anag.Zoom returns false when no client is chosen, and the shown client is
                    // then left unchanged.
                    if (Anag.Zoom(Anag.TipoAna.Cliente, out Tipo, out Cod))
                    {
                        Global.Anag.Leggi(Tipo, Cod);
                        string sDescli = "";
                        // A zero code leaves sDescli empty, which clears the client box.
                        if (Cod != 0)
                        {
                            sDescli = Global.Anag.RagSoc + "\r\n";
                            sDescli += Global.Anag.Ind + "\r\n";
                            sDescli += Global.Anag.Cap + " " + Global.Anag.Citta + " " + Global.Anag.Prov;
                        }
                        this.txtDescli.Text = sDescli;

                        string errParz = "";
                        // The option holds letters that turn on extra checks: 'I' for unpaid
                        // invoices, 'R' for overdue RD items, 'F' for credit limit.
                        string BlocchFatByCliente = Shared.Options.ReadValue("Blocco cliente", "", "BriraRa", new string[] { "Globali" }).AsString;

                        OneData dt = null;
                        // Each later check assigns errParz again, so only the last failing
                        // condition is shown; for example, a cancelled client with unpaid invoices
                        // and 'I' enabled shows only "Cliente con insoluti".
                        if (Global.Anag.Starec == Shared.FlagStarec.Bloccato)
                            errParz = "Cliente con blocco fisso in anagrafica";
                        else if (Global.Anag.Starec == Shared.FlagStarec.Annullato)
                            errParz = "Cliente annullato";
                        if ((BlocchFatByCliente.IndexOf('I') != -1))
                        {
                            dt = OneData.Data;
                            if (dt.GetTotFatDaPag(Tipo, Cod, true) > 0)
                                errParz = "Cliente con insoluti";
                        }
                        if ((BlocchFatByCliente.IndexOf('R') != -1))
                        {
                            dt = OneData.Data;
                            if (dt.GetScadenRDScad(Tipo, Cod) > 0)
                                errParz = "Cliente con RD scadute";
                        }
                        if ((BlocchFatByCliente.IndexOf('F') != -1))
                        {
                            dt = OneData.Data;
                            // A client with unlimited credit skips the residual check; otherwise a
                            // residual below zero counts as over the limit.
                            if (!(ProgrAnag.UnlimitedFido(dt, Tipo, Cod, "")))
                                if (ProgrAnag.GetFidoResiduo(dt, Tipo, Cod, "") < ((decimal)0))
                                    errParz = "Cliente fuori fido concesso";
                        }
                        if (errParz != String.Empty)
                            MessageBox.Show(errParz, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    }
                    break;
                // Selects a client from the visit route and shows it the same way as
                // TASTO_CLIENTI, without the block checks.
                case TASTO_GIROVISITE:
                    Tipo = "";
                    Cod = 0;
                    string ModGiro = "";
                    if (Anag.ZoomGiro(Anag.TipoAna.Cliente, out Tipo, out Cod, out ModGiro))
                    {
                        Global.Anag.Leggi(Tipo, Cod);
                        string sDescli = "";
                        if (Cod != 0)
                        {
                            sDescli = Global.Anag.RagSoc + "\r\n";
                            sDescli += Global.Anag.Ind + "\r\n";
                            sDescli += Global.Anag.Cap + " " + Global.Anag.Citta + " " + Global.Anag.Prov;
                        }
                        this.txtDescli.Text = sDescli;
                    }
                    break;
                case TASTO_PAGAMENTI:
                    // Opens payments for whichever client Global.Anag holds, then pops the form
                    // once the dialog closes.
                    frmPagamenti f5 = (frmPagamenti)Shared.fs.PushForm(typeof(frmPagamenti), Global.Anag.Tipo, Global.Anag.Cod);
                    f5.ShowDialog();
                    Shared.fs.Pop();
                    break;
                case TASTO_ARTICOLI:
                    Articoli.Zoom(Global.Anag.Tipo, Global.Anag.Cod, Shared.Agenti.CodMag);
                    break;
                case TASTO_CATALOGO:
                    Catalogo.Show();
                    break;
                case TASTO_SETTAGGI:
                    ShowFormSetting();
                    break;
                case TASTO_FREQUENTI:
                    // With "Abilita Riass." at 0 the frequent-items zoom is keyed by client type
                    // and code; any other value uses ArticoliRiass, keyed by the client's group
                    // code.
                    if (Shared.Options.ReadValue("Abilita Riass.", "0", "BriraRa", new string[] { "Globali" }).AsInt == 0)
                        ArticoliFreq.Zoom(Global.Anag.Tipo, Global.Anag.Cod, string.Empty, Shared.Agenti.CodMag);
                    else
                        ArticoliRiass.Zoom(Global.Anag.AnaCodGrp, Global.Anag.Cod, Shared.Agenti.CodMag);
                    break;

                case TASTO_CONNETTI:
                    DoSynchronize();
                    break;
                case TASTO_ORDINI_OPEN:
                    Documenti.KeyDoc kd = Documenti.Zoom(Global.Anag.Tipo, Global.Anag.Cod);
                    // A null key, or one with both year and number 0, means nothing was chosen, so
                    // no document form opens.
                    if ((kd == null) || ((kd.Anno == 0) && (kd.Nr == 0)))
                        break;
                    Shared.fs.Push(typeof(frmDoc),
                        kd,
                        Global.Anag.Tipo, Global.Anag.Cod,
                        false
                    );
                    break;
                case TASTO_ORDINI_NEW:
                    // A new document uses the client's document type code; the final Push argument
                    // is true here and false when an existing document is opened.
                    Documenti.KeyDoc kd2 = Documenti.NewDoc(Global.Anag.CodDocTipo);
                    if (kd2 == null)
                        break;
                    Shared.fs.Push(typeof(frmDoc),
                        kd2,
                        Global.Anag.Tipo, Global.Anag.Cod,
                        true
                    );
                    break;
                case TASTO_AGENTE:
                    break;
                case TASTO_OPZIONI:
                    frmOptions f3 = (frmOptions)Shared.fs.PushForm(typeof(frmOptions));
                    f3.ShowDialog();
                    break;
                case TASTO_LICENZA:
                    frmLicenza f2 = (frmLicenza)Shared.fs.PushForm(typeof(frmLicenza));
                    f2.ShowDialog();
                    break;
                case TASTO_UPDATE:
                    Shared.UpdateProgram();
                    break;
                case TASTO_INFO:
                    Shared.fs.Push(typeof(frmInfo));
                    break;
                case TASTO_SELAZ:
                    frmSelAzienda fSelAz = (frmSelAzienda)Shared.fs.PushForm(typeof(frmSelAzienda));
                    fSelAz.ShowDialog();
                    break;
                case TASTO_VERSAMENTI:
                    frmDiVers fdvpage2 = (frmDiVers)Shared.fs.PushForm(typeof(frmDiVers));
                    fdvpage2.ShowDialog();
                    Shared.fs.Pop();
                    break;
                case TASTO_STORICO:
                    // Document history starts from the current year, cast to short as DocStor.Zoom
                    // takes it.
                    DocStor.Zoom(Global.Anag.Tipo, Global.Anag.Cod, (short)DateTime.Now.Year);
                    break;
				// Close raises frmMain_Closing, so the exit confirmation still applies.
				case "CLOSE":
					this.Close();
					break;
            }

        }

        /// <summary>
        /// Shows the settings dialog. On OK it pops the form and returns true. Otherwise it calls
        /// fs.Stop and returns false, and callers in Startup then return at once.
        /// </summary>
        private bool ShowFormSetting()
        {
            frmSetting f4 = (frmSetting)Shared.fs.PushForm(typeof(frmSetting));
            if (f4.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Shared.fs.Pop();
                return true;
            }
            Shared.fs.Stop();
            return false;
        }

        /// <summary>
        /// Starts the external synchronize.exe with the log, profiles, company, agent and warehouse
        /// arguments, then closes this form.
        /// </summary>
        void DoSynchronize()
        {
            // Passed to Shared.ExecuteProcess as its timeout.
            int iTimeOut = 15000;

            string CommandLine = "";

            // The placeholders {0} to {5} are filled by the string.Format below, in the order of
            // its arguments.
            CommandLine += "-log \"{0}\" ";
            CommandLine += "-profile \"{1}\" ";
            CommandLine += "-codaz \"{2}\" ";
            CommandLine += "-codage \"{3}\" ";
            CommandLine += "-codmag \"{4}\" ";
            if (Shared.Targa != "")
            {
                // The plate text is inserted before the final Format, so braces are doubled to
                // stay literal and quotes are escaped for the command line; for example, AB{1} is
                // added as AB{{1}} and comes out as AB{1}.
                CommandLine += string.Format("-targa \"{0}\" ", Shared.Targa.Replace("\"", "\\\"").Replace("{", "{{").Replace("}", "}}"));
            }
            // Passes this program's path to the sync tool.
            CommandLine += "-callbackexe \"{5}\" ";

            string sCommandLine = string.Format(CommandLine,
                    System.IO.Path.Combine(Shared.ApplicationPath, "Synchronize.log"),
                    Shared.ProfilesPath,
                    Shared.AZIENDA,
                    Shared.Agenti.Cod,
                    Shared.Magaz.Cod,
                    Shared.ExecutablePath
            );
            // Databases are closed first so that this process holds none of them open while
            // synchronize.exe runs.
            Shared.CloseAllDatabases();
            Shared.ExecuteProcess(System.IO.Path.Combine(Shared.ApplicationPath, "synchronize.exe"), sCommandLine, iTimeOut);
            // Unhooking the handler lets this Close skip the exit prompt and the fs.Stop call in
            // frmMain_Closing.
            this.Closing -= new CancelEventHandler(frmMain_Closing); 
            this.Close();
        }

        /// <summary>
        /// Asks for exit confirmation, with No as the default button; No cancels the close, and Yes
        /// stops the form stack.
        /// </summary>
        void frmMain_Closing(object sender, CancelEventArgs e)
        {
            if (MessageBox.Show("Confermi uscita", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            Shared.fs.Stop();
        }

        /// <summary>
        /// Order matters: controls must exist before Scale, and the timer is enabled last so that
        /// Startup runs only after the menu and handlers are in place.
        /// </summary>
        public void InitUI()
        {
            this.InitializeComponent();

            this.Scale(Shared.DisplayScaleFactor);
            // on the device every form stands at the screen's top-left
            StartPosition = FormStartPosition.Manual;
            Location = new Point(0, 0);

            string sbig = "";
            // On big screens every image name gets the "_big" suffix, for example
            // "splash_bus_big.jpg".
            if (Shared.IsBigScreen)
                sbig = "_big";

            imgSplash = ResourceManager.GetImage("splash_bus" + sbig + ".jpg");
            // Fires once after 5000 ms; the tick handler disables it at once.
            timerSplash = new Timer();
            timerSplash.Tick += new System.EventHandler(this.timerSplash_Tick);
            timerSplash.Interval = 5000;

            // The splash stays hidden when NoSplash is set, but the timer below still runs, so
            // Startup waits for the first tick either way.
            pictureBoxSplash.Visible = false;

            if (!Shared.CommandOptions.NoSplash)
            {
                pictureBoxSplash.SizeMode = PictureBoxSizeMode.StretchImage;
                this.pictureBoxSplash.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxSplash_Paint);
                pictureBoxSplash.Image = imgSplash;
                pictureBoxSplash.Location = new Point(0, 0);
                // Covers the whole form, and BringToFront puts it above the menu controls.
                pictureBoxSplash.Size = new Size(this.Width, this.Height);
                pictureBoxSplash.BringToFront();
                ControlBox = false;
                WindowState = FormWindowState.Maximized;
                pictureBoxSplash.Visible = true;
            }

            string BackgroundImage = "sfondo_bus" + sbig + ".jpg";

            // Three background entries, one for each of the pages 0 to 2 that the buttons below
            // use.
            MenuPanel pnl = new MenuPanel(this, 48, 48, new string[] { BackgroundImage, BackgroundImage, BackgroundImage });
            pnl.Click += new MenuPanel.ClickEventHandler(pnl_Click);
            pnl.PageChanged += new MenuPanel.PageChangedEventHandler(pnl_PageChanged);

            pnl.AddButton(TASTO_CLIENTI, 1, "Clienti", "clientiup.bmp", "clientidn.bmp", MenuPositionColumn.PRIMA, MenuPositionRow.PRIMA, 0, 0);
            pnl.AddButton(TASTO_GIROVISITE, 2, "Giro visite", "girovisiteup.bmp", "girovisitedn.bmp", MenuPositionColumn.SECONDA, MenuPositionRow.PRIMA, 0, 0);
            pnl.AddButton(TASTO_PAGAMENTI, 3, "Pagamenti", "fiscaleup.bmp", "fiscaledn.bmp", MenuPositionColumn.TERZA, 85, 0, 0);
            pnl.AddButton(TASTO_ORDINI_NEW, 4, "Nuovo doc", "filenewup.bmp", "filenewdn.bmp", MenuPositionColumn.PRIMA, 155, 0, 0);
            pnl.AddButton(TASTO_ORDINI_OPEN, 5, "Apri doc", "fileopenup.bmp", "fileopendn.bmp", MenuPositionColumn.SECONDA, 155, 0, 0);
            pnl.AddButton(TASTO_CONNETTI, 6, "Connetti", "connettiup.bmp", "connettidn.bmp", MenuPositionColumn.TERZA, 155, 0, 0);
            // Navigation buttons use the key "LOAD_PAGE", which ShowMenuItem ignores; of the last
            // two arguments, the first is the page the button sits on and the second varies
            // between 0, 1 and 2.
            pnl.AddButton("LOAD_PAGE", 9, "", "forwardup.bmp", "forwarddn.bmp", MenuPositionColumn.TERZA, MenuPositionRow.TERZA, 0, 1);

            pnl.AddButton(TASTO_ARTICOLI, 1, "Articoli", "articoliup.bmp", "articolidn.bmp", MenuPositionColumn.PRIMA, 85, 1, 0);
            pnl.AddButton(TASTO_FREQUENTI, 2, "Frequenti", "frequentiup.bmp", "frequentidn.bmp", MenuPositionColumn.SECONDA, 85, 1, 0);
            pnl.AddButton(TASTO_CATALOGO, 3, "Catalogo", "catalogoup.bmp", "catalogodn.bmp", MenuPositionColumn.TERZA, 85, 1, 0);
            pnl.AddButton(TASTO_STORICO, 4, "Storico", "storicoup.bmp", "storicodn.bmp", MenuPositionColumn.PRIMA, 155, 1, 0);
            pnl.AddButton(TASTO_SELAZ, 5, "Azienda", "aziendaup.bmp", "aziendadn.bmp", MenuPositionColumn.SECONDA, 155, 1, 0);
            pnl.AddButton(TASTO_VERSAMENTI, 6, "Versamenti", "fiscaleup.bmp", "fiscaledn.bmp", MenuPositionColumn.TERZA, 155, 1, 0);

            pnl.AddButton("LOAD_PAGE", 7, "", "rewindup.bmp", "rewinddn.bmp", MenuPositionColumn.PRIMA, MenuPositionRow.TERZA, 1, 0);
            pnl.AddButton("LOAD_PAGE", 8, "", "gohomeup.bmp", "gohomedn.bmp", MenuPositionColumn.SECONDA, MenuPositionRow.TERZA, 1, 0);
            pnl.AddButton("LOAD_PAGE", 9, "", "forwardup.bmp", "forwarddn.bmp", MenuPositionColumn.TERZA, MenuPositionRow.TERZA, 1, 2);

            pnl.AddButton(TASTO_SETTAGGI, 1, "Config.", "settaggiup.bmp", "settaggidn.bmp", MenuPositionColumn.PRIMA, MenuPositionRow.PRIMA, 2, 0);
            pnl.AddButton(TASTO_OPZIONI, 2, "Opzioni.", "optionsup.bmp", "optionsdn.bmp", MenuPositionColumn.SECONDA, MenuPositionRow.PRIMA, 2, 0);
            pnl.AddButton(TASTO_LICENZA, 3, "Licenza", "licenzaup.bmp", "licenzadn.bmp", MenuPositionColumn.TERZA, MenuPositionRow.PRIMA, 2, 0);
            pnl.AddButton(TASTO_UPDATE, 4, "Aggiorna", "updateup.bmp", "updatedn.bmp", MenuPositionColumn.PRIMA, MenuPositionRow.SECONDA, 2, 0);
            pnl.AddButton(TASTO_INFO, 5, "Info", "infoup.bmp", "infodn.bmp", MenuPositionColumn.SECONDA, MenuPositionRow.SECONDA, 2, 0);
            pnl.AddButton("CLOSE", 6, "Esci", "esciup.bmp", "escidn.bmp", MenuPositionColumn.TERZA, MenuPositionRow.SECONDA, 2, 0);

            pnl.AddButton("LOAD_PAGE", 7, "", "rewindup.bmp", "rewinddn.bmp", MenuPositionColumn.PRIMA, MenuPositionRow.TERZA, 2, 1);
            pnl.AddButton("LOAD_PAGE", 8, "", "gohomeup.bmp", "gohomedn.bmp", MenuPositionColumn.SECONDA, MenuPositionRow.TERZA, 2, 0);
            pnl.Show();

            Paint += new System.Windows.Forms.PaintEventHandler(this.frmMain_Paint);

            // Enabled whether or not the splash is shown, because its tick is what calls Startup.
            timerSplash.Enabled = true;

        }

        /// <summary>
        /// Ends the splash: the window returns to normal size, the picture box is released, and
        /// startup checks begin.
        /// </summary>
        void timerSplash_Tick(object sender, EventArgs e)
        {
            timerSplash.Enabled = false;
            WindowState = FormWindowState.Normal;
            if (!Shared.CommandOptions.NoSplash)
            {
                pictureBoxSplash.Visible = false;
                pictureBoxSplash.Image = null;
                pictureBoxSplash.Dispose();
            }

            Startup();
        }

        void Startup()
        {
            // A profile path given on the command line, anything other than "<novalue>", overrides
            // the stored setting before ProfilesPath is read.
            if (Shared.CommandOptions.ProfilePath != "<novalue>")
                Shared.Settings.SetValueOverride("ProfilePath", Shared.CommandOptions.ProfilePath);

            string patchPath;

            patchPath = Shared.ProfilesPath;
            string sParDir = "";
            if (!string.IsNullOrEmpty(patchPath))
            {
                try
                {
                    // If GetDirectoryName throws, sParDir stays empty, Directory.Exists fails, and
                    // the invalid-path message is shown.
                    sParDir = System.IO.Path.GetDirectoryName(patchPath);
                }
                catch { }
                if (!System.IO.Directory.Exists(sParDir))
                {
                    MessageBox.Show(string.Format("Path database profili non valido '{0}'.\r\n\nControllare il file di configurazione.", patchPath), "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    patchPath = "";
                }
                else if (!System.IO.File.Exists(patchPath))
                {
                    MessageBox.Show(string.Format("Database profili non presente '{0}'.\r\n\nControllare il file di configurazione.", Shared.ProfilesPath), "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    patchPath = "";
                }
            }

            // An empty path, either never set or rejected above, leads to a search or prompt. An
            // empty result stops the app. Otherwise any missing folder is created and the new path
            // is saved.
            if (patchPath == "")
            {
                patchPath = this.CheckPath();
                if (patchPath != string.Empty)
                {
                    string dirPath = System.IO.Path.GetDirectoryName(patchPath);
                    if (!System.IO.Directory.Exists(dirPath))
                        System.IO.Directory.CreateDirectory(dirPath);
                    Shared.Settings.SetValue("ProfilePath", patchPath);
                }
                else
                {
                    Shared.fs.Stop();                    
                    return;
                }
            }

            // The settings dialog is required when the current company has code 0 or its database
            // file or folder is missing.
            if ((Shared.GetCurrentParamAz.Cod == 0) || (!System.IO.File.Exists(Shared.GetCurrentParamAz.PathDb)) || (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(Shared.GetCurrentParamAz.PathDb))))
            {
                if (!ShowFormSetting())
                    return;
                // If the defaults can't be read after settings are confirmed, the app stops.
                if (!Shared.GetCurrentParamAz.LeggiDefault())
                {
                    Shared.fs.Stop();
                    return;
                }
            }
            if (!Shared.CommandOptions.UITest)
            {
                // Checks the device clock against the last sync; a date before it, or more than 45
                // days after a real one (year after 1900), asks for the date. For example, 50 days
                // after the last sync prompts, and 30 days does not.
                if (DateTime.Now < Shared.GetCurrentParamAz.LastSync || (DateTime.Now > Shared.GetCurrentParamAz.LastSync.AddDays(45) && Shared.GetCurrentParamAz.LastSync.Year > 1900))
                {
                    frmSettingDate f = (frmSettingDate)Shared.fs.PushForm(typeof(frmSettingDate));
                    // With no real last sync the dialog starts from now; otherwise it starts from
                    // the last sync date.
                    f.Data = Shared.GetCurrentParamAz.LastSync.Year < 1900 ? DateTime.Now : Shared.GetCurrentParamAz.LastSync;
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        Shared.DateTimeEx.SetLocalTime(f.Data);
                    }
                    Shared.fs.Pop();
                }
            }

            // Command-line company, agent and warehouse values are applied only when they differ
            // from -999999 or "<novalue>".
            if (Shared.CommandOptions.CodAz != -999999)
                Shared.GetCurrentParamAz.LeggiAz(Shared.CommandOptions.CodAz);
            if (Shared.CommandOptions.CodAge != "<novalue>")
                Shared.Agenti.Leggi(Shared.CommandOptions.CodAge);
            if (Shared.CommandOptions.CodMag != -999999)
                Shared.Magaz.Leggi(Shared.CommandOptions.CodMag);
			// A WarningException from the Exists check is treated as an agent that does not exist.
			bool ExistsAge = false;
			try
			{
				if (Shared.Agenti.Exists)
					ExistsAge = true;
			}
			catch (One.Core.WarningException)
			{
				ExistsAge = false;
			}
			// Agent absence is an error only when the company parameters name an agent code.
			if ((!ExistsAge) && (!string.IsNullOrEmpty(Shared.GetCurrentParamAz.CodAge)))
            {
                MessageBox.Show("Agente inesistente", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                if (!ShowFormSetting())
                    return;
                if (!Shared.GetCurrentParamAz.LeggiDefault())
                {
                    Shared.fs.Stop();
                    return;
                }
            }

            // The plate/password dialog is needed when the plate is always required, or when login
            // is enabled and the agent has a password that is neither empty nor
            // Crypto.EmptyPassword.
            if (LorleTec.Core.Config.OptionGlobal.RichiediTarga || (!LorleTec.Core.Config.OptionGlobal.NoLogin && Shared.Agenti.Password != Crypto.EmptyPassword && !string.IsNullOrEmpty(Shared.Agenti.Password)))
            {
                if (Shared.CommandOptions.Targa != "<novalue>")
                    Shared.Targa = Shared.CommandOptions.Targa;
                else
                {
                    // A plate passed on the command line skips this dialog entirely.
                    frmSettingTarga f2 = (frmSettingTarga)Shared.fs.PushForm(typeof(frmSettingTarga), false);
                    try
                    {
                        f2.Targa = Shared.Targa;
                        f2.Magazzino = Shared.Magaz.Des;
                        f2.PasswordToMatch = Shared.Agenti.Password;
                        if (f2.ShowDialog() == DialogResult.OK)
                        {
                            Shared.Targa = f2.Targa;
                        }
                        // Read before Pop, so it is taken while the form is still on the stack.
                        bool pwdrequest = f2.PasswordIsValid;

                        Shared.fs.Pop();
                        if (!pwdrequest)
                            throw new PasswordException();
                    }
                    catch (PasswordException ex)
                    {
                        // Only PasswordException leaves Startup; any other exception from the
                        // dialog is caught and ignored, and startup goes on.
                        throw ex;
                    }
                    catch (Exception) {  }
                }
            }
            // Runs only once every check above has passed.
            Global.Initialize();
            BriraRa.controls.DataGrid.DecimaliQta = LorleTec.Core.Config.OptionGlobal.ReadDecQta();
            // se c'è il flusso forzato degli anagrafici, dopo il login faccio aprire automaticamente la zoom del cliente
            if (LorleTec.Core.Config.OptionGlobal.IsAutoFlowOn("CP"))
            {
                Anag.Zoom(Anag.TipoAna.Cliente);
            }
        }

        /// <summary>
        /// Searches for profiles files: first in the application folder and its "Business Mobile"
        /// subfolder, then in three fixed folder paths on each logical drive. With none found it
        /// asks for a folder, with several it offers a list, and with one it asks for confirmation.
        /// An empty return means the user gave up or the search failed.
        /// </summary>
        string CheckPath()
        {
            ArrayList paths = new ArrayList();
            #region Ricerca profiles
            string[] ld;
            try
            {
                ld = Shared.GetLogicalDrives();
                // The file extension follows the database engine: ".sdf" for SqlCE and ".db"
                // otherwise.
                string ext = Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE ? ".sdf" : ".db";
                foreach (string dr in new string[] { Shared.ApplicationPath, System.IO.Path.Combine(Shared.ApplicationPath, "Business Mobile") })
                {
                    string file = System.IO.Path.Combine(dr, "profiles" + ext);
                    if (System.IO.File.Exists(file))
                        paths.Add(file);
                }

                foreach (string drive in ld)
                {
                    foreach (string dir in new string[] { 
                        "Business Mobile", 
                        System.IO.Path.Combine("Mobile Everywhere", "Business Mobile"),
                        System.IO.Path.Combine("Mobile", "Business Mobile")
                    })
                    {
                        string path = System.IO.Path.Combine(drive, dir);
                        string file = System.IO.Path.Combine(path, "profiles" + ext);
                        if (System.IO.File.Exists(file))
                            paths.Add(file);
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
                return string.Empty;
            }
            #endregion

            // The same file can be added twice if the application folder is also one of the drive
            // paths.
            if (paths.Count == 0)
            {
                return this.SelectPath();
            }
            else if (paths.Count > 1)
            {
                frmPathsSel f = (frmPathsSel)Shared.fs.PushForm(typeof(frmPathsSel), new object[] { paths });
                if (f.ShowDialog() == DialogResult.OK)
                {
                    string sPath = f.SelectedPath;
                    Shared.fs.Pop();
                    return sPath;
                }
                else
                {
                    Shared.fs.Pop();
                    return string.Empty;
                }
            }
            else
            {
                // Yes uses the found file, No asks for a folder instead, and Cancel returns empty,
                // which makes Startup stop.
                string ms = "E' stato rilevato il seguente archivio profili.\r\n'" + (string)paths[0] + "'\r\nProseguo con questo file?";
                DialogResult dr = MessageBox.Show(ms, "Business Mobile", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                    return (string)paths[0];
                else if (dr == DialogResult.No)
                    return this.SelectPath();
                else
                    return string.Empty;
            }

        }

        /// <summary>
        /// Asks for a folder and returns a profiles file name there that does not exist yet. A
        /// cancelled dialog or no free name gives an empty string.
        /// </summary>
        string SelectPath()
        {
            frmPathSel p = (frmPathSel)Shared.fs.PushForm(typeof(frmPathSel));
            p.DesPath = "Path database profili";
            if (p.ShowDialog() == DialogResult.OK)
            {
                string filePath = p.FilePath;
                Shared.fs.Pop();

                string ext = Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE ? ".sdf" : ".db";
                string nFilePath = System.IO.Path.Combine(filePath, "Profiles" + ext);
                int i = 0;
                // Tries Profiles, then Profiles1, Profiles2 and so on; if Profiles.db and
                // Profiles1.db exist, Profiles2.db is returned.
                while (System.IO.File.Exists(nFilePath))
                {
                    nFilePath = System.IO.Path.Combine(filePath, string.Format("Profiles{0}" + ext, ++i));
                    // Past 10 tries the name is set empty; File.Exists on an empty path is false,
                    // so the loop ends and empty is returned.
                    if (i > 10)
                    {
                        MessageBox.Show("Non riesco a determinare un file Profiles valido", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        nFilePath = string.Empty;
                    }
                }
                return nFilePath;
            }
            else
            {
                Shared.fs.Pop();
                return string.Empty;
            }
        }
    }
}
