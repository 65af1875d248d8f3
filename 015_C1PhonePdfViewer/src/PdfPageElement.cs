/*
 * Draws one PDF page onto a canvas by interpreting its content stream: RunLoop pushes each parsed
 * token onto an operand stack until an operator arrives, and ExecuteCommand pops that operator's
 * operands to update the graphics and text state or to add Path, TextBlock, Image and TextBox
 * elements. The graphics state and the text state are saved and restored as a pair, both by q/Q
 * and around each form, pattern or widget appearance. AddInset runs those appearances through a
 * nested RunLoop after pointing the page's PdfObject at the inset, so resource lookups resolve
 * against it. TextBlockIndex shows the call order: LoadHeader sets the clip and the
 * user-space-to-canvas transform, ContinueLoadingCommands runs the operators, and LoadAnnotations
 * adds link hit areas and widget appearances. Each indexed TextBlock is mapped to its starting
 * position in a running character count used for search.
 */
namespace C1.Phone.PdfViewer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using GestureEventArgs = C1.Phone.C1TappedEventArgs;

    /// <summary>
    /// Canvas holding every element drawn for one page; GraphicsState.Canvas points back at it, so
    /// paths, text and images from nested insets land here too.
    /// </summary>
    internal class PdfPageElement : Canvas
    {
        /// <summary>
        /// Shared by all instances; used as the reset colour after CS/cs and as the fill that lets
        /// invisible link rectangles receive taps.
        /// </summary>
        internal static SolidColorBrush _brBlack = new SolidColorBrush(Colors.Black);

        // Ligatures that cause a string to be shown character by character.
        private static readonly string[] _ligatures = new string[] { "ff", "fi", "fj", "fl", "fr", "ft", "fy", "tf", "ti", "tj", "tl", "tr", "tt", "ty", "Fi", "Ff", "tu" }; 
        /// <summary>
        /// Source of the content stream, parser, fonts and coordinate offsets; its PdfObject is
        /// temporarily replaced while AddInset runs a form or pattern.
        /// </summary>
        internal PdfPage _page;
        /// <summary>
        /// Most recently shown block; the next ShowString(string) adds its measured width to the
        /// text offset before creating a new block, and it is dropped whenever the text matrix is
        /// set or a text object ends.
        /// </summary>
        private TextBlock _textBlock;
        /// <summary>
        /// Text box of the form field currently being drawn; created by the first Tj in a text
        /// field's appearance and appended to by later ones.
        /// </summary>
        private TextBox _textBox;

        // List of objects currently on stack.
        private Stack<object> _stack = new Stack<object>();

        // The graphics state.
        private GraphicsState _gState;
        /// <summary>
        /// Pushed and popped in step with _gsStack, so Q restores text parameters (font, spacing,
        /// matrices) together with the graphics state.
        /// </summary>
        private Stack<TextState> _tsStack = new Stack<TextState>();
        private Stack<GraphicsState> _gsStack = new Stack<GraphicsState>();
        /// <summary>
        /// Pattern names queued by SCN/scn in the Pattern colour space; the next fill operator pops
        /// one and draws that pattern instead of setting a brush.
        /// </summary>
        private Stack<string> _patterns = new Stack<string>();

        // Form and pattern objects whose content is currently being drawn.
        private HashSet<PdfObject> _insetsInProgress = new HashSet<PdfObject>();
        /// <summary>
        /// Current text parameters; replaced by a popped copy on Q and at the end of every inset.
        /// </summary>
        private TextState _tState = new TextState();

        /// <summary>
        /// Maps each indexed TextBlock to the position of its first character in the page's running
        /// text count; exposed through TextBlockIndex for search.
        /// </summary>
        private Dictionary<TextBlock, int> _textBlockIndex = new Dictionary<TextBlock, int>();
        /// <summary>
        /// Running character count; each indexed block advances it by its text length and ET adds
        /// one, so separate text objects never share a position.
        /// </summary>
        private int _textIndex;
        /// <summary>
        /// Text of the last indexed block in the current text object, compared with the next block
        /// to detect a repeated string.
        /// </summary>
        private string _preText;
        /// <summary>
        /// True between BT and ET; repeated-string detection only applies inside a text object.
        /// </summary>
        private bool _isStartText;
        /// <summary>
        /// Set by TD and cleared by ET; part of the repeated-string test.
        /// </summary>
        private bool _hasTD;
        /// <summary>
        /// Font resolved from the token two places before Tf or TL; saved on q and restored on Q
        /// through fontObjects.
        /// </summary>
        private PdfObject fontObject;
        private Stack<PdfObject> fontObjects = new Stack<PdfObject>();
        /// <summary>
        /// Value of fontObject when the last show operator ran, compared with the current font in
        /// the repeated-string test.
        /// </summary>
        private PdfObject _prePdfObject;
        /// <summary>
        /// Operand token (preToken) seen by the last show operator, compared byte by byte with the
        /// next one.
        /// </summary>
        private object _preToken;
        /// <summary>
        /// While ExecuteCommand runs, preToken is the token just before the operator and
        /// prePreToken the one before that; for "/F1 12 Tf" they are 12 and "/F1".
        /// </summary>
        private object prePreToken;
        private object preToken;
        /// <summary>
        /// True while ShowString splits text into single characters, so the nested calls take the
        /// plain path instead of splitting again.
        /// </summary>
        private bool isOperatingWordSpace;

        /// <summary>
        /// Creates a new <see cref="PdfPageElement"/> instance.
        /// </summary>
        /// <param name="page">
        /// The <see cref="PdfPage"/> that this <see cref="PdfPageElement"/> should represent.
        /// </param>
        internal PdfPageElement(PdfPage page)
        {
            // Pointing the graphics state at this canvas makes FillStrokePath, ShowString and
            // images add their elements here.
            _gState = new GraphicsState() { Canvas = this };
            _page = page;
            Rect pageRect = page.PageRectangle;
            // The page rectangle is in PDF units; multiplying by DPI gives the canvas size, e.g. a
            // width of 612 becomes 612 × DPI.
            Width = pageRect.Width * PlatformIndependent.DPI;
            Height = pageRect.Height * PlatformIndependent.DPI;
        }

        /// <summary>
        /// Gets the page index.
        /// </summary>
        public int Index
        {
            get
            {
                // -1 signals a canvas with no page behind it.
                if (_page == null)
                {
                    return -1;
                }

                return _page.PageIndex;
            }
        }

        /// <summary>
        /// Sets the clip and a render transform that maps PDF user space (origin bottom-left, y up)
        /// onto the canvas. A 90 or 270 rotation swaps width and height for the clip; other values
        /// leave Clip unchanged.
        /// </summary>
        internal void LoadHeader()
        {
            switch ((int)_page.Rotate)
            {
                case 0:
                case 180:
                    Clip = new RectangleGeometry() { Rect = new Rect(0, 0, this.Width, this.Height) };
                    break;
                case 90:
                case 270:
                    Clip = new RectangleGeometry() { Rect = new Rect(0, 0, this.Height, this.Width) };
                    break;
            }

            // Children apply in order: scale, then translate, then optional rotation and offset.
            // Tracing a page of height h = Height / DPI: point (0, h) scales to (0, −Height) and
            // translates to (0, 0), while (0, 0) ends at (0, Height), so the page's top lands at
            // the canvas top.
            TransformGroup group = new TransformGroup();
            RenderTransform = group;

            ScaleTransform scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = PlatformIndependent.DPI;
            scaleTransform.ScaleY = -PlatformIndependent.DPI;
            group.Children.Add(scaleTransform);

            TranslateTransform newTransform = new TranslateTransform();
            
            newTransform.Y = this.Height;
            group.Children.Add(newTransform);

            // Rotation is about the origin. For 90 a point (x, y) goes to (−y, x), placing the
            // page in x from −Height to 0, and the X offset of Height moves it back to 0..Height.
            if(_page.Rotate != 0)
            {
                RotateTransform transform = new RotateTransform();
                transform.Angle = _page.Rotate;
                group.Children.Add(transform);

                TranslateTransform rotationOffset = new TranslateTransform();

                switch ((int) _page.Rotate)
                {
                    case 90:
                        rotationOffset.X = this.Height;
                        break;
                    case 180:
                        rotationOffset.X = this.Width;
                        rotationOffset.Y = this.Height;
                        break;
                    case 270:
                        rotationOffset.X = this.Width - this.Height;
                        rotationOffset.Y = this.Height;
                        break;
                }

                group.Children.Add(rotationOffset);
            }
        }

        public bool IsEmpty
        {
            // True before the content stream has been read or when it has no bytes;
            // ContinueLoadingCommands uses this to fetch the content only when needed.
            get { return this._binReader == null || this._binReader.BaseStream == null || this._binReader.BaseStream.Length == 0; }
        }

        /// <summary>
        /// Returns false when the time slice runs out and true once the stream is exhausted; the
        /// reader stays in _binReader, so the next call resumes at the same byte. TimeSpan.Zero
        /// disables the time limit.
        /// </summary>
        public bool ContinueLoadingCommands(TimeSpan timeOut)
        {
            if(IsEmpty)
                this._binReader = _page.GetContent();

            return RunLoop(_binReader, timeOut);
        }

        public void LoadAnnotations()
        {
            // The /Annots array may hold indirect objects or inline dictionaries; both reach
            // ProcessAnnotation as dictionaries.
            List<object> annots = PdfObject.Dereference(_page.PdfObject.GetValue("/Annots")) as List<object>;
            if (annots != null)
            {
                foreach (var a in annots)
                {
                    PdfObject annot = a as PdfObject;
                    if (annot != null)
                    {
                        ProcessAnnotation(annot.Dictionary);
                    }

                    Dictionary<string, object> dictAnnot = a as Dictionary<string, object>;
                    if (dictAnnot != null)
                    {
                        ProcessAnnotation(dictAnnot);
                    }
                }
            }
        }

        private BinaryReader _binReader;

        /// <summary>
        /// Operators named in PdfParser.Operators are executed; every other token is pushed as an
        /// operand. When onExectuingCommand returns false the operator is skipped and its operands
        /// stay on the stack unless the filter popped them, as AppendTextBoxText does.
        /// </summary>
        private bool RunLoop(BinaryReader reader, TimeSpan timeOut, Func<string, bool> onExectuingCommand = null)
        {
            DateTime start = DateTime.Now;
            while (true)
            {
                object token = _page.Parser.GetObject(reader);
                if (token == null)
                {
                    break;
                }

                if (token is string && PdfParser.Operators.ContainsKey(token.ToString()))
                {
                    if (onExectuingCommand == null || onExectuingCommand(token as string))
                        ExecuteCommand(token.ToString(), reader);
                }
                else
                {
                    _stack.Push(token);
                }

                // Updated after ExecuteCommand, so during execution these still hold the operands
                // that preceded the operator.
                this.prePreToken = this.preToken;
                this.preToken = token;

                // Checked after every token, so a slice can end mid-operator-sequence; operands
                // already pushed remain on _stack for the next call.
                if (timeOut != TimeSpan.Zero && ((DateTime.Now - start) > timeOut))
                    return false;
            }

            // These fields are shared with nested RunLoop calls from AddInset, so finishing an
            // inset's stream also clears them for the enclosing stream.
            this.preToken = null;
            this.prePreToken = null;

            return true;
        }

        internal Dictionary<TextBlock, int> TextBlockIndex
        {
            get
            {
                // Each access drives loading to the end (header, all remaining operators with no
                // time limit, annotations) before the map is returned.
                this.LoadHeader();
                this.ContinueLoadingCommands(TimeSpan.Zero);
                this.LoadAnnotations();
                return _textBlockIndex;
            }
        }

        // The rendering is loaded in an async way, this is for checking whether rendering complete.
        public bool IsFullyLoaded { get; set; }

        /// <summary>
        /// Links become tap targets; text widgets and the listed shape subtypes are drawn from
        /// their normal appearance stream; any other subtype is ignored.
        /// </summary>
        private void ProcessAnnotation(Dictionary<string, object> annot)
        {
            object subtype = null;
            annot.TryGetValue("/Subtype", out subtype);
            switch (subtype as string)
            {
                case "/Link":
                    AddLinks(annot);
                    break;
                case "/Widget":
                case "/Square":
                case "/Circle":
                case "/Line":
                case "/Polygon":
                case "/PolyLine":
                    AddWidget(annot);
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Adds an invisible rectangle over the link's /Rect that forwards taps to the parser;
        /// links without /Dest or /A, or with fewer than four coordinates, are skipped.
        /// </summary>
        private void AddLinks(Dictionary<string, object> annot)
        {
            object value;
            annot.TryGetValue("/Rect", out value);

            List<object> rect = value as List<object>;

            if (rect == null || rect.Count < 4)
            {
                return;
            }

            if (!annot.ContainsKey("/Dest") && !annot.ContainsKey("/A"))
            {
                return;
            }

            double x1 = Util.ParseDouble(rect[0]);
            double y1 = Util.ParseDouble(rect[1]);
            double x2 = Util.ParseDouble(rect[2]);
            double y2 = Util.ParseDouble(rect[3]);

            Rectangle r = new Rectangle();

            // Coordinates stay in PDF user space because the canvas transform flips y; e.g. /Rect
            // [72 700 200 720] gives Left 72, Top 700, Width 128, Height 20, covering y 700..720
            // on the page.
            r.SetValue(Canvas.LeftProperty, x1);
            r.SetValue(Canvas.TopProperty, Math.Min(y1, y2));
            r.Width = Math.Abs(x2 - x1);
            r.Height = Math.Abs(y2 - y1);

            // Opacity 0 hides the rectangle while the non-null fill keeps it hit-testable.
            r.Fill = _brBlack;
            r.Opacity = 0;
            r.Cursor = Cursors.Hand;
            // The annotation dictionary rides in Tag so r_Tap can hand it to the parser.
            r.Tag = annot;

            r.Gestures().Tapped += r_Tap;

            this.Children.Add(r);
        }

        void r_Tap(object sender, GestureEventArgs e)
        {
            var item = sender as Rectangle;
            var dicAnnot = item.Tag as Dictionary<string, object>;

            // The parser resolves /Dest or /A against the full page list and navigates.
            _page.Parser.OnNavigateLink(dicAnnot, _page.Parser.Pages);
        }

        /// <summary>
        /// Draws a widget or shape annotation by running its /AP /N appearance stream translated to
        /// the lower-left corner of /Rect.
        /// </summary>
        private void AddWidget(Dictionary<string, object> annot)
        {
            #region FormField

            // A text field is registered once in the parser's form-field map with a null value;
            // AppendTextBoxText later replaces null with the TextBox it creates. A dictionary
            // already present returns here, so the field is not drawn twice.
            if (GetFieldType(annot) == "/Tx")
            {
                string name = _tState.GetString(annot["/T"] as byte[]);

                if (!_page.Parser._dicFormFieldText.ContainsKey(annot))
                {
                    _page.Parser._dicFormFieldText[annot] = null;
                }
                else
                {
                    // already added.
                    return;
                }
            }

            #endregion

            // Obtain bounding rectangle.
            object obj;
            annot.TryGetValue("/Rect", out obj);
            List<object> rect = obj as List<object>;
            if (rect == null || rect.Count < 4)
            {
                return;
            }
            // Obtain left and top (X,Y) coordinates.
            double left = Util.ParseDouble(rect[0]);
            double top = Util.ParseDouble(rect[1]);
            Util.ParseDouble(rect[2]);
            Util.ParseDouble(rect[3]);

            // Obtain XObject for appearance.
            annot.TryGetValue("/AP", out obj);
            Dictionary<string, object> ap = obj as Dictionary<string, object>;
            if (ap == null)
            {
                return;
            }
            // Only display "Normal" appearance (not "Down" or "Rollover").
            ap.TryGetValue("/N", out obj);
            PdfObject pdfObject = obj as PdfObject;
            if (pdfObject == null)
            {
                return;
            }
            // Saved and restored around the inset so the translation to the annotation's corner
            // does not leak into later drawing.
            SaveGraphicsState();

            // The translation is combined ahead of the current matrix, in the same order cm uses.
            _gState.Matrix = Util.AppendMatrix(new Matrix(1, 0, 0, 1, left, top), _gState.Matrix);

            // Display XObject inset.
            AddInset(pdfObject, annot);
            RestoreGraphicsState();
        }

        /// <summary>
        /// Operands are popped in reverse of their order in the stream because the last one pushed
        /// is on top. Operators that are ignored here (ri, i, sh, marked content, compatibility and
        /// Type 3 operators) leave their operands on _stack.
        /// </summary>
        private void ExecuteCommand(string command, BinaryReader br)
        {
            switch (command)
            {
                case "w":
                    _gState.StrokeThickness = PopDouble();
                    break;
                case "J":
                    SetPenCap(PopInt());
                    break;
                case "j":
                    SetPenJoin(PopInt());
                    break;
                case "M":
                    SetMiterLimit(PopDouble());
                    break;
                case "gs":
                    SetGraphicsState();
                    break;
                case "d":
                    _gState.StrokeDashOffset = PopDouble();
                    _gState.StrokeDashArray = new DoubleCollection();
                    // The dash phase is the last operand, so it is popped before the array; "[3 2]
                    // 0 d" gives offset 0 and dashes {3, 2}.
                    foreach (object o in (List<object>)_stack.Pop())
                    {
                        _gState.StrokeDashArray.Add(Util.ParseDouble(o));
                    }
                    break;
                case "ri":  // Color rendering intent
                    break;
                case "i":
                    break;
                case "q":
                    // The current font is pushed only when one has been selected; Q pops one
                    // whenever any are stored.
                    if (fontObject != null)
                        fontObjects.Push(fontObject);

                    SaveGraphicsState();
                    break;
                case "Q":

                    if (fontObjects.Count > 0)
                        fontObject = fontObjects.Pop();

                    RestoreGraphicsState();
                    break;
                case "cm":
                    ConcatenateTransform();
                    break;
                //Path construction
                case "m":
                    // A NaN separator is inserted before the new start point whenever the path
                    // already has points, marking the subpath boundary for GetFirstPoint and
                    // BuildXamlPath.
                    AddSubPath();
                    AddPoints(1);
                    break;
                case "l":
                    AddPoints(1);
                    break;
                case "c":
                    {
                        Point p3 = PopPoint();
                        Point p2 = PopPoint();
                        Point p1 = PopPoint();

                        AddBezier(p1, p2, p3);
                        break;
                    }
                // v uses the current point as the first control point.
                case "v":
                    {
                        Point p3 = PopPoint();
                        Point p2 = PopPoint();
                        Point p1 = _gState.Path[_gState.Path.Count - 1];

                        AddBezier(p1, p2, p3);
                        break;
                    }
                // y takes x1 y1 x3 y3; the first popped pair is the end point, and the end point
                // also serves as the second control point.
                case "y":
                    {
                        Point p3 = PopPoint();
                        Point p2 = PopPoint();

                        AddBezier(p2, p3, p3);
                        break;
                    }
                case "h":
                    ClosePath();
                    break;
                case "re":
                    AddRectangle();
                    break;
                //Path painting
                case "S":
                    FillStrokePath(false, true, FillRule.EvenOdd);
                    break;
                case "s":
                    ClosePath();
                    FillStrokePath(false, true, FillRule.EvenOdd);
                    break;
                case "f":
                case "F":
                    FillStrokePath(true, false, FillRule.Nonzero);
                    break;
                case "f*":
                    FillStrokePath(true, false, FillRule.EvenOdd);
                    break;
                case "B":
                    FillStrokePath(true, true, FillRule.Nonzero);
                    break;
                case "B*":
                    FillStrokePath(true, true, FillRule.EvenOdd);
                    break;
                case "b":
                    ClosePath();
                    FillStrokePath(true, true, FillRule.Nonzero);
                    break;
                case "b*":
                    ClosePath();
                    FillStrokePath(true, true, FillRule.EvenOdd);
                    break;
                case "n":
                    // W and W* build the clip from the current path as soon as they run, so the
                    // usual "W n" sequence only discards the points here.
                    _gState.Path.Clear();
                    break;
                //Clipping path
                case "W":
                    _gState.SetClippingPath(FillRule.Nonzero);
                    break;
                case "W*":
                    _gState.SetClippingPath(FillRule.EvenOdd);
                    break;
                //Text
                case "BT":  // Marks the beginning of a text block. This operator shall be used to initialize both the text matrix and the text line matrix to the identity matrix.
                    // Also drops the previous text block and resets the line offset through
                    // SetTextMatrix.
                    SetTextMatrix(new Matrix());
                    this._isStartText = true;
                    break;
                case "ET":  // Marks the end of a text block.
                    // Adding one keeps the search positions of consecutive text objects apart; the
                    // repeated-string state is reset because it only compares blocks within one
                    // text object.
                    this._textIndex++;
                    this._textBlock = null;
                    this._isStartText = false;
                    this._hasTD = false;
                    this._preText = null;
                    this._prePdfObject = null;
                    this._preToken = null;
                    break;
                case "Tc":  // Set character spacing, character spacing is used by the Tj, TJ, and ' operators. 
                    SetCharSpacing();
                    break;
                case "Tw":  // Set word spacing, word spacing is used by the Tj, TJ, and ' operators.
                    SetWordSpacing();
                    break;
                case "Tz":  // Set the horizontal scaling
                    SetHorizontalTextScaling();
                    break;
                case "TL":  // Set the text leading, which is measured in unscaled text space units.
                    if (prePreToken != null)
                    {
                        // Resolves the token two places back as a font name, the same lookup Tf
                        // uses.
                        this.fontObject = this._page.GetFont(prePreToken.ToString());
                    }
                    SetTextLeading();
                    break;
                case "Tf":  // This operator selects a font resource and specify a text font size.
                    if (prePreToken != null)
                    {
                        this.fontObject = this._page.GetFont(prePreToken.ToString());
                    }

                    SetTextFontAndSize();
                    break;
                case "Tr":  // Set the text rendering mode, which determines whether showing text causes glyphs to be stroked, filled, used as a clipping boundary, or some combination of these actions.
                    SetTextRenderingMode();
                    break;
                case "Ts":  // Set the text rise. This operator specifies a distance to move the baseline up or down from its default location.
                    SetTextRise();
                    break;
                case "Td":  // Move to the start of the next line, offset from the start of the current line by (tx, ty).
                    MoveTextPosition(false);
                    break;
                case "TD":
                    MoveTextPosition(true);
                    // Recorded for the repeated-string test in ShowString(string).
                    this._hasTD = true;
                    break;
                case "Tm":
                    SetTextMatrix();
                    break;
                case "T*":
                    MoveTextPositionToNextLine();
                    break;
                case "Tj":
                    ShowString();
                    // Remembered so the next show operator can tell whether it repeats this one
                    // with the same font and operand bytes.
                    this._prePdfObject = this.fontObject;
                    this._preToken = preToken;
                    break;
                case "TJ":
                    ShowString();
                    this._prePdfObject = this.fontObject;
                    this._preToken = preToken;
                    break;
                case "'":
                    MoveTextPositionToNextLine();
                    ShowString();
                    this._prePdfObject = this.fontObject;
                    this._preToken = preToken;
                    break;
                case "\"":
                    {
                        // Operands are aw ac string: the string is popped first, then character
                        // spacing, then word spacing, and the string is pushed back so ShowString
                        // finds it on top.
                        object stringToken = _stack.Pop();
                        _tState.Tc = PopDouble();
                        _tState.Tw = PopDouble();
                        _stack.Push(stringToken);
                        MoveTextPositionToNextLine();
                        ShowString();
                        this._prePdfObject = this.fontObject;
                        this._preToken = preToken;
                        break;
                    }
                //Colors
                case "CS":  // Set the current stroking color space.
                    _gState.StrokeColorSpace = PopColorSpace();

                    // Set the stroking color to black, because each color space specifies its own initial value for the color.
                    _gState.Stroke = _brBlack;
                    break;
                case "cs":  // Set the current non-stroking color space. This operator also sets the non-stroking color to black.
                    _gState.FillColorSpace = PopColorSpace();
                    _gState.Fill = _brBlack;
                    break;
                case "SC":
                case "SCN":
                    // The alpha of the current brush, which /CA may have set, carries over to the
                    // new colour.
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, _gState.StrokeColorSpace);
                    break;
                case "sc":
                case "scn":
                    _gState.Fill = PopColor(_gState.Fill.Color.A, _gState.FillColorSpace);
                    break;
                case "G":
                    _gState.StrokeColorSpace = ColorSpace.Gray;
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, ColorSpace.Gray);
                    break;
                case "g":
                    _gState.FillColorSpace = ColorSpace.Gray;
                    _gState.Fill = PopColor(_gState.Fill.Color.A, ColorSpace.Gray);
                    break;
                case "RG":
                    _gState.StrokeColorSpace = ColorSpace.RGB;
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, ColorSpace.RGB);
                    break;
                case "rg":
                    _gState.FillColorSpace = ColorSpace.RGB;
                    _gState.Fill = PopColor(_gState.Fill.Color.A, ColorSpace.RGB);
                    break;
                case "K":
                    _gState.StrokeColorSpace = ColorSpace.CMYK;
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, ColorSpace.CMYK);
                    break;
                case "k":
                    _gState.FillColorSpace = ColorSpace.CMYK;
                    _gState.Fill = PopColor(_gState.Fill.Color.A, ColorSpace.CMYK);
                    break;
                //Shadings
                case "sh":
                    break;
                //Inline images
                case "BI":
                    {
                        // ReadInlineImage consumes the image dictionary and data directly from the
                        // reader, so the parser resumes after them.
                        PdfObject xObject = _page.ReadInlineImage(br);

                        if (xObject != null)
                        {
                            AddImage(xObject);
                        }

                        break;
                    }
                //External objects
                case "Do":
                    InvokeXObject();
                    break;
                //Marked content
                case "MP":
                case "DP":
                case "BMC":
                case "BDC":
                case "EMC":
                //Compatibility
                case "BX":
                case "EX":
                //Type 3 fonts
                case "d0":
                case "d1":
                default:
                    break;
            }
        }

        /// <summary>
        /// PDF cap styles 0, 1 and 2 map to Flat, Round and Triangle; any other value keeps the
        /// current cap.
        /// </summary>
        private void SetPenCap(int value)
        {
            PenLineCap cap = _gState.StrokeLineCap;
            switch (value)
            {
                case 0:
                    cap = PenLineCap.Flat;
                    break;
                case 1:
                    cap = PenLineCap.Round;
                    break;
                case 2:
                    cap = PenLineCap.Triangle;
                    break;
            }
            _gState.StrokeLineCap = cap;
        }

        /// <summary>
        /// PDF join styles 0, 1 and 2 map to Miter, Round and Bevel; any other value keeps the
        /// current join.
        /// </summary>
        private void SetPenJoin(int value)
        {
            PenLineJoin join = _gState.StrokeLineJoin;
            switch (value)
            {
                case 0:
                    join = PenLineJoin.Miter;
                    break;
                case 1:
                    join = PenLineJoin.Round;
                    break;
                case 2:
                    join = PenLineJoin.Bevel;
                    break;
            }
            _gState.StrokeLineJoin = join;
        }

        private void SetMiterLimit(double value)
        {
            _gState.StrokeMiterLimit = value;
        }

        /// <summary>
        /// Pops the ExtGState name and applies the matching resource's entries. The other resource
        /// names are also passed to the two-argument overload, which only acts on parameter keys
        /// such as /CA or /LW.
        /// </summary>
        private void SetGraphicsState()
        {
            if (_stack.Count > 0)
            {
                string name = _stack.Pop() as string;
                Dictionary<string, object> gs = _page.PdfObject.GetResource("/ExtGState");
                if (gs != null)
                {
                    // If the applied state contains /BM /Normal, the fill brush is rebuilt from
                    // this colour afterwards, undoing any /ca alpha from the same state; e.g.
                    // opaque red with {/ca 0.5 /BM /Normal} stays opaque red.
                    Color oriColor = _gState.Fill.Color;
                    var changeFillColor = false;
                    foreach (string key in gs.Keys)
                    {
                        if (key.Equals(name))
                        {
                            var resources = gs[name] as Dictionary<string, object>;
                            if (resources == null)
                            {
                                PdfObject pdfObject = gs[name] as PdfObject;
                                resources = pdfObject.Dictionary;
                            }

                            if (resources != null)
                            {
                                foreach (KeyValuePair<string, object> kvp in resources)
                                {
                                    SetGraphicsState(kvp.Key, kvp.Value);
                                    if (kvp.Key == "/BM" && kvp.Value.ToString() == "/Normal")
                                    {
                                        changeFillColor = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            SetGraphicsState(key, gs[key]);
                        }
                    }
                    if (changeFillColor)
                    {
                        _gState.Fill = new SolidColorBrush(oriColor);
                    }
                }
            }
        }

        /// <summary>
        /// Values are parsed with the invariant culture; a non-numeric value leaves every case
        /// without effect.
        /// </summary>
        private void SetGraphicsState(string key, object value)
        {
            double parsedValue;
            bool isNumeric = double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out parsedValue);

            switch (key)
            {
                case "/SA":
                    break;
                case "/CA":
                    if (isNumeric)
                    {
                        Color color = _gState.Stroke.Color;
                        // Alpha is the 0..1 value scaled and truncated: 0.5 gives 127. A new brush
                        // is created instead of modifying the existing one.
                        byte alpha = (byte)(parsedValue * 255);
                        _gState.Stroke = new SolidColorBrush(Color.FromArgb(alpha, color.R, color.G, color.B));
                    }
                    break;
                case "/ca":
                    if (isNumeric && _gState.Fill != null)
                    {
                        Color color = _gState.Fill.Color;
                        byte alpha = (byte)(parsedValue * 255);
                        _gState.Fill = new SolidColorBrush(Color.FromArgb(alpha, color.R, color.G, color.B));
                    }
                    break;
                case "/LW":
                    if (isNumeric)
                    {
                        _gState.StrokeThickness = parsedValue;
                    }
                    break;
                case "/LC":
                    if (isNumeric)
                    {
                        SetPenCap((int)parsedValue);
                    }
                    break;
                case "/LJ":
                    if (isNumeric)
                    {
                        SetPenJoin((int)parsedValue);
                    }
                    break;
                case "/ML":
                    if (isNumeric)
                    {
                        SetMiterLimit(parsedValue);
                    }
                    break;
            }
        }

        /// <summary>
        /// Both states are cloned, so later changes do not alter the saved copies.
        /// </summary>
        private void SaveGraphicsState()
        {
            _gsStack.Push(_gState.Clone());
            _tsStack.Push(_tState.Clone());
        }

        private void RestoreGraphicsState()
        {
            // An empty stack leaves the current state as is, so an extra Q changes nothing.
            if (_gsStack.Count > 0)
            {
                _gState = _gsStack.Pop();
            }
            if (_tsStack.Count > 0)
            {
                _tState = _tsStack.Pop();
            }
        }

        private void ConcatenateTransform()
        {
            // Pops a b c d e f and combines them ahead of the current matrix, so cm transforms
            // happen before the ones already in effect.
            Matrix m = PopMatrix();
            m = Util.AppendMatrix(m, _gState.Matrix);
            _gState.Matrix = m;
        }

        /// <summary>
        /// Closes the current subpath by appending its start point, unless the last point already
        /// equals it, then adds a separator so the next points begin a new subpath.
        /// </summary>
        private void ClosePath()
        {
            List<Point> path = _gState.Path;
            if (path.Count > 0)
            {
                Point first = GetFirstPoint();
                if (first != path[path.Count - 1])
                {
                    AddPoints(first);
                }
                AddSubPath();
            }
        }

        /// <summary>
        /// The start of the last subpath is the point after the last NaN separator; for [A, B, NaN,
        /// C, D] it returns C. The loop stops before the final entry, so a trailing separator is
        /// never followed.
        /// </summary>
        private Point GetFirstPoint()
        {
            List<Point> path = _gState.Path;
            Point first = path[0];
            for (int i = 1; i < path.Count - 1; i++)
            {
                if (double.IsNaN(path[i].X))
                {
                    first = path[i + 1];
                }
            }
            return first;
        }

        private void AddSubPath()
        {
            if (_gState.Path.Count > 0)
            {
                _gState.Path.Add(new Point(double.NaN, double.NaN));
            }
        }

        private void AddPoints(params Point[] points)
        {
            foreach (Point p in points)
            {
                _gState.Path.Add(p);
            }
        }

        /// <summary>
        /// Each popped point is inserted at the same index, so points popped last-first end up in
        /// stream order; with cnt 2, the second pair is inserted and then the first goes in front
        /// of it.
        /// </summary>
        private void AddPoints(int cnt)
        {
            int insertPosition = _gState.Path.Count;
            for (int i = 0; i < cnt; i++)
            {
                Point p = PopPoint();
                _gState.Path.Insert(insertPosition, p);
            }
        }

        /// <summary>
        /// Flattens a cubic Bezier into 10 line segments starting from the last path point, which
        /// is not added again. At t = 5 (f = 0.5) the weights are 0.125, 0.375, 0.375 and 0.125.
        /// With no current point nothing is added.
        /// </summary>
        private void AddBezier(Point p1, Point p2, Point p3)
        {
            if (_gState.Path.Count > 0)
            {
                const int step = 10;
                Point p0 = _gState.Path[_gState.Path.Count - 1];
                for (int t = 1; t <= step; t++)
                {
                    double f = (double)t / (double)step;
                    double inv = 1 - f;
                    double x = inv * inv * inv * p0.X + 3 * f * inv * inv * p1.X + 3 * f * f * inv * p2.X + f * f * f * p3.X;
                    double y = inv * inv * inv * p0.Y + 3 * f * inv * inv * p1.Y + 3 * f * f * inv * p2.Y + f * f * f * p3.Y;
                    _gState.Path.Add(new Point(x, y));
                }
            }
        }

        private void AddRectangle()
        {
            // Operands are x y width height, popped in reverse; the names top/left stand for x and
            // y.
            double height = PopDouble();
            double width = PopDouble();
            double top = PopDouble();
            double left = PopDouble();
            // Builds four corners as their own subpath; "10 20 100 50 re" gives (10,20), (110,20),
            // (110,70), (10,70), and ClosePath adds (10,20) plus a separator.
            AddSubPath();
            _gState.Path.Add(new Point(left, top));
            _gState.Path.Add(new Point(left + width, top));
            _gState.Path.Add(new Point(left + width, top + height));
            _gState.Path.Add(new Point(left, top + height));
            ClosePath();
        }

        /// <summary>
        /// Turns the accumulated points into a XAML Path with the current transform, clears the
        /// points, and sets fill and stroke from the graphics state; an empty path draws nothing.
        /// </summary>
        private void FillStrokePath(bool fill, bool stroke, FillRule rule)
        {
            if (_gState.Path.Count == 0)
            {
                return;
            }
            System.Windows.Shapes.Path path = _gState.BuildXamlPath(rule);
            _gState.Path.Clear();
            _gState.ApplyTransforms(path);

            if (fill)
            {
                // A pending pattern is drawn as its own inset through FillPattern, and this path
                // is left without a fill.
                if (_patterns.Count > 0)
                {
                    FillPattern(_patterns.Pop());
                }
                else
                {
                    path.Fill = _gState.Fill;
                }

            }

            if (stroke)
            {
                path.Stroke = _gState.Stroke;
                foreach (var o in _gState.StrokeDashArray)
                {
                    double isvalue = (double)o;
                    path.StrokeDashArray.Add(isvalue);
                }
                path.StrokeDashOffset = _gState.StrokeDashOffset;
                Matrix matrix = (path.RenderTransform as MatrixTransform).Matrix;
                // scale is the length of the matrix's first row, the horizontal scale factor; M11
                // = 0.5 with M12 = 0 gives a minimum thickness of 2, which the transform renders
                // as 1 unit.
                double scale = Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12);
                path.StrokeThickness = Math.Max(1 / scale, _gState.StrokeThickness);
                path.StrokeStartLineCap = path.StrokeEndLineCap = _gState.StrokeLineCap;
                path.StrokeLineJoin = _gState.StrokeLineJoin;
                path.StrokeMiterLimit = _gState.StrokeMiterLimit;
            }

            _gState.Canvas.Children.Add(path);
        }

        private void SetCharSpacing()
        {
            _tState.Tc = PopDouble();
        }

        private void SetWordSpacing()
        {
            _tState.Tw = PopDouble();
        }

        private void SetHorizontalTextScaling()
        {
            // Stored as given, e.g. 100 for unscaled text.
            _tState.Th = PopDouble();
        }

        private void SetTextLeading()
        {
            _tState.Tl = PopDouble();
        }

        private void SetTextFontAndSize()
        {
            _tState.Tfs = PopDouble();
            string font = _stack.Pop().ToString();
            _tState.FontObject = _page.GetFont(font);
        }

        private void SetTextRenderingMode()
        {
            _tState.Tr = (int)PopDouble();
        }

        private void SetTextRise()
        {
            _tState.Trise = PopDouble();
        }

        /// <summary>
        /// Pops ty then tx; TD also sets leading to −ty, so "0 -14 TD" sets Tl to 14. The offset is
        /// applied to the line matrix, not the text matrix, and the result becomes both.
        /// </summary>
        private void MoveTextPosition(bool setLeading)
        {
            double ty = PopDouble();
            double tx = PopDouble();
            if (setLeading)
            {
                _tState.Tl = -ty;
            }

            Matrix m = new Matrix();
            m.OffsetX = tx;
            m.OffsetY = ty;
            m = Util.AppendMatrix(m, _tState.Tlm);
            SetTextMatrix(m);
        }

        private void MoveTextPositionToNextLine()
        {
            // T* is handled as "0 −Tl Td": with Tl = 14 the line moves by (0, −14).
            _stack.Push(0);
            _stack.Push(-_tState.Tl);
            MoveTextPosition(false);
        }

        private void SetTextMatrix()
        {
            SetTextMatrix(PopMatrix());
        }

        /// <summary>
        /// Resets the horizontal offset and drops the previous block, so the next string starts at
        /// the new origin instead of after the old text.
        /// </summary>
        private void SetTextMatrix(Matrix m)
        {
            _tState.Tlm = _tState.Tm = m;
            _textBlock = null;
            _tState.Offset = 0.0;
        }

        /// <summary>
        /// Joins a TJ array into one string when every numeric adjustment is within step, and
        /// returns false on the first larger one so the caller falls back to ShowExactly.
        /// </summary>
        private bool ShowFast(List<object> list)
        {
            const double eps = 0.1;
            // The tolerance shrinks as word spacing grows: Tw = 0 gives step 100, ignoring kerns
            // up to 100, while Tw = 2 gives 0.05.
            double step = eps / Math.Max(0.001, Math.Abs(_tState.Tw));
            double val;
            StringBuilder builder = new StringBuilder("(");
            foreach (object o in list)
            {
                byte[] encodedString = o as byte[];
                if (encodedString != null)
                {

                    builder.Append(_tState.GetString(encodedString));
                }
                else if (o is string)
                {
                    string s = o as string;
                    if (s.StartsWith("("))
                    {
                        builder.Append(PdfParser.UnquoteString(s));
                    }
                    else if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out val) && Math.Abs(val) > step)
                    {
                        return false;
                    }
                }
            }
            // The assembled text is wrapped in parentheses and unquoted as one literal before
            // being shown as a single string.
            builder.Append(")");
            ShowString(PdfParser.UnquoteString(builder.ToString()));
            return true;
        }

        /// <summary>
        /// Shows each string element separately and turns each number into a shift of the text
        /// offset.
        /// </summary>
        private void ShowExactly(List<object> list)
        {
            double val;
            foreach (object o in list)
            {
                byte[] encodedString = o as byte[];
                if (encodedString != null)
                {
                    string decoded = _tState.GetString(encodedString);
                    // Spaces become U+00A0; ShowString(string) treats both characters as word
                    // spaces.
                    ShowString(decoded.Replace(' ', '\u00A0'));

                }
                else if (o is string)
                {
                    string s = o as string;
                    if (s.StartsWith("("))
                    {
                        string s1 = PdfParser.UnquoteString(s);
                        ShowString(s1.Replace(' ', '\u00A0'));
                    }
                    else if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                    {
                        // Adjustments are thousandths of a text-space unit and positive values
                        // move left: −250 adds 0.25 to the offset.
                        _tState.Offset -= val / 1000.0;
                    }
                }
            }
        }

        private void ShowString()
        {

            object o = _stack.Pop();
            if (o is string)
            {
                // A stray closing token is dropped instead of being shown.
                if (o.ToString().Equals(")") || o.ToString().Equals("]"))
                    return;
            }
           
            byte[] encodedString = o as byte[];
            if (encodedString != null)
            {
                ShowString(_tState.GetString(encodedString).Replace(' ', '\u00A0'));
                return;
            }
            List<object> list = o as List<object>;
            if (list != null)
            {
                // In fast mode the array is first tried as a single string; exact mode is used
                // otherwise or when ShowFast refuses.
                if (!_page.Parser.FastMode || !ShowFast(list))
                {
                    ShowExactly(list);
                }
            }
        }

        /// <summary>
        /// Shows one string as TextBlocks at the current text offset, then logs it for search.
        /// Strings containing a listed ligature (when the block has a font source) and strings
        /// shown with character spacing of 0.01 or less are split into single characters through
        /// recursive calls.
        /// </summary>
        private void ShowString(string text)
        {
            // The previous block was placed at the old offset, so its measured width (height for
            // vertical text), divided by 1000, advances the offset first.
            if (this._textBlock != null)
            {
                if (this._tState.IsVerticalEncoding())
                {
                    this._tState.Offset += this._textBlock.ActualHeight / 1000.0;
                }
                else
                {
                    try
                    {
                        this._tState.Offset += this._textBlock.ActualWidth / 1000.0;
                    }
                    catch (Exception e)
                    {
                        // If measuring fails, the font source is cleared so the block is measured
                        // with the default font, and the error goes to the parser's error
                        // callback.
                        _textBlock.SetFontSource(null);
                        _tState.Offset += this._textBlock.ActualWidth / 1000.0;

                        if (_page != null && _page.Parser != null && _page.Parser.ParsingErrorAction != null)
                            _page.Parser.ParsingErrorAction.Invoke(this, new ParsingErrorEventArgs(e));
                    }
                }

                this._textBlock = null;
            }

            int wordSpaceCount = 0;

            // charSpacing
            if (_tState.Tc > 0.01)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] != ' ' && text[i] != '\u00A0')
                        break;
                    wordSpaceCount++;
                }

                if (wordSpaceCount > 0)
                {
                    _tState.Offset += _tState.Tw * wordSpaceCount;
                }
            }

            // A new block is created from the current text state, positioned at the current
            // offset.
            this._textBlock = _tState.GetTextBlock();

            if (text.Length > 1 && _textBlock.FontSource != null)
            {
                foreach (string ligature in _ligatures)
                {
                    // Each character is shown on its own, so each gets its own block and the
                    // offset advances by each measured width.
                    if (text.IndexOf(ligature) > -1)
                    {
                        for (int index = 0; index < text.Length; index++)
                        {
                            ShowString(text[index].ToString());
                        }
                        return;
                    }
                }
            }

            if (this._tState.IsVerticalEncoding())
            {
                // Vertical text puts one character per line with line height 1 so the characters
                // stack downwards.
                StringBuilder lineText = new StringBuilder();
                foreach(char c in text)
                {
                    if (lineText.Length > 0)
                    {
                        lineText.Append('\n');
                    }
                    lineText.Append(c);
                }
                this._textBlock.Text = lineText.ToString();
                this._textBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                this._textBlock.LineHeight = 1;
            }
            else
            {
                if (_tState.Tc > 0.01)
                {
                    // Each character is followed by a run of small spaces whose count scales with
                    // Tc relative to the block width; a width of 0.5 and Tc = 1 give 201 spaces at
                    // a hundredth of the font size. A zero width makes tcPercent infinite, and one
                    // space is used.
                    double x = this._textBlock.ActualWidth / 1000.0;
                    this._textBlock.Inlines.Clear();

                    double tcPercent = 100.0 * this._tState.Tc / x;
                    int tcOffsetCount = 1 + (double.IsInfinity(tcPercent) ? 0 : (int)tcPercent);
                    string offsetSpace = new string(' ', tcOffsetCount);
                    double tcFontSize = this._textBlock.FontSize / 100;

                    foreach (char textChar in text)
                    {
                        this._textBlock.Inlines.Add(new Run() { Text = textChar.ToString() });
                        this._textBlock.Inlines.Add(new Run() { Text = offsetSpace, FontSize = tcFontSize });
                    }
                }
                else if (isOperatingWordSpace)
                {
                    this._textBlock.Text = text;
                }
                else
                {
                    // Each character is shown through a nested call that takes the branch above,
                    // and the offset then grows by Tw after a space or by Tc after any other
                    // character; the outer call returns without adding a block of its own.
                    isOperatingWordSpace = true;
                    string newText = text.Replace("\u00A0", " ");

                    for (int index = 0; index < newText.Length; index++)
                    {
                        ShowString(newText[index].ToString());
                        if (newText[index] == ' ')
                            _tState.Offset += _tState.Tw;
                        else
                            _tState.Offset += _tState.Tc;
                    }

                    isOperatingWordSpace = false;
                    return;
                }
            }

            // Text Rendering Mode 
            if (_tState.Tr == 3)
            {
                // Invisible
                _textBlock.Foreground = null;
            }
            else if (_tState.Tr == 9 && _gState.Stroke != null && _gState.Fill != null && _gState.Stroke.Color != _gState.Fill.Color)
            {
                // Solo stroke.
                _textBlock.Foreground = this._gState.Stroke;
            }
            else if (_gState.Fill != null)
            {
                _textBlock.Foreground = this._gState.Fill;
            }

            // The transform is applied before the parser is notified and the block is added, so
            // listeners and the canvas see the final position.
            this._gState.ApplyTransforms(this._textBlock);
            this._page.Parser.OnTextBlockAdded(this._textBlock);
            this._gState.Canvas.Children.Add(this._textBlock);

            Matrix matrix = ((MatrixTransform)this._textBlock.RenderTransform).Matrix;

            // Log TextBlock index, for search.
            if (this._isStartText && this._preText != null && this._preText == this._textBlock.Text && this._hasTD
                && this._prePdfObject == this.fontObject && this._preToken != null
                && this._preToken is byte[] && this.preToken is byte[] && this._page.IsEqualBytes(this._preToken as byte[], this.preToken as byte[]))
            {
                //case: repeated duplicate
                //don't log this._textBlock
            }
            else
            {
                // Only blocks that are not repeats get an index. With _textIndex at 10, "abc" maps
                // to 10 and the next block starts at 13; a repeated string is still drawn but
                // takes no positions.
                this._textBlockIndex[this._textBlock] = this._textIndex;
                this._textIndex += text.Length;

                if (text.Length > 1)
                {
                    // If the text ends with a word space, add one word space width after it.
                    if (text.EndsWith(" ") || text.EndsWith("\u00A0"))
                    {
                        // The trailing space's own width is covered by the measured block, and
                        // this adds the extra word spacing PDF applies to it.
                        this._tState.Offset += this._tState.Tw;
                    }
                }
                
                // Only indexed text becomes the comparison text, so a run of repeats is compared
                // against the first one.
                this._preText = this._textBlock.Text;
            }
        }

        /// <summary>
        /// Device colour spaces are recognised by name. Any other name is looked up in the
        /// /ColorSpace resources, where an array's first element names the family; names that
        /// cannot be resolved give Unsupported, for which PopColor pops nothing.
        /// </summary>
        private ColorSpace PopColorSpace()
        {
            string cs = (string)_stack.Pop();
            switch (cs)
            {
                case "/Pattern":
                    return ColorSpace.Pattern;
                case "/DeviceGray":
                    return ColorSpace.Gray;
                case "/DeviceRGB":
                    return ColorSpace.RGB;
                case "/DeviceCMYK":
                    return ColorSpace.CMYK;
            }

            // Color space is a resource.           
            Dictionary<string, object> colorSpaces = _page.PdfObject.GetResource("/ColorSpace");
            if (colorSpaces == null)
            {
                return ColorSpace.Unsupported;
            }
            object obj;
            if (!colorSpaces.TryGetValue(cs, out obj))
            {
                return ColorSpace.Unsupported;
            }
            var deObj = PdfObject.Dereference(obj) as List<object>;
            string colorProfile = null;
            if (deObj != null)
            {

                colorProfile = (string)deObj[0];
            }
            else if (obj is string)
            {
                colorProfile = obj as string;
            }

            if (colorProfile == null) return ColorSpace.Unsupported;

            switch (colorProfile)
            {
                case "/CalGray":
                    return ColorSpace.Gray;
                case "/CalRGB":
                case "/DeviceRGB":
                case "/Lab":
                    return ColorSpace.RGB;
                // An ICC profile's /N component count decides the space: 1 Gray, 3 RGB, 4 CMYK;
                // any other count falls through to Unsupported.
                case "/ICCBased":
                    if (deObj != null && deObj.Count > 1)
                    {
                        PdfObject profile = (PdfObject)deObj[1];
                        switch (profile.GetString("/N"))
                        {
                            case "1":
                                return ColorSpace.Gray;
                            case "3":
                                return ColorSpace.RGB;
                            case "4":
                                return ColorSpace.CMYK;
                        }
                    }
                    break;
                case "/Separation":
                    // Separation becomes CMYK when the current PdfObject has a /DeviceCMYK entry,
                    // and stays Separation otherwise.
                    PdfObject altCS = _page.PdfObject.GetPdfObject("/DeviceCMYK");
                    if (altCS != null)
                    {
                        return ColorSpace.CMYK;
                    }
                    return ColorSpace.Separation;
            }
            return ColorSpace.Unsupported;
        }

        /// <summary>
        /// Builds a brush from operands in 0..1, scaled by 255 and truncated, keeping the alpha
        /// given by the caller. If too few numeric operands are available, the channels stay 0 and
        /// the brush is black.
        /// </summary>
        private SolidColorBrush PopColor(byte alpha, ColorSpace colorSpace)
        {
            Color color = new Color { A = alpha };
            double g, r, b, k, c, m, y;
            switch (colorSpace)
            {
                case ColorSpace.Gray:
                    if (TryPopDouble(out g))
                    {
                        color.R = color.G = color.B = (byte)(g * 255);
                    }
                    break;
                case ColorSpace.RGB:
                    if (TryPopDouble(out b) && TryPopDouble(out g) && TryPopDouble(out r))
                    {
                        color.R = (byte)(r * 255);
                        color.G = (byte)(g * 255);
                        color.B = (byte)(b * 255);
                    }
                    break;
                case ColorSpace.CMYK:
                    if (TryPopDouble(out k) && TryPopDouble(out y) && TryPopDouble(out m) && TryPopDouble(out c))
                    {
                        // Each channel is (1 − ink)(1 − k) × 255; c 0, m 1, y 1, k 0 gives pure
                        // red (255, 0, 0).
                        color.R = (byte)((c * (k - 1) + 1 - k) * 255);
                        color.G = (byte)((m * (k - 1) + 1 - k) * 255);
                        color.B = (byte)((y * (k - 1) + 1 - k) * 255);
                    }
                    break;
                case ColorSpace.Separation:

                    // The only initial color value for a Separation color space
                    // is 1.0, which shall produce the color whose components are
                    // all 0.0 in the alternate color space.
                    if (TryPopDouble(out c))
                    {
                        // Tint 1 gives black and tint 0 white.
                        color.R = color.G = color.B = (byte)((1 - c) * 255);
                    }

                    break;
                case ColorSpace.Pattern:
                    // The pattern name is queued for the next fill, and the returned brush is
                    // black.
                    if (_stack.Count > 0)
                        _patterns.Push(_stack.Pop().ToString());
                    break;
            }

            return new SolidColorBrush(color);
        }

        /// <summary>
        /// Draws the named pattern's content stream as an inset; a missing name or an entry that is
        /// not a PdfObject draws nothing.
        /// </summary>
        private void FillPattern(string key)
        {
            Dictionary<string, object> _pattern = _page.PdfObject.GetResource("/Pattern");
            object value;
            if (_pattern != null && _pattern.TryGetValue(key, out value) && value is PdfObject)
            {
                PdfObject xObject = value as PdfObject;
                AddInset(xObject);
            }
        }

        /// <summary>
        /// Runs a form, pattern or appearance stream inside the current drawing: saves state,
        /// applies the object's /Matrix and /BBox clip, swaps the page's PdfObject for the object
        /// during a nested RunLoop, then restores everything in reverse order.
        /// </summary>
        private void AddInset(PdfObject xObject, Dictionary<string, object> annot = null)
        {
            // An object that is already being drawn cannot be drawn again inside itself.
            if (!_insetsInProgress.Add(xObject))
            {
                return;
            }

            SaveGraphicsState();

            // If Pattern, Reset transform header.
            {
                object obj = xObject.GetValue("/TilingType");
                double d;
                if (obj != null && Util.TryParseDouble(obj, out d))
                {
                    int tilingType = (int)d;
                    // Only tiling type 3 resets the matrix.
                    if (tilingType == 3)
                        _gState.Matrix = Matrix.Identity;
                }
            }


            // If there is a Matrix specified, concatenate it.
            List<object> m = xObject.GetValue("/Matrix") as List<object>;
            if (m != null)
            {
                // The object's /Matrix is combined ahead of the current matrix, in the same order
                // cm uses.
                _gState.Matrix = Util.AppendMatrix(new Matrix(Util.ParseDouble(m[0]), Util.ParseDouble(m[1]), Util.ParseDouble(m[2]), Util.ParseDouble(m[3]), Util.ParseDouble(m[4]), Util.ParseDouble(m[5])), _gState.Matrix);
            }

            // Set bounding box to clip with. If not present, does not clip further.
            List<object> bbox = xObject.GetValue("/BBox") as List<object>;
            if (bbox != null)
            {
                double bbLeft = Util.ParseDouble(bbox[0]);
                double bbTop = Util.ParseDouble(bbox[1]);
                double bbRight = Util.ParseDouble(bbox[2]);
                double bbBottom = Util.ParseDouble(bbox[3]);
                // The bounding box becomes a closed rectangle clip, and the points are cleared so
                // they are not drawn by a later fill.
                _gState.Path.Add(new Point(bbLeft, bbTop));
                _gState.Path.Add(new Point(bbLeft, bbBottom));
                _gState.Path.Add(new Point(bbRight, bbBottom));
                _gState.Path.Add(new Point(bbRight, bbTop));
                _gState.Path.Add(new Point(bbLeft, bbTop));
                _gState.Path.Add(new Point(bbLeft, bbTop));
                _gState.SetClippingPath(FillRule.Nonzero);
                _gState.Path.Clear();
            }

            // Keep current page data, and swap with xObject
            PdfObject oldPdfObject = _page.PdfObject;
            // The object's previous parent link is kept so nested or repeated use of the same
            // object gets it back afterwards.
            PdfObject oldParentForXObject = xObject.PageParentForXObject;
            _page.PdfObject = xObject;
            xObject.PageParentForXObject = oldPdfObject;
            
            var pageBytes = PdfPage.GetContentData(xObject);
            using (MemoryStream pageStream = new MemoryStream(pageBytes))
            {
                using (BinaryReader br = new BinaryReader(pageStream, Encoding.Default))
                {
                    // Parse and excute commands.
                    string fieldType = null;
                    // For a text field with a /T name, Tj and TJ in the appearance are diverted
                    // into the field's TextBox; other field types run every operator.
                    if (annot != null && (fieldType = GetFieldType(annot))!=null && annot.ContainsKey("/T"))
                    {
                        string fieldName = (_tState.GetString(annot["/T"] as byte[]));
                        RunLoop(br, TimeSpan.Zero, tok => fieldType == null || fieldType != "/Tx" || ShowFormTextBox(tok, annot, fieldName));
                    }
                    else
                    {
                        RunLoop(br, TimeSpan.Zero);
                    }
                }
            }

            // Reset to old page data.
            _page.PdfObject = oldPdfObject;
            // Restored before the state pop so lookups after the inset resolve against the
            // enclosing object again.
            xObject.PageParentForXObject = oldParentForXObject;

            RestoreGraphicsState();

            // Removed only after drawing finishes, so the same object can be drawn again later but
            // not inside itself.
            _insetsInProgress.Remove(xObject);
        }

        private string GetFieldType(Dictionary<string, object> annot)
        {
            object value = null;

            // Null when the annotation has no /FT entry.
            if (annot.TryGetValue("/FT", out value))
            return value.ToString();

            return null;
        }

        /// <summary>
        /// Returns false for Tj and TJ so RunLoop skips them after AppendTextBoxText has consumed
        /// their operand; every other operator runs.
        /// </summary>
        private bool ShowFormTextBox(string tok, Dictionary<string, object> annot, string fieldName)
        {

            switch (tok)
            {
                case "Tj":
                    AppendTextBoxText(annot, fieldName);
                    return false;
                case "TJ":
                    AppendTextBoxText(annot, fieldName);
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Requires that AddWidget registered the annotation in the parser's form-field map. Only
        /// byte-string operands add text; any other operand, such as a TJ array, is popped and
        /// dropped.
        /// </summary>
        private void AppendTextBoxText(Dictionary<string, object> annot, string fieldName)
        {
            var tag = _stack.Pop() as byte[];
            if (tag != null)
            {
                // The first string for a field creates, positions and registers the TextBox; later
                // strings only append to it.
                if (_page.Parser._dicFormFieldText[annot] == null)
                {
                    _textBox = _tState.GetTextBox();
                    _textBox.Tag = annot;
                    _page.Parser._dicFormFieldText[annot] = _textBox;
                    _textBox.Foreground = _gState.Fill;
                    _gState.ApplyTransforms(_textBox);
                    _gState.Canvas.Children.Add(_textBox);

                    List<object> rect = annot["/Rect"] as List<object>;
                    // Obtain left and top (X,Y) coordinates.
                    double left = Util.ParseDouble(rect[0]);
                    double top = Util.ParseDouble(rect[1]);
                    double right = Util.ParseDouble(rect[2]);
                    double bottom = Util.ParseDouble(rect[3]);

                    // Hack: Modify the X direction stretch to share the same matrix with TextBlock.
                    if (this.RenderTransform is TransformGroup)
                    {
                        var group = this.RenderTransform as TransformGroup;
                        var scaleTransform = group.Children.Where(child => child is ScaleTransform).FirstOrDefault();
                        if (scaleTransform != null)
                        {
                            ScaleTransform st = scaleTransform as ScaleTransform;
                            var matrix = (_textBox.RenderTransform as MatrixTransform).Matrix;
                            (_textBox.RenderTransform as MatrixTransform).Matrix = new Matrix
                                 {
                                    M11 = matrix.M11 / st.ScaleX,
                                    M12 = matrix.M12,
                                    M21 = matrix.M21,
                                    M22 = -matrix.M22 / st.ScaleY,
                                    OffsetX = matrix.OffsetX,
                                    OffsetY = matrix.OffsetY
                                };
                        }
                    }
                    
                    // Fix width & Hight;
                    _textBox.Width = Math.Abs(right - left) / (_textBox.RenderTransform as MatrixTransform).Matrix.M11;
                    // The box size comes from /Rect divided by the adjusted scale; a rect 200 wide
                    // with M11 = 2 gives Width 100.
                    _textBox.Height = Math.Abs(bottom - top) / Math.Abs((_textBox.RenderTransform as MatrixTransform).Matrix.M22);
                }

                _textBox.Text += _tState.GetString(tag);
            }
        }

        /// <summary>
        /// Resolves the name popped for Do in the /XObject resources; images are drawn directly,
        /// forms run as insets, and any other subtype is ignored. Without /XObject resources the
        /// name is not popped.
        /// </summary>
        private void InvokeXObject()
        {
            Dictionary<string, object> xObjects = _page.PdfObject.GetResource("/XObject");
            if (xObjects == null)
            {
                return;
            }
            if (_stack.Count < 1)
            {
                return;
            }

            PdfObject xObject = null;

            string key = _stack.Pop() as string;
            object xObj = null;
            if (xObjects.TryGetValue(key, out xObj))
                xObject = xObj as PdfObject;

            if (xObject == null)
            {
                return;
            }

            // Add image, or call "Do" ifr form.
            if (object.Equals(xObject.GetValue("/Subtype"), "/Image"))
            {
                AddImage(xObject);
                return;
            }
            if (object.Equals(xObject.GetValue("/Subtype"), "/Form"))
            {
                AddInset(xObject);
            }
        }

        private void AddImage(PdfObject xObject)
        {
            // /IM is the abbreviated form of /ImageMask; either equal to "true" gives a
            // fill-coloured rectangle instead of an image.
            FrameworkElement frame = this.InitialImageElement(object.Equals(xObject.GetValue("/ImageMask") ?? xObject.GetValue("/IM"), "true"));

            // The decoded source is cached on the object, so repeated Do calls reuse it. A failed
            // decode shows the placeholder and is not cached, so decoding is tried again next
            // time.
            ImageSource src = xObject.ImageSource;

            if (src == null)
            {
                src = PdfImageDecoder.GetImage(_page.PdfObject.GetResource("/ColorSpace"), xObject);
                if (src == null)
                {
                    src = PdfImageDecoder.ImageNotAvailable;
                }
                else
                {
                    xObject.ImageSource = src;
                }
            }


            // A mask rectangle shows the current fill through the decoded image used as opacity
            // mask.
            if (frame is Rectangle)
            {
                (frame as Rectangle).OpacityMask = new ImageBrush() { ImageSource = src };
            }
            else
            {
                (frame as Image).Source = src;
            }

            // Apply SMask if available.
            PdfObject maskObject = xObject.GetPdfObject("/SMask");
            // A soft mask replaces the opacity mask of the element, including the one set just
            // above for a mask rectangle.
            if (maskObject != null)
            {
                ImageSource maskImageSource = GetBitmapImageMask(maskObject);
                if (maskImageSource != null)
                {
                    frame.OpacityMask = new ImageBrush() { ImageSource = maskImageSource };
                }
            }
        }

        /// <summary>
        /// Creates and applies transforms.
        /// </summary>
        /// <param name="isImageMask">
        /// Indicates whether the specified image is an image mask, in which
        /// case a <see cref="Rectangle"/> will be returned insetad of an image.
        /// </param>
        /// <returns>A <see langword="new"/> <see cref="FrameworkElement"/>.</returns>
        private FrameworkElement InitialImageElement(bool isImageMask)
        {
            FrameworkElement fe;

            if (isImageMask)
            {
                // An image mask paints the current fill colour, so the rectangle takes its colour
                // from the graphics state at the time of Do.
                Rectangle rect = new Rectangle();
                rect.Fill = _gState.Fill;
                fe = rect;
            }
            else
            {
                Image img = new Image();
                img.Stretch = Stretch.Fill;
                fe = img;
            }

            fe.HorizontalAlignment = HorizontalAlignment.Left;
            fe.VerticalAlignment = VerticalAlignment.Top;
            // The element is a 1 × 1 square; the current transform maps that unit square onto the
            // page.
            fe.Width = fe.Height = 1;
            // This matrix maps y to 1 − y within the unit square, turning the element's top row to
            // y = 1 in user space before ApplyTransforms adds the current transform.
            Matrix matrix = new Matrix(1, 0, 0, -1, 0, 1);

            fe.RenderTransform = new MatrixTransform() { Matrix = matrix };

            _gState.ApplyTransforms(fe);

            _gState.Canvas.Children.Add(fe);

            return fe;
        }

        /// <summary>
        /// Same element setup as InitialImageElement, but takes the source up front and leaves
        /// adding the element to a canvas to the caller.
        /// </summary>
        private FrameworkElement CreateImageElement(ImageSource src, bool isImageMask)
       {
            FrameworkElement fe;

            if (isImageMask)
            {
                Rectangle rect = new Rectangle();
                rect.OpacityMask = new ImageBrush() { ImageSource = src };
                rect.Fill = _gState.Fill;
                fe = rect;
            }
            else
            {
                Image img = new Image();
                img.Stretch = Stretch.Fill;
                img.Source = src;
                fe = img;
            }

            fe.HorizontalAlignment = HorizontalAlignment.Left;
            fe.VerticalAlignment = VerticalAlignment.Top;
            fe.Width = fe.Height = 1;
            Matrix matrix = new Matrix(1, 0, 0, -1, 0, 1);

            fe.RenderTransform = new MatrixTransform() { Matrix = matrix };

            _gState.ApplyTransforms(fe);

            return fe;
        }
        
        /// <summary>
        /// Boxed ints pass through; anything else is parsed from its text, so a value such as "1.0"
        /// makes int.Parse throw.
        /// </summary>
        private int PopInt()
        {
            object o = _stack.Pop();
            if (o is int)
            {
                return (int)o;
            }
            return int.Parse(o.ToString());
        }

        /// <summary>
        /// Stack.Pop throws InvalidOperationException on an empty stack.
        /// </summary>
        private double PopDouble()
        {
            object o = _stack.Pop();
            return Util.ParseDouble(o);
        }

        /// <summary>
        /// False on an empty stack; a non-numeric operand is still popped and also gives false.
        /// </summary>
        private bool TryPopDouble(out double d)
        {
            d = 0;
            if (_stack.Count <= 0)
                return false;
            var o = _stack.Pop();

            return Util.TryParseDouble(o, out d);
        }

        private Point PopPoint()
        {
            // y is popped first because it was pushed last; the page offsets are added, so "10 20
            // m" gives (XOffset + 10, YOffset + 20).
            double y = _page.YOffset + PopDouble();
            double x = _page.XOffset + PopDouble();
            return new Point { X = x, Y = y };
        }

        /// <summary>
        /// Pops f e d c b a in that order and adds the page offsets to the translation part only.
        /// </summary>
        private Matrix PopMatrix()
        {
            double f = PopDouble();
            double e = PopDouble();
            double d = PopDouble();
            double c = PopDouble();
            double b = PopDouble();
            double a = PopDouble();
            return new Matrix()
                {
                    M11 = a,
                    M12 = b,
                    M21 = c,
                    M22 = d,
                    OffsetX = _page.XOffset + e,
                    OffsetY = _page.YOffset + f
                };
        }

        private ImageSource GetBitmapImageMask(PdfObject maskObject)
        {
            // Only an /Image subtype is decoded; anything else, or a failed decode, yields null
            // and leaves the element's mask unchanged.
            if (maskObject != null && object.Equals(maskObject.GetValue("/Subtype"), "/Image"))
            {
                // Interpret image.
                ImageSource imageData = PdfImageDecoder.GetImageMask(maskObject);
                if (imageData != null)
                    return imageData;
            }
            return null;
        }
    }
}
