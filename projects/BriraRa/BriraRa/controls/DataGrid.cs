/*
 * Builds the display of a Windows Forms grid from a ProfileGrid profile and a DataTable source,
 * sizes and sorts its columns, and turns cell clicks into row selection or numeric entry. Init
 * stores the profile, sets the font and calls FormatColumns, which maps each visible profile field
 * to a column style chosen by the column's data type and installs it as the only table style. Many
 * members read TableStyles[0], so FormatColumns must have built a style first. Mouse down and
 * mouse up share the HeaderPress and CellPress flags, so a header release sorts the DefaultView
 * and a cell release toggles the "SEL" column or opens a numeric keypad.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using LorleTec.Core;

namespace BriraRa.controls
{
    internal class DataGrid : System.Windows.Forms.DataGrid, System.ComponentModel.ISupportInitialize
    {
        /// <summary>
        /// Shared by every instance. Sets the required decimals for decimal or double columns whose
        /// name starts with "qta"; 0 or less leaves them with no decimals. For example, 3 gives
        /// "000".PadRight(6,'#') = "000###", so the format becomes "#,###,###,##0.000###".
        /// </summary>
        public static int DecimaliQta;

        /// <summary>
        /// Set by Init and reloaded by ShowTemplate; FormatColumns does nothing while it is null.
        /// </summary>
        private ProfileGrid profile;

        /// <summary>
        /// Set on mouse down over a header or cell and cleared on the matching mouse up, so a
        /// release only acts after a press on the same kind of area.
        /// </summary>
        private bool HeaderPress = false;
        private bool CellPress = false;

        /// <summary>
        /// Raised after a click toggles the SEL column, with the hit info and true when the row is
        /// now marked "SI".
        /// </summary>
        public event CheckBoxClickEventHandler CheckBoxClick;

        public delegate void CheckBoxClickEventHandler(HitTestInfo info, bool value);

        /// <summary>
        /// A text column for booleans: a bool is not IFormattable, so the column would show it
        /// as True/False without asking its FormatInfo; here the value goes through it.
        /// </summary>
        private class BooleanTextBoxColumn : DataGridTextBoxColumn
        {
            protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
            {
                object value = base.GetColumnValueAtRow(source, rowNum);
                // FormatInfo is cast to ICustomFormatter, so it must implement that interface, as
                // the BooleanFormatter set in FormatColumns is expected to. Non-bool values such
                // as DBNull pass through unchanged, so NullText still covers empty cells.
                return value is bool ? ((ICustomFormatter)FormatInfo).Format(Format, value, FormatInfo) : value;
            }
        }

        public DataGrid()
            : base()
        {            
        }

        /// <summary>
        /// The font is replaced before FormatColumns so that any autosizing measures text with the
        /// profile's size.
        /// </summary>
        public void Init(ProfileGrid profile)
        {
            this.profile = profile;
            Font = new Font(FontFamily.GenericSansSerif, profile.FontSize, FontStyle.Regular);
            FormatColumns();
        }

        // Initializes the DataGridTableStyle instance.
        public void FormatColumns()
        {
            // Both the profile and the data are needed, so nothing is built until Init has run and
            // a source is bound.
            if (profile == null || DataSource == null)
                return;

            // Declared outside the try so the catch can name the column that failed.
            string columnname = null;
            try
            {
                WaitCursor.Show(true);
                // The source must be a DataTable; any other type makes the cast throw, and the
                // catch reports it.
                DataTable template = (DataTable)DataSource;
                DataGridTableStyle DGTable = new DataGridTableStyle();
                // The grid only applies a style whose MappingName equals the bound table's name.
                DGTable.MappingName = template.TableName;

                foreach (ProfileGrid.GridField field in profile.AllFields)
                {
                    columnname = field.Name;

                    if (field.Visible)
                    {
                        // Only the text after the first dot is matched against the table, e.g.
                        // "a.b.c" becomes "b.c".
                        int fi = columnname.IndexOf('.');
                        if (fi > -1)
                            columnname = columnname.Substring(fi + 1);
                        int fieldindex = template.Columns.IndexOf(columnname);
                        // One missing column aborts the whole build; because TableStyles.Clear is
                        // never reached, the previous style stays in place.
                        if (fieldindex == -1)
                            throw new Exception("Colonna del template non trovata");
                        DataColumn dc = template.Columns[fieldindex];

                        if(dc.DataType==typeof(bool))
                        {
                            //Bool
                            DataGridTextBoxColumn colBool = new BooleanTextBoxColumn();
                            colBool.NullText = "";
                            colBool.Format = "yn";
                            colBool.FormatInfo = new BooleanFormatter();
                            colBool.MappingName = dc.ColumnName;
                            colBool.HeaderText = field.HeaderText;
                            colBool.Width = field.Width;
                            DGTable.GridColumnStyles.Add(colBool);
                        }
                        else
                        {
                            //Text
                            DataGridTextBoxColumn colText = new DataGridTextBoxColumn();

                            string nulText = string.Empty;
                            // Any type other than char, DateTime or string counts as numeric. Such
                            // columns show "0" for null, while text and dates show an empty cell.
                            if (dc.DataType != typeof(Char) && dc.DataType != typeof(DateTime) && dc.DataType != typeof(string))
                            {
                                //Numeric
                                nulText = "0";
                                if (dc.DataType == typeof(System.Decimal) || dc.DataType == typeof(System.Double))
                                {
                                    // The ',' and '.' in the format stand for the culture's group
                                    // and decimal separators. Without the qta rule, 1234.5 shows
                                    // as 1,234.50 because "00##" gives 2 to 4 decimals.
                                    colText.Format = "#,###,###,##0";
                                    if (dc.ColumnName.StartsWith("qta", StringComparison.OrdinalIgnoreCase))
                                    {
                                        if (DecimaliQta > 0)
                                            colText.Format += "." + new string('0', DecimaliQta).PadRight(6, '#');
                                    }
                                    else
                                        colText.Format += "." + new string('0', 2).PadRight(4, '#');
                                }
                                else
                                    colText.Format = "#########0";

                                // This builds three sections, positive;negative;zero. The explicit
                                // negative section needs its own literal "-", and the escaped
                                // space makes zero show as blank.
                                colText.Format += ";-" + colText.Format + ";\\ ";

                            }
                            else if(dc.DataType == typeof(DateTime))
                            {
                                // The '/' is the culture's date separator, not a fixed slash.
                                colText.Format = "dd/MM/yyyy";
                            }

                            colText.NullText = nulText;
                            colText.MappingName = dc.ColumnName;
                            colText.HeaderText = field.HeaderText;
                            // Widths under 10 fall back to 50, but only for text columns; boolean
                            // columns take the profile width as is.
                            colText.Width = field.Width < 10 ? 50 : field.Width;
                            DGTable.GridColumnStyles.Add(colText);
                        }
                    }
                }

                // Clearing keeps a single style at index 0, which AutoSizeColumns, Sort and the
                // mouse handlers read.
                TableStyles.Clear();
                TableStyles.Add(DGTable);

                if (LorleTec.Core.Config.OptionGlobal.AutosizeGridColumns)
                {
                    AutoSizeColumns();
                }
                WaitCursor.Show(false);
            }
            catch (Exception ex)
            {
                Shared.HandleError(null, new Exception(string.Format("Colonna {0}: {1}", columnname, ex.Message), ex));
            }
        }

        /// <summary>
        /// This hides the base property rather than overriding it, so only code that assigns
        /// through this type reaches the logic below.
        /// </summary>
        public new object DataSource
        {
            set
            {
                // This is a reference comparison, so assigning the same object again does nothing.
                if (base.DataSource != value)
                {                                       
                    base.DataSource = value;
                    // The existing style is re-pointed at the new table's name so it still applies
                    // without a rebuild; this assumes the new source is a DataTable.
                    if (TableStyles.Count > 0 && base.DataSource != null)
                        TableStyles[0].MappingName = ((DataTable)base.DataSource).TableName;                   

                    // Only on SQLite is the column layout rebuilt for each new source.
                    if (Shared.DataProvider.EngineType == Shared.DbEngine.SQLite)
                        FormatColumns();
                }
            }
            get
            {
                return base.DataSource;
            }
        }


        /// <summary>
        /// Returns false only when the option is off, and true otherwise, even after a reported
        /// error. Each width starts at the header text plus one "M" of padding and then grows to
        /// fit cell text. For example, a 40 px header with a 10 px M gives 50, and a 70 px cell
        /// widens it to 80.
        /// </summary>
        public bool AutoSizeColumns()
        {
            Graphics g = null;
            DataTable template = null;
            if (!LorleTec.Core.Config.OptionGlobal.AutosizeGridColumns)
                return false;

            try
            {
                WaitCursor.Show(true);

                if (this.DataSource == null)
                    throw new Exception("DataGrid must be databound");
                if (profile == null)
                    throw new Exception("Template non assegnato");

                template = (DataTable)DataSource;
                // This throws when no style has been built yet; the catch below reports it.
                DataGridTableStyle ts = TableStyles[0];
                ts.MappingName = template.TableName;
                if (template.Rows.Count > 0)
                {
                    g = this.CreateGraphics();
                    float mbuffer = g.MeasureString("M" , this.Font).Width;
                    SizeF stringsize;

                    foreach (DataGridColumnStyle dcs in TableStyles[0].GridColumnStyles)
                    {
                        stringsize = g.MeasureString(dcs.HeaderText, this.Font);
                        dcs.Width = (int)(stringsize.Width + mbuffer);
                    }

                    int rowindex = 0;

                    foreach (DataRow rowfilter in template.Rows)
                    {
                        // Deleted rows are skipped because reading their values throws.
                        if (((DataRow)(rowfilter)).RowState != DataRowState.Deleted)
                        {
                            // Only the first VisibleRowCount live rows, in table order rather than
                            // view order, are measured.
                            if (rowindex >= VisibleRowCount)
                                break;

                            foreach (DataGridColumnStyle dcs in TableStyles[0].GridColumnStyles)
                            {
                                stringsize = g.MeasureString(((DataRow)(rowfilter))[dcs.MappingName].ToString(), Font);
                                dcs.Width = (int)Math.Max(stringsize.Width + mbuffer, dcs.Width);
                            }
                            rowindex++;
                        }
                    }
                }

                WaitCursor.Show(false);
            }
            catch (Exception ex)
            {
                Shared.HandleError(null, ex);
            }
            finally
            {
                // The Graphics object is released in finally, so it is freed even after a reported
                // error.
                if (g != null)
                    g.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Steps the font by one point and never lets it go below 1.
        /// </summary>
        public void ZoomFont(bool incr)
        {
            WaitCursor.Show(true);
            float newsize = Font.Size;
            if (incr)
                newsize++;
            else
                newsize--;
            if (newsize <= 0)
                newsize = 1;
            Font = new Font(Font.Name, newsize, Font.Style);
            WaitCursor.Show(false);
        }

        protected override void OnMouseDown(MouseEventArgs mea)
        {
            base.OnMouseDown(mea);
            // Base handling runs first, so the grid has already processed the press before the
            // flags are set.
            if (this.HitTest(mea.X, mea.Y).Type == HitTestType.ColumnHeader)
            {
                HeaderPress = true;                
            }
            else if (this.HitTest(mea.X, mea.Y).Type == HitTestType.Cell)
            {
                CellPress = true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs mea)
        {
            base.OnMouseUp(mea);
            if (this.HitTest(mea.X, mea.Y).Type == HitTestType.ColumnHeader && HeaderPress)
            {
                HeaderPress = false;
                if (!profile.DontSort)
                {
                    // The column index from the hit test is passed on, and Sort resolves it to a
                    // field name.
                    Sort(this.HitTest(mea.X, mea.Y).Column);
                }
            }
            else if (this.HitTest(mea.X, mea.Y).Type == HitTestType.Cell && CellPress)
            {
                CellPress = false;
                // The profile field is looked up by the column's mapping name; a result of -1
                // ignores the click.
                int idt = profile.AllFieldsIndexOf(this.TableStyles[0].GridColumnStyles[this.HitTest(mea.X, mea.Y).Column].MappingName);
                if (idt >= 0)
                {
                    string colname = ((ProfileGrid.GridField)profile.AllFields[idt]).Name;

                    if (profile.CheckBox && string.Compare(colname, "SEL", true) == 0)
                    {
                        DataRow row;
                        
                        // The binding's current row stands for the clicked row, since base mouse
                        // handling runs before this code.
                        row = ((DataRowView)(this.BindingContext[DataSource].Current)).Row;
                        

                        // This toggles the value: "si" becomes "SI", matches, and is cleared to
                        // "". Any other value, including empty, becomes "SI".
                        string cval= Conversions.ToString(row, "SEL").ToUpper();
                        if (string.Compare(cval, "SI", true)== 0)
                            cval = "";
                        else
                            cval = "SI";



                        row["SEL"] = cval;

                        CheckBoxClick((HitTestInfo)this.HitTest(mea.X, mea.Y), cval == "SI");
                    }
                    else if (profile.InputFields != null && (profile.InputFieldsContains(colname)))
                    {
                        int colindex = ((DataTable)DataSource).Columns.IndexOf(colname);
                        Type coltype = ((DataTable)DataSource).Columns[colname].DataType;
                        DataRow row = (DataRow)(((DataRowView)(this.BindingContext[DataSource].Current)).Row);

                        // The current cell value seeds the keypad. TastieraNum edits it through
                        // ref and returns true when the entry is accepted.
                        decimal newval = Conversions.ToDecimal(row, colname);

                        if (Shared.TastieraNum("Immettere Numero", ref newval))
                        {
                            // The decimal is converted back to the column's type. Columns of other
                            // types keep their value, but SEL is still set below.
                            if (coltype == typeof(decimal))
                                row[colname] = newval;
                            else if (coltype == typeof(float))
                                row[colname] = Conversions.ToFloat( newval.ToString());
                            else if (coltype == typeof(int))
                                row[colname] = Conversions.ToInt(newval.ToString());
                            else if (coltype == typeof(long))
                                row[colname] = Conversions.ToLong(newval.ToString());
                            else if (coltype == typeof(double))
                                row[colname] = Conversions.ToDouble(newval.ToString());

                            // A non-zero entry also marks the row selected, so the table must have
                            // a SEL column. Zero leaves SEL unchanged.
                            if (newval != 0)
                                row["SEL"] = "SI";
                        }
                    }
                }
            }

        }

        public void Sort(int idcolumn)
        {

            try
            {
                WaitCursor.Show(true);
                if (profile == null)
                    throw new Exception("Template non assegnato");

                string nomecampo = "";

                try
                {
                    // An index outside the styles throws here, and that exception is swallowed so
                    // the fallback below can run.
                    nomecampo = this.TableStyles[0].GridColumnStyles[idcolumn].MappingName;
                }
                catch (Exception)
                {
                }

                if (nomecampo == "")
                {
                    // Counts visible profile fields until the one at position idcolumn+1, so index
                    // 2 picks the third visible field.
                    int i = 0;
                    foreach (ProfileGrid.GridField gf in profile.AllFields)
                    {
                        if (gf.Visible)
                            i++;

                        if (i == idcolumn + 1)
                        {
                            nomecampo = gf.Name;
                            break;
                        }
                    }
                }

                if (nomecampo != "")
                {
                    DataView dw = ((DataTable)this.DataSource).DefaultView;
                    // Brackets are stripped before comparing. When the sort is "[qta]", clicking
                    // qta gives "qta DESC"; the next click compares "qta DESC", finds no match and
                    // goes back to "qta".
                    string test = dw.Sort.Replace("[", "").Replace("]", "").Trim();
                    if (test == nomecampo)
                        dw.Sort = nomecampo + " DESC";
                    else
                        dw.Sort = nomecampo;
                }                

                WaitCursor.Show(false);
            }
            catch (Exception ex)
            {
                Shared.HandleError(null, ex);
            }
        }

        public void ShowTemplate()
        {
            // These checks sit outside any try, so they throw to the caller instead of going
            // through HandleError.
            if (this.DataSource == null)
                throw new Exception("DataGrid must be databound");
            if (profile == null)
                throw new Exception("Template non assegnato");

            // Saves the current zoom into the profile so the editor form starts from it.
            profile.FontSize = Font.Size;
            frmZoomCol frm;
            frm = (frmZoomCol)Shared.fs.PushForm(typeof(frmZoomCol), (DataTable)this.DataSource, profile);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                Shared.fs.Pop();
                // After OK, the profile is reloaded and Init rebuilds the font and columns; the
                // form is popped on both branches.
                ProfileGrid.Load(profile); //Riprendo profilo col da mappa //
                Init(profile);
            }
            else
                Shared.fs.Pop();
        }

        #region ISupportInitialize Members

        /// <summary>
        /// Calls made through ISupportInitialize land on these empty methods and do nothing.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        #endregion
    }
}
