/*
 * Lets the user edit global option values. LoadDataThread fetches the key list from OptionGlobal,
 * and Populate shows one list item per key, with the key/option pair kept in the item's Tag.
 * Selecting an item first stores the text box value under the previously selected key, then loads
 * the newly selected key's value. The toolbar button stores the last edited value and closes. If
 * any value changed, it shows a restart notice and clears the cache and options flags.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static BriraRa.Shared;
using LorleTec.Core.Config;

namespace BriraRa
{
    public partial class frmOptions : FormStack
    {
        private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, LorleTec.Core.Config.OptionKeyObject>> listKey;
        /// <summary>
        /// Set by SalvaKey when the saved text differs from the text loaded for that key; read only
        /// on close.
        /// </summary>
        private bool optionChanged;
        /// <summary>
        /// Text shown when the current key was selected, used to detect an edit.
        /// </summary>
        private string precValue;
        /// <summary>
        /// -1 means no key has been shown yet, so SalvaKey writes nothing.
        /// </summary>
        private int precIdx = -1;

        public frmOptions()
        {
            EnableCache = false;
        }

        public override void InitUI()
        {
            InitializeComponent();
            base.InitUI();
            btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
            textBoxValue.ShowKeyboard = Shared.ShowKeyboardAlpha;
            listViewKey.Columns.Add("Nome opzione", listViewKey.ClientSize.Width - 20, HorizontalAlignment.Left);
            labelDescription.Text = "";
        }

        public override void LoadDataThread()
        {
            base.LoadDataThread();
            listKey = LorleTec.Core.Config.OptionGlobal.GetKeyList();
            optionChanged = false;
            precValue = "";
        }

        public override void Populate()
        {
            base.Populate();
            foreach (KeyValuePair<string, OptionKeyObject> entry in listKey)
            {
                ListViewItem lvi = new ListViewItem(entry.Value.Caption);
                lvi.Tag = entry;
                listViewKey.Items.Add(lvi);
            }
        }

        private void listViewKey_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (listViewKey.SelectedIndices.Count != 0)
            {
                int i = listViewKey.SelectedIndices[0];
                KeyValuePair<string, OptionKeyObject> entry = (KeyValuePair<string, OptionKeyObject>)listViewKey.Items[i].Tag;
                labelDescription.Text = entry.Value.Description;
                // SalvaKey must run before precIdx changes, so that the text still in the box is
                // stored under the key it was loaded for, not under the newly selected one.
                SalvaKey();
                precIdx = i;
                try
                {
                    // Values are read from and written to section "BriraRa", group "Globali".
                    textBoxValue.Text = Shared.Options.ReadValue(entry.Key, "", "BriraRa", "Globali").AsString;
                    precValue = textBoxValue.Text;
                }
                catch (Exception ex)
                {
                    Shared.HandleError(this, ex);
                }
            }
        }

        private void SalvaKey()
        {
            try
            {
                if (precIdx != -1)
                {
                    KeyValuePair<string, OptionKeyObject> entry = (KeyValuePair<string, OptionKeyObject>)listViewKey.Items[precIdx].Tag;
                    // Blank or whitespace-only text deletes the stored value. Any other text is
                    // written untrimmed.
                    if (string.IsNullOrEmpty(textBoxValue.Text.Trim()))
                    {
                        Shared.Options.DeleteValue(new OptionValue("BriraRa", entry.Key), "Globali");
                    }
                    else
                    {
                        Shared.Options.WriteValue(new OptionValue("BriraRa", entry.Key, textBoxValue.Text), "Globali");
                    }
                    // The write or delete above happens on every call; only the change flag
                    // depends on the text differing.
                    if (precValue != textBoxValue.Text)
                    {
                        optionChanged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// The handler ignores which button was pressed and always saves and closes.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            SaveAndClose();
        }

        private void SaveAndClose()
        {
            SalvaKey();
            if (optionChanged)
            {
                MessageBox.Show(
                    "Per rendere effettivi i cambiamenti di alcune opzioni è necessario uscire dal programma.",
                    "Business Mobile",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                // Besides clearing the form cache, the OptionsInitialized flags of Documenti and
                // RigaDoc are reset, so those classes see their options as not yet loaded.
                Shared.fs.ClearCache();
                Documenti.OptionsInitialized = false;
                RigaDoc.OptionsInitialized = false;
            }
            if (!EnableCache)
            {
                toolBar1.ImageList = null;
            }
            Close();
        }


    }
}
