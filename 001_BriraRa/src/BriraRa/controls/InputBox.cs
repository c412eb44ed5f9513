/*
 * Draws and edits text by hand instead of wrapping a native text box. The control keeps its own
 * caret index, selection length and current line. OnPaint draws the border, text, selection
 * highlight and caret, and OnKeyPress changes the text. The mouse handlers only record drag points
 * and set computeCaretPosition, and the next paint turns those points into selectionStart and
 * selectionLength by measuring text widths. A timer created on focus blinks the caret by
 * repainting just the caret's rectangle. When ShowKeyboard is set, typing is ignored and a click
 * opens a modal keyboard form whose result replaces Text. The blockOnPaint flag drops
 * invalidations requested while a paint is running.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using LorleTec.Core;
using LorleTec.Core.Resources;
using System.Globalization;
using BriraRa;

namespace BriraRa.controls
{
    class InputBox : Control
    {
        /// <summary>
        /// Zero means no limit: both this setter and OnKeyPress skip the length check when
        /// maxLength is 0.
        /// </summary>
        int maxLength = 32767;
        public int MaxLength
        {
            get { return maxLength; }
            set
            {
                if (value != maxLength)
                {
                    maxLength = value;
                    string text = Text;
                    // When the limit drops below the current length, the text is cut and
                    // reassigned through Text so the box repaints. For example, "abcdef" with
                    // MaxLength 4 becomes "abcd".
                    if (maxLength != 0 && text.Length > maxLength)
                    {
                        text = text.Substring(0, maxLength);
                        Text = text;
                    }
                }
            }
        }

        /// <summary>
        /// Caret index in characters. In multiline mode it counts within the line selected by
        /// selectionLine, not within the whole text.
        /// </summary>
        int selectionStart;
        public int SelectionStart
        {
            get { return selectionStart; }
            set
            {
                if (selectionStart != value)
                {
                    selectionStart = value;
                    // The repaint request is dropped if it arrives while OnPaint is running.
                    this.InvalidateClientArea();
                }
            }            

        }

        /// <summary>
        /// Number of characters selected from selectionStart onward; 0 means only a caret is shown.
        /// </summary>
        int selectionLength;
        public int SelectionLength
        {
            get { return selectionLength; }
            set
            {
                if (selectionLength != value)
                {
                    selectionLength = value;
                    this.InvalidateClientArea();
                }
            }
        }

        public void SelectAll()
        {
            // The drag points are set to cover the whole client area so the next paint, with
            // computeCaretPosition set, selects everything.
            dragStartPoint.X = rectangleClientArea.X;
            dragStartPoint.Y = rectangleClientArea.Y;
            dragEndPoint.X = rectangleClientArea.Width;
            dragEndPoint.Y = rectangleClientArea.Height;

            // The fields are written directly, so the property setters' separate invalidations are
            // skipped, and a single repaint is requested at the end. The paint pass then sees a
            // drag span that covers the client area and replaces these values with start 0 and the
            // full text length.
            selectionStart = 0;
            selectionLength = 0;
            if (Text != null && Text != "")
            {
                selectionLength = Text.Length;
                selectionStart = Text.Length;
            }
            computeCaretPosition = true;
            InvalidateClientArea();
            // Refresh clears the paint guard before invalidating, so this repaint cannot be
            // dropped.
            Refresh();
        }

        /// <summary>
        /// Zero-based index of the line being edited in multiline mode. It is reset to 0 when
        /// Multiline is turned off, advanced by Enter in OnKeyPress, and clamped there to the last
        /// line.
        /// </summary>
        int selectionLine;

        /// <summary>
        /// Inner text area, recomputed at every paint. It stays Empty until the first paint, and
        /// while it is Empty, invalidations cover the whole control.
        /// </summary>
        Rectangle rectangleClientArea = Rectangle.Empty;

        bool multiLine;
        public bool Multiline
        {
            get { return multiLine; }
            set
            {
                if (multiLine != value)
                {
                    multiLine = value;
                    if (!multiLine)
                        selectionLine = 0;

                    InvalidateClientArea();
                }
            }
        }

        /// <summary>
        /// Restricts typed characters in OnKeyPress and selects the numeric keypad form in
        /// ActivateSoftKeyboard.
        /// </summary>
        bool numeric;
        public bool Numeric
        {
            get { return numeric; }
            set { numeric = value; }
        }

        /// <summary>
        /// When set, key presses are ignored, the caret is neither blinked nor drawn, and a click
        /// opens a keyboard form.
        /// </summary>
        bool showKeyboard;
        public bool ShowKeyboard
        {
            get { return showKeyboard; }
            set { showKeyboard = value; }
        }

        private object tag;
        public object Tag 
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        bool readOnly;
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        /// <summary>
        /// char.MinValue shows the text as is. Any other value paints one copy of this character
        /// per character of text.
        /// </summary>
        char passwordChar;
        public char PasswordChar
        {
            get { return passwordChar; }
            set
            {
                if (passwordChar != value)
                {
                    passwordChar = value;
                    InvalidateClientArea();
                }
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                // Repaints only when the value actually changes.
                if (base.Text != value)
                {
                    base.Text = value;
                    InvalidateClientArea();
                }
            }
        }

        /// <summary>
        /// Read from the current culture at every use, for example "," under Italian number
        /// formatting.
        /// </summary>
        private string DecimalSeperator
        {
            get { return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator; }
        }

        /// <summary>
        /// The fixed palette used by OnPaint and DrawTextboxText; ActiveForeColor is also the caret
        /// colour.
        /// </summary>
        readonly Color ActiveBackColor = System.Drawing.SystemColors.Window;
        readonly Color ActiveForeColor = System.Drawing.SystemColors.WindowText;
        readonly Color ActiveSelectedTextBackColor = System.Drawing.SystemColors.Highlight;
        readonly Color ActiveSelectedTextForeColor = System.Drawing.SystemColors.HighlightText;
        readonly Color DisabledBackColor = System.Drawing.SystemColors.Window;
        readonly Color DisabledForeColor = System.Drawing.SystemColors.ControlDark;
        readonly Color DisabledSelectedTextBackColor = System.Drawing.SystemColors.Highlight;
        readonly Color DisabledSelectedTextForeColor = System.Drawing.SystemColors.HighlightText;
        readonly Color BorderColor = System.Drawing.SystemColors.WindowText;
        readonly Color ReadOnlyBackColor = System.Drawing.SystemColors.Control;

        /// <summary>
        /// Created anew each time focus arrives while no soft keyboard is used, and disposed when
        /// focus leaves.
        /// </summary>
        private Timer caretTimer;
        /// <summary>
        /// Toggled by the timer; typing and releasing the mouse set it back to true so the caret
        /// shows at once.
        /// </summary>
        bool caretVisible = true;
        /// <summary>
        /// Last caret rectangle drawn, so each timer tick repaints only that strip. Before the
        /// first caret is drawn it is Empty, which repaints the whole control.
        /// </summary>
        Rectangle rectCaret = Rectangle.Empty;

        /// <summary>
        /// Set for the duration of OnPaint so invalidations triggered while painting are ignored.
        /// It is reset in OnPaint's finally block and by Refresh.
        /// </summary>
        private bool blockOnPaint;

        bool inDrag;
        /// <summary>
        /// Asks the next paint to derive the selection from dragStartPoint and dragEndPoint; the
        /// paint clears it once done.
        /// </summary>
        bool computeCaretPosition;
        Point dragStartPoint = Point.Empty;
        Point dragEndPoint = Point.Empty;

        public InputBox()
        {
        }

        void InvalidateClientArea()
        {
            // Empty means no paint has happened yet, so the whole control is invalidated.
            if (rectangleClientArea == Rectangle.Empty)
                InvalidateClientArea(Rectangle.Empty);
            else
                InvalidateClientArea(rectangleClientArea);
        }

        void InvalidateClientArea(Rectangle rect)
        {
            if (blockOnPaint)
                return;

            if (rect == Rectangle.Empty)
                this.Invalidate();
            else
                this.Invalidate(rect);
        }

        /// <summary>
        /// Queues a paint of the whole control instead of painting immediately.
        /// </summary>
        public override void Refresh()
        {
            this.blockOnPaint = false;
            base.Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            caretVisible = true;
            if (!showKeyboard)
            {
                // The 500 ms interval toggles the caret about twice a second.
                caretTimer = new Timer();
                caretTimer.Interval = 500;
                caretTimer.Tick += new EventHandler(caretTimer_Tick);
                caretTimer.Enabled = true;
                if (Text != null && Text != "")
                {
                    // Both values are set to the text length. In a single-line box the next paint
                    // then draws the whole text as selected, with the caret after its last
                    // character.
                    selectionLength = Text.Length;
                    selectionStart = Text.Length;
                }
            }

            base.OnGotFocus(e);
            InvalidateClientArea();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Both points start at the press position, so a click without movement gives equal
                // X values and the paint computes a caret with no selection.
                dragStartPoint = new Point(e.X, e.Y);
                dragEndPoint = new Point(e.X, e.Y);
                inDrag = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Movement of 2 pixels or less along X since the last recorded point is ignored, which
            // limits repaints while dragging.
            if (inDrag && e.Button == MouseButtons.Left && Math.Abs(e.X - dragEndPoint.X) > 2)
            {
                dragEndPoint.X = e.X;
                dragEndPoint.Y = e.Y;

                int x1 = 0;
                int y1 = 0;
                int w = 0;

                if (dragStartPoint.X < dragEndPoint.X)
                {
                    x1 = dragStartPoint.X;
                    w = dragEndPoint.X - dragStartPoint.X;
                }
                else
                {
                    x1 = dragEndPoint.X;
                    w = dragStartPoint.X - dragEndPoint.X;
                }

                if (dragStartPoint.Y < dragEndPoint.Y)
                {
                    y1 = dragStartPoint.Y;
                }
                else
                {
                    y1 = dragEndPoint.Y;
                }

                computeCaretPosition = true;
                // Only the horizontal strip between the two points, at full client height, is
                // repainted.
                InvalidateClientArea(new Rectangle(x1, y1, w, rectangleClientArea.Height));

            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // No repaint is requested here; the flag takes effect at the next paint, whatever
                // triggers it.
                computeCaretPosition = true;
                this.caretVisible = true;
            }
            inDrag = false;
        }

        void caretTimer_Tick(object sender, EventArgs e)
        {
            this.caretVisible = !this.caretVisible;
            // Only the caret rectangle is invalidated, not the text.
            this.InvalidateClientArea(this.rectCaret);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (caretTimer != null)
            {
                caretTimer.Enabled = false;
                caretTimer.Dispose();
            }

            base.OnLostFocus(e);

            // Going through the properties clears the selection and requests repaints.
            SelectionStart = 0;
            SelectionLength = 0;
            InvalidateClientArea();
        }

        public delegate void ShowKeyboardClosedEventHandler(object sender, bool CancelPressed);
        public event ShowKeyboardClosedEventHandler ShowKeyboardClosed;

        /// <summary>
        /// Works only when showKeyboard is set. The form returned by Shared.fs.PushForm is filled
        /// with the current value and shown modally, and Shared.fs.Pop is called in both outcomes.
        /// ShowKeyboardClosed is raised afterward with CancelPressed true unless the dialog
        /// returned OK.
        /// </summary>
        public void ActivateSoftKeyboard()
        {
            // E' necessario abilitare la tastiera?
            if (showKeyboard)
            {
            
                if (this.numeric)
                {
                    frmTastNum numTast = (frmTastNum)Shared.fs.PushForm(typeof(frmTastNum));
                    numTast.NumInput = Conversions.ToDecimal(this.Text);
                    
                    if (numTast.ShowDialog() == DialogResult.OK)
                    {
                        // The result is turned back into text with the current culture's
                        // formatting.
                        this.Text = numTast.NumInput.ToString();
                        Shared.fs.Pop();
                        if (ShowKeyboardClosed != null)
                            ShowKeyboardClosed(this, false);
                    }
                    else
                    {
                        Shared.fs.Pop();
                        if (ShowKeyboardClosed != null)
                            ShowKeyboardClosed(this, true);
                    }
                }
                else
                {
                    frmTastEx clavier = (frmTastEx)Shared.fs.PushForm(typeof(frmTastEx));
                    // The length limit is passed on to the keyboard form.
                    clavier.MaxLenght = MaxLength;
                    clavier.TestoInput = Text;
                    if (clavier.ShowDialog() == DialogResult.OK)
                    {
                        this.Text = clavier.TestoInput;
                        Shared.fs.Pop();

                        if (ShowKeyboardClosed != null)
                            ShowKeyboardClosed(this, false);
                    }
                    else
                    {
                        Shared.fs.Pop();
                        if (ShowKeyboardClosed != null)
                            ShowKeyboardClosed(this, true);
                    }
                }
            }
        }

        protected override void OnClick(EventArgs e)
        {
            this.inDrag = false;
            base.OnClick(e);

            // The keyboard dialog is modal, so focus and the selection reset below happen only
            // after it closes.
            ActivateSoftKeyboard();

            if (!this.Focused)
                this.Focus();

            // Collapses any selection while keeping the caret index.
            this.selectionLength = 0;
            InvalidateClientArea();
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            #region "Gestione eventi della tastiera"
            // Gestione di tutti gli eventi della tastiera
            try
            {
                // Non posso scrivere nell'InputBox se è ReadOnly o se è abilitata la tastiera virtuale
                if (readOnly || showKeyboard)
                    return;

                // In modalità non multilinea Enter e LineFeed vengono ignorati
                if (!multiLine)
                    if (e.KeyChar == '\r' || e.KeyChar == '\n') return;

                // Backspace e tabulazione vengono ignorati

                if (e.KeyChar != 8 && e.KeyChar != '\t')
                {
                    #region "Gestione delle stringhe numeriche"

                    // The string being edited: the whole text in single-line mode, or one line in
                    // multiline mode.
                    string stringFinal = Text;
                    string[] textLines = null;

                    #region "Gestione del cursore"
                    caretVisible = true;
                    #endregion

                    int countFinalString = 0;

                    if (multiLine)
                    {
                        // Lines are split on '\r' and stripped of a leading '\n', so "ab\r\ncd"
                        // gives "ab" and "cd". selectionLine is first clamped to the last line.
                        textLines = Text.Split('\r');
                        countFinalString = textLines.GetUpperBound(0) + 1;
                        if (selectionLine >= countFinalString)
                            selectionLine = countFinalString - 1;
                        for (int i = 0; i < countFinalString; i++)
                            textLines[i] = textLines[i].TrimStart('\n');

                        stringFinal = textLines[selectionLine];
                    }

                    // A full line rejects the key. In multiline mode the limit applies to each
                    // line separately.
                    if (maxLength != 0)
                    {
                        if (stringFinal.Length == maxLength)
                            return;
                    }

                    string newChar = e.KeyChar.ToString();

                    // Enter is inserted as "\r\n"; it only gets here in multiline mode, because
                    // single-line mode returns earlier.
                    if (e.KeyChar == '\r')
                        newChar = newChar + '\n';

                    // Accepts only digits, the decimal separator and '-'. A second separator
                    // anywhere in the text is rejected, and '-' is accepted only at index 0. Once
                    // the text holds a '-', nothing can be typed at index 0 and no second '-' is
                    // allowed. For example, with "-12" and the caret at 0, every key is rejected.
                    if (numeric)
                    {
                        // E' un numero?       
                        if (!char.IsNumber(newChar, 0) && newChar != DecimalSeperator && newChar != "-")
                        {
                            return;
                        }

                        // Sto digitando la virgola e ce ne è gia una
                        if (newChar == DecimalSeperator && Text.IndexOf(DecimalSeperator) != -1)
                        {
                            return;
                        }

                        // Gestione del segno
                        if (newChar == "-" && selectionStart != 0)
                        {
                            return;
                        }

                        if (Text.IndexOf("-") != -1)
                        {
                            if (selectionStart == 0)
                            {
                                return;
                            }

                            if (newChar == "-")
                            {
                                return;
                            }
                        }
                    }

                    // Chooses between prepending at the start, appending at or past the end, and
                    // replacing the selection. For example, "hello" with selectionStart 1,
                    // selectionLength 3 and key "X" becomes "h" + "X" + "o" = "hXo", with
                    // selectionStart 2.
                    if (selectionStart == 0 && selectionLength == 0)
                    {
                        stringFinal = newChar + stringFinal;
                        selectionStart += newChar.Length;
                    }
                    else if (selectionStart >= stringFinal.Length && selectionLength == 0)
                    {
                        stringFinal = stringFinal + newChar;
                        selectionStart = stringFinal.Length;
                    }
                    else
                    {
                        try
                        {
                            // A selection spanning the whole line, or an empty line, is replaced
                            // by the new character alone.
                            if (selectionLength == stringFinal.Length || stringFinal.Length == 0)
                                stringFinal = newChar;
                            else
                            {
                                if (selectionStart > stringFinal.Length)
                                {
                                    selectionStart = stringFinal.Length;
                                    selectionLength = 0;
                                }

                                string original = stringFinal;
                                stringFinal = original.Substring(0, selectionStart) + newChar;
                                if (selectionStart + selectionLength < original.Length)
                                    stringFinal += original.Substring(selectionStart + selectionLength);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        selectionStart += newChar.Length;
                    }
                    // The selection collapses after every insertion.
                    selectionLength = 0;

                    if (multiLine)
                    {
                        textLines[selectionLine] = stringFinal;

                        // The new "\r\n" sits inside the edited line, so rejoining creates the
                        // extra line, and the caret moves to the start of that line.
                        if (newChar == "\r\n")
                        {
                            selectionLength = 0;
                            selectionStart = 0;
                            selectionLine++;
                        }

                        // Lines are rejoined with "\r\n". A lone '\r' in the old text therefore
                        // comes back as "\r\n", as in "a\rb" becoming "a\r\nb".
                        StringBuilder finalBuilder = new StringBuilder();
                        for (int i = 0; i < countFinalString; i++)
                        {
                            finalBuilder.Append(textLines[i]);
                            if (i < countFinalString - 1)
                                finalBuilder.Append("\r\n");
                        }
                        Text = finalBuilder.ToString();
                    }
                    else
                        Text = stringFinal;
                    #endregion
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion

        }

        /// <summary>
        /// Measured once, at the first paint, from a sample string. It is reused as the caret
        /// height and as the step between lines.
        /// </summary>
        int charHeight;
        protected override void OnPaint(PaintEventArgs e)
        {
            #region "Gestione degli eventi di paint"
            // Re-entry guard; the flag is set just below and cleared in finally.
            if (blockOnPaint)
                return;

            try
            {
                blockOnPaint = true;

                base.OnPaint(e);

                Graphics g = e.Graphics;

                if (charHeight == 0)
                    charHeight = (int)g.MeasureString("Mj", Font).Height;

                #region "disegno dei bordi"
                int borderWidth = 1;
                Size borderSize = new Size(borderWidth, borderWidth);

                // Disabled boxes use the disabled colour. A read-only box whose BackColor is still
                // the default window colour gets the Control colour.
                SolidBrush brush = new SolidBrush(BackColor);
                if (!Enabled)
                    brush.Color = DisabledBackColor;
                else if (readOnly && BackColor == ActiveBackColor)
                    brush.Color = ReadOnlyBackColor;

                g.FillRectangle(brush, 0, 0, Width, Height);
                brush.Dispose();

                Pen pen = new Pen(BorderColor);
                Size lastBorderSize = new Size(0, 0);
                g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                pen.Dispose();
                #endregion

                int PAD = 1;
                rectangleClientArea = Rectangle.Empty;

                Size aggiunta = Size.Empty;

                aggiunta = new Size(1, 1);
                aggiunta.Width *= borderWidth;
                aggiunta.Height *= borderWidth;

                aggiunta.Width += borderSize.Width;
                aggiunta.Height += borderSize.Height;

                // The inset on each side is 1 × border + border + PAD = 3 pixels. For example, a
                // 100×20 control yields a client area of (3, 3, 94, 14).
                rectangleClientArea = new Rectangle(aggiunta.Width + PAD, aggiunta.Height + PAD, ClientRectangle.Width - (aggiunta.Width + PAD) * 2, ClientRectangle.Height - (aggiunta.Height + PAD) * 2);

                string stringEditBoxText = Text;
                // The masked string keeps the text's length, so the character indexes stay valid.
                if (passwordChar != char.MinValue)
                    stringEditBoxText = new string(passwordChar, stringEditBoxText.Length);

                if (stringEditBoxText != null && Font != null)
                {
                    Point start = new Point(aggiunta.Width + 2, aggiunta.Height + 2);
                    if (computeCaretPosition)
                    {
                        #region  Mouse selection calculate
                        // Walks index down from the last character, measuring the width of each
                        // prefix until it is no wider than the left drag edge; that index becomes
                        // selectionStart. indexFinal keeps the last index whose prefix still
                        // reached the right edge, or follows index for a plain click. For example,
                        // with "abcd" at 10 px per character and a click at x = 25, the widths 30
                        // and then 20 stop the walk at index 1, so selectionStart is 1 with length
                        // 0.
                        computeCaretPosition = false;
                        int index = stringEditBoxText.Length - 1;
                        int indexFinal = index;
                        int lenght = (int)g.MeasureString(stringEditBoxText, Font).Width;
                        int minX = (dragStartPoint.X <= dragEndPoint.X ? dragStartPoint.X : dragEndPoint.X);
                        int maxX = (dragStartPoint.X >= dragEndPoint.X ? dragStartPoint.X : dragEndPoint.X);
                        // A drag span covering the whole client area, as set by SelectAll, selects
                        // everything without measuring.
                        if (minX <= rectangleClientArea.X && maxX >= rectangleClientArea.Width)
                        {
                            selectionStart = 0;
                            selectionLength = stringEditBoxText.Length;
                        }
                        else
                        {
                            while (lenght > minX && index >= 0)
                            {
                                index--;

                                lenght = (int)g.MeasureString(SafeSubstring(stringEditBoxText, 0, index + 1), Font).Width;
                                if (minX == maxX || lenght >= maxX)
                                    indexFinal = index;
                            }

                            selectionStart = index;
                            selectionLength = indexFinal - selectionStart;
                        }

                        // Clamping keeps both values inside the text before they are used for
                        // drawing.
                        if (selectionStart < 0)
                            selectionStart = 0;
                        if (selectionLength < 0)
                            selectionLength = 0;
                        else if (selectionLength > stringEditBoxText.Length)
                            selectionLength = stringEditBoxText.Length;
                        #endregion
                    }
                    

                    #region "disegno del testo"

                    // The text is drawn in up to three runs (before, inside and after the
                    // selection), each starting where the previous one ended.
                    if (selectionLength == 0)
                        DrawTextboxText(g, start, stringEditBoxText, false);
                    else if (selectionLength >= stringEditBoxText.Length)
                        DrawTextboxText(g, start, stringEditBoxText, true);
                    else
                    {
                        string temp = "";

                        Point actualStartPoint = start;

                        if (selectionStart > 0)
                        {
                            temp = SafeSubstring(stringEditBoxText, 0, selectionStart);
                            actualStartPoint = DrawTextboxText(g, actualStartPoint, temp, false);
                        }

                        temp = SafeSubstring(stringEditBoxText, selectionStart, selectionLength);
                        actualStartPoint = DrawTextboxText(g, actualStartPoint, temp, true);

                        if (selectionStart + selectionLength < stringEditBoxText.Length)
                        {
                            temp = SafeSubstring(stringEditBoxText, selectionStart + selectionLength, stringEditBoxText.Length - (selectionStart + selectionLength));
                            actualStartPoint = DrawTextboxText(g, actualStartPoint, temp, false);
                        }
                    }

                    // The caret is drawn only while focused, in the visible blink phase, and with
                    // no soft keyboard in use.
                    if (Focused && caretVisible && !showKeyboard)
                    {
                        int caretXPos = aggiunta.Width + 1;
                        int caretYPos = 2;
                        int caretHeight = charHeight;

                        if (multiLine && selectionLine > 0)
                        {
                            // Each line above the current one moves the caret down by one
                            // character height.
                            for (int i = 0; i < selectionLine; i++)
                                caretYPos += caretHeight;
                        }

                        if (selectionStart > 0)
                        {
                            string temp = "";

                            string caretLineText = stringEditBoxText;
                            if (multiLine)
                            {
                                // In multiline mode the caret's X is measured on the current line
                                // only, masked the same way as the text.
                                string[] caretLines = Text.Split('\r');
                                if (selectionLine < caretLines.Length)
                                    caretLineText = caretLines[selectionLine].TrimStart('\n');
                                if (passwordChar != char.MinValue)
                                    caretLineText = new string(passwordChar, caretLineText.Length);
                            }

                            if (selectionStart > caretLineText.Length)
                                temp = caretLineText;
                            else
                                temp = SafeSubstring(caretLineText, 0, selectionStart + selectionLength > caretLineText.Length ? caretLineText.Length : selectionStart + selectionLength);

                            SizeF stringSize = g.MeasureString(temp, this.Font);

                            // The caret X is the width of the text up to selectionStart +
                            // selectionLength, clamped to the line, plus 3 pixels.
                            caretXPos = (int)stringSize.Width + 3;
                        }

                        // The caret is 2 pixels wide; its rectangle is stored so the timer can
                        // repaint just this area.
                        rectCaret = new Rectangle(caretXPos, aggiunta.Height + caretYPos, 2, caretHeight);

                        SolidBrush brushCaret = new SolidBrush(ActiveForeColor);
                        g.FillRectangle(brushCaret, rectCaret);
                        brushCaret.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs even when painting throws, so later invalidations are not blocked forever.
                blockOnPaint = false;
            }
            #endregion
        }

        /// <summary>
        /// Returns "" when start is past the end, and shortens the length to fit. For example,
        /// ("abc", 1, 5) gives "bc".
        /// </summary>
        string SafeSubstring(string data, int start, int lenght)
        {
            int len = data.Length;
            if (start > len)
                return "";

            if (start + lenght > len)
                lenght = len - start;

            return data.Substring(start, lenght);
        }

        // Ritorna l'x y dove è stato disegnato
        Point DrawTextboxText(Graphics graphics, Point startPoint, string text, bool selected)
        {
            #region "Gestione della stampa del testo con selezione"
            // Each '\n'-separated piece is drawn on its own row. After a piece that is not the
            // last, Y moves down by its height and X returns to 4, the text's left margin. After
            // the last piece X advances by its width, and the point is returned so the next run
            // continues on the same row.
            string[] lines = text.Split('\n');

            using (SolidBrush brush = new SolidBrush(ForeColor))
            using (SolidBrush backBrush = new SolidBrush(BackColor))
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string s = lines[i];

                    SizeF size = graphics.MeasureString(s, Font);
                    Rectangle rectStringOriginal = new Rectangle(startPoint.X, startPoint.Y, (int)(size.Width + 1), (int)(size.Height + 1));

                    // Selected text is highlighted only while focused; when unfocused it is drawn
                    // like normal text.
                    if (selected && Focused)
                    {
                        if (!base.Enabled)
                        {
                            brush.Color = DisabledSelectedTextForeColor;
                            backBrush.Color = DisabledSelectedTextBackColor;
                        }
                        else
                        {
                            brush.Color = ActiveSelectedTextForeColor;
                            backBrush.Color = ActiveSelectedTextBackColor;
                        }
                        graphics.FillRectangle(backBrush, rectStringOriginal);
                    }
                    else
                    {
                        if (!base.Enabled)
                            brush.Color = DisabledForeColor;
                        else if (readOnly && ForeColor == ActiveForeColor)
                            brush.Color = ActiveForeColor;
                        else
                            brush.Color = ForeColor;
                    }

                    graphics.DrawString(s, Font, brush, rectStringOriginal);
                    if (i == lines.Length - 1)
                        startPoint.X += (int)size.Width;
                    else
                    {
                        startPoint.Y += (int)size.Height;
                        startPoint.X = 4;
                    }
                }
            }
            #endregion

            return startPoint;
        }
    }
}
