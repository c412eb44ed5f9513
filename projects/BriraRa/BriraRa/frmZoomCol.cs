/*
 * A dialog for choosing which grid columns are shown, in what order and under which header text.
 * LoadDataThread takes a DataTable and a ProfileGrid from args. Populate lists every field of
 * profgrid.AllFields, with the check box set from Visible and the field kept in Tag. Up/down
 * buttons reorder only the list items, while rename changes the field's HeaderText at once. OK
 * copies the checks and the list order back into AllFields and saves through ProfileGrid.Save.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using static BriraRa.Shared;

namespace BriraRa
{
    public partial class frmZoomCol : FormStack
    {
        public frmZoomCol()
        {
            EnableCache = false;
        }

        public override void InitUI()
        {
            InitializeComponent();
            base.InitUI();
            btnOK.ImageIndex = Shared.ToolBarButton.Apply;
            btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
            btnDefault.ImageIndex = Shared.ToolBarButton.Reload;
            string sExt = "";
            // On big screens the images with the "48_" prefix are loaded, e.g. "48_up.bmp" instead
            // of "up.bmp".
            if (Shared.IsBigScreen)
            {
                sExt = "48_";
            }
            btnUp.Image = ResourceManager.GetImage(sExt + "up.bmp");
            btnDown.Image = ResourceManager.GetImage(sExt + "down.bmp");
            btnRename.Image = ResourceManager.GetImage(sExt + "rename.bmp");
        }

        public override void LoadDataThread()
        {
            // Exactly two arguments are required: args[0] is the schema DataTable and args[1] is
            // the ProfileGrid.
            if (args == null)
            {
                throw new System.ArgumentException("Argomenti non assegnati");
            }
            if (args.Length != 2)
            {
                throw new System.ArgumentException("Numero parametri errato");
            }
            dtSchema = (DataTable)args[0];
            profgrid = (ProfileGrid)args[1];
            base.LoadDataThread();
        }

        public override void Populate()
        {
            WaitCursor.Show(true);
            lsvCol.Items.Clear();
            lsvCol.Columns.Add("Name", lsvCol.Width - 30, HorizontalAlignment.Left);
            foreach (ProfileGrid.GridField field in profgrid.AllFields)
            {
                ListViewItem lvi = new ListViewItem(field.HeaderText);
                lvi.Checked = field.Visible;
                lvi.Tag = field;
                lsvCol.Items.Add(lvi);
            }
            WaitCursor.Show(false);
        }

        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Buttons are dispatched by position: 0 OK, 1 Cancel, 2 the separator (ignored), 3
            // Default. Reordering them in the designer changes what each one does.
            ToolbarManager(toolBar1.Buttons.IndexOf(e.Button));
        }

        private void ToolbarManager(int buttonIndex)
        {
            switch (buttonIndex)
            {
                case 0: // OK
                    // The dialog stays open when SaveTemplate refuses because no column is
                    // checked.
                    if (SaveTemplate())
                    {
                        DialogResult = DialogResult.OK;
                    }
                    break;
                case 1: // Canc
                    DialogResult = DialogResult.Cancel;
                    break;
                case 3:
                    if (MessageBox.Show("Ripristinare il layout di default?", "Business Mobile", MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        // Only the stored layout is deleted; the built-in one is not kept in
                        // memory, so the dialog closes without saving and the list shows the
                        // built-in layout the next time it opens.
                        profgrid.DefaultTemplate();
                        DialogResult = DialogResult.Cancel;
                    }
                    break;
            }
        }

        private enum MoveDirection
        {
            Up,
            Down
        }

        /// <summary>
        /// Walks the list in display order, copies each check into Visible, and moves the field to
        /// the same index in AllFields. Example: the list shows B, A, C while AllFields is A, B, C.
        /// At iF=0, B is found at 1, removed and inserted at 0, giving B, A, C; A and C are then
        /// already in place. Items whose Tag is not a GridField are skipped and not moved.
        /// </summary>
        private bool SaveTemplate()
        {
            int fieldSelected = 0;
            for (int iF = 0; iF < lsvCol.Items.Count; iF++)
            {
                ListViewItem lvi = lsvCol.Items[iF];
                ProfileGrid.GridField field = lvi.Tag as ProfileGrid.GridField;
                if (field != null)
                {
                    field.Visible = lvi.Checked;
                    if (lvi.Checked)
                    {
                        fieldSelected++;
                    }
                    int i = profgrid.AllFields.IndexOf(field);
                    if (i >= 0 && i != iF)
                    {
                        profgrid.AllFields.Remove(field);
                        profgrid.AllFields.Insert(iF, field);
                    }
                }
            }
            // Visible has already been written to the fields at this point, so on refusal they
            // keep the new values even though nothing is saved.
            if (fieldSelected == 0)
            {
                MessageBox.Show("Selezionare almeno una colonna", "Business Mobile", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return false;
            }
            ProfileGrid.Save(profgrid);
            return true;
        }

        private void btnUp_Click(object sender, System.EventArgs e)
        {
            MoveItem(MoveDirection.Up);
        }

        private void btnDown_Click(object sender, System.EventArgs e)
        {
            MoveItem(MoveDirection.Down);
        }

        /// <summary>
        /// Only the first selected item moves. Up at the top or Down at the bottom leaves newIndex
        /// unchanged, so nothing happens.
        /// </summary>
        private void MoveItem(MoveDirection dir)
        {
            if (lsvCol.SelectedIndices.Count > 0)
            {
                int currentIndex = lsvCol.SelectedIndices[0];
                int newIndex = currentIndex;
                switch (dir)
                {
                    case MoveDirection.Up:
                        if (currentIndex > 0)
                        {
                            newIndex = currentIndex - 1;
                        }
                        break;
                    case MoveDirection.Down:
                        if (currentIndex < lsvCol.Items.Count - 1)
                        {
                            newIndex = currentIndex + 1;
                        }
                        break;
                }
                if (currentIndex != newIndex)
                {
                    // The item is taken before removal and reinserted. It is then reselected,
                    // scrolled into view and forced to checked, so a moved column is visible after
                    // saving.
                    ListViewItem lvi = lsvCol.Items[lsvCol.SelectedIndices[0]];
                    lsvCol.Items.RemoveAt(currentIndex);
                    lsvCol.Items.Insert(newIndex, lvi);
                    lsvCol.Items[newIndex].Selected = true;
                    lsvCol.Items[newIndex].Checked = true;
                    lsvCol.EnsureVisible(newIndex);
                }
            }
        }

        /// <summary>
        /// An empty name restores DefaultHeaderText instead of leaving a blank header.
        /// </summary>
        private void RenameField(ProfileGrid.GridField gridField, string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                gridField.HeaderText = gridField.DefaultHeaderText;
                return;
            }
            gridField.HeaderText = newName;
        }

        private void btnRename_Click(object sender, System.EventArgs e)
        {
            if (lsvCol.SelectedIndices.Count > 0)
            {
                ListViewItem lvi = lsvCol.Items[lsvCol.SelectedIndices[0]];
                ProfileGrid.GridField gridField = lvi.Tag as ProfileGrid.GridField;
                if (gridField != null)
                {
                    string s = "";
                    // The new text is applied only when TastieraEx returns true; an empty entry
                    // resets the header to its default.
                    if (Shared.TastieraEx(string.Format("Inserire il nuovo nome per {0}", gridField.HeaderText), 20,
                        ref s))
                    {
                        RenameField(gridField, s);
                        // The field object was changed directly, so the list item text is updated
                        // to match. The rename stays on the field even if the dialog is then
                        // cancelled.
                        lvi.Text = gridField.HeaderText;
                    }
                }
            }
        }
    }
}
