/*
 * Renders one PDF page onto this WPF canvas by interpreting its content stream and turning paths,
 * text, images, shadings and annotations into child elements. RunLoop reads tokens from the page
 * parser and pushes operands onto _stack. It hands each operator to ExecuteCommand, which pops its
 * operands and then updates the current GraphicsState and TextState or adds elements to
 * _gState.Canvas. q and Q save and restore both states together. Form XObjects, tiling patterns
 * and annotation appearances re-enter RunLoop on their own streams after swapping _page.PdfObject,
 * so resource lookups resolve against the nested object. TextBlockIndex shows the full loading
 * order (LoadHeader, then ContinueLoadingCommands, then LoadAnnotations) and returns each recorded
 * text block with its starting character position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FennoRa.PdfViewer
{
    partial class PdfPageElement : Canvas
    {
        /// <summary>
        /// Shared black fill for link hit rectangles. They are drawn at zero opacity, so this fill
        /// only makes them hit-testable and shows as a faint tint while the mouse is over them.
        /// </summary>
        internal static readonly SolidColorBrush _brBlack = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// The page this element draws. Its PdfObject is swapped to a form or pattern object while
        /// that object's stream runs, so resource lookups resolve there.
        /// </summary>
        internal PdfPage _page;

        /// <summary>
        /// Operand stack of the content stream. RunLoop pushes every token that is not an operator,
        /// and each operator pops its own operands in reverse of the order they were written.
        /// </summary>
        private Stack<object> _stack = new Stack<object>();
        /// <summary>
        /// Pattern names chosen by a fill colour operator in the Pattern colour space. The next
        /// fill pops one and paints with it instead of the solid fill brush.
        /// </summary>
        private Stack<string> _patterns = new Stack<string>();
        /// <summary>
        /// Tint-transform functions of Separation colour spaces, keyed by colorant name. Each is
        /// built once and reused by later colour operators on this page.
        /// </summary>
        private Dictionary<string, PdfFunction> _functionDic = new Dictionary<string, PdfFunction>();
        /// <summary>
        /// The text block shown most recently. The next ShowString advances the text offset by its
        /// width; setting it to null (new text matrix, ET) means no previous width is added.
        /// </summary>
        private TextBlock _textBlock;
        /// <summary>
        /// Key into _functionDic for the Separation space selected now. PopColorSpace clears it
        /// first, so a space of another kind never keeps an old function.
        /// </summary>
        private string _currentFunctionKey;
        /// <summary>
        /// Current graphics state: transform, path under construction, clip, brushes, pen settings
        /// and the canvas that receives new elements.
        /// </summary>
        private GraphicsState _gState;
        private TextState _tState = new TextState();
        /// <summary>
        /// Saved states for q and Q. Text and graphics states are pushed and popped together.
        /// </summary>
        private Stack<TextState> _tsStack = new Stack<TextState>();
        private Stack<GraphicsState> _gsStack = new Stack<GraphicsState>();
        /// <summary>
        /// Running count of characters recorded in _textBlockIndex. Each recorded block advances it
        /// by the length of its input text.
        /// </summary>
        private int _textIndex = 0;
        /// <summary>
        /// Maps each recorded text block to the character position where it starts, e.g. blocks for
        /// "Hello" then "World" get 0 and 5.
        /// </summary>
        private Dictionary<TextBlock, int> _textBlockIndex = new Dictionary<TextBlock, int>();
        /// <summary>
        /// Text of the last recorded block inside the current BT/ET pair. It is compared with the
        /// next block so an exact repeat is not recorded twice.
        /// </summary>
        private string _preText;
        private bool _isStartText = false;
        /// <summary>
        /// Set when TD appears inside the current text object; this is one condition of the repeat
        /// test in ShowString.
        /// </summary>
        private bool _hasTD = false;
        /// <summary>
        /// Font object resolved from the token two places before Tf or TL. The repeat test compares
        /// it by reference with _prePdfObject, and q/Q save and restore it.
        /// </summary>
        private PdfObject fontObject;
        /// <summary>
        /// Font object in use at the previous text-showing operator of this text object.
        /// </summary>
        private PdfObject _prePdfObject;
        /// <summary>
        /// Operand token of the previous text-showing operator, e.g. the byte array shown by Tj.
        /// </summary>
        private object _preToken;
        /// <summary>
        /// Fonts saved by q. A null font is not pushed, so this stack can hold fewer entries than
        /// _gsStack.
        /// </summary>
        Stack<PdfObject> fontObjects = new Stack<PdfObject>();
        /// <summary>
        /// Last two tokens read by RunLoop, operators included. For "/F1 12 Tf", prePreToken is /F1
        /// and preToken is 12 when Tf executes.
        /// </summary>
        private object prePreToken = null;
        private object preToken = null;
        /// <summary>
        /// Extra advance per character collected by ShowFast for one TJ array, keyed by the builder
        /// position where each number appeared. It is null outside ShowFast.
        /// </summary>
        private Dictionary<int, double> dicCharDx;
        /// <summary>
        /// Form XObjects and tiling patterns whose streams are running now. An object already
        /// listed is skipped, so a form that invokes itself cannot recurse without end.
        /// </summary>
        private List<PdfObject> _xObjectsInUse = new List<PdfObject>();
        /// <summary>
        /// Two-letter sequences that make ShowString show text one character per block for the font
        /// it checks by name.
        /// </summary>
        private static string[] _ligatures = new string[] 
        { 
            "ff", "fi", "fj", "fl", "fr", "ft", "fy",
            "tf", "ti", "tj", "tl", "tr", "tt", "ty",
            "Fi", "Ff", "tu"
        };
        /// <summary>
        /// Form-field controls keyed by their annotation dictionary. The key is added with a null
        /// value before the control is built. Keys compare by reference, since Dictionary does not
        /// override Equals.
        /// </summary>
        internal Dictionary<Dictionary<string, object>, Control> _dicFormFieldControl = new Dictionary<Dictionary<string, object>, Control>();
        /// <summary>
        /// Sticky-note controls for text and highlight annotations, keyed by annotation dictionary.
        /// AddWidget also uses this map to skip an annotation it has seen before.
        /// </summary>
        internal Dictionary<Dictionary<string, object>, TextAnnotation> _pageAnnotationDictionary = new Dictionary<Dictionary<string, object>, TextAnnotation>();
        /// <summary>
        /// Invisible hit rectangles of link annotations. A null value marks a link that was seen
        /// but not drawn.
        /// </summary>
        internal Dictionary<Dictionary<string, object>, Rectangle> _dicLinkControl = new Dictionary<Dictionary<string, object>, Rectangle>();
        
        /// <summary>
        /// Sizes the canvas to the page rectangle times PlatformIndependent.DPI. It also makes this
        /// canvas the drawing target until a pattern or annotation substitutes a nested one.
        /// </summary>
        internal PdfPageElement(PdfPage page)
        {
            _gState = new GraphicsState() { Canvas = this };
            _page = page;
            var wr = page.PageRectangle;

            Width  = PlatformIndependent.DPI * wr.Width;
            Height = PlatformIndependent.DPI * wr.Height;
        }

        /// <summary>
        /// Position of the page in the document, or -1 when the element has no page.
        /// </summary>
        public int Index
        {
            get
            {
                return (_page == null) ? -1 : _page.PageIndex;
            }
        }

        /// <summary>
        /// Sets the clip and render transform that map PDF user space onto this canvas. Content is
        /// drawn in PDF units, and this one transform scales, flips and rotates all of it.
        /// </summary>
        internal void LoadHeader()
        {
            var pageRect = _page.PageContentRectangle;             

            // The clip is in coordinates before the transform. For 90 and 270 degrees, X with Y
            // and width with height of the content box are swapped; angles not listed leave Clip
            // unset.
            switch ((int)_page.Rotate)
            {
                case 0:                        
                case 180:
                    Clip = new RectangleGeometry() { Rect = new Rect(pageRect.X, pageRect.Y, pageRect.Width, pageRect.Height) };
                    break;

                case 90:
                case 270:
                    Clip = new RectangleGeometry() { Rect = new Rect(pageRect.Y, pageRect.X, pageRect.Height, pageRect.Width) };
                    break;
            }

            // The order of the children matters. First comes scaling with the Y flip, then a shift
            // down by Height so the flipped Y range lands inside the canvas, then centring and
            // rotation.
            var tg            = new TransformGroup();
            RenderTransform   = tg;

            // flip Y axis
            var st      = new ScaleTransform() { ScaleX = PlatformIndependent.DPI, ScaleY = -PlatformIndependent.DPI};
            tg.Children.Add(st);

            // move to the center of the canvas
            var tt      = new TranslateTransform(){ Y = Height };
            tg.Children.Add(tt);

            // Centres the content rectangle vertically in the page rectangle. With page height 800
            // and content height 700 at Y 0, the shift is 50 - 100 = -50 units times DPI; with
            // content Y 50 it is 50 - 50 = 0.
            if (_page.PageRectangle.Height != _page.PageContentRectangle.Height)
            {
                tt.Y += ((_page.PageRectangle.Height - _page.PageContentRectangle.Height) / 2 - (_page.PageRectangle.Height - _page.PageContentRectangle.Height - _page.PageContentRectangle.Y - _page.PageRectangle.Y)) * PlatformIndependent.DPI;
            }

            // Horizontal counterpart. With page width 600 and content width 500 at X 20, X becomes
            // (50 - 20) = 30 units times DPI.
            if (_page.PageRectangle.Width != _page.PageContentRectangle.Width)
            {
                tt.X = ((_page.PageRectangle.Width - _page.PageContentRectangle.Width) / 2 - (_page.PageContentRectangle.X - _page.PageRectangle.X)) * PlatformIndependent.DPI;               
            }

            // A rotation about the origin moves the page out of view, so a translation is added
            // after it to shift it back.
            if (_page.Rotate != 0)
            {
                var rotation = new RotateTransform() { Angle = _page.Rotate };
                tg.Children.Add(rotation);

                var ttr = new TranslateTransform();
                switch ((int)_page.Rotate)
                {
                    // At 90 degrees the rotation maps x into [-Height, 0], so shifting by Height
                    // brings it back to [0, Height].
                    case 90:
                        ttr.X = this.Height;
                        break;
                    // At 180 degrees both axes are negated, so both are shifted by the full size.
                    case 180:
                        ttr.X = this.Width;
                        ttr.Y = this.Height;
                        break;
                    case 270:
                        ttr.X = this.Width - this.Height;
                        ttr.Y = this.Height;
                        break;
                }
                tg.Children.Add(ttr);
            }
        }

        /// <summary>
        /// True until a content reader with data exists. It stays true for a page whose content
        /// stream is empty, so each call fetches the content again.
        /// </summary>
        public bool IsEmpty
        {
            get 
            {
                return _binReader == null || _binReader.BaseStream == null || _binReader.BaseStream.Length == 0;
            }
        }
        /// <summary>
        /// Content reader kept between calls, so loading can resume where the previous time slice
        /// stopped.
        /// </summary>
        BinaryReader _binReader;
        /// <summary>
        /// Runs content commands for at most timeOut, where zero means no limit. It returns true
        /// once the stream is exhausted and false when time ran out with tokens left; callers
        /// repeat until it returns true.
        /// </summary>
        public bool ContinueLoadingCommands(TimeSpan timeOut)
        {
            if (this.IsEmpty)
            {
                _binReader = _page.GetContent();
            }
            return RunLoop(_binReader, timeOut);
            
        }

        public void LoadAnnotations()
        {
            // Each /Annots entry may be an indirect object or an inline dictionary; both reach
            // ProcessAnnotation as a dictionary. A missing or non-array /Annots adds nothing.
            var list = PdfObject.Dereference(_page.PdfObject.GetValue("/Annots")) as List<object>;
            if (list != null)
            { 
                foreach (object item in list)
                {
                    var indirect = item as PdfObject;
                    if (indirect != null)
                    {
                        ProcessAnnotation(indirect.Dictionary);
                    }

                    var dirctionary = item as Dictionary<string, object>;
                    if (dirctionary != null)
                    {
                        ProcessAnnotation(dirctionary);
                    }
                }
            }       
        }

        /// <summary>
        /// Interpreter loop shared by page content, form XObjects, patterns and annotation
        /// appearances. Operands go onto _stack, and operators run through ExecuteCommand unless
        /// onExectuingCommand returns false for them. In that case the callback must pop any
        /// operands it wants removed.
        /// </summary>
        bool RunLoop(BinaryReader reader, TimeSpan timeOut, Func<string, bool> onExectuingCommand = null)
        {
            var start = DateTime.Now;
            do
            {
                var token = _page.Parser.GetObject(reader);
                // A null token means end of stream. The two-token history is cleared so the next
                // stream starts fresh, and true reports completion.
                if (token == null)
                {
                    preToken = null;
                    prePreToken = null;
                    return true;
                }

                // A string counts as an operator only when it is a key of PdfParser.Operators.
                // Names, numbers and strings in other forms become operands.
                if (token is string && PdfParser.Operators.ContainsKey(token.ToString()))
                {
                    if (onExectuingCommand == null || onExectuingCommand(token as string))
                    {
                        ExecuteCommand(token.ToString(), reader);
                    }
                }
                else
                {
                    _stack.Push(token);
                }

                // The history is updated after the operator runs, so during ExecuteCommand
                // preToken and prePreToken still hold the two tokens before the operator.
                prePreToken = preToken;
                preToken = token;
            }
            while (timeOut == TimeSpan.Zero || DateTime.Now - start <= timeOut);

            // The timeout is checked only after a token, so each call handles at least one token.
            // Returning false means tokens may remain.
            return false;
        }

        /// <summary>
        /// Runs one operator against the current states, popping its operands from _stack. ri, i
        /// and operators not listed are ignored and leave their operands on the stack.
        /// </summary>
        void ExecuteCommand(string command, BinaryReader br)
        {
            switch (command)
            {
                #region General Graphics State

                // w: line width.
                case "w":
                    _gState.StrokeThickness = PopDouble();
                    break;

                // J, j and M: line cap, line join and miter limit codes.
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

                // d: operands are "array phase", so the phase pops first and then the array. "[3
                // 2] 0 d" gives dashes 3 and 2 with offset 0.
                case "d":
                    _gState.StrokeDashOffset = PopDouble();
                    _gState.StrokeDashArray = new DoubleCollection();
                    var lstdoudle = _stack.Pop() as List<object>;
                    foreach (var item in lstdoudle)
                    {
                        _gState.StrokeDashArray.Add(Util.ParseDouble(item));
                    }
                    break;

                case "ri":
                    break;

                case "i":
                    break;

                #endregion
                #region Special Graphics State

                // q: saves the font from Tf or TL together with the graphics and text states.
                case "q":
                    if (fontObject != null)
                    {
                        fontObjects.Push(fontObject);
                    }
                    SaveGraphicsState();
                    break;

                // Q: restores the most recent saved font if there is one, then the states. With
                // nothing saved, the current states stay.
                case "Q":
                    if (fontObjects.Count > 0)
                    {
                        fontObject = fontObjects.Pop();
                    }
                    RestoreGraphicsState();
                    break;

                case "cm":
                    ConcatenateTransform();
                    break;

                #endregion
                #region Path Construction

                // m: starts a new subpath (a NaN separator when the path already has points) and
                // adds the move-to point.
                case "m":
                    AddSubPath();
                    AddPoints(PopPoint());
                    break;

                case "l":
                    AddPoints(PopPoint());
                    break;

                case "c":
                    {
                        var p3 = PopPoint();
                        var p2 = PopPoint();
                        var p1 = PopPoint();

                        AddBezier(p1, p2, p3);
                    }
                    break;

                // v: the first control point is the current point, taken as the last stored path
                // point.
                case "v":
                    {
                        var p3 = PopPoint();
                        var p2 = PopPoint();
                        var p1 = _gState.Path[_gState.Path.Count - 1];

                        AddBezier(p1, p2, p3);
                    }
                    break;

                // y: the second control point coincides with the end point, so p3 is passed twice.
                case "y":
                    {
                        var p3 = PopPoint();
                        var p1 = PopPoint();

                        AddBezier(p1, p3, p3);
                    }
                    break;

                case "h":
                    ClosePath();
                    break;

                // re: adds a closed rectangle as its own subpath.
                case "re":
                    AddRectangle();
                    break;

                #endregion
                #region Path Painting

                // S: stroke only. No fill brush is set, so the fill rule passed has no visible
                // effect.
                case "S":
                    FillStrokePath(false, true, FillRule.EvenOdd);
                    break;

                case "s":
                    ClosePath();
                    FillStrokePath(false, true, FillRule.EvenOdd);
                    break;
         
                // f and F fill with the nonzero rule; the starred forms below use even-odd.
                case "f":
                case "F":
                    FillStrokePath(true, false, FillRule.Nonzero);
                    break;

                case "f*":
                    FillStrokePath(true, false, FillRule.EvenOdd);
                    break;

                // B: fills and strokes the same path element.
                case "B":
                    FillStrokePath(true, true, FillRule.Nonzero);
                    break;

                case "B*":
                    FillStrokePath(true, true, FillRule.EvenOdd);
                    break;

                // b and b*: close the subpath first, then fill and stroke.
                case "b":
                    ClosePath();
                    FillStrokePath(true, true, FillRule.Nonzero);
                    break;

                case "b*":
                    ClosePath();
                    FillStrokePath(true, true, FillRule.EvenOdd);
                    break;

                // n: drops the path without painting. A W or W* just before it has already made
                // the path the clip.
                case "n":
                    _gState.Path.Clear();
                    break;

                // W: clips to the current path. The path is kept, so the following n or painting
                // operator still sees it.
                case "W":
                    _gState.SetClippingPath(FillRule.Nonzero);
                    break;

                case "W*":
                    _gState.SetClippingPath(FillRule.EvenOdd);
                    break;

                #endregion
                #region Text Object

                // BT: the text and line matrices start as identity.
                case "BT":
                    SetTextMatrix(new Matrix());
                    _isStartText = true;
                    break;

                // ET: clears the per-text-object state used to spot repeated blocks, so repeats
                // are only detected within one BT/ET pair.
                case "ET":
                    _textBlock = null;

                    _isStartText = false;
                    _hasTD = false;
                    _preText = null;
                    _prePdfObject = null;
                    _preToken = null;
                    break;

                #endregion
                #region Text State

                // Tc, Tw, Tz and Ts each pop one number into the text state. ShowString and
                // SetTextblockWidth use these values when laying out text.
                case "Tc":
                    SetCharSpacing();
                    break;

                case "Tw":
                    SetWordSpacing();
                    break;

                case "Tz":
                    SetHorizontalTextScaling();
                    break;

                // TL: like Tf, it also resolves a font from the token two places before the
                // operator.
                case "TL":
                    {
                        if (prePreToken != null)
                        {
                            fontObject = _page.GetFont(prePreToken.ToString());
                        }
                        SetTextLeading();
                    }
                    break;

                // Tf: for "/F1 12 Tf", prePreToken is /F1, so fontObject becomes that font before
                // SetTextFontAndSize pops the size and the name.
                case "Tf":
                    {
                        if (prePreToken != null)
                        {
                            fontObject = _page.GetFont(prePreToken.ToString());
                        }
                        SetTextFontAndSize();
                    }
                    break;

                case "Tr":
                    SetTextRenderingMode();
                    break;

                case "Ts":
                    SetTextRise();
                    break;

                #endregion
                #region Text Positioning

                case "Td":
                    MoveTextPosition(false);
                    break;

                // TD: like Td, but it also sets the leading; _hasTD feeds the repeat test.
                case "TD":
                    MoveTextPosition(true);
                    _hasTD = true;
                    break;

                case "Tm":
                    SetTextMatrix();
                    break;

                case "T*":
                    MoveTextPositionToNextLine();
                    break;

                #endregion
                #region Text Showing

                // Tj: after showing, the font and operand are kept for comparison with the next
                // show in this text object.
                case "Tj":
                    ShowString();
                    _prePdfObject = fontObject;
                    _preToken = preToken;
                    
                    break;

                // TJ: the operand is an array of strings and numbers; ShowString handles it
                // through ShowFast or ShowExactly.
                case "TJ":
                    ShowString();
                    _prePdfObject = fontObject;
                    _preToken = preToken;
                    
                    break;

                // ': moves to the next line, then shows the string.
                case "'":
                    MoveTextPositionToNextLine();
                    ShowString();
                    _prePdfObject = fontObject;
                    _preToken = preToken;
                    
                    break;

                // ": operands are "aw ac string". The string is popped aside so ac (character
                // spacing) and aw (word spacing) can be taken, then pushed back for ShowString.
                case "\"":
                    {
                        var value = _stack.Pop();
                        _tState.Tc = PopDouble();
                        _tState.Tw = PopDouble();

                        _stack.Push(value);
                        MoveTextPositionToNextLine();
                        ShowString();
                        _prePdfObject = fontObject;
                        _preToken = preToken;
                    }
                    break;

                #endregion
                #region Color

                // CS: sets a new stroke colour space. Device and Separation spaces start opaque
                // black; Pattern and unsupported spaces start fully transparent. Any alpha set
                // earlier through /CA is replaced.
                case "CS":
                    {
                        _gState.StrokeColorSpace = PopColorSpace();

                        switch (_gState.StrokeColorSpace)
                        {
                            case ColorSpace.Gray:
                            case ColorSpace.RGB:
                            case ColorSpace.CMYK:
                            case ColorSpace.Separation:
                                _gState.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                                break;

                            default:
                                _gState.Stroke = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                                break;
                        }
                    }
                    break;

                // cs: the same for the fill colour space and brush.
                case "cs":
                    {
                        _gState.FillColorSpace = PopColorSpace();

                        switch (_gState.FillColorSpace)
                        {
                            case ColorSpace.Gray:
                            case ColorSpace.RGB:
                            case ColorSpace.CMYK:
                            case ColorSpace.Separation:
                                _gState.Fill = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                                break;

                            default:
                                _gState.Fill = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                                break;
                        }
                    }                    
                    break;

                // SC and SCN set a new colour in the current space. They keep the brush's current
                // alpha, so an alpha from /CA stays in effect.
                case "SC":
                case "SCN":
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, _gState.StrokeColorSpace);
                    break;

                case "sc":
                case "scn":
                    _gState.Fill = PopColor(_gState.Fill.Color.A, _gState.FillColorSpace);
                    break;

                // G, g, RG, rg, K and k switch the colour space as well as setting the colour.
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

                #endregion
                #region Shading Patterns

                // sh: the name operand is looked up in the /Shading resources, and only an
                // indirect object is used.
                case "sh":
                    if (_stack.Count > 0)
                    {
                        var resource = _page.PdfObject.GetResource("/Shading");
                        if (resource != null)
                        {
                            object obj = null;
                            if (resource.TryGetValue(_stack.Pop().ToString(), out obj) && obj is PdfObject)
                            {
                                AddShadingPatterns(obj as PdfObject);
                            }
                        }
                    }
                    break;

                #endregion
                #region Inline Images
                // BI: the page reads the inline image straight from the content reader, which also
                // consumes the image data. A null result draws nothing.
                case "BI":
                    var xObject = _page.ReadInlineImage(br);
                    if (xObject == null)
                    {
                        break;
                    }
                    AddImage(xObject);
                    break;

                #endregion
                #region XObjects
                case "Do":
                    InvokeXObject();
                    break;
               #endregion
  
            }
        }
        /// <summary>
        /// PDF cap codes 0, 1 and 2 map to Flat, Round and Triangle. Other values keep the current
        /// cap.
        /// </summary>
        void SetPenCap(int value)
        {
            var lineCap = _gState.StrokeLineCap;
            switch (value)
            {
                case 0:
                    lineCap = PenLineCap.Flat;
                    break;
                case 1:
                    lineCap = PenLineCap.Round;
                    break;
                case 2:
                    lineCap = PenLineCap.Triangle;
                    break;
            }
            _gState.StrokeLineCap = lineCap;
        }
        /// <summary>
        /// Join codes 0, 1 and 2 map to Miter, Round and Bevel. Other values keep the current join.
        /// </summary>
        void SetPenJoin(int value)
        {
            var lineJoin = _gState.StrokeLineJoin;
            switch (value)
            {
                case 0:
                    lineJoin = PenLineJoin.Miter;
                    break;
                case 1:
                    lineJoin = PenLineJoin.Round;
                    break;
                case 2:
                    lineJoin = PenLineJoin.Bevel;
                    break;
            }
            _gState.StrokeLineJoin = lineJoin;
        }
        void SetMiterLimit(double value)
        {
            _gState.StrokeMiterLimit = value;
        }

        /// <summary>
        /// gs: pops the ExtGState name and walks every entry of /ExtGState. The matching entry,
        /// direct or indirect, has each of its parameters applied. Other entries are passed as key
        /// and value to the overload, which acts only on the parameter names it lists.
        /// </summary>
        void SetGraphicsState()
        {
            if (_stack.Count > 0)
            {
                var graphicsStyleKey = _stack.Pop() as string;

                var extDictionary = _page.PdfObject.GetResource("/ExtGState");
                if (extDictionary != null)
                {
                    foreach (var key in extDictionary.Keys)
                    {
                        if (key.Equals(graphicsStyleKey))
                        {
                            var dictionary = extDictionary[graphicsStyleKey] as Dictionary<string, object>;
                            // An entry that is not a dictionary is taken as an indirect object
                            // that holds the dictionary.
                            if (dictionary == null)
                            {
                                PdfObject indirect = extDictionary[graphicsStyleKey] as PdfObject;
                                dictionary = indirect.Dictionary;
                            }

                            if (dictionary != null)
                            {
                                foreach (var styleKey in dictionary)
                                {
                                    SetGraphicsState(styleKey.Key, styleKey.Value);                                    
                                }
                            }
                        }
                        else
                        {
                            SetGraphicsState(key, extDictionary[key]);                            
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies one ExtGState parameter. The value is parsed as an invariant-culture number, and
        /// a value that does not parse leaves the state unchanged.
        /// </summary>
        void SetGraphicsState(string key, object value)
        {
            double d;
            bool b = double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d);

            switch (key)
            {
                case "/SA":
                    break;

                // /CA: stroke alpha, truncated to a byte, so 0.5 gives 127.
                case "/CA":
                    if (b)
                    {
                        var oldColor = _gState.Stroke.Color;
                        var alpha = (byte)(d * 255);
                        _gState.Stroke = new SolidColorBrush(Color.FromArgb(alpha, oldColor.R, oldColor.G, oldColor.B));
                    }
                    break;

                // /ca: fill alpha; skipped while there is no fill brush.
                case "/ca":
                    if (b && _gState.Fill != null)
                    {
                        var oldColor = _gState.Fill.Color;
                        var alpha = (byte)(d * 255);
                        _gState.Fill = new SolidColorBrush(Color.FromArgb(alpha, oldColor.R, oldColor.G, oldColor.B));
                    }
                    break;

                case "/LW":
                    if (b)
                    {
                        _gState.StrokeThickness = d;
                    }
                    break;

                case "/LC":
                    {
                        if (b)
                        {
                            SetPenCap((int)d);
                        }
                    }
                    break;

                case "/LJ":
                    if (b)
                    {
                        SetPenJoin((int)d);
                    }
                    break;

                case "/ML":
                    if (b)
                    {
                        SetMiterLimit(d);
                    }
                    break;
            }
        }

        /// <summary>
        /// Clones are pushed, so later changes to the current state do not reach the saved copies.
        /// </summary>
        void SaveGraphicsState() //q
        {               
            _gsStack.Push(_gState.Clone());
            _tsStack.Push(_tState.Clone());
        }

        /// <summary>
        /// A Q with nothing saved leaves the current states as they are.
        /// </summary>
        void RestoreGraphicsState() //Q
        {
            if (_gsStack.Count > 0)
            {
                _gState = _gsStack.Pop();
            }
            if (_tsStack.Count > 0)
            {
                _tState = _tsStack.Pop();
            }
        }
        /// <summary>
        /// Combines the popped matrix with the current transform through Util.AppendMatrix, popped
        /// matrix first, and stores the result as the new current transform.
        /// </summary>
        void ConcatenateTransform() //cm
        {
            var m = PopMatrix();                     
            m = Util.AppendMatrix(m, _gState.Matrix);
            _gState.Matrix = m;
        }

        /// <summary>
        /// Closes the last subpath by adding its first point again unless the path already ends
        /// there. It then adds a separator so later points start a new subpath. An empty path is
        /// left alone.
        /// </summary>
        void ClosePath() //m h
        {
            var path = _gState.Path;
            if (path.Count > 0)
            {
                var firstPoint = GetFirstPoint();
                if (firstPoint != path[path.Count - 1])
                {
                    AddPoints(firstPoint);
                }

                AddSubPath();
            }
        }
        
        /// <summary>
        /// Finds the first point of the last subpath: the point after the last NaN separator, or
        /// path[0] when there is none. For A, B, NaN, C, D it returns C. The last entry is not
        /// examined, so a trailing separator cannot push the search past the end.
        /// </summary>
        private Point GetFirstPoint()
        {
            var path = _gState.Path;
            var p = path[0];
            for (int i = 1; i < path.Count - 1; i++ ) //ignore the last point
            {
                if (double.IsNaN(path[i].X))
                {
                    p = path[i + 1];
                }
            }
            return p;
        }

        /// <summary>
        /// A point with NaN coordinates ends a subpath. None is added to an empty path, so a path
        /// never starts with a separator.
        /// </summary>
        void AddSubPath()
        {
            if (_gState.Path.Count > 0)
            {
                _gState.Path.Add(new Point(double.NaN, double.NaN));
            }
        }

        void AddPoints(params Point[] points)
        {
            foreach (var p in points)
            {
                _gState.Path.Add(p);
            }
        }

        /// <summary>
        /// Pops cnt points and inserts each at the same index, so they end up in written order
        /// despite being popped in reverse: operands P1 P2 pop as P2, then P1, which is inserted
        /// before it.
        /// </summary>
        void AddPoints(int cnt)
        {
            var pos = _gState.Path.Count;
            for (int i = 0; i < cnt; i++)
            {
                var p = PopPoint();
                _gState.Path.Insert(pos, p);
            }
        }

        /// <summary>
        /// Approximates a cubic Bézier from the last path point to p3 with 10 straight segments,
        /// evaluating the Bernstein form at t = 0.1 through 1.0. At t = 0.5 the four weights are
        /// 0.125, 0.375, 0.375 and 0.125. With an empty path there is no start point, so the curve
        /// is dropped.
        /// </summary>
        void AddBezier(Point p1, Point p2, Point p3)
        {
            if (_gState.Path.Count > 0)
            {
                int cnt = 10;
                var startPoint = _gState.Path[_gState.Path.Count - 1];

                for (int i = 1; i <= cnt; i++)
                {
                    // t = 1 gives exactly p3, so the path ends on the curve's end point.
                    double t = (double)i / cnt; //[0;1]
                    double rt = 1 - t;
                    double x = rt * rt * rt * (startPoint.X) + 3 * t * rt * rt * (p1).X + 3 * t * t * rt * (p2).X + t * t * t * p3.X;
                    double y = rt * rt * rt * (startPoint.Y) + 3 * t * rt * rt * (p1).Y + 3 * t * t * rt * (p2).Y + t * t * t * p3.Y;

                    _gState.Path.Add(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// Operands are "x y w h", popped in reverse. "10 20 30 40 re" yields corners (10,20),
        /// (40,20), (40,60) and (10,60); ClosePath then repeats (10,20) and adds a separator.
        /// </summary>
        void AddRectangle()
        {
            double h = PopDouble(), w = PopDouble(), y = PopDouble(), x = PopDouble();

            AddSubPath();

            _gState.Path.Add(new Point(x, y));
            _gState.Path.Add(new Point(x + w, y));
            _gState.Path.Add(new Point(x + w, y + h));
            _gState.Path.Add(new Point(x, y + h));

            ClosePath();
        }

        /// <summary>
        /// Paints the current path as one WPF Path element on the target canvas, then clears the
        /// path. An empty path paints nothing.
        /// </summary>
        void FillStrokePath(bool fill, bool stroke, FillRule rule)
        {
            if (_gState.Path.Count == 0)
            {
                return;
            }

            // The geometry is built in user space, and the current transform goes on its
            // RenderTransform. The gradient and stroke code below read that transform back.
            var p = _gState.BuildXamlPath(rule);
            _gState.ApplyTransforms(p);

            if (fill)
            {
                // A pending pattern name from a Pattern-space fill colour takes precedence over
                // the solid fill brush, and this fill uses it up.
                if (_patterns.Count > 0)
                {
                    var key = _patterns.Pop();
                    // This callback applies only a LinearGradientBrush; other brush types leave
                    // the path unfilled.
                    Action<Brush> pathFill = (p2) =>
                    {
                        if (p2 is LinearGradientBrush)
                        {
                            // The gradient end points are mapped through the inverse of the path's
                            // transform, so the gradient is not moved along with the path. If
                            // inverting fails, for example for a transform that cannot be
                            // inverted, the brush is used unchanged.
                            if (!_gState.Matrix.IsIdentity)
                            {
                                var linearGradientBrush = p2 as LinearGradientBrush;
                                try
                                {
                                    GeneralTransform reverseTransform = p.RenderTransform.Inverse;
                                    linearGradientBrush.StartPoint = reverseTransform.Transform(linearGradientBrush.StartPoint);
                                    linearGradientBrush.EndPoint = reverseTransform.Transform(linearGradientBrush.EndPoint);
                                    p.Fill = linearGradientBrush;
                                }
                                catch
                                {
                                    p.Fill = p2;
                                }
                            }
                            else
                            {
                                    p.Fill = p2;
                            }
                        }
                    };
                    FillPattern(key, pathFill);
                }
                else
                {
                    p.Fill = _gState.Fill;
                }
            }
            if (stroke)
            {
                p.Stroke = _gState.Stroke;
                // Dash values are copied into the path's own collection.
                foreach (var item in _gState.StrokeDashArray)
                {
                    double d = (double)item;
                    p.StrokeDashArray.Add(d);
                }
                p.StrokeDashOffset = _gState.StrokeDashOffset; 
                // r is the length of the transform's first row, the factor by which it scales
                // lengths along x. A thickness below 1/r would render thinner than one canvas
                // unit, so it is raised: with M11 0.25 and M12 0 the minimum is 4, drawn as 1.
                var matrix = (p.RenderTransform as MatrixTransform).Matrix;
                var r = Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12);
                p.StrokeThickness = Math.Max(1 / r, _gState.StrokeThickness);
                p.StrokeStartLineCap = p.StrokeEndLineCap = _gState.StrokeLineCap;
                p.StrokeLineJoin = _gState.StrokeLineJoin;
                p.StrokeMiterLimit = _gState.StrokeMiterLimit;
            }

            // The path is cleared after painting so the next path starts empty.
            _gState.Path.Clear();
            _gState.Canvas.Children.Add(p);
        }

        void SetCharSpacing()
        {
            _tState.Tc = PopDouble();
        }

        void SetWordSpacing()
        {
            _tState.Tw = PopDouble();
        }

        void SetHorizontalTextScaling()
        {
            _tState.Th = PopDouble();
        }

        void SetTextLeading()
        {
            _tState.Tl = PopDouble();
        }

        /// <summary>
        /// Operands are "name size Tf", so the size pops first. The font's width table is built now
        /// so later width lookups find it.
        /// </summary>
        void SetTextFontAndSize()
        {
            _tState.Tfs = PopDouble(); //size

            //Get Font
            var key = _stack.Pop().ToString(); //Font key in /Resources/Font dictionary
            _tState.FontObject = _page.GetFont(key);

            //Create Fonts by parser'sCache
            _tState.CreateFontWidths(_tState.FontObject);
        }

        void SetTextRenderingMode()
        {
            // The rendering mode is truncated to an integer.
            _tState.Tr = (int)PopDouble();
        }

        void SetTextRise()
        {
            _tState.Trise = PopDouble();
        }

        /// <summary>
        /// Operands are "tx ty", so ty pops first. The new line matrix is a translation by (tx, ty)
        /// combined with the current line matrix through Util.AppendMatrix, and both text matrices
        /// take it. For TD the leading becomes -ty, so "0 -14 TD" sets leading 14.
        /// </summary>
        void MoveTextPosition(bool setLeading)
        {
            //Update Text Line Matrix
            double ty = PopDouble();
            double tx = PopDouble();

            if (setLeading)
            {
                _tState.Tl = -ty;
            }

            var m = new Matrix();
            m.OffsetX = tx;
            m.OffsetY = ty;
            m = Util.AppendMatrix(m, _tState.Tlm);
            SetTextMatrix(m);
        }

        /// <summary>
        /// Pushes 0 and the negated leading as if they were Td operands. With leading 14 this moves
        /// down 14 units.
        /// </summary>
        void MoveTextPositionToNextLine()
        {
            _stack.Push(0d);
            _stack.Push(-_tState.Tl);

            //Move
            MoveTextPosition(false);
        }

        /// <summary>
        /// Tm: six operands define a new text matrix and line matrix.
        /// </summary>
        void SetTextMatrix()
        {
            SetTextMatrix(PopMatrix());
        }
        /// <summary>
        /// Both text matrices are replaced and the run offset returns to zero. The current block is
        /// dropped so no width from the previous line is added.
        /// </summary>
        void SetTextMatrix(Matrix m)
        {
            _tState.Tlm = _tState.Tm = m;
            _textBlock = null;
            _tState.Offset = 0;                        
        }

        /// <summary>
        /// Runs AddtoCharIndex and collects every char index it reports into a temporary list. The
        /// flag reflects only the last index reported. If that index is a two-character one, the
        /// whole temporary list is appended to listCharIndex (created when null) and true is
        /// returned; otherwise listCharIndex is left unchanged.
        /// </summary>
        private bool TryShowMultipleChar(byte[] bytes, string str, ref List<CharIndexbase> listCharIndex) 
        {
            List<CharIndexbase> templistCharIndex = new List<CharIndexbase>();
            bool isMulCharIndex = false;
            AddtoCharIndex(bytes, str, (charIndex) =>
            {
                templistCharIndex.Add(charIndex);
                isMulCharIndex = charIndex is DoubleCharsIndex ? true : false;
            });
            if (isMulCharIndex)
            {
                if (listCharIndex == null)
                {
                    listCharIndex = templistCharIndex;
                }
                else
                {
                    listCharIndex.AddRange(templistCharIndex);
                }
            }
            return isMulCharIndex;
        }
        /// <summary>
        /// Without char indexes the text becomes one block. With them, ShowString runs once per
        /// index, and each call displays that index's Unicode string instead of text.
        /// </summary>
        private void ShowMultipleString(string text, double dxTotal = double.NaN, double fastModeSingleCharDx = double.NaN, List<CharIndexbase> listCharIndex = null)
        {
            if (listCharIndex == null)
            {
                ShowString(text, dxTotal, double.NaN);
                return;
            }
            for (int i = 0; i < listCharIndex.Count; i++)
            {
                ShowString(text, dxTotal, double.NaN, listCharIndex[i]);
            }
        }
        /// <summary>
        /// Tries to show a whole TJ array as one scaled block instead of one block per string. It
        /// returns false when a string contains '_' or a tab, or when any adjustment exceeds the
        /// threshold; the caller then uses ShowExactly.
        /// </summary>
        bool ShowFast(List<object> list)
        {
            // Threshold is 0.1 divided by the word spacing, whose magnitude is floored at 0.001.
            // Tw 0 gives 100 and Tw 0.5 gives 0.2, so larger word spacing tolerates only smaller
            // adjustments.
            var threshold = 0.1 / Math.Max(0.001, Math.Abs(_tState.Tw)); //0.1-space / Tw
            double val;
            var dxTotal = 0d;
            var maxDx = 0d;
            // The builder starts with "(" and gets ")" at the end, so the joined text passes
            // through PdfParser.UnquoteString once.
            var sb = new StringBuilder("(");
            // A fresh map is made on each call. ShowString reads it while this method runs, and it
            // is reset to null on every exit.
            dicCharDx = new Dictionary<int, double>();
            List<CharIndexbase> listCharIndex = null;
            foreach (var item in list) //TJ
            {
                var bytes = item as byte[];
                if (bytes != null)
                {
                    var str = _tState.GetString(bytes);
                    if (str.Contains("_") || str.Contains("\t"))
                    {
                        dicCharDx = null;
                        return false;
                    }
                    else
                    {
                        // Byte strings also register their character codes in the font's width
                        // table.
                        TryShowMultipleChar(bytes, str, ref listCharIndex);
                        sb.Append(str);
                    }
                }
                else if (item is string)
                {
                    var str = item as string;
                    if (str.StartsWith("("))
                    {
                        sb.Append(PdfParser.UnquoteString(str));
                    }
                    else if (Double.TryParse(str, System.Globalization.NumberStyles.AllowExponent 
                        | System.Globalization.NumberStyles.AllowDecimalPoint 
                        | System.Globalization.NumberStyles.AllowLeadingWhite 
                        | System.Globalization.NumberStyles.AllowTrailingWhite 
                        | System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out val))
                    {
                        // A TJ number moves the next glyph left by that many thousandths, so it is
                        // subtracted: "[(A) -120 (B)]" gives dxTotal 120.
                        dxTotal -= val;

                        if (Math.Abs(val) > maxDx)
                        {
                            maxDx = Math.Abs(val);
                        }
                        // The value is stored under the index of the last character appended so
                        // far. That index counts the leading "(", so after "(A" the key is 1.
                        dicCharDx[sb.Length - 1] = -val;
                    }
                }
            }

            // Folding a large adjustment into one block would stretch the whole block by it, so
            // such arrays are shown piece by piece.
            if (maxDx > threshold)
            {
                dicCharDx = null;
                return false;
            }
            sb.Append(")");

            // Spaces become no-break spaces (\xA0). ShowString uses them as markers to find word
            // gaps, then turns them back into spaces.
            ShowMultipleString(PdfParser.UnquoteString(sb.ToString()).Replace(' ', '\xA0'), dxTotal, double.NaN, listCharIndex);
            dicCharDx = null;
            return true;
        }
        /// <summary>
        /// Shows each string of a TJ array as its own block, and numbers move the offset between
        /// blocks. -250 adds 0.25 to the offset, the same thousandths scale the block widths use.
        /// </summary>
        void ShowExactly(List<object> list)
        {
            double val;
            foreach (var item in list) //TJ
            {
                var bytes = item as byte[];

                if (bytes != null)
                {
                    var str = _tState.GetString(bytes);
                    // Character codes are registered before display so widths are known when the
                    // block is measured.
                    AddtoCharIndex(bytes, str);
                    str = str.Replace(' ', '\xA0');
                    ShowString(str);
                    
                }
                else if (item is string)
                {
                    var str = item as string;
                    if(str.StartsWith("("))
                    {
                        var str2 = PdfParser.UnquoteString(str);
                        AddtoCharIndex(bytes, str2);
                        ShowString(str2.Replace(' ', '\xA0'));       
                    }
                    else if(Double.TryParse(str, System.Globalization.NumberStyles.AllowExponent 
                        | System.Globalization.NumberStyles.AllowDecimalPoint 
                        | System.Globalization.NumberStyles.AllowLeadingWhite 
                        | System.Globalization.NumberStyles.AllowTrailingWhite 
                        | System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out val))
                    {
                        _tState.Offset -= val / 1000.0;                       
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the current font has a width table and registers this string's char codes in
        /// it. The CID path is taken for the two named encodings, or when the string has neither
        /// one nor two bytes per character and the font has a ToUnicode map. The parser then
        /// decodes each index, which is cached (first entry wins) and reported to onParseCharIndex.
        /// Otherwise CharIDs come directly from the bytes.
        /// </summary>
        private void AddtoCharIndex(byte[] textArray, string str, Action<CharIndexbase> onParseCharIndex = null)
        {
            if (_tState.FontObject != null)
            {
                FontWidths fw;
                _tState.FontObject.Parser.FontWidths.TryGetValue(_tState.FontObject, out fw);
                if (fw == null)
                {
                    fw = _tState.CreateFontWidths(_tState.FontObject);
                }
                if (fw != null)
                {
                    if (_page.Parser.IsAdobeEncoding("90ms-RKSJ", _tState.FontObject) || _page.Parser.IsAdobeEncoding("UniJIS-UCS2-HW-H", _tState.FontObject) || (str.Length * 2 != textArray.Length && str.Length != textArray.Length
                        && _page.Parser.HasToUnicode(_tState.FontObject)))
                    {
                        List<CharIndexbase> listCharIndex = _page.Parser.ParseCIDAndUnicode(textArray, _tState.FontObject);
                        for (int i = 0; i < listCharIndex.Count; i++)
                        {
                            if (listCharIndex[i] is CharIndex)
                            {
                                var charIndex = listCharIndex[i] as CharIndex;
                                if (!fw.DicCharIndex.ContainsKey(charIndex.CharCode))
                                {
                                    fw.DicCharIndex.Add(charIndex.CharCode, charIndex);
                                }
                            }
                            else if (listCharIndex[i] is DoubleCharsIndex)
                            {
                                var charIndex = listCharIndex[i] as DoubleCharsIndex;
                                if (!fw.DoubleCharIndex.ContainsKey(charIndex.DoubleChars))
                                {
                                    fw.DoubleCharIndex.Add(charIndex.DoubleChars, charIndex);
                                }
                            }
                            if (onParseCharIndex != null)
                            {
                                onParseCharIndex(listCharIndex[i]);
                            }
                        }
                    }
                    else
                    {
                        // Bytes per character: 2 when the byte count is twice the string length, 1
                        // when they are equal, otherwise 0, which leaves CharID unset.
                        var oneByteFlag = 0;
                        if (str.Length * 2 == textArray.Length)
                        {
                            oneByteFlag = 2;
                        }
                        else if (str.Length == textArray.Length)
                        {
                            oneByteFlag = 1;
                        }

                        for (int i = 0; i < str.Length; i++)
                        {
                            char c = str[i];
                            // An existing entry for the character is kept unchanged.
                            if (!fw.DicCharIndex.ContainsKey(c))
                            {
                                CharIndex ci = new CharIndex();
                                ci.CharCode = c;
                                if (oneByteFlag == 2)                                {
                                    // A big-endian pair, so bytes 0x01 0x02 give CharID 258.
                                    ci.CharID = (textArray[i * oneByteFlag] << 8) + textArray[i * oneByteFlag + 1];
                                }
                                else if (oneByteFlag == 1)                                {
                                    ci.CharID = (textArray[i]);
                                }
                                fw.DicCharIndex.Add(c, ci);
                            }
                        }
                    }                   
                }
            }
        }

        /// <summary>
        /// Shows the operand of Tj, ', " or TJ, and drops stray ")" or "]" tokens. A byte string is
        /// decoded with the current font: under the 90ms-RKSJ encoding each character becomes its
        /// own block, otherwise it goes through ShowMultipleString. A TJ array is tried in fast
        /// mode first when the parser allows it, then shown exactly.
        /// </summary>
        void ShowString()
        {
            var value = _stack.Pop();
            if (value is string)
            {
                if (value.ToString().Equals(")") || value.ToString().Equals("]"))
                {
                    return;
                }
            }
            var c = value as byte[];
            if (c != null)
            {
                var str = _tState.GetString(c);
                List<CharIndexbase> listCharIndex = null;
                TryShowMultipleChar(c, str, ref listCharIndex);
                 var strRender = str.Replace(' ', '\xA0'); //nbsp;
                if (_page.Parser.IsAdobeEncoding("90ms-RKSJ", _tState.FontObject)) //Single char by single char with no auto alignment
                {
                    for (int i = 0; i < strRender.Length; i++)
                    {
                        ShowString(strRender[i].ToString());
                    }                    
                    return;
                }
                else
                {
                    ShowMultipleString(strRender, double.NaN, double.NaN, listCharIndex);
                }
            }
            else
            {
                var list = value as List<object>;
                if (list != null)
                {
                    if (_page.Parser.FastMode && ShowFast(list))
                    {
                        return;
                    }
                    ShowExactly(list);
                }
            }
        }

        /// <summary>
        /// Works out a block's advance in text-space units and stores it in Tag, where the next
        /// ShowString reads it. It returns the horizontal scale that makes the rendered width match
        /// that advance, or null when no scale should be applied.
        /// </summary>
        double? SetTextblockWidth(TextBlock textblock, double dxTotal = double.NaN, double dxChar = double.NaN, CharIndexbase charIndexbase = null)
        {
            double width = 0;
            FontWidths fw = null;
            bool allWidthsKnown = true;
            double charSpacing = 0;
            double wordSpacing = 0;
            // ActualWidth is divided by 1000, like the font widths below, so both are in the same
            // units.
            double actualWidth = textblock.ActualWidth / 1000;

            _tState.FontObject.Parser.FontWidths.TryGetValue(_tState.FontObject, out fw);
            // With a char index, the width comes from that single code or character pair, and one
            // character spacing is added.
            if (fw != null && charIndexbase != null)
            {
                if (charIndexbase is CharIndex)
                {
                    width = fw.GetWidthbyChar((charIndexbase as CharIndex).CharCode);
                }
                else
                {
                    width = fw.GetWidthsbyChars((charIndexbase as DoubleCharsIndex).DoubleChars);
                }
                charSpacing += _tState.Tc / _tState.Tfs;
            }
            else
            {
                // Without one, it sums widths over runs at the block's own font size; the spacing
                // runs added for moderate Tc use another size and are skipped. A negative width
                // counts as unknown and stops the sum.
                foreach (var inline in textblock.Inlines.ToArray())
                {
                    var run = inline as Run;
                    if (run.FontSize == textblock.FontSize)
                    {
                        for (int i = 0; i < run.Text.Length; i++)
                        {
                            char c = run.Text[i];
                            double charWidth = 0;
                            if (fw != null)
                            {
                                charWidth = fw.GetWidthbyChar(c);
                            }
                            if (charWidth >= 0)
                            {
                                if (c == ' ')
                                {
                                    // Spacing is divided by the font size, which puts it on the
                                    // per-unit-of-size scale the glyph widths reach once divided
                                    // by 1000.
                                    wordSpacing += _tState.Tw / _tState.Tfs;
                                }
                                charSpacing += _tState.Tc / _tState.Tfs;
                                width += charWidth;
                            }
                            else
                            {
                                allWidthsKnown = false;
                                break;
                            }
                        }
                    }
                }
            }

            var subtype = _tState.FontObject.GetValue("/Subtype") as string;
            // Type 3 fonts get no scale. Their advance is the measured width plus spacing.
            if (subtype == "/Type3")
            {
                textblock.Tag = actualWidth + charSpacing + wordSpacing;
                return null;
            }

            if (allWidthsKnown && fw != null)
            {
                // Glyph widths 500 and 1000 with character spacing totalling 0.1 give (1500 + 100)
                // / 1000 = 1.6.
                double totalWidth = (width + (wordSpacing + charSpacing) * 1000) / 1000;
                // NaN divided by 1000 stays NaN, so the check below still detects a missing
                // dxTotal.
                dxTotal /= 1000;
                actualWidth = actualWidth == 0 ? totalWidth : actualWidth;
                double scale;
                // Without dxTotal, a block of several characters is scaled to totalWidth: 1.6 /
                // 1.4 ≈ 1.14 when it rendered 1.4 wide. A single character is scaled to its glyph
                // width alone. dxChar from ShowFast lengthens the advance but does not change the
                // scale.
                if (double.IsNaN(dxTotal))
                {
                    scale = textblock.Text.Length == 1 ? width / actualWidth / 1000 : totalWidth / actualWidth;
                    if (!double.IsNaN(dxChar))
                    {
                        totalWidth += dxChar / 1000;
                    }
                }
                else
                {
                    // TJ adjustments widen the target, so dxTotal 200 gives (1.6 + 0.2) / 1.4 ≈
                    // 1.29.
                    scale = (totalWidth + dxTotal) / actualWidth;
                }
                textblock.Tag = totalWidth;
                // A zero or negative scale becomes a tiny positive one, so the block collapses
                // instead of being mirrored.
                if (scale <= 0)
                {
                    scale = 1e-9;
                }
                return scale;
            }

            // Fallback when the width table is missing or incomplete: measured width plus spacing,
            // with no scale.
            textblock.Tag = actualWidth + charSpacing + wordSpacing;
            return null;
        }

        /// <summary>
        /// Displays one string as a TextBlock at the current text position. It first advances the
        /// offset past the previous block, then picks a layout, which may recurse on pieces of the
        /// text with a fresh block each time. Finally it colours, scales and places the block and
        /// records its character position.
        /// </summary>
        void ShowString(string text, double dxTotal = double.NaN, double fastModeSingleCharDx = double.NaN, CharIndexbase doubleCharIndex = null)
        {
            //Move the text offset past the previous block
            if (_textBlock != null)
            {
                double width;
                // Vertical writing advances by the previous block's height instead of its width.
                if (_tState.IsVerticalEncoding())
                {
                    _tState.Offset += _textBlock.ActualHeight / 1000;
                }
                else if (_textBlock.Tag != null && double.TryParse(_textBlock.Tag.ToString(), out width))
                {
                    _tState.Offset += width;
                    _textBlock.Tag = null;
                }
                else
                {
                    // Fallback that measures ActualWidth. If measuring throws, the block's font
                    // source is dropped, measuring is retried and the error goes to the parser's
                    // ParsingErrorAction.
                    try
                    {
                        _tState.Offset += _textBlock.ActualWidth / 1000;
                    }
                    catch (Exception ex)
                    {
                        _textBlock.SetFontSource(null);
                        _tState.Offset += _textBlock.ActualWidth / 1000;
                        if (_page != null && _page.Parser != null && _page.Parser.ParsingErrorAction != null)
                        {
                            _page.Parser.ParsingErrorAction(this, new ParsingErrorEventArgs(ex));
                        }
                    }
                }
                _textBlock = null;
            }

            // New block styled from the current text state.
            _textBlock = _tState.GetTextBlock();

            // For the base font checked by name, text containing one of the listed pairs is shown
            // one character per block, keeping any per-character advance from dicCharDx.
            if (text.Length > 1 && _textBlock.FontSource() != null && _tState.FontObject != null && _tState.FontObject.GetString("/BaseFont") != null && _tState.FontObject.GetString("/BaseFont").Contains("Calibri"))
            {
                foreach (var ligature in _ligatures)
                {
                    if (text.IndexOf(ligature) > -1)
                    {
                        for (int i = 0; i < text.Length; i++)
                        {
                            if (dicCharDx != null && dicCharDx.ContainsKey(i))
                            {
                                ShowString(text[i].ToString(), double.NaN, dicCharDx[i]);
                            }
                            else
                            {
                                ShowString(text[i].ToString());
                            }
                        }
                        return;
                    }
                }
            }

            // Vertical writing puts one character per line with line height 1, so the characters
            // stack downward.
            if (_tState.IsVerticalEncoding())
            {
                var sb = new StringBuilder();
                foreach (var c in text)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('\n');
                    }
                    sb.Append(c);
                }
                _textBlock.Text = sb.ToString();
                _textBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                _textBlock.LineHeight = 1;
            }
            else
            {
                // A single space is set first so its width can be measured.
                _textBlock.Text = " ";
                // When the font's space measures zero width, the text is split at each no-break
                // space, so every word and every space gets its own block and advance.
                if (_textBlock.ActualWidth == 0 && text.Length > 1 && text.IndexOf('\xA0') > -1)
                {
                    SplitShowString(text, '\xA0', dxTotal, fastModeSingleCharDx);
                    return;
                }

                // For a two-character index, its Unicode string is displayed, with no-break spaces
                // turned back into spaces.
                if (doubleCharIndex != null)
                {
                    _textBlock.Text = doubleCharIndex.UnicodeString.Replace('\xA0'.ToString(), " ");
                }
                else if (Math.Abs(_tState.Tc) > 0.01)
                {
                    // Character spacing between 2.8 and 16 is drawn inside one block by following
                    // each character with a run of spaces in a tiny font. Tc 4 with a space 0.25
                    // wide gives 100 × 4 / 0.25 = 1600, so 1601 spaces at size FontSize / 100 /
                    // Tfs.
                    if (_tState.Tc > 2.8 && _tState.Tc < 16)
                    {
                        _textBlock.Text = " ";
                        var spaceWidth = _textBlock.ActualWidth / 1000;
                        _textBlock.Inlines.Clear();

                        var spaceCount = 100 * _tState.Tc / spaceWidth;
                        // An infinite count, which occurs when the space measures zero width,
                        // falls back to a single space.
                        var count = 1 + (double.IsInfinity(spaceCount) ? 0 : (int)spaceCount);
                        var charSpacing = new string(' ', count);
                        var spacingFontSize = _textBlock.FontSize / 100 / _tState.Tfs;
                        string wordSpacing = null;
                        // With positive word spacing and more than one character, an equally long
                        // extra run follows each no-break space.
                        if (_tState.Tw > 0.01 && text.Length > 1)
                        {
                            wordSpacing = new string(' ', count);
                        }

                        foreach (var c in text)
                        {
                            _textBlock.Inlines.Add(new Run { Text = c.ToString().Replace('\xA0'.ToString(), " ") });
                            if (wordSpacing != null && c.ToString().Equals('\xA0'.ToString()))
                            {
                                _textBlock.Inlines.Add(new Run { Text = wordSpacing, FontSize = spacingFontSize });
                            }
                            _textBlock.Inlines.Add(new Run { Text = charSpacing, FontSize = spacingFontSize });
                        }
                    }
                    else
                    {
                        // Other non-zero character spacing: text of several characters goes one
                        // character per block, so each gets its own advance. The unused fresh
                        // block is set to null first so the recursive call does not add its width.
                        if (text.Length > 1)
                        {
                            _textBlock = null;
                            for (int i = 0; i < text.Length; i++)
                            {
                                if (dicCharDx != null && dicCharDx.ContainsKey(i))
                                {
                                    ShowString(text[i].ToString(), double.NaN, dicCharDx[i]);
                                }
                                else
                                {
                                    ShowString(text[i].ToString());
                                }
                            }
                            return;
                        }
                        _textBlock.Text = text.Replace('\xA0'.ToString(), " ");
                    }
                }
                else
                {
                    // With no character spacing but non-zero word spacing, the text is split at
                    // no-break spaces so each gap can take the word spacing. The fresh block is
                    // again discarded first.
                    if (Math.Abs(_tState.Tw) > 0.01 && text.Length > 1 && text.IndexOf('\xA0') > -1)
                    {
                        _textBlock = null;
                        SplitShowString(text, '\xA0', dxTotal, fastModeSingleCharDx);
                        return;
                    }
                    _textBlock.Text = text.Replace('\xA0'.ToString(), " ");
                }
            }

            // Rendering mode 3 is invisible text, so the block gets no foreground.
            if (_tState.Tr == 3)
            {
                _textBlock.Foreground = null;
            }
            else if (_tState.Tr == 9 && _gState.Stroke != null && _gState.Fill != null && _gState.Stroke.Color != _gState.Fill.Color)
            {
                _textBlock.Foreground = _gState.Stroke;
            }
            else if (_gState.Fill != null)
            {
                _textBlock.Foreground = _gState.Fill;
            }

            var scale = SetTextblockWidth(_textBlock, dxTotal, fastModeSingleCharDx, doubleCharIndex);
            // Character spacing above 16 turns off scaling.
            if (_tState.Tc > 16)
            {
                scale = null;
            }
            // The scale and the current transform go on the block. The parser is notified before
            // the block joins the canvas.
            _gState.ApplyTransforms(_textBlock, scale);
            _page.Parser.OnTextBlockAdded(_textBlock);
            _gState.Canvas.Children.Add(_textBlock);

            // Inside a text object, a block matching the previous one (same text, same font
            // object, TD seen, equal operand bytes) is drawn but not recorded. A repeated string
            // is therefore indexed once.
            if (_isStartText && _preText != null && _preText == _textBlock.Text && _hasTD && object.ReferenceEquals(_prePdfObject, fontObject)
                && _preToken != null && _preToken is byte[] && preToken is byte[] && _page.IsEqualBytes(_preToken as byte[], preToken as byte[]))
            {
                return;
            }
            // The position advances by the length of the input text, which can differ from the
            // block's text for two-character indexes.
            _textBlockIndex[_textBlock] = _textIndex;
            _textIndex += text.Length;
            _preText = _textBlock.Text;
        }

        /// <summary>
        /// Shows each piece between separators and each separator as its own block, skipping empty
        /// pieces. "ab\xA0\xA0c" shows "ab", then separator, separator, then "c".
        /// </summary>
        void SplitShowString(string str, char c, double dxTotal = double.NaN, double fastModeSingleCharDx = double.NaN)
        {
            int start = 0;
            while (true)
            {
                int index = str.IndexOf(c, start);
                if (index == -1)
                {
                    if (str.Length - start > 0)
                    {
                        ShowString(str.Substring(start, str.Length - start), dxTotal, fastModeSingleCharDx);
                    }
                    return;
                }

                var part = str.Substring(start, index - start);
                if (!string.IsNullOrEmpty(part))
                {
                    ShowString(part, dxTotal, fastModeSingleCharDx);
                }
                start = index + 1;
                ShowString(c.ToString(), dxTotal, fastModeSingleCharDx);
            }
        }

        /// <summary>
        /// Pops a colour-space operand and maps it to one ColorSpace value. Names that are not
        /// device spaces are resolved through the page's /ColorSpace resources, either as an array
        /// whose first element names the family or as a bare name. Selecting a Separation space
        /// with a DeviceCMYK alternate also prepares its tint function.
        /// </summary>
        ColorSpace PopColorSpace()
        {
            _currentFunctionKey = null;
            var name = (string)_stack.Pop();
            switch (name)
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

            var resource = _page.PdfObject.GetResource("/ColorSpace");
            if (resource == null)
            {
                return ColorSpace.Unsupported;
            }

            object value;
            if (!resource.TryGetValue(name, out value))
            {
                return ColorSpace.Unsupported;
            }

            var list = PdfObject.Dereference(value) as List<object>;
            string family = null;
            if (list != null)
            {
                family = (string)list[0];
            }
            else if (value is string)
            {
                family = value as string;
            }
            if (family == null)
            {
                return ColorSpace.Unsupported;
            }

            // CalGray counts as gray; CalRGB, Lab and a resource naming DeviceRGB count as RGB.
            switch (family)
            {
                case "/CalGray":
                    return ColorSpace.Gray;

                case "/CalRGB":
                case "/DeviceRGB":
                case "/Lab":
                    return ColorSpace.RGB;

                // ICCBased: the profile's component count /N picks gray (1), RGB (3) or CMYK (4).
                // Other counts are unsupported.
                case "/ICCBased":
                    if (list != null && list.Count > 1)
                    {
                        var profile = (PdfObject)list[1];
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
                    return ColorSpace.Unsupported;

                // A Separation array has the form [/Separation name alternate tintTransform]. With
                // a DeviceCMYK alternate, the tint function comes from the cache by name, or is
                // built from the function dictionary and cached; a sampled (type 0) function in a
                // stream also reads its samples. A parse error leaves no function, so PopColor
                // falls back to gray.
                case "/Separation":
                    {
                        var cmykObject = _page.PdfObject.GetPdfObject("/DeviceCMYK");
                        if (list.Count == 4 && list[2] is string && (string)list[2] == "/DeviceCMYK")
                        {
                            var key = list[1].ToString();
                            if (_functionDic.ContainsKey(key))
                            {
                                _currentFunctionKey = key;
                            }
                            else
                            {
                                var tintTransform = list[3];
                                Dictionary<string, object> functionDictionary = null;
                                if (tintTransform is PdfObject)
                                {
                                    functionDictionary = (tintTransform as PdfObject).Content as Dictionary<string, object>;
                                }
                                else if (tintTransform is Dictionary<string, object>)
                                {
                                    functionDictionary = tintTransform as Dictionary<string, object>;
                                }

                                if (functionDictionary != null)
                                {
                                    try
                                    {
                                        var function = PdfFunction.getFunction(functionDictionary);
                                        if (function is FunctionType0 && tintTransform is PdfObject)
                                        {
                                            var sampledFunction = function as FunctionType0;
                                            sampledFunction.readSamples((tintTransform as PdfObject).GetStreamData());
                                            _currentFunctionKey = key;
                                            _functionDic.Add(key, sampledFunction);
                                        }
                                        else
                                        {
                                            _currentFunctionKey = key;
                                            _functionDic.Add(key, function);
                                        }
                                    }
                                    catch (PdfParserException)
                                    {
                                    }
                                }
                            }
                        }
                        // Returns CMYK when the page object has a /DeviceCMYK entry, otherwise
                        // Separation.
                        return cmykObject != null ? ColorSpace.CMYK : ColorSpace.Separation;
                    }

                default:
                    return ColorSpace.Unsupported;
            }
        }

        /// <summary>
        /// Pops colour components for the given space, in reverse order, and builds a brush with
        /// the given alpha. A missing or unparsable value leaves the channels at 0, giving black at
        /// that alpha.
        /// </summary>
        SolidColorBrush PopColor(byte alpha, ColorSpace colorSpace)
        {
            var color = new Color();
            color.A = alpha;

            switch (colorSpace)
            {
                case ColorSpace.Gray:
                    {
                        double gray;
                        if (TryPopDouble(out gray))
                        {
                            // Gray values are truncated to a byte, so 0.5 gives 127.
                            color.R = color.G = color.B = (byte)(gray * 255);
                        }
                    }
                    break;

                case ColorSpace.RGB:
                    {
                        double r, g, b;
                        if (TryPopDouble(out b) && TryPopDouble(out g) && TryPopDouble(out r))
                        {
                            color.R = (byte)(r * 255);
                            color.G = (byte)(g * 255);
                            color.B = (byte)(b * 255);
                        }
                    }
                    break;

                case ColorSpace.CMYK:
                    {
                        double c, m, y, k;
                        if (TryPopDouble(out k) && TryPopDouble(out y) && TryPopDouble(out m) && TryPopDouble(out c))
                        {
                            // The expression equals (1 - c)(1 - k) times 255. c 0.2 and k 0.5 give
                            // 0.8 × 0.5 × 255 = 102.
                            color.R = (byte)((c * (k - 1) + 1 - k) * 255);
                            color.G = (byte)((m * (k - 1) + 1 - k) * 255);
                            color.B = (byte)((y * (k - 1) + 1 - k) * 255);
                        }
                    }
                    break;

                case ColorSpace.Separation:
                    {
                        double tint;
                        if (TryPopDouble(out tint))
                        {
                            if (_currentFunctionKey != null && _functionDic.ContainsKey(_currentFunctionKey))
                            {
                                var function = _functionDic[_currentFunctionKey];
                                // Function types 0 and 2 are evaluated to four outputs read as C,
                                // M, Y and K. Other types, and the case with no cached function,
                                // use gray 1 - tint, so tint 1 is black and tint 0 is white.
                                switch (function.Type)
                                {
                                    case 0:
                                    case 2:
                                        var output = new double[4];
                                        function.calculate(new double[] { tint }, 0, output, 0);
                                        double k = output[3];
                                        double y = output[2];
                                        double m = output[1];
                                        double c = output[0];
                                        color.R = (byte)((c * (k - 1) + 1 - k) * 255);
                                        color.G = (byte)((m * (k - 1) + 1 - k) * 255);
                                        color.B = (byte)((y * (k - 1) + 1 - k) * 255);
                                        break;

                                    default:
                                        color.R = color.G = color.B = (byte)((1 - tint) * 255);
                                        break;
                                }
                            }
                            else
                            {
                                color.R = color.G = color.B = (byte)((1 - tint) * 255);
                            }
                        }
                    }
                    break;

                // Pattern: the name operand is queued for the next fill, and the returned brush is
                // black at the current alpha.
                case ColorSpace.Pattern:
                    if (_stack.Count > 0)
                    {
                        _patterns.Push(_stack.Pop().ToString());
                    }
                    break;
            }

            return new SolidColorBrush(color);
        }

        /// <summary>
        /// Resolves a pattern name through /Pattern. Type 1 draws a tiling pattern, type 2 hands
        /// the shading brush to pathFill, and unknown names and types do nothing.
        /// </summary>
        void FillPattern(string key, Action<Brush> pathFill = null)
        {
            var resource = _page.PdfObject.GetResource("/Pattern");
            object value;
            if (resource != null && resource.TryGetValue(key, out value) && value is PdfObject)
            {
                var pattern = value as PdfObject;
                double patternType;
                var type = pattern.GetValue("/PatternType");
                if (type != null && Util.TryParseDouble(type, out patternType))
                {
                    switch ((int)patternType)
                    {
                        case 1:
                            AddTilingPatterns(pattern);
                            break;
                        case 2:
                            AddShadingPatterns(pattern, pathFill);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the whole page synchronously and returns the text-block positions. It reads the
        /// header, then all content without a time limit, then the annotations. Each access repeats
        /// these steps on the same element.
        /// </summary>
        internal Dictionary<TextBlock, int> TextBlockIndex
        {
            get
            {
                this.LoadHeader();
                this.ContinueLoadingCommands(TimeSpan.Zero);
                this.LoadAnnotations();
                return _textBlockIndex;
            }
        }
        public bool IsFullyLoaded { get; set; }
        /// <summary>
        /// Dispatches by /Subtype. Subtypes that are not listed are ignored.
        /// </summary>
        void ProcessAnnotation(Dictionary<string, object> annot)
        {
            if (annot == null)
            {
                return;
            }

            object val = null;
            annot.TryGetValue("/Subtype", out val);
            switch (val as string)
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
                case "/Highlight":
                case "/Caret":
                case "/Text":
                case "/FreeText":
                    AddWidget(annot);  
                    break;
            } 
          
        }
        /// <summary>
        /// Adds a transparent clickable rectangle over a link. The annotation is registered before
        /// validation, so a link without a usable /Rect or without /Dest or /A is rejected once and
        /// skipped afterwards.
        /// </summary>
        void AddLinks(Dictionary<string, object> annot)
        {
            if (!_dicLinkControl.ContainsKey(annot))
            {
                _dicLinkControl[annot] = null;
            }
            else
            {
                return;
            }
            object val;
            annot.TryGetValue("/Rect", out val);
            var rect = val as List<object>;
            if (rect == null || rect.Count < 4)
            {
                return;
            }

            if (!annot.ContainsKey("/Dest") && !annot.ContainsKey("/A"))
            {
                return;
            }

            double x0 = Util.ParseDouble(rect[0]);
            double y0 = Util.ParseDouble(rect[1]);
            double x1 = Util.ParseDouble(rect[2]);
            double y1 = Util.ParseDouble(rect[3]);
            Rectangle r = new Rectangle();
            // Left and Top are in PDF user units. The canvas transform flips Y, so the smaller y,
            // the lower edge in PDF terms, goes into Top.
            r.SetValue(Canvas.LeftProperty, x0);
            r.SetValue(Canvas.TopProperty, Math.Min(y0, y1));
            r.Width = Math.Abs(x1 - x0);
            r.Height = Math.Abs(y1 - y0);
            // Opacity 0 hides the fill, while a non-null fill keeps the rectangle hit-testable.
            r.Fill = _brBlack;
            r.Opacity = 0.0;
            r.Cursor = Cursors.Hand;
            r.Tag = annot;
            r.MouseEnter += r_MouseEnter;
            r.MouseLeave += r_MouseLeave;
            r.MouseLeftButtonDown += r_MouseLeftButtonDown;
            Children.Add(r);
            _dicLinkControl[annot] = r;
        }

        void r_MouseEnter(object sender, MouseEventArgs e)
        {
            var r = sender as Rectangle;
            // Hovering shows a faint tint over the link area.
            r.Opacity = 0.1;
        }

        void r_MouseLeave(object sender, MouseEventArgs e)
        {
            var r = sender as Rectangle;
            r.Opacity = 0.0;
        }

        void r_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var r = sender as Rectangle;
            var annot = r.Tag as Dictionary<string, object>;
            // Navigation is handed to the parser together with the link's annotation dictionary
            // and the page list.
            _page.Parser.OnNavigateLink(annot, _page.Parser.Pages);
        }

        /// <summary>
        /// Draws the normal appearance of a widget or markup annotation. Form fields are registered
        /// once; other annotations are skipped only when already in _pageAnnotationDictionary. The
        /// appearance is /AP /N, either a stream or a dictionary of state streams, of which the
        /// first value is used.
        /// </summary>
        void AddWidget(Dictionary<string, object> annot)
        {
            if (AnnotationHelper.IsWiget(annot) && AnnotationHelper.GetFieldType(annot) != null)
            {
                if (!_dicFormFieldControl.ContainsKey(annot))
                {
                    _dicFormFieldControl[annot] = null;
                }
                else
                {
                    return;
                }
            }

            if (_pageAnnotationDictionary.ContainsKey(annot))
            {
                return;
            }

            object val;
            annot.TryGetValue("/Rect", out val);
            var rect = val as List<object>;
            if (rect == null || rect.Count < 4)
            {
                return;
            }

            double x0 = Util.ParseDouble(rect[0]);
            double y0 = Util.ParseDouble(rect[1]);
            double x1 = Util.ParseDouble(rect[2]);
            double y1 = Util.ParseDouble(rect[3]);            

            annot.TryGetValue("/AP", out val);
            var ap = val as Dictionary<string, object>;
            if (ap == null)
            {
                return;
            }

            ap.TryGetValue("/N", out val);
            PdfObject xObject = val as PdfObject;

            if (xObject == null)
            {
                var dic = val as Dictionary<string, object>;
                if (dic != null && dic.Count > 0)
                {
                    xObject = dic.Values.ToArray()[0] as PdfObject;
                }                    
            }
            if (xObject == null)
            {
                return;
            }
                                   
            // The appearance is drawn with its origin moved to the rectangle's lower-left corner.
            // A saved state surrounds it so the translation does not leak out.
            SaveGraphicsState();          
            _gState.Matrix = Util.AppendMatrix(new Matrix(1, 0, 0, 1, x0, y0), _gState.Matrix);           
            AddInset(xObject, annot);                                   
            RestoreGraphicsState();
        }
       
        /// <summary>
        /// Draws a form XObject or an annotation's appearance stream by running its content inside
        /// a saved state. Annotation kinds with special handling become controls or sticky notes
        /// instead of plain drawing.
        /// </summary>
        void AddInset(PdfObject xObject, Dictionary<string, object> annot = null)
        {
            if (_xObjectsInUse.Contains(xObject))
            {
                return;
            }
            _xObjectsInUse.Add(xObject);

            SaveGraphicsState();

            //TilingType only for /Pattern XObject
            var val = xObject.GetValue("/TilingType");
            double tilingType;
            if (val != null && Util.TryParseDouble(val, out tilingType))
            {
                // Tiling type 3 discards the inherited transform.
                switch ((int)tilingType)
                {
                    case 3:
                        _gState.Matrix = Matrix.Identity;
                        break;
                }
            }

            //Matrix
            var obj = xObject.GetValue("/Matrix");
            var m4 = obj as List<object>;
            // /Matrix is combined with the current transform, form matrix first.
            if (m4 != null)
            {
                _gState.Matrix = Util.AppendMatrix(new Matrix(Util.ParseDouble(m4[0]), Util.ParseDouble(m4[1]), Util.ParseDouble(m4[2]), Util.ParseDouble(m4[3]), Util.ParseDouble(m4[4]), Util.ParseDouble(m4[5])), _gState.Matrix);
            }

            //BBox
            var rect = xObject.GetValue("/BBox") as List<object>;
            // The bounding box becomes the clip. A widget box with a zero right or top edge takes
            // its size from the annotation rectangle. The path is cleared after clipping so it
            // does not reach the form's own painting.
            if (rect != null)
            {
                double x0 = Util.ParseDouble(rect[0]);
                double y0 = Util.ParseDouble(rect[1]);
                double x1 = Util.ParseDouble(rect[2]);
                double y1 = Util.ParseDouble(rect[3]);

                if (annot != null && AnnotationHelper.IsWiget(annot))
                {
                    if (x1 == 0 || y1 == 0)
                    {                       
                        Size widgetSize = GetSize(annot);
                        x1 = widgetSize.Width;
                        y1 = widgetSize.Height;
                    }
                }
                //clip
                _gState.Path.Add(new Point(x0, y0));
                _gState.Path.Add(new Point(x0, y1));
                _gState.Path.Add(new Point(x1, y1));
                _gState.Path.Add(new Point(x1, y0));
                _gState.Path.Add(new Point(x0, y0));
                _gState.Path.Add(new Point(x0, y0));
                _gState.SetClippingPath(FillRule.Nonzero);
                _gState.Path.Clear();
            }
            // While the nested stream runs, the page's object is the form, so resource lookups hit
            // the form's resources, and the form points back to the page. Both links are restored
            // afterwards.
            var pageObject = _page.PdfObject;
            var pageParent = xObject.PageParentForXObject;
            _page.PdfObject = xObject;
            xObject.PageParentForXObject = pageObject;
            var data = PdfPage.GetContentData(xObject);
                       
            using (var ms = new MemoryStream(data))
            using (var binReader = new BinaryReader(ms, Encoding.Default))
            {
                if (annot == null)
                {
                    RunLoop(binReader, System.TimeSpan.Zero);
                }
                else 
                {
                    // Form fields other than signatures become WPF controls, highlight and text
                    // annotations become sticky notes, and anything else is drawn normally.
                    if (AnnotationHelper.IsWiget(annot) && AnnotationHelper.GetFieldType(annot) != "/Sig")
                    {
                        InitialAcroForm(binReader, annot);
                    }
                    else if (AnnotationHelper.IsHighLight(annot))
                    {
                        AddHightlightStickyNote(binReader, annot);
                    }
                    else if (AnnotationHelper.IsText(annot))
                    {
                        AddTextStickyNote(binReader, annot);
                    }
                    else
                    {
                        RunLoop(binReader, System.TimeSpan.Zero);
                    }
                   
                }
            }
            _page.PdfObject = pageObject;
            xObject.PageParentForXObject = pageParent;

            // The states are restored after the page object, and the guard entry is removed last
            // so the object can be drawn again later.
            RestoreGraphicsState();
            _xObjectsInUse.Remove(xObject);
        }
        /// <summary>
        /// Builds a shader from the object's /Shading dictionary, or from the object itself when it
        /// is the shading, and passes its brush to pathFill. Parser errors are swallowed and leave
        /// the path unfilled.
        /// </summary>
        void AddShadingPatterns(PdfObject xObject, Action<Brush> pathFill = null)
        {
            var shading = xObject.GetDictionary("/Shading");
            if (shading == null)
            {
                shading = xObject.Content as Dictionary<string, object>;
            }
            if (shading != null)
            {
                try
                {
                    var shadingobject = PdfShader.GetShader(shading);
                    //set path's fill
                    if (pathFill != null)
                    {
                        pathFill(shadingobject.GetBrush());
                    }
                }
                catch (PdfParserException)
                {
                }
            }
        }
        /// <summary>
        /// Draws a tiling pattern by running its content stream. Each Do inside it gets a nested
        /// canvas that carries the current transform.
        /// </summary>
        void AddTilingPatterns(PdfObject xObject)
        {
            if (_xObjectsInUse.Contains(xObject))
            {
                return;
            }
            _xObjectsInUse.Add(xObject);

            SaveGraphicsState();
           
            //TilingType only for /Pattern XObject
            var val = xObject.GetValue("/TilingType");
            double tilingType = 0;
            if (val != null && Util.TryParseDouble(val, out tilingType))
            {
                switch ((int)tilingType)
                {
                    // Tiling type 2 clips to the path being filled, then clears that path.
                    case 2:
                        if (_gState.Path.Count != 0)
                        {
                            _gState.SetClippingPath(FillRule.Nonzero);
                            _gState.Path.Clear();
                        }
                        break;
                }
            }

            //Matrix
            var obj = xObject.GetValue("/Matrix");
            var m4 = obj as List<object>;
            // The pattern matrix replaces the current transform instead of being combined with it.
            if (m4 != null)
            {
                _gState.Matrix = new Matrix(Util.ParseDouble(m4[0]), Util.ParseDouble(m4[1]), Util.ParseDouble(m4[2]), Util.ParseDouble(m4[3]), Util.ParseDouble(m4[4]), Util.ParseDouble(m4[5]));
            }

            var pageObject = _page.PdfObject;
            var pageParent = xObject.PageParentForXObject;
            _page.PdfObject = xObject;
            xObject.PageParentForXObject = pageObject;
            var data = PdfPage.GetContentData(xObject);

            using (var ms = new MemoryStream(data))
            using (var binReader = new BinaryReader(ms, Encoding.Default))
            {
                // Before each Do, a nested canvas with the current transforms becomes the drawing
                // target and the transform resets to identity, so the canvas positions the invoked
                // object. For tiling type 2 the canvas is also shifted by its vertical scale M22.
                RunLoop(binReader, System.TimeSpan.Zero, (tok) =>
                {
                    if (tok == "Do") //Create a canvas here
                    {
                        var canvas = new Canvas();
                        _gState.ApplyTransforms(canvas);
                        _gState.Canvas.Children.Add(canvas);
                        _gState.Canvas = canvas;

                        var transform = canvas.RenderTransform;
                        
                        var matrixTransform = transform as MatrixTransform;
                        var m = matrixTransform.Matrix;
                        matrixTransform.Matrix = new Matrix(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY - ((int)tilingType == 2 ? m.M22 : 0));
                        
                        _gState.Matrix = Matrix.Identity;
                    }
                    return true;
                });
            }
            _page.PdfObject = pageObject;
            xObject.PageParentForXObject = pageParent;

            RestoreGraphicsState();
            _xObjectsInUse.Remove(xObject);
        }
        /// <summary>
        /// Builds the control for a form field from its type (/Tx, /Ch, /Btn) and flags. It then
        /// runs the appearance stream with text-showing operators intercepted, so their text is
        /// collected instead of drawn.
        /// </summary>
        void InitialAcroForm(BinaryReader br, Dictionary<string, object> annot)
        {

            var ffType = AnnotationHelper.GetFieldType(annot);
            var stringFullName = AnnotationHelper.GetFieldFullName(annot);
            var annotParent = AnnotationHelper.GetParent(annot);
            uint ff = AnnotationHelper.GetFf(annot);

            switch (ffType)
            {
                case "/Tx":
                    string renderString = "";
                    // The handler pops the Tj or TJ operand. A byte string is decoded with the
                    // current font and appended; a TJ array is popped without adding text.
                    // Returning false skips drawing.
                    RunLoop(br, System.TimeSpan.Zero, (tok) =>
                    {
                        switch (tok)
                        {
                            case "TJ":
                            case "Tj":
                                var bytes = _stack.Pop() as byte[];
                                if (bytes != null)
                                {
                                    renderString += _tState.GetString(bytes);
                                }
                                return false;
                        }
                        return true;
                    });
             
                    // Any /V text set when the box was created is replaced by the text collected
                    // from the appearance stream.
                    if (this.IsPasswordBox(ff))
                    {
                        var passwordBox = this.ShowFormPasswordBox(annot);
                        SetAppearnce(passwordBox, annot);
                        passwordBox.Password = renderString;
                        Canvas.SetZIndex(passwordBox, 1);
                        passwordBox.BorderThickness = new Thickness(0);
                        passwordBox.MinHeight = 0;
                        passwordBox.MinWidth = 0;
                    }
                    else
                    {
                        var textBox = this.ShowFormTextBox(annot);
                        SetAppearnce(textBox, annot);
                        textBox.Text = renderString;
                        Canvas.SetZIndex(textBox, 1);
                        textBox.BorderThickness = new Thickness(0);
                        textBox.IsReadOnly = IsReadOnly(ff);
                    }

                    break;

                case "/Ch":
                    ItemsControl control = ShowFormChoice(annot);
                    
                    int selectedIndex = -1;
                    
                    if (annot.ContainsKey("/I"))
                    {
                        var lstI = annot["/I"] as List<object>;

                        if (lstI != null)
                        {
                            // The first entry of /I is the selected index; -1 selects nothing.
                            selectedIndex = Convert.ToInt32(lstI[0].ToString());
                        }
                    }

                    (control as Selector).SelectedIndex = selectedIndex;
                    SetAppearnce(control, annot);

                    Canvas.SetZIndex(control, 1);
                    control.BorderThickness = new Thickness(0);
                    string chRenderString = "";
                    // Fill operators are skipped for list boxes and run for combo boxes.
                    RunLoop(br, System.TimeSpan.Zero, (tok) =>
                    {
                        switch (tok)
                        {
                            case "TJ":
                            case "Tj":
                                var bytes = _stack.Pop() as byte[];
                                if (bytes != null)
                                {
                                    chRenderString += _tState.GetString(bytes);
                                }
                                return false;
                            case "F":
                            case "f":
                                bool isFormFont = !(control is ListBox);
                                return isFormFont;
                        }
                        return true;
                    });
                    break;

                case "/Btn":

                    // Push buttons take their caption from /MK /CA. Check boxes and radio buttons
                    // are checked unless /AS is /Off, and radio buttons that share a full field
                    // name form one group.
                    if (this.IsButton(ff))
                    {
                        Button button = this.ShowFormButton<Button>(annot);                       
                        SetAppearnce(button, annot, mkCallback: (string tok, object mkChild) =>
                        {
                            if (tok == "/CA")
                            {
                                button.Content = PdfEncoding.GetString(mkChild as byte[]);
                            }
                        });
                        SetControlButtonTemplate(button);
                    }
                    else if (this.IsCheckBox(ff))
                    {
                        CheckBox checkBox = this.ShowFormButton<CheckBox>(annot, (Control buttonbase) => AlignAtCenter(buttonbase, 12));
                        SetAppearnce(checkBox, annot);
                        if (annot.ContainsKey("/AS"))
                        {
                            checkBox.IsChecked = annot["/AS"].ToString() != "/Off";
                        }
                        else
                        {
                            checkBox.IsChecked = false;
                        }
                        SetControlCheckBoxTemplate(checkBox);
                    }
                    else if (this.IsRadioButton(ff))
                    {
                        RadioButton radioButton = this.ShowFormButton<RadioButton>(annot, (Control buttonbase) => AlignAtCenter(buttonbase, 20));
                        SetAppearnce(radioButton, annot, backgroundBrush: new SolidColorBrush(Colors.White), foregroundBrush: new SolidColorBrush(Colors.Black));
                        radioButton.GroupName = stringFullName;
                        if (annot.ContainsKey("/AS"))
                        {
                            radioButton.IsChecked = annot["/AS"].ToString() != "/Off";
                        }
                        else { radioButton.IsChecked = false; }
                        SetControlRadioButtonTemplate(radioButton);
                    }
                    string btnRenderString = "";
                    RunLoop(br, System.TimeSpan.Zero, (tok) =>
                    {
                        switch (tok)
                        {
                            case "TJ":
                            case "Tj":
                                var bytes = _stack.Pop() as byte[];
                                if (bytes != null)
                                {
                                    btnRenderString += _tState.GetString(bytes);
                                }
                                return false;
                        }
                        return true;
                    });
                    break;
            }
        }
        
        /// <summary>
        /// Styles a field control from /MK and /DA. Background defaults to transparent and
        /// foreground to black. /MK entries other than /BC and /BG go to mkCallback. /DA is read
        /// from the annotation or its parent and scanned for Tf and rg: "/F1 9 Tf 1 0 0 rg" gives
        /// font family F1, size 9 and a red foreground.
        /// </summary>
        private void SetAppearnce(Control control, Dictionary<string, object> annot, Action<string, object> mkCallback = null, 
            SolidColorBrush borderBrush = null, SolidColorBrush backgroundBrush = null, SolidColorBrush foregroundBrush = null)
        {
            object AP = null;
            if (backgroundBrush == null)
                backgroundBrush = new SolidColorBrush(Colors.Transparent);
            if (foregroundBrush == null)
                foregroundBrush = new SolidColorBrush(Colors.Black);
            if (annot.TryGetValue("/MK", out AP))
            {
                Dictionary<string, object> mk = AP as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> mkChild in mk)
                {
                    if (mkChild.Key == "/BC" || mkChild.Key == "/BG")
                        continue;

                    if (mkCallback != null)
                    {
                        mkCallback(mkChild.Key, mkChild.Value);
                    }
                }
            }
            object DA = null;
            byte[] b = null;
            if (annot.TryGetValue("/DA", out DA))
            {
                b = DA as byte[];
            }
            else
            {
                var parent = AnnotationHelper.GetParent(annot);
                if (parent != null)
                {
                    b = parent.GetValue("/DA") as byte[];
                }
            }
            if (b != null)
            {
                // Slashes are removed so the font resource name can be used directly as a family
                // name.
                string str = Encoding.Default.GetString(b, 0, b.Length).Replace("/", "");
                string[] arr = str.Split(' ');
                FontFamily fontFamily = null;
                double fontSize = 0;
                Color color = Colors.Black;
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i] == "Tf")
                    {
                        fontFamily = new FontFamily(arr[i - 2]);
                        fontSize = double.Parse(arr[i - 1], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (arr[i] == "rg")
                    {
                        double k = double.Parse(arr[i - 3], System.Globalization.CultureInfo.InvariantCulture);
                        double j = double.Parse(arr[i - 2], System.Globalization.CultureInfo.InvariantCulture);
                        double p = double.Parse(arr[i - 1], System.Globalization.CultureInfo.InvariantCulture);
                        color = Color.FromArgb(255, (byte)(k * 255), (byte)(j * 255), (byte)(p * 255));
                        foregroundBrush = new SolidColorBrush(color);
                    }
                }
                if (fontSize > 0)
                {
                    control.FontSize = fontSize;
                }
                control.Foreground = foregroundBrush;
                if (fontFamily != null)
                {
                    control.FontFamily = fontFamily;
                }
            }
            // The border brush defaults to null, which clears the control's border unless one is
            // passed.
            control.BorderBrush = borderBrush;
            control.Background = backgroundBrush;
            control.Foreground = foregroundBrush;
            
        }

        void SetElementSize(FrameworkElement element, Dictionary<string, object> annot)
        {
            var size = GetSize(annot);
            element.Width = size.Width;
            element.Height = size.Height;
          
        }

        private Point GetStartPoint(Dictionary<string, object> annot)
        {
            var rect = AnnotationHelper.GetRect(annot);
            return new Point(rect.X, rect.Y);
        }

        /// <summary>
        /// Annotation colour arrays: one component is gray, three RGB and four CMYK (same formula
        /// as PopColor). An empty array gives transparent and other counts give white.
        /// </summary>
        private Color GetColorbyCount(List<object> listObj)
        {
            if (listObj.Count == 0)
            {
                return Colors.Transparent;
            }

            double[] nums = new double[listObj.Count];
            for (int i = 0; i < nums.Length; i++)
            {
                nums[i] = (double.Parse(listObj[i].ToString()));
            }
            if (nums.Length == 1)
            {
                return Color.FromArgb(255, (byte)(nums[0] * 255), (byte)(nums[0] * 255), (byte)(nums[0] * 255));
            }
            else if (nums.Length == 3)
            {
                return Color.FromArgb(255, (byte)(nums[0] * 255), (byte)(nums[1] * 255), (byte)(nums[2] * 255));
            }
            else if (nums.Length == 4)
            {
                double c = nums[0];
                double m = nums[1];
                double y = nums[2];
                double k = nums[3];
                byte r = (byte)((c * (k - 1) + 1 - k) * 255);
                byte g = (byte)((m * (k - 1) + 1 - k) * 255);
                byte b = (byte)((y * (k - 1) + 1 - k) * 255);

                return Color.FromArgb(255, r, g, b);
            }
            return Colors.White;
        }

        // add for fix bug: bookmark query has utf16HeadBytes
        private string GetStringRemoveUnicodeHead(byte[] data)
        {
            // A leading 0xFE 0xFF byte-order mark means UTF-16 big-endian text, and the mark is
            // removed before decoding. Anything else, including data that is only the two-byte
            // mark, goes through PdfEncoding.
            if (data.Length > 2 && (data[0] == 0xFE && data[1] == 0xFF))
            {
                var array = new byte[data.Length - 2];
                Array.Copy(data, 2, array, 0, array.Length);
                data = array;
                return Encoding.BigEndianUnicode.GetString(array, 0, array.Length);
            }
            else
            {
                return PdfEncoding.GetString(data);
            }
        }

        private void SetControlComboBoxTemplate(ComboBox comboBox)
        {
            ControlTemplate ct = null;
            // Custom combo box template, parsed through PlatformIndependent. A failed parse keeps
            // the default template.
            string xaml = @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' 
		 xmlns:System='clr-namespace:System;assembly=mscorlib' TargetType='ComboBox'>
		<Grid>
							<Grid.Resources>
<Style x:Name='comboToggleStyle' TargetType='ToggleButton'>
									<Setter Property='Foreground' Value='#FF333333'/>
									<Setter Property='Background' Value='#FF1F3B53'/>
									<Setter Property='BorderBrush'>
										<Setter.Value>
											<LinearGradientBrush EndPoint='0.5,1' StartPoint='0.5,0'>
												<GradientStop Color='#FFA3AEB9' Offset='0'/>
												<GradientStop Color='#FF8399A9' Offset='0.375'/>
												<GradientStop Color='#FF718597' Offset='0.375'/>
												<GradientStop Color='#FF617584' Offset='1'/>
											</LinearGradientBrush>
										</Setter.Value>
									</Setter>
									<Setter Property='BorderThickness' Value='1'/>
									<Setter Property='Padding' Value='3'/>
									<Setter Property='Template'>
										<Setter.Value>
											<ControlTemplate TargetType='ToggleButton'>
												<Grid>
													<VisualStateManager.VisualStateGroups>
														<VisualStateGroup x:Name='CommonStates'>
															<VisualState x:Name='Normal'/>
															<VisualState x:Name='MouseOver'>
																<Storyboard>
																	<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundOverlay'/>
																	<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
																	<ColorAnimation Duration='0' To='#7FFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
																	<ColorAnimation Duration='0' To='#CCFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
																	<ColorAnimation Duration='0' To='#F2FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
																</Storyboard>
															</VisualState>
															<VisualState x:Name='Pressed'>
																<Storyboard>
																	<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundOverlay2'/>
																	<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='Highlight'/>
																	<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
																	<ColorAnimation Duration='0' To='#E5FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
																	<ColorAnimation Duration='0' To='#BCFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
																	<ColorAnimation Duration='0' To='#6BFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
																	<ColorAnimation Duration='0' To='#F2FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[0].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
																</Storyboard>
															</VisualState>
															<VisualState x:Name='Disabled'/>
														</VisualStateGroup>
														<VisualStateGroup x:Name='CheckStates'>
															<VisualState x:Name='Checked'>
																<Storyboard>
																	<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='BackgroundOverlay3'/>
																	<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='Highlight'/>
																	<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='BackgroundGradient2'/>
																	<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
																	<ColorAnimation Duration='0' To='#E5FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient2'/>
																	<ColorAnimation Duration='0' To='#BCFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient2'/>
																	<ColorAnimation Duration='0' To='#6BFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient2'/>
																	<ColorAnimation Duration='0' To='#F2FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[0].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient2'/>
																</Storyboard>
															</VisualState>
															<VisualState x:Name='Unchecked'/>
														</VisualStateGroup>
														<VisualStateGroup x:Name='FocusStates'>
															<VisualState x:Name='Focused'>
																<Storyboard>
																	<ObjectAnimationUsingKeyFrames Duration='0' Storyboard.TargetProperty='Visibility' Storyboard.TargetName='FocusVisualElement'>
																		<DiscreteObjectKeyFrame KeyTime='0'>
																			<DiscreteObjectKeyFrame.Value>
																				<Visibility>Visible</Visibility>
																			</DiscreteObjectKeyFrame.Value>
																		</DiscreteObjectKeyFrame>
																	</ObjectAnimationUsingKeyFrames>
																</Storyboard>
															</VisualState>
															<VisualState x:Name='Unfocused'/>
														</VisualStateGroup>
													</VisualStateManager.VisualStateGroups>
													<Rectangle x:Name='Background' Fill='{TemplateBinding Background}' RadiusY='3' RadiusX='3' Stroke='{TemplateBinding BorderBrush}' StrokeThickness='{TemplateBinding BorderThickness}'/>
													<Rectangle x:Name='BackgroundOverlay' Fill='#FF448DCA' Opacity='0' RadiusY='3' RadiusX='3' Stroke='#00000000' StrokeThickness='{TemplateBinding BorderThickness}'/>
													<Rectangle x:Name='BackgroundOverlay2' Fill='#FF448DCA' Opacity='0' RadiusY='3' RadiusX='3' Stroke='#00000000' StrokeThickness='{TemplateBinding BorderThickness}'/>
													<Rectangle x:Name='BackgroundGradient' Opacity='0' Margin='{TemplateBinding BorderThickness}' RadiusY='2' RadiusX='2' Stroke='#FFFFFFFF' StrokeThickness='1'>
														<Rectangle.Fill>
															<LinearGradientBrush EndPoint='.7,1' StartPoint='.7,0'>
																<GradientStop Color='#FFFFFFFF' Offset='0'/>
																<GradientStop Color='#F9FFFFFF' Offset='0.375'/>
																<GradientStop Color='#E5FFFFFF' Offset='0.625'/>
																<GradientStop Color='#C6FFFFFF' Offset='1'/>
															</LinearGradientBrush>
														</Rectangle.Fill>
													</Rectangle>
													<Rectangle x:Name='BackgroundOverlay3' Fill='#FF448DCA' Opacity='0' RadiusY='3' RadiusX='3' Stroke='#00000000' StrokeThickness='{TemplateBinding BorderThickness}'/>
													<Rectangle x:Name='BackgroundGradient2' Margin='{TemplateBinding BorderThickness}' Opacity='0' RadiusY='2' RadiusX='2' Stroke='#FFFFFFFF' StrokeThickness='1'>
														<Rectangle.Fill>
															<LinearGradientBrush EndPoint='.7,1' StartPoint='.7,0'>
																<GradientStop Color='#FFFFFFFF' Offset='0'/>
																<GradientStop Color='#F9FFFFFF' Offset='0.375'/>
																<GradientStop Color='#E5FFFFFF' Offset='0.625'/>
																<GradientStop Color='#C6FFFFFF' Offset='1'/>
															</LinearGradientBrush>
														</Rectangle.Fill>
													</Rectangle>
													<Rectangle x:Name='Highlight' IsHitTestVisible='false' Margin='{TemplateBinding BorderThickness}' Opacity='0' RadiusY='2' RadiusX='2' Stroke='#FF6DBDD1' StrokeThickness='1'/>
													<ContentPresenter x:Name='contentPresenter' ContentTemplate='{TemplateBinding ContentTemplate}' Content='{TemplateBinding Content}' HorizontalAlignment='{TemplateBinding HorizontalContentAlignment}' Margin='{TemplateBinding Padding}' VerticalAlignment='{TemplateBinding VerticalContentAlignment}'/>
													<Rectangle x:Name='FocusVisualElement' IsHitTestVisible='false' Margin='1' RadiusY='3.5' RadiusX='3.5' Stroke='#FF6DBDD1' StrokeThickness='1' Visibility='Collapsed'/>
												</Grid>
											</ControlTemplate>
										</Setter.Value>
									</Setter>
								</Style>
								<ControlTemplate x:Key='ValidationToolTipTemplate'>
									<Grid x:Name='Root' Margin='5,0' Opacity='0' RenderTransformOrigin='0,0'>
										<Grid.RenderTransform>
											<TranslateTransform x:Name='xform' X='-25'/>
										</Grid.RenderTransform>
										<VisualStateManager.VisualStateGroups>
											<VisualStateGroup x:Name='OpenStates'>
												<VisualStateGroup.Transitions>
													<VisualTransition GeneratedDuration='0'/>
													<VisualTransition GeneratedDuration='0:0:0.2' To='Open'>
														<Storyboard>
															<DoubleAnimation Duration='0:0:0.2' To='0' Storyboard.TargetProperty='X' Storyboard.TargetName='xform'>
																<DoubleAnimation.EasingFunction>
																	<BackEase Amplitude='.3' EasingMode='EaseOut'/>
																</DoubleAnimation.EasingFunction>
															</DoubleAnimation>
															<DoubleAnimation Duration='0:0:0.2' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='Root'/>
														</Storyboard>
													</VisualTransition>
												</VisualStateGroup.Transitions>
												<VisualState x:Name='Closed'>
													<Storyboard>
														<DoubleAnimation Duration='0' To='0' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='Root'/>
													</Storyboard>
												</VisualState>
												<VisualState x:Name='Open'>
													<Storyboard>
														<DoubleAnimation Duration='0' To='0' Storyboard.TargetProperty='X' Storyboard.TargetName='xform'/>
														<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='Root'/>
													</Storyboard>
												</VisualState>
											</VisualStateGroup>
										</VisualStateManager.VisualStateGroups>
										<Border Background='#052A2E31' CornerRadius='5' Margin='4,4,-4,-4'/>
										<Border Background='#152A2E31' CornerRadius='4' Margin='3,3,-3,-3'/>
										<Border Background='#252A2E31' CornerRadius='3' Margin='2,2,-2,-2'/>
										<Border Background='#352A2E31' CornerRadius='2' Margin='1,1,-1,-1'/>
										<Border Background='#FFDC000C' CornerRadius='2'/>
										<Border CornerRadius='2'>
											<TextBlock Foreground='White' MaxWidth='250' Margin='8,4,8,4' TextWrapping='Wrap' Text='{Binding (Validation.Errors)[0].ErrorContent}' UseLayoutRounding='false'/>
										</Border>
									</Grid>
								</ControlTemplate>                               
							</Grid.Resources>
							<VisualStateManager.VisualStateGroups>
								<VisualStateGroup x:Name='CommonStates'>
									<VisualState x:Name='Normal'/>
									<VisualState x:Name='MouseOver'/>
									<VisualState x:Name='Disabled'>
										<Storyboard>
											<DoubleAnimation Duration='00:00:00' To='.55' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='DisabledVisualElement'/>
										</Storyboard>
									</VisualState>
								</VisualStateGroup>
								<VisualStateGroup x:Name='FocusStates'>
									<VisualState x:Name='Focused'>
										<Storyboard>
											<DoubleAnimation Duration='00:00:00' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='FocusVisualElement'/>
										</Storyboard>
									</VisualState>
									<VisualState x:Name='Unfocused'/>
									<VisualState x:Name='FocusedDropDown'>
										<Storyboard>
											<ObjectAnimationUsingKeyFrames Duration='00:00:00' Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='PopupBorder'>
												<DiscreteObjectKeyFrame KeyTime='00:00:00'>
													<DiscreteObjectKeyFrame.Value>
														<Visibility>Visible</Visibility>
													</DiscreteObjectKeyFrame.Value>
												</DiscreteObjectKeyFrame>
											</ObjectAnimationUsingKeyFrames>
										</Storyboard>
									</VisualState>
								</VisualStateGroup>
								<VisualStateGroup x:Name='ValidationStates'>
									<VisualState x:Name='Valid'/>
									<VisualState x:Name='InvalidUnfocused'>
										<Storyboard>
											<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Visibility' Storyboard.TargetName='ValidationErrorElement'>
												<DiscreteObjectKeyFrame KeyTime='0'>
													<DiscreteObjectKeyFrame.Value>
														<Visibility>Visible</Visibility>
													</DiscreteObjectKeyFrame.Value>
												</DiscreteObjectKeyFrame>
											</ObjectAnimationUsingKeyFrames>
										</Storyboard>
									</VisualState>
									<VisualState x:Name='InvalidFocused'>
										<Storyboard>
											<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Visibility' Storyboard.TargetName='ValidationErrorElement'>
												<DiscreteObjectKeyFrame KeyTime='0'>
													<DiscreteObjectKeyFrame.Value>
														<Visibility>Visible</Visibility>
													</DiscreteObjectKeyFrame.Value>
												</DiscreteObjectKeyFrame>
											</ObjectAnimationUsingKeyFrames>
											<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='IsOpen' Storyboard.TargetName='validationTooltip'>
												<DiscreteObjectKeyFrame KeyTime='0'>
													<DiscreteObjectKeyFrame.Value>
                                                       <System:Boolean>True</System:Boolean>
													</DiscreteObjectKeyFrame.Value>
												</DiscreteObjectKeyFrame>
											</ObjectAnimationUsingKeyFrames>
										</Storyboard>
									</VisualState>
								</VisualStateGroup>
							</VisualStateManager.VisualStateGroups>
							<Border x:Name='ContentPresenterBorder' Background='{TemplateBinding Background}'>
								<Grid>
									<ToggleButton x:Name='DropDownToggle' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' Background='{TemplateBinding Background}' HorizontalAlignment='Stretch' HorizontalContentAlignment='Right' Margin='0' Style='{StaticResource comboToggleStyle}' VerticalAlignment='Stretch'>
									   <Path x:Name='BtnArrow' Data='F1 M 301.14,-189.041L 311.57,-189.041L 306.355,-182.942L 301.14,-189.041 Z ' HorizontalAlignment='Right' Height='4' Margin='0,0,6,0' Stretch='Uniform' Width='8'>
											<Path.Fill>
												<SolidColorBrush x:Name='BtnArrowColor' Color='#FF333333'/>
											</Path.Fill>
										</Path>
									</ToggleButton>
									<ContentPresenter x:Name='ContentPresenter' HorizontalAlignment='{TemplateBinding HorizontalContentAlignment}' Margin='{TemplateBinding Padding}' VerticalAlignment='{TemplateBinding VerticalContentAlignment}'>
									   <TextBlock Text=' '/>
									</ContentPresenter>
								</Grid>
							</Border>
							<Rectangle x:Name='DisabledVisualElement' Fill='White' IsHitTestVisible='false' Opacity='0' RadiusY='3' RadiusX='3'/>
							<Rectangle x:Name='FocusVisualElement' IsHitTestVisible='false' Margin='1' Opacity='0' RadiusY='2' RadiusX='2' Stroke='#FF6DBDD1' StrokeThickness='1'/>
							<Border x:Name='ValidationErrorElement' BorderBrush='#FFDB000C' BorderThickness='1' CornerRadius='1' Visibility='Collapsed'>
								<ToolTipService.ToolTip>
									<ToolTip x:Name='validationTooltip' DataContext='{Binding RelativeSource={RelativeSource TemplatedParent}}' Placement='Right' PlacementTarget='{Binding RelativeSource={RelativeSource TemplatedParent}}' Template='{StaticResource ValidationToolTipTemplate}'>
										<ToolTip.Triggers>
											<EventTrigger RoutedEvent='Canvas.Loaded'>
												<BeginStoryboard>
													<Storyboard>
														<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='IsHitTestVisible' Storyboard.TargetName='validationTooltip'>
															<DiscreteObjectKeyFrame KeyTime='0'>
																<DiscreteObjectKeyFrame.Value>
											                       <System:Boolean>True</System:Boolean>
																 </DiscreteObjectKeyFrame.Value>
															</DiscreteObjectKeyFrame>
														</ObjectAnimationUsingKeyFrames>
													</Storyboard>
												</BeginStoryboard>
											</EventTrigger>
										</ToolTip.Triggers>
									</ToolTip>
								</ToolTipService.ToolTip>
								<Grid Background='Transparent' HorizontalAlignment='Right' Height='12' Margin='1,-4,-4,0' VerticalAlignment='Top' Width='12'>
									<Path Data='M 1,0 L6,0 A 2,2 90 0 1 8,2 L8,7 z' Fill='#FFDC000C' Margin='1,3,0,0'/>
									<Path Data='M 0,0 L2,0 L 8,6 L8,8' Fill='#ffffff' Margin='1,3,0,0'/>
								</Grid>
							</Border>
							<Popup x:Name='Popup'>
								<Border x:Name='PopupBorder' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' CornerRadius='3' HorizontalAlignment='Stretch' Height='Auto'>
									<Border.Background>
										<LinearGradientBrush EndPoint='0.5,1' StartPoint='0.5,0'>
											<GradientStop Color='#FFFFFFFF' Offset='0'/>
											<GradientStop Color='#FFFEFEFE' Offset='1'/>
										</LinearGradientBrush>
									</Border.Background>
									<ScrollViewer x:Name='ScrollViewer' BorderThickness='0' Padding='1'>
										<ItemsPresenter/>
									</ScrollViewer>
								</Border>
							</Popup>
						</Grid>
		</ControlTemplate>";

            ct = PlatformIndependent.C1LoadXaml<ControlTemplate>(xaml);
            if (ct != null)
            { 
                comboBox.Template = ct;
            }
        }

        /// <summary>
        /// With no /Ff, or an /Ff without the combo flag, the field becomes a list box.
        /// </summary>
        private ItemsControl ShowFormChoice(Dictionary<string, object> annot)
        {
            object Ff = null;
            if (!annot.TryGetValue("/Ff", out Ff))
            {
                return ShowFormListBox(annot);
            }
            uint Ffvalue = uint.Parse(Ff.ToString());
            bool isCombobox = IsCombobox(Ffvalue);
            if (isCombobox)
            {
                return ShowFormComboBox(annot);
            }
            return ShowFormListBox(annot);
        }

        /// <summary>
        /// Creates the list box once per annotation. The annotation must already be a key of
        /// _dicFormFieldControl, as AddWidget ensures; otherwise the indexer throws.
        /// </summary>
        private ListBox ShowFormListBox(Dictionary<string, object> annot)
        {
            ListBox control = null;
            if (_dicFormFieldControl[annot] == null)
            {
                control = new ListBox();
                SetElementSize(control, annot);
                InitElementTransform(annot, control);
                InitChProperty(annot, control);
                _dicFormFieldControl[annot] = control;
            }
            control = _dicFormFieldControl[annot] as ListBox;
            return control;
        }

        /// <summary>
        /// Creates the combo box once per annotation under the same precondition. Its template is
        /// applied again on every call.
        /// </summary>
        private ComboBox ShowFormComboBox(Dictionary<string, object> annot)
        {
            ComboBox control = null;
            if (_dicFormFieldControl[annot] == null)
            {
                control = new ComboBox();
                SetElementSize(control, annot);
                InitElementTransform(annot, control);
                InitChProperty(annot, control);
                _dicFormFieldControl[annot] = control;
            }
            control = _dicFormFieldControl[annot] as ComboBox;
            SetControlComboBoxTemplate(control);
            return control;
        }

        /// <summary>
        /// /Opt entries are strings or [export display] pairs. A pair shows its second element, and
        /// an array with one element is skipped.
        /// </summary>
        private void InitChProperty(Dictionary<string, object> annot, ItemsControl itemsControl)
        {
            var opt = annot["/Opt"] as List<object>;

            for (int i = 0; i < opt.Count; i++)
            {

                var lstOpt = opt[i] as List<object>;
                if (lstOpt != null)
                {
                    if (lstOpt.Count > 1)
                    {
                        byte[] objStr = lstOpt[1] as byte[];
                        string str = GetStringRemoveUnicodeHead(objStr);
                        itemsControl.Items.Add(str);
                    }
                }
                else
                {
                    byte[] objStr = opt[i] as byte[];
                    string str = GetStringRemoveUnicodeHead(objStr);
                    itemsControl.Items.Add(str);
                }

            }
        }

        private bool IsCombobox(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, (int)AcroFormFieldFlags.Combo);
        }

        private void SetControlPasswordBoxTemplate(PasswordBox passwordBox)
        {
            ControlTemplate ct = null;
            // Password box template. A failed parse keeps the default template.
            string xaml = @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
	       xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
	       xmlns:System='clr-namespace:System;assembly=mscorlib' TargetType='PasswordBox'>
		<Grid Background='Transparent'>
        <Grid.Resources>   
			  <ControlTemplate x:Key='PhoneDisabledPasswordBoxTemplate' TargetType='PasswordBox'>
            <Border x:Name='ContentElement' BorderThickness='0' Margin='{StaticResource PhonePasswordBoxInnerMargin}' Padding='{TemplateBinding Padding}'/>
        </ControlTemplate>
       </Grid.Resources>
							<VisualStateManager.VisualStateGroups>
								<VisualStateGroup x:Name='CommonStates'>
									<VisualState x:Name='Normal'/>
									<VisualState x:Name='MouseOver'/>
									<VisualState x:Name='Disabled'>
										<Storyboard>
											<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Visibility' Storyboard.TargetName='EnabledBorder'>
												<DiscreteObjectKeyFrame KeyTime='0'>
													<DiscreteObjectKeyFrame.Value>
														<Visibility>Collapsed</Visibility>
													</DiscreteObjectKeyFrame.Value>
												</DiscreteObjectKeyFrame>
											</ObjectAnimationUsingKeyFrames>
											<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Visibility' Storyboard.TargetName='DisabledBorder'>
												<DiscreteObjectKeyFrame KeyTime='0'>
													<DiscreteObjectKeyFrame.Value>
														<Visibility>Visible</Visibility>
													</DiscreteObjectKeyFrame.Value>
												</DiscreteObjectKeyFrame>
											</ObjectAnimationUsingKeyFrames>
										</Storyboard>
									</VisualState>
								</VisualStateGroup>
								<VisualStateGroup x:Name='FocusStates'>
									<VisualState x:Name='Focused'>
										<Storyboard>
											<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Background' Storyboard.TargetName='EnabledBorder'>
												<DiscreteObjectKeyFrame KeyTime='0' Value='{StaticResource PhoneTextBoxEditBackgroundBrush}'/>
											</ObjectAnimationUsingKeyFrames>
											<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='BorderBrush' Storyboard.TargetName='EnabledBorder'>
												<DiscreteObjectKeyFrame KeyTime='0' Value='{StaticResource PhoneTextBoxEditBorderBrush}'/>
											</ObjectAnimationUsingKeyFrames>
										</Storyboard>
									</VisualState>
									<VisualState x:Name='Unfocused'/>
								</VisualStateGroup>
							</VisualStateManager.VisualStateGroups>
							<Border x:Name='EnabledBorder' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='0' Background='{TemplateBinding Background}' Margin='0'>
								<Border x:Name='ContentElement' BorderThickness='0' Margin='0' Padding='0'/>
							</Border>
							<Border x:Name='DisabledBorder' BorderBrush='{StaticResource PhoneDisabledBrush}' BorderThickness='{TemplateBinding BorderThickness}' Background='Transparent' Margin='0' Visibility='Collapsed'>
								<PasswordBox x:Name='DisabledContent' Background='Transparent' Foreground='{StaticResource PhoneDisabledBrush}' Password='{TemplateBinding Password}' PasswordChar='{TemplateBinding PasswordChar}' Template='{StaticResource PhoneDisabledPasswordBoxTemplate}'/>
							</Border>
						</Grid>
		</ControlTemplate>";

            ct = PlatformIndependent.C1LoadXaml<ControlTemplate>(xaml);
            if (ct != null)
            {
                passwordBox.Template = ct;
            }
        }

        /// <summary>
        /// Text boxes come from the text state, so they share its styling. /V is decoded with
        /// byte-order-mark handling.
        /// </summary>
        private TextBox ShowFormTextBox(Dictionary<string, object> annot)
        {
            TextBox control = null;

            if (_dicFormFieldControl[annot] == null)
            {
                control = _tState.GetTextBox();
                SetElementSize(control, annot);
                InitElementTransform(annot, control);
                object vl = null;
                if (annot.TryGetValue("/V", out vl))
                {
                    byte[] val = vl as byte[];
                    control.Text = GetStringRemoveUnicodeHead(val);
                }
                _dicFormFieldControl[annot] = control;
            }
            control = _dicFormFieldControl[annot] as TextBox;
            return control;
        }

        /// <summary>
        /// Password boxes decode /V through PdfEncoding.
        /// </summary>
        private PasswordBox ShowFormPasswordBox(Dictionary<string, object> annot)
        {
            PasswordBox control = null;

            if (_dicFormFieldControl[annot] == null)
            {
                control = new PasswordBox();
                SetElementSize(control, annot);
                InitElementTransform(annot, control);
                object vl = null;
                if (annot.TryGetValue("/V", out vl))
                {
                    byte[] val = vl as byte[];
                    control.Password = PdfEncoding.GetString(val);
                }
                _dicFormFieldControl[annot] = control;
            }
            control = _dicFormFieldControl[annot] as PasswordBox;
            return control;
        }

        /// <summary>
        /// The button, check box or radio button of a widget, made once like the other field
        /// controls; <paramref name="align"/> then fits it to its glyph.
        /// </summary>
        private T ShowFormButton<T>(Dictionary<string, object> annot, Action<Control> align = null) where T : Control, new()
        {
            if (_dicFormFieldControl[annot] == null)
            {
                var control = new T();
                SetElementSize(control, annot);
                InitElementTransform(annot, control);
                if (align != null)
                {
                    align(control);
                }
                _dicFormFieldControl[annot] = control;
            }
            // The as cast yields null if a control of another type was stored for this annotation.
            return _dicFormFieldControl[annot] as T;
        }

        private bool IsReadOnly(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, (int)AcroFormFieldFlags.ReadOnly);
        }

        private bool IsPasswordBox(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, (int)AcroFormFieldFlags.PasswordBox);
        }

        private void SetControlButtonTemplate(Button button)
        {
            ControlTemplate ct = null;
            // Push button template, applied only when the parse succeeds.
            string xaml =
                @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='Button'>
		 <Grid>
							<VisualStateManager.VisualStateGroups>
								<VisualStateGroup x:Name='CommonStates'>
									<VisualState x:Name='Normal'/>
									<VisualState x:Name='MouseOver'>
										<Storyboard>
											<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundAnimation'/>
											<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
											<ColorAnimation Duration='0' To='#F2FFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
											<ColorAnimation Duration='0' To='#CCFFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
											<ColorAnimation Duration='0' To='#7FFFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
										</Storyboard>
									</VisualState>
									<VisualState x:Name='Pressed'>
										<Storyboard>
											<ColorAnimation Duration='0' To='#FF6DBDD1' Storyboard.TargetProperty='(Border.Background).(SolidColorBrush.Color)' Storyboard.TargetName='Background'/>
											<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
											<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundAnimation'/>
											<ColorAnimation Duration='0' To='#D8FFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[0].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
											<ColorAnimation Duration='0' To='#C6FFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
											<ColorAnimation Duration='0' To='#8CFFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
											<ColorAnimation Duration='0' To='#3FFFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
										</Storyboard>
									</VisualState>
									<VisualState x:Name='Disabled'>
										<Storyboard>
											<DoubleAnimation Duration='0' To='.55' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='DisabledVisualElement'/>
										</Storyboard>
									</VisualState>
								</VisualStateGroup>
								<VisualStateGroup x:Name='FocusStates'>
									<VisualState x:Name='Focused'>
										<Storyboard>
											<DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='FocusVisualElement'/>
										</Storyboard>
									</VisualState>
									<VisualState x:Name='Unfocused'/>
								</VisualStateGroup>
							</VisualStateManager.VisualStateGroups>
							<Border x:Name='Background' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' Background='{TemplateBinding Background}' CornerRadius='3'>
								<Grid Background='{TemplateBinding Background}' Margin='1'>
									<Border x:Name='BackgroundAnimation' Background='#FF448DCA' Opacity='0'/>
									<Rectangle x:Name='BackgroundGradient' Opacity='0'>
										<Rectangle.Fill>
											<LinearGradientBrush EndPoint='.7,1' StartPoint='.7,0'>
												<GradientStop Color='#FFFFFFFF' Offset='0'/>
												<GradientStop Color='#F9FFFFFF' Offset='0.375'/>
												<GradientStop Color='#E5FFFFFF' Offset='0.625'/>
												<GradientStop Color='#C6FFFFFF' Offset='1'/>
											</LinearGradientBrush>
										</Rectangle.Fill>
									</Rectangle>
								</Grid>
							</Border>
							<ContentPresenter x:Name='contentPresenter' ContentTemplate='{TemplateBinding ContentTemplate}' Content='{TemplateBinding Content}' HorizontalAlignment='{TemplateBinding HorizontalContentAlignment}' Margin='{TemplateBinding Padding}' VerticalAlignment='{TemplateBinding VerticalContentAlignment}'/>
							<Rectangle x:Name='DisabledVisualElement' Fill='#FFFFFFFF' IsHitTestVisible='false' Opacity='0' RadiusY='3' RadiusX='3'/>
							<Rectangle x:Name='FocusVisualElement' IsHitTestVisible='false' Margin='1' Opacity='0' RadiusY='2' RadiusX='2' Stroke='#FF6DBDD1' StrokeThickness='1'/>
						</Grid>
		</ControlTemplate>";

            ct = PlatformIndependent.C1LoadXaml<ControlTemplate>(xaml);
            if (ct != null)
            {
                button.Template = ct;
            }
        }

        private void SetControlCheckBoxTemplate(CheckBox checkBox)
        {
            ControlTemplate ct = null;
            // Check box template with a 12-unit check mark; AlignAtCenter scales the control by
            // that size.
            string xaml =
                @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='CheckBox'>
		<Grid>
				<VisualStateManager.VisualStateGroups>
					<VisualStateGroup x:Name='CheckStates'>
						<VisualState x:Name='Unchecked'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='CheckMark'>
									<DiscreteObjectKeyFrame KeyTime='0'>
										<DiscreteObjectKeyFrame.Value>
											<Visibility>Collapsed</Visibility>
										</DiscreteObjectKeyFrame.Value>
									</DiscreteObjectKeyFrame>
								</ObjectAnimationUsingKeyFrames>
							</Storyboard>
						</VisualState>
						<VisualState x:Name='Checked'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='CheckMark'>
									<DiscreteObjectKeyFrame KeyTime='0'>
										<DiscreteObjectKeyFrame.Value>
											<Visibility>Visible</Visibility>
										</DiscreteObjectKeyFrame.Value>
									</DiscreteObjectKeyFrame>
								</ObjectAnimationUsingKeyFrames>
							</Storyboard>
						</VisualState>
					</VisualStateGroup>
				</VisualStateManager.VisualStateGroups>
				<Grid HorizontalAlignment='Center'  VerticalAlignment='Center' Background='#00000000'>
					<Border x:Name='CheckBackground' BorderBrush='Black'  Opacity='0' Background='{TemplateBinding Background}' HorizontalAlignment='Left' Height='12' IsHitTestVisible='False' VerticalAlignment='Center' Width='12'  />
					<Path x:Name='CheckMark' Data='M0,119 L31,92 L119,185 L267,0 L300,24 L122,250 z' Fill='Black' HorizontalAlignment='Center' Height='12' Width='12' IsHitTestVisible='False' Stretch='Fill' StrokeThickness='1' StrokeLineJoin='Round' Visibility='Collapsed' VerticalAlignment='Center' />
				</Grid>
			</Grid>
		</ControlTemplate>";

            ct = PlatformIndependent.C1LoadXaml<ControlTemplate>(xaml);
            if (ct != null)
            {
                checkBox.Template = ct;
            }
        }

        private void SetControlRadioButtonTemplate(RadioButton radioButton)
        {
            ControlTemplate ct = null;
            // Radio button template with a 12-unit circle; the control is scaled for a 20-unit
            // square.
            string xaml =
                @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='RadioButton'>
			<Grid>
				<VisualStateManager.VisualStateGroups>
					<VisualStateGroup x:Name='CheckStates'>
						<VisualState x:Name='Checked'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='CheckMark'>
									<DiscreteObjectKeyFrame KeyTime='0'>
										<DiscreteObjectKeyFrame.Value>
											<Visibility>Visible</Visibility>
										</DiscreteObjectKeyFrame.Value>
									</DiscreteObjectKeyFrame>
								</ObjectAnimationUsingKeyFrames>
							</Storyboard>
						</VisualState>
						<VisualState x:Name='Unchecked'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='CheckMark'>
									<DiscreteObjectKeyFrame KeyTime='0'>
										<DiscreteObjectKeyFrame.Value>
											<Visibility>Collapsed</Visibility>
										</DiscreteObjectKeyFrame.Value>
									</DiscreteObjectKeyFrame>
								</ObjectAnimationUsingKeyFrames>
							</Storyboard>
						</VisualState>
					</VisualStateGroup>
				</VisualStateManager.VisualStateGroups>
				<Grid Background='#00000000' HorizontalAlignment='Center' VerticalAlignment='Center'>
					<Ellipse x:Name='EnabledCheckBackground' Fill='{TemplateBinding Background}' HorizontalAlignment='Center' Height='12' IsHitTestVisible='False' VerticalAlignment='Center' Width='12' Stroke='Black' StrokeThickness='1' />
					<Ellipse x:Name='CheckMark'  Fill='{TemplateBinding Foreground}' HorizontalAlignment='Center' Height='8' IsHitTestVisible='False' Visibility='Collapsed' VerticalAlignment='Center' Width='8'/>
				</Grid>
			</Grid>
            </ControlTemplate>";

            ct = PlatformIndependent.C1LoadXaml<ControlTemplate>(xaml);
            if (ct != null)
            {
                radioButton.Template = ct;
            }
        }

        private bool IsButton(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, (int)AcroFormFieldFlags.PushButton);
        }

        /// <summary>
        /// A radio button needs the radio flag without the push-button flag.
        /// </summary>
        private bool IsRadioButton(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, (int)AcroFormFieldFlags.RadioButton)
                && !AnnotationHelper.ParseFfCore(Ff, (int)AcroFormFieldFlags.PushButton);
        }

        /// <summary>
        /// A check box is a button field with neither the radio flag nor the push-button flag.
        /// </summary>
        private bool IsCheckBox(uint Ff)
        {
            return !AnnotationHelper.ParseFfCore(Ff, (int)AcroFormFieldFlags.RadioButton)
                && !AnnotationHelper.ParseFfCore(Ff, (int)AcroFormFieldFlags.PushButton);
        }

        /// <summary>
        /// Scales the control uniformly by its smaller side divided by squareSize. A 24 by 18 field
        /// with squareSize 12 gets scale 1.5.
        /// </summary>
        private void AlignAtCenter(Control control, double squareSize)
        {
            var matrix = ((control.RenderTransform) as MatrixTransform).Matrix;

            var scale = Math.Min(control.Width, control.Height) / squareSize;
            var transformMatrix = new Matrix(scale, 0, 0, scale, 0, 0);
            var matrixtemp = Util.AppendMatrix(matrix, transformMatrix);
            control.RenderTransform = new MatrixTransform { Matrix = matrixtemp };
        }


        private Size GetSize(Dictionary<string, object> annot)
        {
            var rect = AnnotationHelper.GetRect(annot);
            return new Size(rect.Width, rect.Height);
        }

        /// <summary>
        /// Tags the element with its annotation, applies the current transform, adds it to the
        /// target canvas and then adjusts it for controls.
        /// </summary>
        void InitElementTransform(Dictionary<string, object> annot, FrameworkElement element)
        {
            element.Tag = annot;
            _gState.ApplyTransforms(element);
            _gState.Canvas.Children.Add(element);
            AdjustWidgetTransform(element);   
        }

        /// <summary>
        /// Around the element's centre, M11 and M22 are divided by 1.2 and M22 is negated, which
        /// undoes the page's Y flip so the control is upright. M11 1 and M22 1 become 0.833 and
        /// -0.833.
        /// </summary>
        private void AdjustWidgetTransform(FrameworkElement element)
        {
            MatrixTransform matrixTransform = (element.RenderTransform as MatrixTransform);
            Matrix matrixOri = matrixTransform.Matrix;
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            matrixTransform.Matrix = new Matrix(matrixOri.M11 / 1.2, matrixOri.M12, matrixOri.M21, -matrixOri.M22 / 1.2, matrixOri.OffsetX, matrixOri.OffsetY);
            element.RenderTransform = matrixTransform;
        }
        /// <summary>
        /// Shifts the four quad points so they are relative to the annotation's start point, then
        /// asks the graphics state for their rectangle.
        /// </summary>
        Rect GetInnerRect(Point startPoint, double[] quadPointsGroup)
        {
            
            var _pathPoints = new Point[4];
            _pathPoints[0] = new Point(quadPointsGroup[0] - startPoint.X, quadPointsGroup[1] - startPoint.Y);
            _pathPoints[1] = new Point(quadPointsGroup[2] - startPoint.X, quadPointsGroup[3] - startPoint.Y);
            _pathPoints[2] = new Point(quadPointsGroup[4] - startPoint.X, quadPointsGroup[5] - startPoint.Y);
            _pathPoints[3] = new Point(quadPointsGroup[6] - startPoint.X, quadPointsGroup[7] - startPoint.Y);
            return _gState.GetPointsRect(_pathPoints.ToList());
            
        }

        /// <summary>
        /// Text annotation: the current canvas loses its clip, and the appearance stream draws into
        /// a new nested canvas that becomes the target. A TextAnnotation anchored at the rectangle
        /// origin is then created on that canvas.
        /// </summary>
        void AddTextStickyNote(BinaryReader br, Dictionary<string, object> annot)
        {
            
            _gState.Canvas.Clip = null;
            var canvas = new Canvas();
            _gState.Canvas.Children.Add(canvas);
            _gState.Canvas = canvas;

            RunLoop(br, System.TimeSpan.Zero);

            var rect = AnnotationHelper.GetRect(annot);
            var textMessageControl = new TextAnnotation(canvas, annot, new Point(rect.X, rect.Y), this);
            textMessageControl.CreateStickyNode(canvas, true);
            _pageAnnotationDictionary[annot] = textMessageControl;

        }

        /// <summary>
        /// Highlight: /QuadPoints holds groups of eight numbers, read here as string tokens, with
        /// four corners per highlighted line. Each group becomes a half-transparent rectangle in
        /// the /C colour. One TextAnnotation serves the whole highlight, anchored at the rectangle
        /// with the largest vertical offset, ties going to the smallest horizontal offset.
        /// </summary>
        private void AddHightlightStickyNote(BinaryReader br, Dictionary<string, object> annot)
        {
            

            var quadPointsGroup = (annot["/QuadPoints"] as List<object>).Cast<string>().ToList();
            var startPoint = GetStartPoint(annot);
            Rectangle rect = null;

            Point groupControlPosition = default(Point);
            for (int group = 0; group < quadPointsGroup.Count; group += 8 )
            {
                double[] quadPoints = new double[8];
                for (int i = 0; i < 8; i++)
                {
                    quadPoints[i] = double.Parse(quadPointsGroup[group + i]);
                }

                var quadPointsRect = GetInnerRect(startPoint, quadPoints);
                
                rect = new Rectangle();
                rect.RenderTransform = new MatrixTransform{ Matrix = new Matrix(1, 0, 0, 1, quadPointsRect.X, quadPointsRect.Y)};
                rect.Width = quadPointsRect.Width;
                rect.Height = quadPointsRect.Height;
                object obj = null;
                if (annot.TryGetValue("/C", out obj))
                {
                    var color = GetColorbyCount(obj as List<object>);
                    rect.Fill = new SolidColorBrush(color);
                }
                rect.Opacity = 0.5;
                InitElementTransform(annot, rect);
                var locationMatrix = (rect.RenderTransform as MatrixTransform).Matrix;
                if ( group == 0)
                {
                    groupControlPosition = new Point(locationMatrix.OffsetX, locationMatrix.OffsetY);
                }
                else if(locationMatrix.OffsetY > groupControlPosition.Y)
                {
                    groupControlPosition = new Point(locationMatrix.OffsetX, locationMatrix.OffsetY);
                }
                else if(locationMatrix.OffsetY == groupControlPosition.Y && locationMatrix.OffsetX < groupControlPosition.X)
                {
                    groupControlPosition = new Point(locationMatrix.OffsetX, locationMatrix.OffsetY);
                }
            }

            //For highLight multi lines only render the topmost annotation instead of per line 
            var controlData = new TextAnnotation(_gState.Canvas, annot, groupControlPosition, this);
            _pageAnnotationDictionary[annot] = controlData;
       
            
        }

        /// <summary>
        /// Do: looks up the popped name in /XObject. Images go to AddImage, forms go to AddInset,
        /// and other subtypes are ignored.
        /// </summary>
        void InvokeXObject()
        {
            //Find XObj in /Resource
            var resource = _page.PdfObject.GetResource("/XObject");
            if (resource == null)
            {
                return;
            }

            if (_stack.Count < 1)
            {
                return;
            }

            PdfObject xObject = null;
            var key = _stack.Pop() as string;
            object value = null;
            if (resource.TryGetValue(key, out value))
            {
                xObject = value as PdfObject;
            }
            if (xObject == null)
            {
                return;
            }

            if (object.Equals(xObject.GetValue("/Subtype"), "/Image"))
            {
                AddImage(xObject);
            }
            else if (object.Equals(xObject.GetValue("/Subtype"), "/Form"))
            {
                AddInset(xObject);
            }
        }

        /// <summary>
        /// Draws an image XObject or inline image in the unit square under the current transform.
        /// Decoded images are cached on the object, and a failed decode uses a placeholder image.
        /// </summary>
        void AddImage(PdfObject xObject)
        {
            FrameworkElement img = null;
            var width = int.Parse(xObject.GetString("/Width") ?? xObject.GetString("/W"));
            var height = int.Parse(xObject.GetString("/Height") ?? xObject.GetString("/H"));

            // Images whose width plus height exceeds 16000 get no element up front; 5000 by 12000,
            // for example, sums to 17000. They can go through an image composition instead.
            var isImageSource = (width + height) > 4000 * 4d;
            if (!isImageSource) 
            {
                // /IM is the inline-image short form of /ImageMask. A mask becomes a rectangle
                // painted in the fill colour, with the image as its opacity mask.
                img = InitialImageElement(object.Equals(xObject.GetValue("/ImageMask") ?? xObject.GetValue("/IM"), "true"));
            }            

            ImageSource src = xObject.ImageSource;          
            // Decoding happens once. An ImageComposition result is stored as CompositeImageSource,
            // and any other result as ImageSource.
            if (src == null && xObject.CompositeImageSource == null)
            {
                src = PdfImageDecoder.GetImage(_page.PdfObject.GetResource("/ColorSpace"), xObject);
                if (src == null)
                {
                    src = PdfImageDecoder.ImageNotAvailable;
                }
                else if (src is ImageComposition)
                {                    
                    xObject.CompositeImageSource = (src as ImageComposition).GetImages();
                }
                else
                {
                    xObject.ImageSource = src;
                }
            }

            if (img is Rectangle)
            {
                ((img as Rectangle)).OpacityMask = new ImageBrush { ImageSource = src };
            }
            else if (img == null && (xObject.CompositeImageSource != null || src is ImageComposition))
            {             
                ImageComposition composition = null;
                if (xObject.CompositeImageSource != null)
                {
                    composition = new ImageComposition(width, height);
                }
                else
                {
                    composition = src as ImageComposition;
                }

                composition.ArrangeImageSource(xObject.CompositeImageSource); 

                var compControl = composition.RenderControl;
                // The composition control is scaled into the unit square by dividing M11 and M22
                // by its width and height. It is flipped vertically and moved by M22, so it covers
                // the area a unit-square image would.
                var scaleMatrix = new Matrix(_gState.Matrix.M11 / compControl.Width, _gState.Matrix.M12, _gState.Matrix.M21, -(_gState.Matrix.M22 / compControl.Height), _gState.Matrix.OffsetX, _gState.Matrix.OffsetY + _gState.Matrix.M22);
                compControl.RenderTransform = new MatrixTransform { Matrix = scaleMatrix };
                _gState.Canvas.Children.Add(compControl);
            }   
            else
            {
                // A large image that is not a composition still gets a plain image element here.
                if (img == null)
                {
                    img = InitialImageElement(false);
                }
                (img as Image).Source = src;                
            }

            // A soft mask becomes the element's opacity mask.
            var sMaskObject = xObject.GetPdfObject("/SMask");
            if (sMaskObject != null)
            {
                var bitmapImageMask = GetBitmapImageMask(sMaskObject);
                if (bitmapImageMask != null && img != null)
                {
                    img.OpacityMask = new ImageBrush() { ImageSource = bitmapImageMask };
                }
            }
        }
        /// <summary>
        /// Creates the unit-square element and adds it to the canvas. The matrix (1,0,0,-1,0,1)
        /// maps y to 1 - y, turning the image's top-down rows right way up under the page's flipped
        /// Y axis.
        /// </summary>
        private FrameworkElement InitialImageElement(bool isImageMask)
        {
            FrameworkElement img;
            if (isImageMask)
            {
                var rect = new Rectangle { Fill = _gState.Fill };
                img = rect;
            }
            else
            {
                img = new Image
                {
                    Stretch = Stretch.Fill, //Image painted on 1.0 x 1.0 rectangle
                };
            }

            img.HorizontalAlignment = HorizontalAlignment.Left;  //Do not paint over bounds
            img.VerticalAlignment = VerticalAlignment.Top; //Do not paint over bounds      
            img.Width = img.Height = 1.0; //Image painted on 1.0 x 1.0 rectangle
            var m = new Matrix(1.0, 0.0, 0.0, -1.0, 0.0, 1.0); //Flip vertically

            img.RenderTransform = new MatrixTransform { Matrix = m };

            _gState.ApplyTransforms(img);
            _gState.Canvas.Children.Add(img);
            return img;
        }

        /// <summary>
        /// Same layout as InitialImageElement, but the source is set here and the element is not
        /// added to the canvas.
        /// </summary>
        private FrameworkElement CreateImageElement(ImageSource src, bool isImageMask)
        {
            FrameworkElement img;
            if (isImageMask)
            {
                Rectangle rect = new Rectangle();
                rect.OpacityMask = new ImageBrush { ImageSource = src };
                rect.Fill = _gState.Fill;
                img = rect;
            }
            else              
            {
                img = new Image
                {
                    Stretch = Stretch.Fill, //Image painted on 1.0 x 1.0 rectangle
                    Source = src,
                };
            }
            img.HorizontalAlignment = HorizontalAlignment.Left;  //Do not paint over bounds
            img.VerticalAlignment = VerticalAlignment.Top; //Do not paint over bounds      
            img.Width = img.Height = 1.0; //Image painted on 1.0 x 1.0 rectangle
            var m = new Matrix(1.0, 0.0, 0.0, -1.0, 0.0, 1.0); //Flip vertically

            img.RenderTransform = new MatrixTransform { Matrix = m };

            _gState.ApplyTransforms(img);
            return img;
        }

        /// <summary>
        /// Returns a boxed int directly, otherwise parses its text. An empty stack throws.
        /// </summary>
        int PopInt()
        {
            var val = _stack.Pop();
            if (val is int)
            {
                return (int)val;
            }

            return int.Parse(val.ToString());
        }

        double PopDouble()
        {
            var val = _stack.Pop();
            return Util.ParseDouble(val);
        }

        /// <summary>
        /// Returns false on an empty stack. A value that fails to parse is still popped.
        /// </summary>
        bool TryPopDouble(out double d)
        {
            d = 0;
            if (_stack.Count <= 0)
            {
                return false;
            }
            return Util.TryParseDouble(_stack.Pop(), out d);
        }

        /// <summary>
        /// Points are written "x y", so y pops first. Both coordinates get the page's offset.
        /// </summary>
        Point PopPoint()
        {
            var y = _page.YOffset + PopDouble();
            var x = _page.XOffset + PopDouble();

            return new Point(x, y);
        }

        /// <summary>
        /// Operands "a b c d e f" pop in reverse. The page offsets are added to the translation.
        /// </summary>
        Matrix PopMatrix()
        {
            var f = PopDouble();
            var e = PopDouble();
            var d = PopDouble();
            var c = PopDouble();
            var b = PopDouble();
            var a = PopDouble();
            return new Matrix { M11 = a, M12 = b, M21 = c, M22 = d, OffsetX = _page.XOffset + e, OffsetY = _page.YOffset + f };
        }

        ImageSource GetBitmapImageMask(PdfObject maskObject)
        {
            // Only a mask object whose /Subtype is /Image produces a mask; anything else returns
            // null.
            if (maskObject != null && object.Equals(maskObject.GetValue("/Subtype"), "/Image"))
            {
                //Create Opacity Brush by Image with Opacity Channel
                var imageSource = PdfImageDecoder.GetImageMask(maskObject);
                if (imageSource != null)
                {
                    return imageSource;
                }
            }
            return null;
        }    
    }
}
