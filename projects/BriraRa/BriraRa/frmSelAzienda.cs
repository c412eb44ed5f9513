/*
 * Lets the user choose the current company, agent and warehouse plus a vehicle plate, and writes
 * the choice into Shared when the form closes. Populate makes sure Shared holds an agent and a
 * warehouse, fills the three combo boxes and selects the current values. Only then does it attach
 * the change handlers. Changing the company reloads agents and warehouses for it, changing the
 * agent reads that agent and selects its warehouse, and changing the warehouse replaces the plate
 * with the one stored for it. The fields codAz, codAge and codMag hold the last applied choice so
 * the handlers act only on a real change.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using LorleTec.Core;

namespace BriraRa
{
    public class frmSelAzienda : FormStack
    {
		private System.Windows.Forms.ToolBarButton btnCanc;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbAzienda;
		private System.Windows.Forms.ComboBox cmbAgente;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cmbMagazzino;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ToolBar toolBar1;
        private BriraRa.controls.InputBox txtTarga;
        private System.Windows.Forms.Label label4;
		
		/// <summary>
		/// Last applied company, agent and warehouse codes; the handlers compare each new combo
		/// value with these to skip repeated selections.
		/// </summary>
		private int		codAz = 0;
        private string	codAge = "";
        private int		codMag = 0;		
		
        public frmSelAzienda()
        {
		    EnableCache = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnCanc = new System.Windows.Forms.ToolBarButton();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbAzienda = new System.Windows.Forms.ComboBox();
			this.cmbAgente = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cmbMagazzino = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtTarga = new BriraRa.controls.InputBox();
            this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.Add(this.btnCanc);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 20);
			this.label1.Text = "Azienda";
			// 
			// cmbAzienda
			// 
			this.cmbAzienda.Location = new System.Drawing.Point(24, 35);
			this.cmbAzienda.Name = "cmbAzienda";
			this.cmbAzienda.Size = new System.Drawing.Size(200, 22);
			this.cmbAzienda.TabIndex = 0;
			// 
			// cmbAgente
			// 
			this.cmbAgente.Location = new System.Drawing.Point(24, 92);
			this.cmbAgente.Name = "cmbAgente";
			this.cmbAgente.Size = new System.Drawing.Size(200, 22);
			this.cmbAgente.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 69);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 20);
			this.label2.Text = "Agente";
			// 
			// cmbMagazzino
			// 
			this.cmbMagazzino.Location = new System.Drawing.Point(24, 152);
			this.cmbMagazzino.Name = "cmbMagazzino";
			this.cmbMagazzino.Size = new System.Drawing.Size(200, 22);
			this.cmbMagazzino.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 129);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 20);
			this.label3.Text = "Magazzino";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 207);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 20);
            this.label4.Text = "Targa";
            // 
            // txtTarga
            // 
            this.txtTarga.Location = new System.Drawing.Point(86, 207);
            this.txtTarga.MaxLength = 10;
            this.txtTarga.Name = "txtTarga";
            this.txtTarga.Size = new System.Drawing.Size(138, 21);
            this.txtTarga.TabIndex = 3;
            this.txtTarga.Text = "BE231VP";
            // 
            // frmSelAzienda
            // 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.txtTarga);
            this.Controls.Add(this.label4);
			this.Controls.Add(this.cmbMagazzino);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cmbAgente);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cmbAzienda);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.toolBar1);
			this.Name = "frmSelAzienda";
			this.Text = "Sel. Azienda";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmSelAzienda_Closing);
            this.ResumeLayout(false);
        }
        #endregion

        protected override ToolBar  StandardToolBar
        {
	        get
	        { 
		        return toolBar1;
	        }
        }

        public override void InitUI()
        {
            InitializeComponent();
            base.InitUI();
            btnCanc.ImageIndex = Shared.ToolBarButton.Undo;   
        }

		public override void Populate()
		{			
			// inizializza campi testata
			if (Shared.Agenti.Cod == string.Empty)
			{
				// When Shared has no agent yet, the agent from the current company parameters is
				// read; a failed read stops the form with an exception.
				if (!Shared.Agenti.Leggi(Shared.GetCurrentParamAz.CodAge))
				{
					throw new Exception("Agente inesistente");
				}
			}

			if (Shared.Magaz.Cod == 0)
			{
				// The default warehouse is the agent's own, so this read relies on the step above
				// having filled Shared.Agenti.
				if (!Shared.Magaz.Leggi(Shared.Agenti.CodMag))
				{
					throw new Exception("Magazzino inesistente");
				}
			}

			this.codAge	= Shared.Agenti.Cod;
			this.codMag = Shared.Magaz.Cod;
            this.codAz  = Shared.AZIENDA;

            this.LoadComboAz();
            this.LoadComboAgente(this.codAz);
            this.LoadComboMag(this.codAz);

            this.SelectComboAz(this.codAz);
            this.SelectComboAgente(this.codAge);
            this.SelectComboMag(this.codMag);

            this.txtTarga.Text      = Shared.Targa;
            // The plate can be edited only when the global option asks for a plate.
            this.txtTarga.Enabled   = LorleTec.Core.Config.OptionGlobal.RichiediTarga;

            // Handlers are attached only after loading and selecting, so setting DataSource and
            // SelectedValue above does not trigger them. Removing each handler first keeps a
            // single subscription if Populate runs again.
            this.cmbAzienda.SelectedValueChanged    -= new EventHandler(this.cmbAzienda_SelectedValueChanged);
            this.cmbAgente.SelectedValueChanged     -= new EventHandler(this.cmbAgente_SelectedValueChanged);
            this.cmbMagazzino.SelectedValueChanged  -= new EventHandler(this.cmbMagazzino_SelectedValueChanged);
            this.cmbAzienda.SelectedValueChanged    += new EventHandler(this.cmbAzienda_SelectedValueChanged);
            this.cmbAgente.SelectedValueChanged     += new EventHandler(this.cmbAgente_SelectedValueChanged);
            this.cmbMagazzino.SelectedValueChanged  += new EventHandler(this.cmbMagazzino_SelectedValueChanged);
		}
		
		private void LoadComboAz()
		{
            try
            {
                WaitCursor.Show(true);

                this.cmbAzienda.ValueMember = "Cod";
                ArrayList aList = TbAzienda.GetList();
                // With one company or none in TbAzienda, the list comes from the current company
                // parameters instead.
                if (aList.Count <= 1)
                {
                    this.cmbAzienda.DataSource = Shared.GetCurrentParamAz.GetListAz();
                }
                else
                {
                    this.cmbAzienda.DataSource = aList;
                }
                this.cmbAzienda.DisplayMember = "Des";

                WaitCursor.Show(false);
            }
            catch (Exception e)
            {
                // log error
                Shared.HandleError(this, e);
            }
		} // LoadComboAz

		private void SelectComboAz(int az)
		{
			if (this.cmbAzienda.Items.Count > 0)
			{
                // Combo values are strings, so the numeric code is converted; the handlers parse
                // SelectedValue back with int.Parse.
                this.cmbAzienda.SelectedValue   = az.ToString();
                this.cmbAzienda.Enabled         = true;
                this.cmbAgente.Enabled          = true;
                this.cmbMagazzino.Enabled       = true;
			}
			else
			{
                // An empty company list leaves nothing selected and disables all three combos,
                // because agent and warehouse depend on the company.
                this.cmbAzienda.SelectedIndex   = -1;
                this.cmbAzienda.Enabled         = false;
                this.cmbAgente.Enabled          = false;
                this.cmbMagazzino.Enabled       = false;
			}
		} // SelectComboAz
		
		/// <summary>
		/// Agents are listed per company, so this method runs again whenever the company changes.
		/// </summary>
		private void LoadComboAgente(int az)
		{
            try
            {
                WaitCursor.Show(true);

                cmbAgente.ValueMember = "Cod";
                cmbAgente.DataSource = TbAgenti.GetList(az, OneData.Data);
                cmbAgente.DisplayMember = "Des";

                WaitCursor.Show(false);
            }
            catch (Exception e)
            {
                // log error
                Shared.HandleError(this, e);
            }
		} // LoadComboAgente

		private void SelectComboAgente(string cod)
		{
			if (cmbAgente.Items.Count > 0)
			{
				cmbAgente.SelectedValue = cod;
				cmbAgente.Enabled = true;
				cmbMagazzino.Enabled = true;
			}
			else
			{
				// With no agents, the warehouse combo is disabled too.
				cmbAgente.SelectedIndex = -1;
				cmbAgente.Enabled = false;
				cmbMagazzino.Enabled = false;
			}
		} // SelectComboAgente

		private void LoadComboMag(int az)
		{
            try
            {
                WaitCursor.Show(true);

                this.cmbMagazzino.ValueMember = "Cod";
                this.cmbMagazzino.DataSource = TbMag.GetList(az, OneData.Data);
                this.cmbMagazzino.DisplayMember = "Des";

                WaitCursor.Show(false);
            }
            catch (Exception e)
            {
                // log error
                Shared.HandleError(this, e);
            }
		} // LoadComboMag

		private void SelectComboMag(int cod)
		{
			if (this.cmbMagazzino.Items.Count > 0)
			{
				this.cmbMagazzino.SelectedValue = cod.ToString();
                this.cmbMagazzino.Enabled = true;
			}
			else
			{
                this.cmbMagazzino.SelectedIndex = -1;
                this.cmbMagazzino.Enabled = false;
			}
		} // SelectComboMag
 
		private void cmbAzienda_SelectedValueChanged(object sender, System.EventArgs e)
		{            
			if (this.cmbAzienda.SelectedValue != null)
			{								
				try
				{
					// non si esegue nessuna operazione se le aziende sono uguali
					int nuovaCodAz = 0;

					if (this.cmbAzienda.SelectedValue != null)
					{
						// SelectedValue is cast to string; a value of another type throws and is
						// shown through HandleError.
						nuovaCodAz = int.Parse((string)this.cmbAzienda.SelectedValue);
					}

					// Example: moving from company 1 to company 2 reloads both lists for company 2
					// and tries to reselect the previous agent code in the new agent list.
					if (nuovaCodAz != this.codAz)
					{
						this.codAz = nuovaCodAz;
						this.LoadComboAgente(nuovaCodAz);
						this.LoadComboMag(nuovaCodAz); 

						// posizione vecchio agente 
						this.SelectComboAgente(this.codAge);
					}
				}
				catch(Exception exc)
				{
					// fa vedere l'errore
					Shared.HandleError(this, exc);
				}
			}
		} // cmbAzienda_SelectedValueChanged

		private void cmbAgente_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if (this.cmbAgente.SelectedValue != null)
			{			
				try 
				{
					// non si esegueono operazioni se gli agenti sono uguali
					string nuovaCodAge = "";

					if (this.cmbAgente.SelectedValue != null)
					{
						nuovaCodAge = (string)this.cmbAgente.SelectedValue;
					}

					if (this.cmbAzienda.SelectedValue != null)
					{
							int.Parse((string)this.cmbAzienda.SelectedValue);
					}

					if (nuovaCodAge != this.codAge)
					{
						// Leggi updates the shared agent object, the same one Populate and
						// ClosingForm use, so the agent is loaded before the form closes.
						if (Shared.Agenti.Leggi(nuovaCodAge))
						{
							// Selecting the agent's warehouse fires the warehouse handler when the
							// value changes, which then refreshes the plate.
							this.codAge = nuovaCodAge;
							// seleziona il magazzino dell'agente
							this.SelectComboMag(Shared.Agenti.CodMag);							
						}
						else
						{
							// An unknown agent clears the stored code and selects warehouse 0.
							this.codAge = "";
							this.SelectComboMag(0);							
						}
					}
				}
				catch(Exception exc)
				{
					// fa vedere l'errore
					Shared.HandleError(this, exc);
				}
			}
		} // cmbAgente_SelectedValueChanged

		private void cmbMagazzino_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if (this.cmbMagazzino.SelectedValue != null)
			{				
				try
				{
					int nuovaCodMag = 0;

					if (this.cmbMagazzino.SelectedValue != null)
					{
						nuovaCodMag = int.Parse((string)this.cmbMagazzino.SelectedValue);
					}

					// Any plate the user typed is replaced by the plate stored for the chosen
					// warehouse.
					this.txtTarga.Text = TbMag.GetTarga(nuovaCodMag);
				}
				catch(Exception exc)
				{
					// log error
					Shared.HandleError(this, exc);
				}
			}
		} // cmbMagazzino_SelectedValueChanged

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{	
			// Closing raises the Closing event, which runs ClosingForm to save the selection.
			this.Close();
        } // toolBar1_ButtonClick

        private void frmSelAzienda_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {	
			this.ClosingForm();
        } // frmSelAzienda_Closing

        private void ClosingForm()
        {
            try
            {
                short	az			= 0;
                string	codAge		= "";
                int		codMag		= 0;

                if (this.cmbAzienda.SelectedValue != null)
                {
                    // The company code is parsed as a short here, while the handlers parse it as
                    // an int.
                    az = short.Parse((string)this.cmbAzienda.SelectedValue);
                }

                if (this.cmbAgente.SelectedValue != null)
                {
                    codAge = (string)this.cmbAgente.SelectedValue;
                }

                if (this.cmbMagazzino.SelectedValue != null)
                {
                    codMag = int.Parse((string)this.cmbMagazzino.SelectedValue);
                }

                // Missing parts only produce a warning; the values, including zeros or an empty
                // agent, are still written to Shared below.
                if (az == 0 || codAge == "" || codMag == 0)
                {
                    MessageBox.Show("Azienda, agente o magazzini non validi. Il programma potrebbe non funzionare correttamente", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }

                // imposta l'azienda corrente
                Shared.AZIENDA = az;

                // legge i parametri dell'azienda selezionata
                Shared.GetCurrentParamAz.LeggiAz(az);

                Shared.Agenti.Leggi(codAge);
                Shared.Magaz.Leggi(codMag);
                
				Shared.Targa = this.txtTarga.Text;
                
                // Handlers are detached so that later changes to the combos, after the selection
                // is saved, do not reload lists or read agents.
                this.cmbAzienda.SelectedValueChanged -= new EventHandler(this.cmbAzienda_SelectedValueChanged);
                this.cmbAgente.SelectedValueChanged -= new EventHandler(this.cmbAgente_SelectedValueChanged);
                this.cmbMagazzino.SelectedValueChanged -= new EventHandler(this.cmbMagazzino_SelectedValueChanged);
            }
            catch (Exception e)
            {
                // Errors are shown, but the close is not cancelled.
                Shared.HandleError(this, e);
            }

        } // ClosingForm 
    }
}
