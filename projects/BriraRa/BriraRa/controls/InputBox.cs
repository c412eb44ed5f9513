/*
 * Implements a hand-drawn text box on a bare Control: OnPaint draws the background, border, text,
 * selection highlight and a blinking caret itself. Typed characters go through OnKeyPress, which
 * splices them into Text at selectionStart/selectionLength and works on one line when Multiline is
 * on. The Text setter invalidates the control, so OnPaint redraws. Mouse drags only record two
 * points; the next OnPaint turns them into a selection by measuring text widths whenever
 * computeCaretPosition is set. With ShowKeyboard on, keystrokes are ignored and a click opens a
 * modal form to edit the value. blockOnPaint drops invalidation requests while a paint is running.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;


namespace BriraRa.controls
{
    /// <summary>
    /// Derives from Control, not TextBox, so there is no native editing behaviour: every edit,
    /// selection and caret rule lives in this class.
    /// </summary>
    internal class InputBox : Control
    {
        #region Delegati e eventi
        /// <summary>
        /// CancelPressed is true when the modal form returned anything other than DialogResult.OK,
        /// and false when its value was copied into Text.
        /// </summary>
        public delegate void ShowKeyboardClosedEventHandler(object sender, bool CancelPressed);

        /// <summary>
        /// Raised only from ActivateSoftKeyboard, after Pop has been called, in both the accepted
        /// and the cancelled outcome.
        /// </summary>
        public event ShowKeyboardClosedEventHandler ShowKeyboardClosed;

        #endregion

        #region Membri privati

        /// <summary>
        /// Fixed system colours for the caret, the selection highlight and the disabled and
        /// read-only states; ActiveBackColor and ActiveForeColor are also compared with BackColor
        /// and ForeColor to decide whether read-only styling applies.
        /// </summary>
        private readonly Color ActiveBackColor = SystemColors.Window;
        private readonly Color ActiveForeColor = SystemColors.WindowText;
        private readonly Color ActiveSelectedTextBackColor = SystemColors.Highlight;
        private readonly Color ActiveSelectedTextForeColor = SystemColors.HighlightText;
        private readonly Color DisabledBackColor = SystemColors.Window;
        private readonly Color DisabledForeColor = SystemColors.ControlDark;
        private readonly Color DisabledSelectedTextBackColor = SystemColors.Highlight;
        private readonly Color DisabledSelectedTextForeColor = SystemColors.HighlightText;
        /// <summary>
        /// Used for the one-pixel border whatever BackColor or ForeColor are set to.
        /// </summary>
        private readonly Color BorderColor = SystemColors.WindowText;
        /// <summary>
        /// Replaces the background only for a read-only box whose BackColor still equals
        /// ActiveBackColor, so a custom BackColor is kept.
        /// </summary>
        private readonly Color ReadOnlyBackColor = SystemColors.Control;


        /// <summary>
        /// In multiline mode this is an offset within the line at selectionLine, not within the
        /// whole Text; the caret is drawn after selectionStart + selectionLength characters of that
        /// line.
        /// </summary>
        private int selectionStart = 0; //Punto di partenza della stringa selezionata
        private int selectionLength = 0; //numero di caratteri selezionati (partenedo da selectionStart
        /// <summary>
        /// Zero means no limit: both the MaxLength setter and OnKeyPress skip the length check when
        /// it is 0. In multiline mode OnKeyPress compares it with the current line's length only.
        /// </summary>
        private int maxLength = 32767;
        private bool multiLine;
        /// <summary>
        /// Index of the caret's line, counted on Text split at '\r'. Typing Enter advances it,
        /// turning Multiline off resets it, and OnKeyPress clamps it to the last line.
        /// </summary>
        private int selectionLine;
        private bool numeric = false;

        //Membri utilizzati per il disegno
        private Rectangle rectangleClientArea = Rectangle.Empty; //rettangolo in cui si può scrivere
        /// <summary>
        /// Set for the duration of OnPaint and cleared in its finally block; while set,
        /// InvalidateClientArea returns at once and a nested OnPaint returns without drawing.
        /// </summary>
        private bool blockOnPaint;
        /// <summary>
        /// Caret rectangle from the last paint; each timer tick invalidates only this area to make
        /// the caret blink.
        /// </summary>
        private Rectangle rectCaret;
        /// <summary>
        /// Created on each focus gain while ShowKeyboard is off, and stopped and disposed on focus
        /// loss.
        /// </summary>
        private Timer caretTimer;
        private bool caretVisible = true;
        private bool readOnly = false;

        //Gestione del mouse
        private bool inDrag = false; //inDrag è true se l'utente sta selezionando delle lettere con il mouse
        /// <summary>
        /// One-shot request, set by mouse movement, mouse up and SelectAll; the next OnPaint clears
        /// it and derives selectionStart and selectionLength from the drag points.
        /// </summary>
        private bool computeCaretPosition = false;
        private Point dragStartPoint;
        private Point dragEndPoint;
        /// <summary>
        /// '\0' draws the text as it is; any other character is drawn once per character of Text.
        /// Text itself keeps the real characters.
        /// </summary>
        private char passwordChar = '\0';
        /// <summary>
        /// Zero until the first paint measures "Mj" with the current Font; after that the cached
        /// height sets the caret height and the caret's line offset.
        /// </summary>
        private int charHeight = 0;
        private bool showKeyboard;
        /// <summary>
        /// Backs the Tag declared here, which hides Control.Tag; code that reaches the control
        /// through a Control reference reads and writes the base property instead.
        /// </summary>
        private object tag;
        #endregion

        #region Costruttore

        /// <summary>
        /// rectangleClientArea stays empty until the first paint, so until then
        /// InvalidateClientArea falls back to invalidating the whole control.
        /// </summary>
        public InputBox() : base()
        {
            dragStartPoint = Point.Empty;
            dragEndPoint = Point.Empty;
            rectCaret = Rectangle.Empty;
        }

        #endregion

        #region Membri privati

        /// <summary>
        /// Invalidates the writable area computed by the last paint, or the whole control before
        /// any paint has computed it.
        /// </summary>
        private void InvalidateClientArea()
        {
            if (this.rectangleClientArea == Rectangle.Empty)
            {
                InvalidateClientArea(Rectangle.Empty);
            }
            else
            {
                InvalidateClientArea(this.rectangleClientArea);
            }
        }

        /// <summary>
        /// Every invalidation in the class passes through here, so none is queued while
        /// blockOnPaint is set; Rectangle.Empty selects the whole control.
        /// </summary>
        private void InvalidateClientArea(Rectangle rect)
        {
            if (this.blockOnPaint == true)
            {
                return;
            }
            if (rect == Rectangle.Empty)
            {
                base.Invalidate();
            }
            else
            {
                base.Invalidate(rect);
            }
        }

        /// <summary>
        /// Unlike Control.Refresh, this does not call Update. It clears blockOnPaint so the request
        /// cannot be dropped, then queues a full repaint.
        /// </summary>
        public override void Refresh()
        {
            this.blockOnPaint = false;
            base.Invalidate();
        }

        #endregion

        #region Proprietà

        /// <summary>
        /// Culture-dependent, for example "." under en-US and "," under it-IT; OnKeyPress compares
        /// the typed character against it as a string.
        /// </summary>
        private string DecimalSeperator
        {
            get { return System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator; }
        }

        /// <summary>
        /// Affects only OnKeyPress filtering and which form ActivateSoftKeyboard opens; changing it
        /// does not repaint.
        /// </summary>
        public bool Numeric
        {
            get { return numeric; }
            set { numeric = value; }
        }

        /// <summary>
        /// Read when focus is gained, so it must be set before focus arrives to prevent the caret
        /// timer from being created.
        /// </summary>
        public bool ShowKeyboard
        {
            get { return showKeyboard; }
            set { showKeyboard = value; }
        }

        /// <summary>Consente l'inserimento di più righe di testo</summary>
        public bool Multiline
        {
            get { return this.multiLine; }
            set
            {
                if (this.multiLine != value)
                {
                    this.multiLine = value;
                    // The caret's vertical offset uses selectionLine only in multiline mode;
                    // resetting it keeps a later re-enable from starting on a stale line.
                    if (this.multiLine == false) this.selectionLine = 0;
                    this.InvalidateClientArea();
                }
            }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// The setter does not invalidate, so the read-only background appears on the next repaint.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        public char PasswordChar
        {
            get { return this.passwordChar; }
            set
            {
                if (this.passwordChar != value)
                {
                    this.passwordChar = value;
                    this.InvalidateClientArea();
                }
            }
        }

        /// <summary>Indica la posizione nella stringa da cui iniziare la selezione</summary>
        public int SelectionStart
        {
            get { return this.selectionStart; }
            // No range check here; values past the end are tolerated later by the clamps in
            // OnKeyPress and by SafeSubstring.
            set
            {
                if (this.selectionStart != value)
                {
                    this.selectionStart = value;
                    this.InvalidateClientArea();
                }
            }
        }

        /// <summary>Indica il numero di caratteri da selezionare a partire da SelectionStart</summary>
        public int SelectionLength
        {
            get { return this.selectionLength; }
            set
            {
                if (this.selectionLength != value)
                {
                    this.selectionLength = value;
                    this.InvalidateClientArea();
                }
            }
        }

        /// <summary>
        /// Sets drag points so the start X equals the client-area X and the end X equals its width.
        /// The next OnPaint then takes its "whole area covered" branch and selects every character,
        /// so the values assigned below are provisional.
        /// </summary>
        public void SelectAll()
        {
            this.dragStartPoint.X = rectangleClientArea.X;
            this.dragStartPoint.Y = rectangleClientArea.Y;
            this.dragEndPoint.X = rectangleClientArea.Width;
            this.dragEndPoint.Y = rectangleClientArea.Height;
            this.selectionStart = 0;
            this.selectionLength = 0;
            // On empty text the selection stays at 0/0.
            if (this.Text != null && this.Text != "")
            {
                this.selectionLength = this.Text.Length;
                // selectionStart is set to the length here, but OnPaint recomputes both values
                // from the drag points because computeCaretPosition is set.
                this.selectionStart = this.Text.Length;
            }
            this.computeCaretPosition = true;
            this.InvalidateClientArea();
            // Clears blockOnPaint as well, so the repaint that consumes computeCaretPosition is
            // not dropped.
            this.Refresh();
        }

        /// <summary>Indica il numero massimo di caratteri inseribili.</summary>
        public int MaxLength
        {
            // Lowering the limit below the current length truncates Text: "ABCDEF" with MaxLength
            // set to 4 becomes "ABCD". Setting 0 leaves the text alone, and the selection values
            // are not adjusted.
            get { return this.maxLength; }
            set
            {
                if (value != this.maxLength)
                {
                    this.maxLength = value;
                    string currentText = this.Text;
                    if (this.maxLength != 0 && currentText.Length > this.maxLength)
                    {
                        //La nuova stringa è lunga più di quanto consentito
                        currentText = currentText.Substring(0, this.maxLength);
                        this.Text = currentText;
                    }
                }
            }
        }

        /// <summary>Consenete di gestire la stringa inserita nel textbox</summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Invalidates only on an actual change; the selection values are left as they are
                // even if they now point past the end.
                if (base.Text != value)
                {
                    base.Text = value;
                    this.InvalidateClientArea();
                }
            }
        }
        #endregion

        #region Gestione eventi
        /// <summary>
        /// With ShowKeyboard off, each focus gain starts a 500 ms blink timer and sets start and
        /// length to the full text length. Then OnPaint highlights everything, and the first typed
        /// key replaces it all: "123" plus '4' gives "4".
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            caretVisible = true;
            if (!showKeyboard)
            {
                this.caretTimer = new Timer();
                this.caretTimer.Interval = 500;
                this.caretTimer.Tick += new EventHandler(this.caretTimer_Tick);
                this.caretTimer.Enabled = true;
                if (this.Text != null && this.Text != "")
                {
                    this.selectionLength = this.Text.Length;
                    this.selectionStart = this.Text.Length;
                }
            }
            base.OnGotFocus(e);
            this.InvalidateClientArea();
        }

        /// <summary>
        /// Both points start at the press position, so a press without movement yields a zero-width
        /// drag.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.dragStartPoint = new Point(e.X, e.Y);
                this.dragEndPoint = new Point(e.X, e.Y);
                this.inDrag = true;
            }
        }

        /// <summary>
        /// Moves of 2 px or less since the last end point are ignored, which limits repaints. Only
        /// a band as high as the client area over the dragged X range is invalidated: a drag from
        /// x=10 to x=50 repaints x 10, width 40.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.inDrag == true && e.Button == MouseButtons.Left)
            {
                if (Math.Abs(e.X - this.dragEndPoint.X) > 2)
                {
                    //Durante il trascinamento del mouse allarga il riquadro per la selezione delle lettere
                    this.dragEndPoint.X = e.X;
                    this.dragEndPoint.Y = e.Y;
                    int x = 0;
                    int y = 0;
                    int width = 0;
                    if (this.dragStartPoint.X < this.dragEndPoint.X)
                    {
                        x = this.dragStartPoint.X;
                        width = this.dragEndPoint.X - this.dragStartPoint.X;
                    }
                    else
                    {
                        x = this.dragEndPoint.X;
                        width = this.dragStartPoint.X - this.dragEndPoint.X;
                    }
                    if (this.dragStartPoint.Y < this.dragEndPoint.Y)
                    {
                        y = this.dragStartPoint.Y;
                    }
                    else
                    {
                        y = this.dragEndPoint.Y;
                    }
                    this.computeCaretPosition = true;
                    this.InvalidateClientArea(new Rectangle(x, y, width, this.rectangleClientArea.Height));
                }
            }

        }

        /// <summary>
        /// Requests a recompute but does not invalidate; a click's repaint comes from OnClick. That
        /// invalidation runs after OnClick clears selectionLength, and the recompute then replaces
        /// it with the dragged range.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.computeCaretPosition = true;
                caretVisible = true;
            }
            this.inDrag = false;
        }

        /// <summary>
        /// Toggling caretVisible makes OnPaint skip or draw the caret. Before any caret has been
        /// drawn, rectCaret is empty and the whole control is invalidated.
        /// </summary>
        private void caretTimer_Tick(object sender, EventArgs e)
        {
            this.caretVisible = !this.caretVisible;
            this.InvalidateClientArea(this.rectCaret);
        }

        /// <summary>
        /// The selection is reset through the properties so their setters request a repaint; the
        /// caret is not drawn without focus anyway.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (this.caretTimer != null)
            {
                this.caretTimer.Enabled = false;
                this.caretTimer.Dispose();
            }
            base.OnLostFocus(e);
            this.SelectionStart = 0;
            this.SelectionLength = 0;

            this.InvalidateClientArea();
        }

        /// <summary>
        /// Does nothing unless ShowKeyboard is set. Numeric selects frmTastNum, otherwise
        /// frmTastEx. The value goes into Text only on DialogResult.OK. Pop runs after ShowDialog
        /// returns in both outcomes, before ShowKeyboardClosed is raised.
        /// </summary>
        public void ActivateSoftKeyboard()
        {
            if (showKeyboard)
            {
                if (numeric)
                {
                    frmTastNum f = (frmTastNum)Shared.fs.PushForm(typeof(frmTastNum));
                    // The numeric value passes through LorleTec.Core.Conversions.ToDecimal on the
                    // way in, and comes back as decimal.ToString in the current culture.
                    f.NumInput = LorleTec.Core.Conversions.ToDecimal(this.Text);
                    if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        this.Text = f.NumInput.ToString();
                        Shared.fs.Pop();
                        if (ShowKeyboardClosed != null)
                        {
                            ShowKeyboardClosed(this, false);
                        }
                    }
                    else
                    {
                        Shared.fs.Pop();
                        if (ShowKeyboardClosed != null)
                        {
                            ShowKeyboardClosed(this, true);
                        }
                    }
                }
                else
                {
                    frmTastEx f = (frmTastEx)Shared.fs.PushForm(typeof(frmTastEx));
                    f.MaxLenght = this.MaxLength;
                    f.TestoInput = this.Text;
                    if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        this.Text = f.TestoInput;
                        Shared.fs.Pop();
                        if (ShowKeyboardClosed != null)
                        {
                            ShowKeyboardClosed(this, false);
                        }
                    }
                    else
                    {
                        Shared.fs.Pop();
                        if (ShowKeyboardClosed != null)
                        {
                            ShowKeyboardClosed(this, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With ShowKeyboard on, the modal form runs inside this handler, so Focus is requested
        /// only after it closes.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {

            this.inDrag = false;
            base.OnClick(e);
            this.ActivateSoftKeyboard();

            if (this.Focused != true)
            {
                this.Focus();
            }

            // Collapses any selection; a recompute pending from OnMouseUp still overrides this
            // during the repaint.
            this.selectionLength = 0;
            this.InvalidateClientArea();
        }

        /// <summary>
        /// Read-only or ShowKeyboard mode ignores every key. Otherwise the new string is built from
        /// the whole Text, or the current line in multiline mode, then filtered, spliced at the
        /// selection and written back through Text. Its setter queues the repaint.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                if (this.readOnly || showKeyboard) return;
                if (this.multiLine == false)
                {
                    // In single-line mode Enter never reaches the text.
                    if (e.KeyChar == '\r' || e.KeyChar == '\n')
                        return;
                }
                // Backspace and tab fall into this empty branch, so neither changes the text.
                if (e.KeyChar == '\b' || e.KeyChar == '\t')
                {
                }
                else
                {
                    string inputText = this.Text;
                    string[] lines = null;
                    this.caretVisible = true;
                    int linesCount = 0;

                    if (this.multiLine)
                    {
                        // Lines are split at '\r' and leading '\n' is stripped: "a\r\nbc" becomes
                        // ["a", "bc"]. The rebuild further down restores the separators.
                        lines = this.Text.Split('\r');
                        linesCount = lines.GetUpperBound(0) + 1;
                        // Keeps the line index valid after text was replaced externally with fewer
                        // lines.
                        if (this.selectionLine >= linesCount)
                            this.selectionLine = linesCount - 1;
                        for (int i = 0; i < linesCount; i++)
                            lines[i] = lines[i].TrimStart('\n');
                        inputText = lines[this.selectionLine];
                    }
                    // Input stops once the text, or the line in multiline mode, is exactly
                    // maxLength long.
                    if (this.maxLength != 0 && inputText.Length == this.maxLength)
                    {
                        return;
                    }
                    string inputCharacter = e.KeyChar.ToString();
                    // Enter is stored as "\r\n" so a later split at '\r' sees the new line
                    // boundary.
                    if (e.KeyChar == '\r')
                        inputCharacter += '\n';

                    // Checks run in order: reject anything other than a digit, the culture
                    // separator or "-"; reject a second separator; allow "-" only at
                    // selectionStart 0. If Text already holds "-", nothing may go before it and no
                    // second "-". With "-5" and the caret at 0, typing '3' is rejected.
                    if (this.numeric)
                    {
                        //Gestione input numerico
                        if (char.IsNumber(inputCharacter, 0) == false &&
                            inputCharacter != this.DecimalSeperator &&
                            inputCharacter != "-")
                        {
                            //Se si tratta di un carattere non numerico
                            //il separatore decimale
                            //il segno '-'
                            return;
                        }
                        else if (inputCharacter == this.DecimalSeperator && this.Text.IndexOf(this.DecimalSeperator) != -1)
                        {
                            //Se il punto decimale è gia stato inserito 
                            return;
                        }
                        else if (inputCharacter == "-" && this.selectionStart != 0)
                        {
                            //Il segno negativo può essere inserito solo ad inizio riga
                            return;
                        }
                        else if (this.Text.IndexOf("-") != -1)
                        {
                            //Il segno negativo è gia presente						
                            if (this.selectionStart == 0)
                            {
                                //non è possibile è già presente
                                return;
                            }
                            else
                            {
                                if (inputCharacter == "-")
                                {
                                    //Non è possibile inserire il segno meno se ce n'è già uno
                                    return;
                                }
                            }
                        }
                    }
                    // Caret at the start with nothing selected: prepend. "23" plus '1' gives "123"
                    // and moves selectionStart to 1.
                    if (this.selectionStart == 0 && this.selectionLength == 0)
                    {
                        inputText = inputCharacter + inputText;
                        this.selectionStart += inputCharacter.Length;
                    }
                    else if (this.selectionStart >= inputText.Length && this.selectionLength == 0)
                    {
                        // Caret at or past the end with nothing selected: append and move the
                        // caret to the new end.
                        inputText += inputCharacter;
                        this.selectionStart = inputText.Length;
                    }
                    else
                    {
                        try
                        {
                            // A selection as long as the text, or empty text, is replaced entirely
                            // by the typed character.
                            if (this.selectionLength == inputText.Length || inputText.Length == 0)
                            {
                                //Tutti i caratteri sono selezionati
                                inputText = inputCharacter;
                            }
                            else
                            {
                                // A caret past the end is pulled back to the end before splicing,
                                // so Substring gets a valid start.
                                if (this.selectionStart > inputText.Length)
                                {
                                    this.selectionStart = inputText.Length;
                                    this.selectionLength = 0;
                                }
                                string originalText = inputText;
                                // Keeps the text before the selection, inserts the character, then
                                // adds whatever follows the selection: "abcdef" with start 2 and
                                // length 2 plus 'X' gives "abXef" with start 3.
                                inputText = inputText.Substring(0, this.selectionStart) + inputCharacter;
                                if (this.selectionStart + this.selectionLength < originalText.Length)
                                {
                                    inputText += originalText.Substring(this.selectionStart + this.selectionLength);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        this.selectionStart += inputCharacter.Length;
                    }

                    // Every accepted key leaves the selection collapsed.
                    this.selectionLength = 0;

                    if (this.multiLine)
                    {
                        lines[this.selectionLine] = inputText;
                        // After Enter the caret moves to column 0 of the next line; that line
                        // appears when the joined text is split again.
                        if (inputCharacter == "\r\n")
                        {
                            selectionLength = 0;
                            selectionStart = 0;
                            selectionLine += 1;
                        }
                        // Lines are joined with "\r\n", the same separator the split and trim
                        // above undo.
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        for (int i = 0; i < linesCount; i++)
                        {
                            sb.Append(lines[i]);
                            if (i < linesCount - 1)
                                sb.Append("\r\n");
                        }
                        this.Text = sb.ToString();
                    }
                    else
                    {
                        this.Text = inputText;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// blockOnPaint is set during the body and cleared in finally, so an exception does not
        /// leave painting disabled. rectangleClientArea is recomputed here on every paint and read
        /// by the invalidation and selection code elsewhere.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {

            if (this.blockOnPaint == true)
            {
                return;
            }
            try
            {
                this.blockOnPaint = true;
                base.OnPaint(e);

                Graphics graphics = e.Graphics;
                if (charHeight == 0)
                {
                    // Measured only once per control, while charHeight is still 0.
                    charHeight = (int)graphics.MeasureString("Mj", this.Font).Height;
                }

                int borderWidth = 1;
                Size borderSize = new Size(borderWidth, borderWidth);

                //Disegno del backgorund
                SolidBrush backgroundBrush = new SolidBrush(this.BackColor);
                // Disabled wins over read-only; the read-only colour applies only while BackColor
                // is still ActiveBackColor.
                if (this.Enabled == false)
                {
                    backgroundBrush.Color = this.DisabledBackColor;
                }
                else if (this.readOnly == true && this.BackColor == ActiveBackColor)
                {
                    backgroundBrush.Color = this.ReadOnlyBackColor;
                }
                graphics.FillRectangle(backgroundBrush, 0, 0, base.Width, base.Height);
                backgroundBrush.Dispose();

                //Disegno del bordo
                Pen borderPen = new Pen(this.BorderColor);
                Size borderPenSize = new Size(0, 0);

                graphics.DrawRectangle(borderPen, 0, 0, base.Width - 1, base.Height - 1);
                borderPen.Dispose();

                //disegno il margine all'interno nel quale scrivere
                int innerMargin = 1;
                this.rectangleClientArea = Rectangle.Empty;
                Size backgroundInset = Size.Empty;

                backgroundInset = new Size(1, 1);
                backgroundInset.Width *= borderWidth;
                backgroundInset.Height *= borderWidth;
                backgroundInset.Width += borderSize.Width;
                backgroundInset.Height += borderSize.Height;
                // The inset is 1×1 + 1 = 2, plus the inner margin of 1 gives 3. A 100×20 control
                // gets the writable area (3, 3, 94, 14).
                this.rectangleClientArea = new Rectangle(
                    backgroundInset.Width + innerMargin,
                    backgroundInset.Height + innerMargin,
                    base.ClientRectangle.Width - (backgroundInset.Width + innerMargin) * 2,
                    base.ClientRectangle.Height - (backgroundInset.Height + innerMargin) * 2);

                string drawText = this.Text;

                if (this.passwordChar != '\0')
                {
                    // Only the drawn copy is masked; selection measurement below therefore uses
                    // the mask character's widths.
                    drawText = new string(this.passwordChar, drawText.Length);
                }

                if (drawText != null && this.Font != null)
                {
                    // Text starts at (4, 4); DrawTextboxText resets X to 4 after each line break.
                    Point startPoint = new Point(backgroundInset.Width + 2, backgroundInset.Height + 2);
                    if (this.computeCaretPosition == true)
                    {
                        computeCaretPosition = false;
                        // Prefixes are shortened one character at a time until their width is at
                        // most shortX, giving the first index. lastSelected follows while the
                        // width stays at or above longX. With prefix widths 10, 20, 30, 40 for
                        // "abcd" and a drag from 15 to 35, start is 0 and length 3.
                        int firstSelected = drawText.Length - 1;
                        int lastSelected = firstSelected;
                        int breadth = (int)graphics.MeasureString(drawText, Font).Width;
                        int shortX = this.dragStartPoint.X <= this.dragEndPoint.X ? this.dragStartPoint.X : this.dragEndPoint.X;
                        int longX = this.dragStartPoint.X >= this.dragEndPoint.X ? this.dragStartPoint.X : this.dragEndPoint.X;
                        // A drag spanning the whole client area, as SelectAll sets up, selects
                        // every character without measuring.
                        if (shortX <= this.rectangleClientArea.X && longX >= this.rectangleClientArea.Width)
                        {
                            this.selectionStart = 0;
                            this.selectionLength = drawText.Length;
                        }
                        else
                        {
                            while (breadth > shortX && firstSelected >= 0)
                            {
                                firstSelected--;
                                breadth = (int)graphics.MeasureString(SafeSubstring(drawText, 0, firstSelected + 1), Font).Width;
                                if (shortX == longX || breadth >= longX)
                                {
                                    lastSelected = firstSelected;
                                }
                            }
                            this.selectionStart = firstSelected;
                            this.selectionLength = lastSelected - this.selectionStart;
                        }
                        // firstSelected reaches -1 when the scan runs past the first character;
                        // these clamps keep start and length within 0 and the text length.
                        if (this.selectionStart < 0)
                        {
                            this.selectionStart = 0;
                        }
                        if (this.selectionLength < 0)
                        {
                            this.selectionLength = 0;
                        }
                        else if (this.selectionLength > drawText.Length)
                        {
                            this.selectionLength = drawText.Length;
                        }

                    }


                    // Three cases: no highlight, all highlighted, or up to three runs (before,
                    // selected, after). Each DrawTextboxText call returns the point where the next
                    // run continues.
                    if (this.selectionLength == 0)
                    {
                        DrawTextboxText(graphics, startPoint, drawText, false);
                    }
                    else if (this.selectionLength >= drawText.Length)
                    {
                        DrawTextboxText(graphics, startPoint, drawText, true);
                    }
                    else
                    {
                        string segment = "";
                        Point newStartPoint = startPoint;
                        if (this.selectionStart > 0)
                        {
                            segment = SafeSubstring(drawText, 0, this.selectionStart);
                            newStartPoint = DrawTextboxText(graphics, newStartPoint, segment, false);
                        }
                        segment = SafeSubstring(drawText, this.selectionStart, this.selectionLength);
                        newStartPoint = DrawTextboxText(graphics, newStartPoint, segment, true);
                        if (this.selectionStart + this.selectionLength < drawText.Length)
                        {
                            segment = SafeSubstring(drawText, this.selectionStart + this.selectionLength, (drawText.Length - (this.selectionStart + this.selectionLength)));
                            newStartPoint = DrawTextboxText(graphics, newStartPoint, segment, false);
                        }
                    }
                    //Disegno il cursore
                    if (this.Focused && this.caretVisible && !showKeyboard)
                    {
                        // Default caret X is 3, used when selectionStart is 0.
                        int caretX = backgroundInset.Width + (2 - 1);
                        int caretY = 2;
                        int caretHeight = this.charHeight;
                        // Each line before selectionLine moves the caret down by charHeight.
                        if (this.multiLine && this.selectionLine > 0)
                        {
                            for (int i = 0; i < this.selectionLine; i++)
                            {
                                caretY += caretHeight;
                            }
                        }
                        if (this.selectionStart > 0)
                        {
                            string drawSegment = "";
                            string lineText = drawText;
                            if (this.multiLine)
                            {
                                // selectionStart counts from the start of the caret's line.
                                string[] caretLines = this.Text.Split('\r');
                                if (this.selectionLine < caretLines.Length)
                                    lineText = caretLines[this.selectionLine].TrimStart('\n');
                                if (this.passwordChar != '\0')
                                    lineText = new string(this.passwordChar, lineText.Length);
                            }
                            if (this.selectionStart > lineText.Length)
                            {
                                drawSegment = lineText;
                            }
                            else
                            {
                                // The caret goes after selectionStart + selectionLength characters
                                // of its line, capped at the line length. With "abc", start 2 and
                                // length 0, caretX is the width of "ab" plus 3.
                                drawSegment = this.SafeSubstring(lineText, 0, (this.selectionStart + this.selectionLength > lineText.Length ? lineText.Length : this.selectionStart + this.selectionLength));
                            }
                            SizeF segmentSize = graphics.MeasureString(drawSegment, this.Font);
                            caretX = (int)segmentSize.Width + 3;
                        }
                        // Stored so the blink timer can invalidate just this 2-pixel-wide strip.
                        this.rectCaret = new Rectangle(caretX, backgroundInset.Height + caretY, 2, caretHeight);
                        SolidBrush solidBrush = new SolidBrush(this.ActiveForeColor);
                        graphics.FillRectangle(solidBrush, this.rectCaret);
                        solidBrush.Dispose();
                    }


                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.blockOnPaint = false;
            }
        }
        /// <summary>
        /// Clips the length to the end of the string, and a start beyond the end gives "": ("abc",
        /// 1, 5) gives "bc".
        /// </summary>
        private string SafeSubstring(string data, int start, int lenght)
        {
            int dlen = data.Length;
            if (start > dlen) return "";
            if (start + lenght > dlen)
                lenght = dlen - start;
            return data.Substring(start, lenght);
        }
        /// <summary>
        /// Splits the text at '\n' and draws each piece, returning the point just after the last
        /// piece so the next run continues on the same line. Selected runs get the highlight only
        /// while the control is focused; otherwise they look like normal text.
        /// </summary>
        private Point DrawTextboxText(Graphics graphics, Point startPoint, string text, bool selected)
        {
            //initialize
            string[] lines = text.Split('\n');
            SolidBrush foreBrush = new SolidBrush(this.ForeColor);
            SolidBrush backBrush = new SolidBrush(this.BackColor);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                SizeF lineSize = graphics.MeasureString(line, this.Font);
                // One pixel is added to each dimension so DrawString is not clipped at the
                // measured edge.
                Rectangle rect = new Rectangle(startPoint.X, startPoint.Y, (int)(lineSize.Width + 1), (int)(lineSize.Height + 1));
                if (selected && this.Focused)
                {
                    if (this.Enabled == false)
                    {
                        foreBrush.Color = this.DisabledSelectedTextForeColor;
                        backBrush.Color = this.DisabledSelectedTextBackColor;
                    }
                    else
                    {
                        foreBrush.Color = this.ActiveSelectedTextForeColor;
                        backBrush.Color = this.ActiveSelectedTextBackColor;
                    }
                    graphics.FillRectangle(backBrush, rect);
                }
                else if (this.Enabled == false)
                {
                    foreBrush.Color = this.DisabledForeColor;
                }
                else if (this.readOnly == true && this.ForeColor == ActiveForeColor)
                    foreBrush.Color = ActiveForeColor;

                else
                {
                    foreBrush.Color = this.ForeColor;

                }

                graphics.DrawString(line, this.Font, foreBrush, rect);
                if (i == lines.Length - 1)
                {
                    // The last piece leaves the point on its own line, after its width.
                    startPoint.X += (int)lineSize.Width;
                }
                else
                {
                    // Earlier pieces move down one measured line height and return X to the text
                    // origin.
                    startPoint.Y += (int)lineSize.Height;
                    startPoint.X = 4;
                }
            }
            foreBrush.Dispose();
            backBrush.Dispose();
            return startPoint;
        }
        #endregion
    }
}
