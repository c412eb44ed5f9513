/*
 * Edits the stored company profiles and their server connections, and starts maintenance tasks on
 * the data database. One ParamAz instance holds the current company and its current connection:
 * combo selections read records into it, Db2Msk and Db2MskCon copy it to the controls, and Msk2Db
 * and Msk2DbCon copy the controls back before Salva and SalvaCon. Connections are read for the
 * current company code, so the company has to be loaded before its connections. The toolbar saves
 * the company and then its connection. The info menu opens dialogs pushed on Shared.fs, repairs
 * the database, clears the profile path or runs a full init sync, and several of these close the
 * form through DialogResult.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SQLite;
using System.IO;

using One.Core;
using LorleTec.Core.Config;
using BriraRa.Sync;



namespace BriraRa
{
	public class frmSetting : FormStack
	{
		private System.Windows.Forms.TabControl tabMain;
		private System.Windows.Forms.ComboBox cmbProfiles;
		private System.Windows.Forms.TabPage tabGenerale;
		private System.Windows.Forms.Label lblProfile;
		private BriraRa.controls.InputBox txtLastSyncData;
		private BriraRa.controls.InputBox txtDesAz;
		private System.Windows.Forms.TabPage tabAvanzate;
		private BriraRa.controls.InputBox txtLastSyncId;
		private System.Windows.Forms.Label lblLastSyncId;
		private BriraRa.controls.InputBox txtPwd;
		private BriraRa.controls.InputBox txtUid;
		private System.Windows.Forms.Label lblInternetPwd;
		private System.Windows.Forms.Label lblInternetLogin;
		private BriraRa.controls.InputBox txtPubb;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.TabPage tabConnessioni;
		private BriraRa.controls.InputBox txtDesConn;
		private System.Windows.Forms.Label label5;
		private BriraRa.controls.GroupBox groupBox2;
		private BriraRa.controls.InputBox txtProxyPwd;
		private BriraRa.controls.InputBox txtProxyUid;
		private BriraRa.controls.InputBox txtProxyServer;
		private System.Windows.Forms.Label lblProxyPwd;
		private System.Windows.Forms.Label lblProxyLogin;
		private System.Windows.Forms.Label lblProxyServer;
		private BriraRa.controls.InputBox txtServerURL;
		private System.Windows.Forms.Label lblInternetUrl;
		private System.Windows.Forms.Button cmdConnNew;
		private System.Windows.Forms.Button cmdConnDel;
		private System.Windows.Forms.ToolBarButton btnEsci;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton btnNew;
		private System.Windows.Forms.ToolBarButton btnSave;
		private System.Windows.Forms.ToolBarButton btnDel;
		private System.Windows.Forms.ToolBarButton toolBarButton6;
		private System.Windows.Forms.CheckBox chkDefAz;
		private System.Windows.Forms.CheckBox chkDefConn;
		private System.Windows.Forms.ComboBox cmbConn;
		private System.Windows.Forms.ToolBarButton btnInfo;
		private System.Windows.Forms.ContextMenu mnuInfo;
		private BriraRa.controls.InputBox txtPathDb;
		private System.Windows.Forms.LinkLabel lnkPathDb;
		private BriraRa.controls.InputBox txtPathCat;
		private System.Windows.Forms.LinkLabel lnkPathCat;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
        private BriraRa.controls.InputBox txtCodAge;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label labelProfilePath;
        private BriraRa.controls.InputBox txtCodAz;
        private System.Windows.Forms.Label label2;
        private Label label8;
        private Label label1;

		/// <summary>
		/// Shared by every load, save and delete on the form; the combo handlers overwrite its
		/// company or connection fields when the selection changes.
		/// </summary>
		private ParamAz paramaz;

		/// <summary>
		/// InitializeComponent is not called here; InitUI builds the controls.
		/// </summary>
		public frmSetting()
		{
			this.EnableCache = false;
		}


		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabGenerale = new System.Windows.Forms.TabPage();
            this.labelProfilePath = new System.Windows.Forms.Label();
            this.txtCodAge = new BriraRa.controls.InputBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.txtPwd = new BriraRa.controls.InputBox();
            this.txtUid = new BriraRa.controls.InputBox();
            this.txtLastSyncId = new BriraRa.controls.InputBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtDesAz = new BriraRa.controls.InputBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblInternetPwd = new System.Windows.Forms.Label();
            this.lblInternetLogin = new System.Windows.Forms.Label();
            this.lblLastSyncId = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtLastSyncData = new BriraRa.controls.InputBox();
            this.lblProfile = new System.Windows.Forms.Label();
            this.tabAvanzate = new System.Windows.Forms.TabPage();
            this.txtCodAz = new BriraRa.controls.InputBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPathCat = new BriraRa.controls.InputBox();
            this.lnkPathCat = new System.Windows.Forms.LinkLabel();
            this.lnkPathDb = new System.Windows.Forms.LinkLabel();
            this.txtPubb = new BriraRa.controls.InputBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtPathDb = new BriraRa.controls.InputBox();
            this.tabConnessioni = new System.Windows.Forms.TabPage();
            this.lblInternetUrl = new System.Windows.Forms.Label();
            this.txtServerURL = new BriraRa.controls.InputBox();
            this.txtDesConn = new BriraRa.controls.InputBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.cmdConnDel = new System.Windows.Forms.Button();
            this.cmdConnNew = new System.Windows.Forms.Button();
            this.cmbConn = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new BriraRa.controls.GroupBox();
            this.txtProxyPwd = new BriraRa.controls.InputBox();
            this.txtProxyUid = new BriraRa.controls.InputBox();
            this.txtProxyServer = new BriraRa.controls.InputBox();
            this.lblProxyPwd = new System.Windows.Forms.Label();
            this.lblProxyLogin = new System.Windows.Forms.Label();
            this.lblProxyServer = new System.Windows.Forms.Label();
            this.chkDefConn = new System.Windows.Forms.CheckBox();
            this.chkDefAz = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cmbProfiles = new System.Windows.Forms.ComboBox();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnEsci = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.btnNew = new System.Windows.Forms.ToolBarButton();
            this.btnSave = new System.Windows.Forms.ToolBarButton();
            this.btnDel = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
            this.btnInfo = new System.Windows.Forms.ToolBarButton();
            this.mnuInfo = new System.Windows.Forms.ContextMenu();
            this.tabMain.SuspendLayout();
            this.tabGenerale.SuspendLayout();
            this.tabAvanzate.SuspendLayout();
            this.tabConnessioni.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tabGenerale);
            this.tabMain.Controls.Add(this.tabAvanzate);
            this.tabMain.Controls.Add(this.tabConnessioni);
            this.tabMain.Location = new System.Drawing.Point(0, 0);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(240, 240);
            this.tabMain.TabIndex = 0;
            // 
            // tabGenerale
            // 
            this.tabGenerale.Controls.Add(this.labelProfilePath);
            this.tabGenerale.Controls.Add(this.txtCodAge);
            this.tabGenerale.Controls.Add(this.label11);
            this.tabGenerale.Controls.Add(this.label12);
            this.tabGenerale.Controls.Add(this.txtPwd);
            this.tabGenerale.Controls.Add(this.txtUid);
            this.tabGenerale.Controls.Add(this.txtLastSyncId);
            this.tabGenerale.Controls.Add(this.label7);
            this.tabGenerale.Controls.Add(this.label6);
            this.tabGenerale.Controls.Add(this.txtDesAz);
            this.tabGenerale.Controls.Add(this.label3);
            this.tabGenerale.Controls.Add(this.lblInternetPwd);
            this.tabGenerale.Controls.Add(this.lblInternetLogin);
            this.tabGenerale.Controls.Add(this.lblLastSyncId);
            this.tabGenerale.Controls.Add(this.label1);
            this.tabGenerale.Controls.Add(this.txtLastSyncData);
            this.tabGenerale.Controls.Add(this.lblProfile);
            this.tabGenerale.Location = new System.Drawing.Point(0, 0);
            this.tabGenerale.Name = "tabGenerale";
            this.tabGenerale.Size = new System.Drawing.Size(240, 217);
            this.tabGenerale.Text = "Generale";
            // 
            // labelProfilePath
            // 
            this.labelProfilePath.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelProfilePath.Location = new System.Drawing.Point(8, 197);
            this.labelProfilePath.Name = "labelProfilePath";
            this.labelProfilePath.Size = new System.Drawing.Size(225, 18);
            this.labelProfilePath.Text = "Path profilo:";
            // 
            // txtCodAge
            // 
            this.txtCodAge.Location = new System.Drawing.Point(95, 48);
            this.txtCodAge.MaxLength = 5;
            this.txtCodAge.Name = "txtCodAge";
            this.txtCodAge.Size = new System.Drawing.Size(129, 20);
            this.txtCodAge.TabIndex = 1;
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular);
            this.label11.ForeColor = System.Drawing.Color.Red;
            this.label11.Location = new System.Drawing.Point(77, 50);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(16, 16);
            this.label11.Text = "*";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(8, 50);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(72, 16);
            this.label12.Text = "Cod.agente";
            // 
            // txtPwd
            // 
            this.txtPwd.Location = new System.Drawing.Point(95, 103);
            this.txtPwd.MaxLength = 50;
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.PasswordChar = '*';
            this.txtPwd.Size = new System.Drawing.Size(129, 20);
            this.txtPwd.TabIndex = 3;
            this.txtPwd.Visible = false;
            // 
            // txtUid
            // 
            this.txtUid.Location = new System.Drawing.Point(95, 79);
            this.txtUid.MaxLength = 50;
            this.txtUid.Name = "txtUid";
            this.txtUid.Size = new System.Drawing.Size(129, 20);
            this.txtUid.TabIndex = 2;
            this.txtUid.Visible = false;
            // 
            // txtLastSyncId
            // 
            this.txtLastSyncId.Location = new System.Drawing.Point(95, 141);
            this.txtLastSyncId.MaxLength = 50;
            this.txtLastSyncId.Name = "txtLastSyncId";
            this.txtLastSyncId.ReadOnly = true;
            this.txtLastSyncId.Size = new System.Drawing.Size(129, 20);
            this.txtLastSyncId.TabIndex = 4;
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular);
            this.label7.ForeColor = System.Drawing.Color.Red;
            this.label7.Location = new System.Drawing.Point(77, 105);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(16, 16);
            this.label7.Text = "*";
            this.label7.Visible = false;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular);
            this.label6.ForeColor = System.Drawing.Color.Red;
            this.label6.Location = new System.Drawing.Point(77, 81);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(16, 16);
            this.label6.Text = "*";
            this.label6.Visible = false;
            // 
            // txtDesAz
            // 
            this.txtDesAz.Location = new System.Drawing.Point(95, 16);
            this.txtDesAz.MaxLength = 15;
            this.txtDesAz.Name = "txtDesAz";
            this.txtDesAz.Size = new System.Drawing.Size(129, 20);
            this.txtDesAz.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular);
            this.label3.ForeColor = System.Drawing.Color.Red;
            this.label3.Location = new System.Drawing.Point(77, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(16, 16);
            this.label3.Text = "*";
            // 
            // lblInternetPwd
            // 
            this.lblInternetPwd.Location = new System.Drawing.Point(8, 105);
            this.lblInternetPwd.Name = "lblInternetPwd";
            this.lblInternetPwd.Size = new System.Drawing.Size(72, 16);
            this.lblInternetPwd.Text = "Password";
            this.lblInternetPwd.Visible = false;
            // 
            // lblInternetLogin
            // 
            this.lblInternetLogin.Location = new System.Drawing.Point(8, 81);
            this.lblInternetLogin.Name = "lblInternetLogin";
            this.lblInternetLogin.Size = new System.Drawing.Size(72, 16);
            this.lblInternetLogin.Text = "Username";
            this.lblInternetLogin.Visible = false;
            // 
            // lblLastSyncId
            // 
            this.lblLastSyncId.Location = new System.Drawing.Point(8, 143);
            this.lblLastSyncId.Name = "lblLastSyncId";
            this.lblLastSyncId.Size = new System.Drawing.Size(59, 16);
            this.lblLastSyncId.Text = "Ult. id sinc.";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 169);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 16);
            this.label1.Text = "Ult. data sinc.";
            // 
            // txtLastSyncData
            // 
            this.txtLastSyncData.Location = new System.Drawing.Point(95, 167);
            this.txtLastSyncData.MaxLength = 50;
            this.txtLastSyncData.Name = "txtLastSyncData";
            this.txtLastSyncData.ReadOnly = true;
            this.txtLastSyncData.Size = new System.Drawing.Size(129, 20);
            this.txtLastSyncData.TabIndex = 5;
            // 
            // lblProfile
            // 
            this.lblProfile.Location = new System.Drawing.Point(8, 18);
            this.lblProfile.Name = "lblProfile";
            this.lblProfile.Size = new System.Drawing.Size(56, 16);
            this.lblProfile.Text = "Azienda";
            // 
            // tabAvanzate
            // 
            this.tabAvanzate.Controls.Add(this.txtCodAz);
            this.tabAvanzate.Controls.Add(this.label2);
            this.tabAvanzate.Controls.Add(this.txtPathCat);
            this.tabAvanzate.Controls.Add(this.lnkPathCat);
            this.tabAvanzate.Controls.Add(this.lnkPathDb);
            this.tabAvanzate.Controls.Add(this.txtPubb);
            this.tabAvanzate.Controls.Add(this.label4);
            this.tabAvanzate.Controls.Add(this.txtPathDb);
            this.tabAvanzate.Location = new System.Drawing.Point(0, 0);
            this.tabAvanzate.Name = "tabAvanzate";
            this.tabAvanzate.Size = new System.Drawing.Size(232, 214);
            this.tabAvanzate.Text = "Avanzate";
            // 
            // txtCodAz
            // 
            this.txtCodAz.Location = new System.Drawing.Point(88, 94);
            this.txtCodAz.MaxLength = 20;
            this.txtCodAz.Name = "txtCodAz";
            this.txtCodAz.Size = new System.Drawing.Size(136, 20);
            this.txtCodAz.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 96);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 16);
            this.label2.Text = "Cod. Azienda";
            // 
            // txtPathCat
            // 
            this.txtPathCat.Location = new System.Drawing.Point(88, 68);
            this.txtPathCat.MaxLength = 50;
            this.txtPathCat.Name = "txtPathCat";
            this.txtPathCat.Size = new System.Drawing.Size(136, 20);
            this.txtPathCat.TabIndex = 1;
            // 
            // lnkPathCat
            // 
            this.lnkPathCat.Location = new System.Drawing.Point(8, 70);
            this.lnkPathCat.Name = "lnkPathCat";
            this.lnkPathCat.Size = new System.Drawing.Size(88, 16);
            this.lnkPathCat.TabIndex = 0;
            this.lnkPathCat.Text = "Path catalogo";
            this.lnkPathCat.Click += new System.EventHandler(this.lnkPathCat_LinkClicked);
            // 
            // lnkPathDb
            // 
            this.lnkPathDb.Location = new System.Drawing.Point(8, 44);
            this.lnkPathDb.Name = "lnkPathDb";
            this.lnkPathDb.Size = new System.Drawing.Size(80, 16);
            this.lnkPathDb.TabIndex = 2;
            this.lnkPathDb.Text = "Path db palm";
            this.lnkPathDb.Click += new System.EventHandler(this.lnkPathDb_LinkClicked);
            // 
            // txtPubb
            // 
            this.txtPubb.Location = new System.Drawing.Point(88, 16);
            this.txtPubb.MaxLength = 20;
            this.txtPubb.Name = "txtPubb";
            this.txtPubb.Size = new System.Drawing.Size(136, 20);
            this.txtPubb.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 18);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(88, 16);
            this.label4.Text = "Pubblicazione";
            // 
            // txtPathDb
            // 
            this.txtPathDb.Location = new System.Drawing.Point(88, 42);
            this.txtPathDb.MaxLength = 50;
            this.txtPathDb.Name = "txtPathDb";
            this.txtPathDb.Size = new System.Drawing.Size(136, 20);
            this.txtPathDb.TabIndex = 6;
            // 
            // tabConnessioni
            // 
            this.tabConnessioni.Controls.Add(this.lblInternetUrl);
            this.tabConnessioni.Controls.Add(this.txtServerURL);
            this.tabConnessioni.Controls.Add(this.txtDesConn);
            this.tabConnessioni.Controls.Add(this.label5);
            this.tabConnessioni.Controls.Add(this.label8);
            this.tabConnessioni.Controls.Add(this.label9);
            this.tabConnessioni.Controls.Add(this.cmdConnDel);
            this.tabConnessioni.Controls.Add(this.cmdConnNew);
            this.tabConnessioni.Controls.Add(this.cmbConn);
            this.tabConnessioni.Controls.Add(this.groupBox2);
            this.tabConnessioni.Controls.Add(this.chkDefConn);
            this.tabConnessioni.Location = new System.Drawing.Point(0, 0);
            this.tabConnessioni.Name = "tabConnessioni";
            this.tabConnessioni.Size = new System.Drawing.Size(232, 214);
            this.tabConnessioni.Text = "Connessioni";
            // 
            // lblInternetUrl
            // 
            this.lblInternetUrl.Location = new System.Drawing.Point(8, 32);
            this.lblInternetUrl.Name = "lblInternetUrl";
            this.lblInternetUrl.Size = new System.Drawing.Size(76, 16);
            this.lblInternetUrl.Text = "Internet URL";
            // 
            // txtServerURL
            // 
            this.txtServerURL.Location = new System.Drawing.Point(96, 30);
            this.txtServerURL.MaxLength = 80;
            this.txtServerURL.Name = "txtServerURL";
            this.txtServerURL.Size = new System.Drawing.Size(136, 20);
            this.txtServerURL.TabIndex = 10;
            // 
            // txtDesConn
            // 
            this.txtDesConn.Location = new System.Drawing.Point(96, 6);
            this.txtDesConn.MaxLength = 15;
            this.txtDesConn.Name = "txtDesConn";
            this.txtDesConn.Size = new System.Drawing.Size(136, 20);
            this.txtDesConn.TabIndex = 6;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(76, 16);
            this.label5.Text = "Connessione";
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular);
            this.label8.ForeColor = System.Drawing.Color.Red;
            this.label8.Location = new System.Drawing.Point(82, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(16, 16);
            this.label8.Text = "*";
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular);
            this.label9.ForeColor = System.Drawing.Color.Red;
            this.label9.Location = new System.Drawing.Point(82, 32);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(16, 16);
            this.label9.Text = "*";
            // 
            // cmdConnDel
            // 
            this.cmdConnDel.Location = new System.Drawing.Point(160, 184);
            this.cmdConnDel.Name = "cmdConnDel";
            this.cmdConnDel.Size = new System.Drawing.Size(72, 24);
            this.cmdConnDel.TabIndex = 2;
            this.cmdConnDel.Text = "Elimina";
            this.cmdConnDel.Click += new System.EventHandler(this.cmdConnOper_Click);
            // 
            // cmdConnNew
            // 
            this.cmdConnNew.Location = new System.Drawing.Point(8, 184);
            this.cmdConnNew.Name = "cmdConnNew";
            this.cmdConnNew.Size = new System.Drawing.Size(72, 24);
            this.cmdConnNew.TabIndex = 4;
            this.cmdConnNew.Text = "Nuova";
            this.cmdConnNew.Click += new System.EventHandler(this.cmdConnOper_Click);
            // 
            // cmbConn
            // 
            this.cmbConn.Location = new System.Drawing.Point(8, 157);
            this.cmbConn.Name = "cmbConn";
            this.cmbConn.Size = new System.Drawing.Size(168, 22);
            this.cmbConn.TabIndex = 5;
            this.cmbConn.SelectedValueChanged += new System.EventHandler(this.cmbConn_SelectedValueChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtProxyPwd);
            this.groupBox2.Controls.Add(this.txtProxyUid);
            this.groupBox2.Controls.Add(this.txtProxyServer);
            this.groupBox2.Controls.Add(this.lblProxyPwd);
            this.groupBox2.Controls.Add(this.lblProxyLogin);
            this.groupBox2.Controls.Add(this.lblProxyServer);
            this.groupBox2.Location = new System.Drawing.Point(8, 56);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(224, 92);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.Text = "Proxy server";
            // 
            // txtProxyPwd
            // 
            this.txtProxyPwd.Location = new System.Drawing.Point(84, 64);
            this.txtProxyPwd.MaxLength = 50;
            this.txtProxyPwd.Name = "txtProxyPwd";
            this.txtProxyPwd.PasswordChar = '*';
            this.txtProxyPwd.Size = new System.Drawing.Size(136, 21);
            this.txtProxyPwd.TabIndex = 0;
            // 
            // txtProxyUid
            // 
            this.txtProxyUid.Location = new System.Drawing.Point(84, 40);
            this.txtProxyUid.MaxLength = 50;
            this.txtProxyUid.Name = "txtProxyUid";
            this.txtProxyUid.Size = new System.Drawing.Size(136, 21);
            this.txtProxyUid.TabIndex = 1;
            // 
            // txtProxyServer
            // 
            this.txtProxyServer.Location = new System.Drawing.Point(84, 13);
            this.txtProxyServer.MaxLength = 30;
            this.txtProxyServer.Name = "txtProxyServer";
            this.txtProxyServer.Size = new System.Drawing.Size(136, 21);
            this.txtProxyServer.TabIndex = 2;
            // 
            // lblProxyPwd
            // 
            this.lblProxyPwd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblProxyPwd.Location = new System.Drawing.Point(4, 66);
            this.lblProxyPwd.Name = "lblProxyPwd";
            this.lblProxyPwd.Size = new System.Drawing.Size(88, 16);
            this.lblProxyPwd.Text = "Password";
            // 
            // lblProxyLogin
            // 
            this.lblProxyLogin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblProxyLogin.Location = new System.Drawing.Point(4, 42);
            this.lblProxyLogin.Name = "lblProxyLogin";
            this.lblProxyLogin.Size = new System.Drawing.Size(88, 16);
            this.lblProxyLogin.Text = "Username";
            // 
            // lblProxyServer
            // 
            this.lblProxyServer.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblProxyServer.Location = new System.Drawing.Point(4, 15);
            this.lblProxyServer.Name = "lblProxyServer";
            this.lblProxyServer.Size = new System.Drawing.Size(88, 16);
            this.lblProxyServer.Text = "Server";
            // 
            // chkDefConn
            // 
            this.chkDefConn.Location = new System.Drawing.Point(179, 160);
            this.chkDefConn.Name = "chkDefConn";
            this.chkDefConn.Size = new System.Drawing.Size(56, 16);
            this.chkDefConn.TabIndex = 9;
            this.chkDefConn.Text = "Predef.";
            // 
            // chkDefAz
            // 
            this.chkDefAz.Location = new System.Drawing.Point(179, 247);
            this.chkDefAz.Name = "chkDefAz";
            this.chkDefAz.Size = new System.Drawing.Size(57, 16);
            this.chkDefAz.TabIndex = 6;
            this.chkDefAz.Text = "Pred";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(0, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(100, 20);
            // 
            // cmbProfiles
            // 
            this.cmbProfiles.Location = new System.Drawing.Point(8, 244);
            this.cmbProfiles.Name = "cmbProfiles";
            this.cmbProfiles.Size = new System.Drawing.Size(168, 22);
            this.cmbProfiles.TabIndex = 0;
            this.cmbProfiles.SelectedValueChanged += new System.EventHandler(this.cmbProfiles_SelectedValueChanged);
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnEsci);
            this.toolBar1.Buttons.Add(this.toolBarButton2);
            this.toolBar1.Buttons.Add(this.btnNew);
            this.toolBar1.Buttons.Add(this.btnSave);
            this.toolBar1.Buttons.Add(this.btnDel);
            this.toolBar1.Buttons.Add(this.toolBarButton6);
            this.toolBar1.Buttons.Add(this.btnInfo);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton6
            // 
            this.toolBarButton6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // btnInfo
            // 
            this.btnInfo.DropDownMenu = this.mnuInfo;
            this.btnInfo.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            // 
            // frmSetting
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.cmbProfiles);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.chkDefAz);
            this.Name = "frmSetting";
            this.Text = "Parametri azienda";
            this.tabMain.ResumeLayout(false);
            this.tabGenerale.ResumeLayout(false);
            this.tabAvanzate.ResumeLayout(false);
            this.tabConnessioni.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Hands toolBar1 to the FormStack base class as the form's standard toolbar.
		/// </summary>
		protected override ToolBar StandardToolBar { get { return toolBar1; } }

		public override void InitUI()
		{
			// Controls are created here, so every control reference below depends on this running
			// first.
			InitializeComponent();

			/*se il path non esiste allora viene reimpostato di default*/
			string dir = Path.GetDirectoryName(Shared.GetCurrentParamAz.PathDb);
			if(!Directory.Exists(dir))
			{
				MessageBox.Show( string.Format("Path database One non valido '{0}'.\r\n\nE' stato ripristinato un valore di default.", dir), "Business Mobile",
				                MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Shared.GetCurrentParamAz.PathDb = Path.Combine(Shared.ProfilesDir, "One.db");
				Shared.GetCurrentParamAz.Salva();
			}

			if(Shared.UseBigToolBar)
			{
				// Makes room for the larger toolbar without moving the bottom edge: Top 0 becomes
				// 32 and Height 240 becomes 208, so the tabs still end at 240, above cmbProfiles
				// at 244.
				this.tabMain.Top += 32;
				this.tabMain.Height -= 32;
			}

			base.InitUI();


			/*Imposto la visualizzazione della tastiera*/
			this.txtDesAz.ShowKeyboard = Shared.ShowKeyboardAlpha;
			// Only the editable text fields get the keyboard setting; txtCodAz and the read-only
			// sync fields are left as the designer set them.
			this.txtCodAge.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtPwd.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtUid.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtPubb.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtDesConn.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtProxyPwd.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtProxyUid.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtProxyServer.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtServerURL.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtPathDb.ShowKeyboard = Shared.ShowKeyboardAlpha;
			this.txtPathCat.ShowKeyboard = Shared.ShowKeyboardAlpha;

			this.btnEsci.ImageIndex = Shared.ToolBarButton.Undo;
			this.btnNew.ImageIndex = Shared.ToolBarButton.FileNew;
			this.btnSave.ImageIndex = Shared.ToolBarButton.FileSave;
			this.btnDel.ImageIndex = Shared.ToolBarButton.FileElimina;
			this.btnInfo.ImageIndex = Shared.ToolBarButton.Info;

			// With new and delete hidden, only exit, save and the info dropdown can be clicked on
			// the toolbar, although EnaDisBtn still toggles the hidden buttons.
			this.btnNew.Visible = false;
			this.btnDel.Visible = false;


			MenuItem mi;

			mi = new MenuItem();
			mi.Text = "Info database";
			mi.Click += new EventHandler(mnuTestCount_Click);
			mnuInfo.MenuItems.Add(mi);

			mi = new MenuItem();
			mi.Text = "Import/Export";
			mi.Click += new EventHandler(mnuImpExp_Click);
			mnuInfo.MenuItems.Add(mi);

			mi = new MenuItem();
			mi.Text = "Compatta/Ripara database dati";
			mi.Click += new EventHandler(mnuRepair_Click);
			mnuInfo.MenuItems.Add(mi);

			mi = new MenuItem();
			mi.Text = "Cambia path Profiles.db";
			mi.Click += new EventHandler(mnuDelConfig_Click);
			mnuInfo.MenuItems.Add(mi);

			// The restore entry is added only when a backup exists at the moment the form is
			// built.
			if(Shared.ProfilesData.ExistsBackup)
			{
				mi = new MenuItem();
				mi.Text = "Ripristina backup Profiles";
				mi.Click += new EventHandler(mnuRestoreConfig_Click);
				mnuInfo.MenuItems.Add(mi);
			}

			mi = new MenuItem();
			// A menu item whose text is "-" is drawn as a separator.
			mi.Text = "-";
			mnuInfo.MenuItems.Add(mi);

			mi = new MenuItem();
			mi.Text = "INIT database";
			mi.Click += new EventHandler(mnuReinit_Click);
			mnuInfo.MenuItems.Add(mi);


			this.labelProfilePath.Text = "Path profilo: " + Shared.ProfilesPath;

		}  



		public override void LoadDataThread()
		{
			// Every other method dereferences paramaz, so it has to be created before any of them
			// runs.
			paramaz = new ParamAz();
			base.LoadDataThread();
		}

		public override void Populate()
		{
			// Companies are loaded first because LoadComboCon and the connection handler read
			// connections for paramaz.Cod; an empty list is replaced by a new unsaved record.
			if(!LoadComboAz())
			{
				NuovaAz();
			}

			if(!LoadComboCon())
			{
				NuovoCon();
			}
		}

		/*abilita/disbilita i bottoni sulla toolbar*/
		private void EnaDisBtn(bool val)
		{
			this.btnNew.Enabled = val;
			this.btnDel.Enabled = val;
		}

		private void EnaDisBtnCon(bool val)
		{
			this.cmdConnNew.Enabled = val;
			// Delete stays off for a demo connection even when val is true.
			this.cmdConnDel.Enabled = val && !paramaz.IsDemo;
		}

		
		private void NuovaAz()
		{
			try
			{
				WaitCursor.Show(true);

				paramaz.Nuovo();
				// A new company starts with description "demo" and agent code "1", and new/delete
				// stay disabled until a save reloads the combo.
				paramaz.Des = "demo";
				paramaz.CodAge = "1";
				Db2Msk();

				EnaDisBtn(false);
				WaitCursor.Show(false);

			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}
		
		private void NuovoCon()
		{
			try
			{
				WaitCursor.Show(true);

				// The new connection is shown on the mask, and its new/delete buttons stay off
				// until SalvaCon or LoadComboCon turns them back on.
				paramaz.NuovoCon();
				Db2MskCon();

				EnaDisBtnCon(false);
				WaitCursor.Show(false);

			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}

		private bool SalvaAz()
		{
			bool retVal = false;

			try
			{
				// Returns true only when validation passes, the paths fit, and Salva completes
				// without throwing; any other path returns false.
				if(ValidateForm())
				{
					// Paths longer than the profile columns hold are rejected here before anything
					// is written.
					if(txtPathCat.Text.Length > ProfilesData.MAX_PATH_LENGTH || txtPathDb.Text.Length > ProfilesData.MAX_PATH_LENGTH)
					{
						MessageBox.Show("Scegliere percorsi di file più corti", "Business Mobile", MessageBoxButtons.OK,MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
					}
					else
					{
						WaitCursor.Show(true);

						Msk2Db();	                
						paramaz.Salva();

						//Svuota la cache
						Shared.InvalidateCurrentParamAz();

						EnaDisBtn(true);

						LoadComboAz();

						WaitCursor.Show(false);

						retVal = true;
					}

				}
				else
					MessageBox.Show("I campi contrassegnati con l'asterisco sono obbligatori", "Business Mobile", MessageBoxButtons.OK,MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}

			return retVal;
		}

		private bool SalvaCon()
		{
			bool retVal = false;
			try
			{
				// Same flow as SalvaAz without the path length check; returns true only after
				// SalvaCon completes.
				if(ValidateFormCon())
				{
					WaitCursor.Show(true);

					Msk2DbCon();
					paramaz.SalvaCon();

					//Svuota la cache
					Shared.InvalidateCurrentParamAz();

					EnaDisBtnCon(true);

					LoadComboCon();

					WaitCursor.Show(false);
					retVal = true;
				}
				else
					MessageBox.Show("I campi contrassegnati con l'asterisco sono obbligatori", "Business Mobile", MessageBoxButtons.OK,MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}

			return retVal;
		}

		private void DeleteAz()
		{
			try
			{
				// Button2 makes No the default answer.
				if(MessageBox.Show("Cancellare l'azienda", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					WaitCursor.Show(true);

					paramaz.Delete();
					
					// When the last company was deleted the form falls back to a new unsaved
					// record rather than an empty mask.
					if(!LoadComboAz())
					{
						NuovaAz();
					}

					WaitCursor.Show(false);
				}

			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}
		
		private void DeleteCon()
		{
			try
			{
				if(MessageBox.Show("Cancellare la connesione", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					WaitCursor.Show(true);

					paramaz.DeleteCon();
					
					if(!LoadComboCon())
					{
						NuovoCon();
					}

					WaitCursor.Show(false);
				}

			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}


		private bool ValidateForm()
		{
			bool retVal = true;
			// Requires company description, agent code and publication to be non-blank after
			// trimming; spaces alone fail.
			retVal = (txtDesAz.Text.Trim() != string.Empty);
			retVal &= (txtCodAge.Text.Trim() != string.Empty);
			retVal &= (txtPubb.Text.Trim() != string.Empty);

			return retVal;
		}

		private bool ValidateFormCon()
		{
			bool retVal = true;
			// Requires the connection description and server URL.
			retVal = (txtDesConn.Text.Trim() != string.Empty);
			retVal &= (txtServerURL.Text.Trim() != string.Empty);

			return retVal;
		}


		private void cmbProfiles_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if(cmbProfiles.SelectedValue != null)
			{
				try 
				{
					WaitCursor.Show(true);

					// Cod values are bound as strings, so the selected value is parsed back to an
					// int; a non-numeric value throws and goes to HandleError.
					int selectedItem = int.Parse(cmbProfiles.SelectedValue as string);

					if(paramaz.LeggiAz(selectedItem))
						Db2Msk();

					WaitCursor.Show(false);
				}
				catch(Exception ex)
				{
					Shared.HandleError(this, ex);
				}
			}
		}

		private void cmbConn_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if(cmbConn.SelectedValue != null)
			{
				try 
				{
					WaitCursor.Show(true);

					int selectedItem = int.Parse(cmbConn.SelectedValue as string);

					// The connection is looked up under the current company's code, so it reflects
					// whichever company was last read.
					if(paramaz.LeggiCon(paramaz.Cod,selectedItem))
						Db2MskCon();

					WaitCursor.Show(false);
				}
				catch(Exception ex)
				{
					Shared.HandleError(this, ex);
				}
			}
		}

		/*Metodo riutilizzabile per popolare la combo con l'elenco delle aziende*/
		private bool LoadComboAz()
		{
			try
			{
				WaitCursor.Show(true);
				// codA is captured before binding, since assigning DataSource can raise
				// SelectedValueChanged and make LeggiAz replace paramaz.Cod.
				ArrayList elenco = paramaz.GetListAz();

				string codA = paramaz.Cod.ToString();
				this.cmbProfiles.ValueMember = "Cod";
				this.cmbProfiles.DataSource = elenco;
				this.cmbProfiles.DisplayMember = "Des";

				if(cmbProfiles.Items.Count>0)
				{
					// Selecting the current company, or the first item when it is not found,
					// loads that company through cmbProfiles_SelectedValueChanged.
					int sel = 0;
					for(int index = 0; index < elenco.Count; index++)
					{
						Shared.ComboBoxClass item = elenco[index] as Shared.ComboBoxClass;
						if(item != null && item.Cod == codA)
							sel = index;
					}
					this.cmbProfiles.SelectedIndex = sel;
					EnaDisBtn(true);
					WaitCursor.Show(false);
					return true;
				}
				else
				{
					this.cmbProfiles.SelectedIndex = -1;
					EnaDisBtn(false);
					WaitCursor.Show(false);
					return false;
				}
			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}

			return false;
		}

		private bool LoadComboCon()
		{
			try
			{
				WaitCursor.Show(true);
				// codC is read before GetListCon and the binding so the current connection can be
				// reselected after the list is rebound.
				string codC = paramaz.CodCon.ToString();
				ArrayList elenco = paramaz.GetListCon();

				this.cmbConn.ValueMember = "Cod";
				this.cmbConn.DataSource = elenco;
				this.cmbConn.DisplayMember = "Des";



				if(this.cmbConn.Items.Count>0)
				{
					// When no item matches codC, the selection is left where the binding put it.
					for(int index = 0; index < elenco.Count; index++)
					{
						Shared.ComboBoxClass item = elenco[index] as Shared.ComboBoxClass;

						if(item != null && item.Cod == codC)
						{
							this.cmbConn.SelectedIndex = index;
						}
					}
					EnaDisBtnCon(true);
					WaitCursor.Show(false);
					return true;
				}
				else
				{
					this.cmbConn.SelectedIndex = -1;
					EnaDisBtnCon(false);
					WaitCursor.Show(false);
					return false;
				}
			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}

			return false;
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The button's position in toolBar1.Buttons picks the action, so reordering the
			// buttons changes what each one does.
			ToolbarManager(toolBar1.Buttons.IndexOf(e.Button));
		}

		private void ToolbarManager(int buttonIndex)
		{
			try
			{
				// Indices follow the Buttons order: 0 exit, 1 separator, 2 new, 3 save, 4 delete,
				// 5 separator, 6 info; the info dropdown (6) has no case and does nothing here.
				switch(buttonIndex)
				{
					case 0:
                    {
						if(MessageBox.Show("Uscire?", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
						{
                            // Exit returns Cancel when the data database has no TbAziende table
                            // and OK otherwise.
                            if (!Shared.ExistTable(OneData.Data.ConnectionString, "TbAziende"))
                                this.DialogResult = DialogResult.Cancel;
                            else
							    this.DialogResult = DialogResult.OK;
						}
						break;
                    }
					case 2:
                    {
                        NuovaAz();
                        break;
                    }
					case 3:
                    { 
                        // The connection is saved only after the company save succeeds, so a
                        // failed company validation leaves both unsaved.
                        if (SalvaAz())
                            SalvaCon();
                        break;
                    }
					case 4:
                    {
                        DeleteAz();
                        break;
                    }
				}
			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}

		private void Db2Msk()
		{
			txtDesAz.Text = paramaz.Des;
			txtCodAge.Text = paramaz.CodAge;
			txtUid.Text = paramaz.Uid;
			txtPwd.Text = paramaz.Pwd;

			// The sync id box is always filled with "0", whatever the record holds.
			txtLastSyncId.Text = "0";
			txtLastSyncData.Text = paramaz.LastSync.ToString(FormatToVideo.FORMAT_DATETIME);

			chkDefAz.Checked = paramaz.DefAz;
			txtCodAz.Text = paramaz.Cod.ToString();
			txtPubb.Text = paramaz.Publication;
			txtPathDb.Text = paramaz.PathDb;
			txtPathCat.Text = paramaz.PathCat;
		}
		
		private void Msk2Db()
		{
			// Copies the editable company fields back; Cod, LastSync and the sync id shown by
			// Db2Msk are not written to paramaz.
			paramaz.Des = txtDesAz.Text;
			paramaz.CodAge = txtCodAge.Text;
			paramaz.Uid = txtUid.Text;
			paramaz.Pwd = txtPwd.Text;


			paramaz.DefAz = chkDefAz.Checked;
			paramaz.Publication = txtPubb.Text;
			paramaz.PathDb = txtPathDb.Text;
			paramaz.PathCat = txtPathCat.Text;
		}
		
		private void Db2MskCon()
		{
			txtDesConn.Text = paramaz.DesCon;
			txtServerURL.Text = paramaz.IISServer;
			txtProxyServer.Text = paramaz.ProxyServer;
			txtProxyUid.Text = paramaz.ProxyUid;
			txtProxyPwd.Text = paramaz.ProxyPwd;

			chkDefConn.Checked = paramaz.DefCon;


			// Demo connections cannot be renamed, repointed or deleted; new is re-enabled for
			// the connection pair, and EnaDisBtnCon keeps delete off for a demo connection.
			txtDesConn.Enabled = !paramaz.IsDemo;
			txtServerURL.Enabled = !paramaz.IsDemo;
			cmdConnDel.Enabled = !paramaz.IsDemo;
			if(paramaz.IsDemo)
			{
				EnaDisBtnCon(true);
			}
		}
		
		private void Msk2DbCon()
		{
			paramaz.DesCon = txtDesConn.Text;
			paramaz.IISServer = txtServerURL.Text;
			paramaz.ProxyServer = txtProxyServer.Text;
			paramaz.ProxyUid = txtProxyUid.Text;
			paramaz.ProxyPwd = txtProxyPwd.Text;

			paramaz.DefCon = chkDefConn.Checked;
		}



		private void cmdConnOper_Click(object sender, System.EventArgs e)
		{
			// The new and delete connection buttons share this handler and are told apart by
			// reference.
			if(sender.Equals(cmdConnNew))
				NuovoCon();
			else if(sender.Equals(cmdConnDel))
				DeleteCon();
		}


		private void mnuTestCount_Click(object sender, EventArgs e)
		{
			// Every dialog pushed on Shared.fs is popped after ShowDialog returns, keeping the
			// form stack balanced.
			frmTestCount frm = (frmTestCount)Shared.fs.PushForm(typeof(frmTestCount));
			frm.ShowDialog();
			Shared.fs.Pop();
		}

		private void mnuImpExp_Click(object sender, EventArgs e)
		{
			frmImpExp frm = (frmImpExp)Shared.fs.PushForm(typeof(frmImpExp));
			frm.ShowDialog();
			Shared.fs.Pop();
		}

		private void mnuRepair_Click(object sender, EventArgs e)
		{
			// Runs Repair on the shared OneData instance immediately, with no confirmation step.
			RepairDB();
		}

		private void mnuDelConfig_Click(object sender, EventArgs e)
		{
			DelConfigFile();
		}

		private void mnuRestoreConfig_Click(object sender, EventArgs e)
		{
			RestoreConfig();
		}

		private void mnuReinit_Click(object sender, EventArgs e)
		{
			string msg = "ATTENZIONE questa operazione eliminerà il database dati,\r\nproseguire?";
			if(MessageBox.Show(msg, "Business Mobile", MessageBoxButtons.YesNo,
			                   MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				// The form is disabled for the whole init; the finally block turns it back on,
				// including after the early return below.
				Enabled = false;

				try
				{

                    // Both records are saved before syncing, because the sync options use the
                    // server URL on the mask; SalvaCon runs only if SalvaAz succeeds.
                    if (!SalvaAz() || !SalvaCon()) {
                        MessageBox.Show("Inizializzazione interrotta", "Business Mobile", MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        return;
                    }


					using(MessageStatus ms = new MessageStatus(this,
					                                           "Inizializzazione dati in corso...")) {
						SyncOptions so = Shared.CreateSyncOptions(this.txtServerURL.Text);
						// An init request that also downloads resource files, sent to the URL
						// currently typed in txtServerURL.
						so.RequestInit = true;
						so.DownloadResourceFiles = true;

						SyncBriraRaClient sc = new SyncBriraRaClient(so);

						sc.StatusMessage += delegate(object s, MessageEventArgs emsg) {
							ms.UpdateMessage(emsg.Message);
						};

						sc.SyncTerminated += delegate(object s, One.Sync.SyncTerminatedEventArgs e2) {

							// After an init, the subscriber's schema version is stored as the
							// LocalSchemaVer preference.
							if(e2.SyncSessionInfo.IsInit)
							{
								Shared.Options.WriteValue(new OptionValue("BriraRa", "LocalSchemaVer", so.SubscriberPublicationMetadata.SchemaVer), "Preference");
							}

							string msg2 = "";

							if(!string.IsNullOrEmpty(e2.SyncSessionInfo.ServerMessage))
							{
								msg2 += e2.SyncSessionInfo.ServerMessage + "\n\n";
							}
							// The summary lists any server message, then the record count, e.g.
							// 1234567 shows with group separators as 1,234,567, and the elapsed
							// time as hours:minutes.seconds, e.g. 1 h 2 min 3 s gives 01:02.03.
							msg2 += "Ricevuti:\t" + e2.SyncSessionInfo.RecordReceived.ToString("#,###,##0");
							msg2 += "\nTempo:\t" + string.Format("{0:d2}:{1:d2}.{2:d2}",
							                                       e2.SyncSessionInfo.ElapsedTime.Hours,
							                                       e2.SyncSessionInfo.ElapsedTime.Minutes,
							                                       e2.SyncSessionInfo.ElapsedTime.Seconds);

							msg2 += "\n\nPer terminare l'init il programma verrà chiuso.";
							MessageBox.Show(msg2, "Business Mobile", 
							                MessageBoxButtons.OK,MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

							// Cancel closes the form once the result has been shown.
							this.DialogResult = DialogResult.Cancel;
						};

						sc.SyncSysTableCreated += delegate(object s, One.Sync.SyncSessionEventArgs estc) {
	
							// When the sync creates its system tables, the application tables are
							// created in the same storage.
							OneData.CreateAllTables(so.Storage);

						}; 

						sc.SyncAll();
					}
				}
				catch(System.IO.IOException)
				{
					MessageBox.Show("Connesione col server interrotta.\n\nControllare la connessione DATI e riprovare.", "Business Mobile", MessageBoxButtons.OK,
					                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				}
				catch(TimeoutException)
				{
					MessageBox.Show("Connesione col server interrotta.\n\nControllare la connessione DATI e riprovare.", "Business Mobile", MessageBoxButtons.OK,
					                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				}
				catch(One.Core.Exceptions.ConnectionRefusedException ex)
				{
					MessageBox.Show(ex.Message, "Business Mobile", MessageBoxButtons.OK,
					                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				}
				catch(Exception ex)
				{
					Shared.HandleError(this, ex);
				}
				finally
				{
					Enabled = true;
					// Re-enables the form's direct child controls (combo, tab control, toolbar and
					// checkbox); nested controls are not touched here.
					foreach(Control c in this.Controls)
						c.Enabled = true;
				}
			}
		}

		private void RestoreConfig()
		{
			try
			{
				if(MessageBox.Show("Ripristinare il file di backup della configurazione (Profiles.bak)?\r\nPer rendere effettivi i cambiamenti sarà necessario uscire dal programma.",
				                   "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					// OK closes the form after the backup is restored; the prompt tells the user
					// to exit the program for the change to take effect.
					Shared.ProfilesData.RestoreBackup();
					this.DialogResult = DialogResult.OK;
				}

			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}

		private void RepairDB()
		{
			try
			{
                OneData data = OneData.Data;
                data.Repair();
			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}
		private void DelConfigFile()
		{
			try
			{
				string msg = "Il programma verrà chiuso ed al successivo riavvio verrà richiesto il nuovo percorso.\r\nProseguire?";
				if( MessageBox.Show(msg, "Business Mobile", MessageBoxButtons.YesNo,
				                   MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					// Clearing the stored profile path and exiting makes the next start ask for a
					// new location. Cancel makes the caller stop the program, as after the init:
					// Application.Exit from inside this dialog left its modal loop waiting.
					Shared.Settings.SetValue("ProfilePath", "" );
					this.DialogResult = DialogResult.Cancel;
				}
			}
			catch(Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}

        private void lnkPathDb_LinkClicked(object sender, EventArgs e)
        {
            string p = SelectPath("Path database");
            if (p != string.Empty)
            {
                // For the database only a folder is chosen, and the file name One.db is appended
                // to it.
                txtPathDb.Text = Path.Combine(p, "One.db");
                MessageBox.Show("Per rendere effettiva la modifica salvare le impostazioni ed uscire dal programma.", "Business Mobile",
                                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
        }
        private void lnkPathCat_LinkClicked(object sender, EventArgs e)
        {
            string p = SelectPath("Path catalogo");
            if (p != string.Empty)
                txtPathCat.Text = p;
        }

        private string SelectPath(string des)
        {
            // The picker is popped on both branches, and FilePath is read before the pop.
            frmPathSel frmPath = Shared.fs.PushForm(typeof(frmPathSel)) as frmPathSel;
            frmPath.DesPath = des;

            if (frmPath.ShowDialog() == DialogResult.OK)
            {
                string path = frmPath.FilePath;
                Shared.fs.Pop();
                // A chosen folder that does not exist is created before it is returned.
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
            else
            {
                Shared.fs.Pop();
                // Callers treat the empty string as a cancelled selection and leave their field
                // unchanged.
                return string.Empty;
            }

        }
    }
}
