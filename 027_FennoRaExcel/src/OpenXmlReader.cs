using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using C1.C1Zip;
#if PHONE
using C1.Phone.Excel.Tokens;
#else
using FennoRa.Excel.Tokens;
#endif

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// Provides the ability to read all information contained in a XLSX file.
    /// </summary>
    internal class OpenXmlReader
    {
        /// <summary>
        /// Loads a <see cref="C1XLBook"/> from a file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fillSheets">Specifies whether to fill sheets with values.</param>
        public void Load(string fileName, bool fillSheets)
        {
            XlsxAssert(File.Exists(fileName));
            using (var zipFile = new C1ZipFile(fileName))
            {
                Load(zipFile, fillSheets);
            }
        }

        /// <summary>
        /// Loads a <see cref="C1XLBook"/> from a specified <see cref="Stream"/>.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> to load book from.</param>
        /// <param name="fillSheets">Specifies whether to fill sheets with values.</param>
        public void Load(Stream stream, bool fillSheets)
        {
            var zipFile = new C1ZipFile(stream);
            Load(zipFile, fillSheets);
        }

        private static void XlsxAssert(bool condition)
        {
            if (!condition)
            {
                C1XLBook.Throw(Strings.BadOpenXmlFile, true);
            }
        }

        /// <summary>
        /// Loads an <see cref="C1XLBook"/> using the specified <see cref="C1ZipFile"/>.
        /// </summary>
        /// <param name="zipFile">The <see cref="C1ZipFile"/> containing data.</param>
        /// <param name="fillSheets">Specifies whether to fill sheets with values.</param>
        public void Load(C1ZipFile zipFile, bool fillSheets)
        {
            var mode = _book.CompatibilityMode;
            _book.CompatibilityMode = CompatibilityMode.Excel2007;
            try
            {
                _book.StartLoad();
                LoadInternal(zipFile, fillSheets);
                if (fillSheets) _book.FinishLoad();
            }
            finally
            {
                _book.CompatibilityMode = mode;
            }
        }

        public void LoadInternal(C1ZipFile zipFile, bool fillSheets)
        {
            _zipFile = zipFile;
            _book.Clear();

            LoadRelations(zipFile);
            var entry = zipFile.Entries["xl/workbook.xml"];
            XlsxAssert(entry != null);
            using (var s = entry.OpenReader())
            {
                using (var reader = XmlReader.Create(s))
                {
                    LoadBook(reader);
                }
            }

            if (fillSheets)
            {
                for (var i = 0; i < _book.Sheets.Count; i++)
                {
                    LoadSheet(zipFile, i);
                }
            }

        }

        private void LoadRelations(C1ZipFile zipFile)
        {
            var entry = zipFile.Entries["[Content_Types].xml"];
            XlsxAssert(entry != null);
            using (var stream = entry.OpenReader())
            {
                using (var reader = XmlReader.Create(stream))
                {
                    LoadContextType(reader);
                }
            }

            entry = zipFile.Entries["_rels/.rels"];
            XlsxAssert(entry != null);
            using (var stream = entry.OpenReader())
            {
                using (var reader = XmlReader.Create(stream))
                {
                    LoadRelationships(reader, string.Empty);
                }
            }

            entry = zipFile.Entries["xl/_rels/workbook.xml.rels"];
            XlsxAssert(entry != null);
            using (var stream = entry.OpenReader())
            {
                using (var reader = XmlReader.Create(stream))
                {
                    LoadRelationships(reader, "workbook");
                }
            }

            entry = zipFile.Entries["docProps/core.xml"];
            if (entry != null)
            {
                using (var stream = entry.OpenReader())
                {
                    using (var reader = XmlReader.Create(stream))
                    {
                        LoadCoreProperties(reader);
                    }
                }
            }

            if (Sst)
            {
                entry = zipFile.Entries["xl/sharedStrings.xml"];
                if (entry != null)
                {
                    using (var stream = entry.OpenReader())
                    {
                        using (var reader = XmlReader.Create(stream))
                        {
                            LoadSharedStringTable(reader);
                        }
                    }
                }
            }

            entry = zipFile.Entries["xl/theme/theme1.xml"];
            if (entry != null)
            {
                using (var stream = entry.OpenReader())
                {
                    using (var reader = XmlReader.Create(stream))
                    {
                        LoadThemes(reader);
                    }
                }
            }

            entry = zipFile.Entries["xl/styles.xml"];
            XlsxAssert(entry != null);
            using (var stream = entry.OpenReader())
            {
                using (var reader = XmlReader.Create(stream))
                {
                    LoadStyles(reader);
                }
            }
        }

        internal void LoadSheet(string fileName, int sheetIndex)
        {
            using (var zipFile = new C1ZipFile(fileName))
            {
                LoadRelations(zipFile);
                LoadSheet(zipFile, sheetIndex);
            }
        }

        internal void LoadSheet(Stream stream, int sheetIndex)
        {
            using (var zipFile = new C1ZipFile(stream))
            {
                LoadRelations(zipFile);
                LoadSheet(zipFile, sheetIndex);
            }
        }

        internal void LoadSheet(C1ZipFile zipFile, int sheetIndex)
        {
            var sheetPath = "sheet" + (sheetIndex + 1).ToString();
            var entry = zipFile.Entries["xl/worksheets/_rels/" + sheetPath + ".xml.rels"];

            if (entry != null)
            {
                using (var stream = entry.OpenReader())
                {
                    using (var reader = XmlReader.Create(stream))
                    {
                        LoadRelationships(reader, sheetPath);
                    }
                }
            }

            var sheet = _book.Sheets[sheetIndex];
            entry = zipFile.Entries["xl/worksheets/" + sheetPath + ".xml"];
            if (entry == null)
            {
                while (sheetIndex < _book.Sheets.Count)
                {
                    _book.Sheets.RemoveAt(sheetIndex);
                }
                return;
            }

            List<string> drawings;
            using (var stream = entry.OpenReader())
            {
                using (var reader = XmlReader.Create(stream))
                {
                    drawings = LoadSheet(reader, sheet);
                }
            }

            foreach (var drawingPath in drawings)
            {
                entry = zipFile.Entries["xl/drawings/_rels/" + drawingPath + ".rels"];
                if (entry != null)
                {
                    using (var stream = entry.OpenReader())
                    {
                        using (var reader = XmlReader.Create(stream))
                        {
                            LoadRelationships(reader, Path.GetFileNameWithoutExtension(drawingPath));
                        }
                    }
                }
            }
        }

        private void LoadContextType(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "Types":
                                XlsxAssert(reader.Depth == 0);
                                XlsxAssert(reader.MoveToNextAttribute());
                                XlsxAssert(reader.Name == "xmlns");
                                break;

                            case "Default":
                                {
                                    string extension = null;
                                    string contentType = null;

                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "Extension":
                                                extension = reader.Value;
                                                break;

                                            case "ContentType":
                                                contentType = reader.Value;
                                                break;
                                        }
                                    }

                                    XlsxAssert(extension != null || contentType != null);
                                    _extensions.Add(extension, contentType);
                                }
                                break;

                            case "Override":
                                {
                                    string partName = null;
                                    string contentType = null;
                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "PartName":
                                                partName = reader.Value;
                                                break;

                                            case "ContentType":
                                                contentType = reader.Value;
                                                break;
                                        }
                                    }
                                    XlsxAssert(partName != null || contentType != null);
                                    if (partName.Equals("/xl/workbook.xml"))
                                    {
                                        _book.FileFormat = (contentType.Contains(".template.")) ? FileFormat.XLTX : FileFormat.XLSX;
                                    }
                                    _relations.Add(partName, contentType);
                                }
                                break;

                            default:
                                XmlFormat(reader);
                                break;
                        }
                        break;
                }

            }
        }

        private void LoadRelationships(XmlReader reader, string domain)
        {
            var relationshipSet = new Dictionary<int, string>();

            _relationships.Add(domain, relationshipSet);

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "Relationships":
                                XlsxAssert(reader.Depth == 0);
                                XlsxAssert(reader.MoveToNextAttribute());
                                XlsxAssert(reader.Name == "xmlns");
                                break;

                            case "Relationship":
                                {
                                    string target = null, type = null, id = null;
                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "Id":
                                                id = reader.Value;
                                                break;
                                            case "Type":
                                                type = reader.Value;
                                                break;
                                            case "Target":
                                                target = ConvertPath(reader.Value);
                                                break;
                                        }
                                    }
                                    XlsxAssert(id != null || type != null);
                                    try
                                    {
                                        int rId;
                                        if (id.StartsWith("rId") && int.TryParse(id.Substring(3), out rId))
                                        {
                                            relationshipSet.Add(rId, target);
                                        }
                                    }
                                    catch
                                    {
                                        XlsxAssert(false);
                                    }
                                }
                                break;

                            default:
                                XmlFormat(reader);
                                break;
                        }
                        break;
                }
            }
        }

        private void LoadCoreProperties(XmlReader reader)
        {
            var metAuthor = false;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "dc:creator":
                                metAuthor = true;
                                break;

                            default:
                                XmlFormat(reader);
                                break;
                        }
                        break;

                    case XmlNodeType.Text:
                        if (metAuthor)
                        {
                            _book.Author = reader.Value;
                            metAuthor = false;
                        }
                        break;

                    default:
                        metAuthor = false;
                        break;
                }
            }
        }
        
        private void LoadSharedStringTable(XmlReader reader)
        {
            var count = 0;
            var uniqueCount = 0;
            XLRichText richString = null;
            var isItem = false;
            var metT = false;
            var handlePreserve = false;

            //phonetic information:
            var metPh = false;
            
            var sb = new StringBuilder();
            
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "sst":
                                XlsxAssert(reader.Depth == 0);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "xmlns": break;
                                        case "count":
                                            count = ToInteger(reader.Value);
                                            break;
                                        case "uniqueCount":
                                            uniqueCount = ToInteger(reader.Value);
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "siItem":
                            case "si":
                                XlsxAssert(!isItem && reader.Depth == 1);
                                isItem = true;
                                break;

                            case "text":
                            case "t":
                                XlsxAssert(isItem && reader.Depth >= 2);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "xml:space":
                                            handlePreserve = true;
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                metT = true;
                                break;

                            case "r":
                                XlsxAssert(isItem && reader.Depth >= 2);
                                //the run that represents rich string
                                if (richString == null)
                                {
                                    //create new rich string
                                    richString = new XLRichText(_book);
                                }
                                break;

                            case "rPr":
                                {
                                    XlsxAssert(richString != null);
                                    var value = -1;
                                    var font = ReadFont(reader, _book);
                                    short i = 0;
                                    while (i < _book._fonts.Count)
                                    {
                                        var f = _book._fonts[i];
                                        if (f.FontName.Equals(font.FontName) &&
                                            f.FontSize == font.FontSize &&
                                            f.Bold == font.Bold &&
                                            f.Italic == font.Italic &&
                                            f.Underline == font.Underline &&
                                            f.Color == font.Color)
                                        {
                                            value = i;
                                            break;
                                        }
                                        i++;
                                    }
                                    if (value < 0)
                                    {
                                        value = _book._fonts.Count;
                                        _book._fonts.Add(font);
                                    }
                                    richString.Runs.Add(sb.Length, value);
                                }
                                break;

                            case "rPh":
                                metPh = true;
                                break;

                            default:
                                XmlFormat(reader);
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "si":
                                if (richString != null)
                                {
                                    richString.Text = sb.ToString();
                                    _strings.Add(richString.Rtf);
                                }
                                else
                                {
                                    _strings.Add(sb.ToString());
                                }
                                sb.Remove(0, sb.Length);
                                
                                isItem = false;
                                richString = null;

                                break;

                            case "text":
                            case "t":
                                if (handlePreserve)
                                {
                                    handlePreserve = false;
                                    sb.Append(' ');
                                }
                                metT = false;
                                break;

                            case "rPh":
                                metPh = false;
                                break;
                        }
                        break;

                    case XmlNodeType.Text:
                        XlsxAssert(isItem && reader.Depth >= 3);
                        if (metT && !metPh)
                        {
                            if (handlePreserve)
                            {
                                handlePreserve = false;
                            }
                            var value = reader.Value;
                            
                            //process unicode characters
                            for (var i = 0; i < value.Length; i++)
                            {
                                int res;
                                if (i <= value.Length - 7 &&
                                    value[i] == '_' && 
                                    value[i+1] == 'x' &&
                                    value[i+6] == '_' && 
                                    int.TryParse(value.Substring(i + 2, 4), System.Globalization.NumberStyles.HexNumber,
                                        System.Globalization.CultureInfo.InvariantCulture, out res))
                                {
                                    sb.Append((char)res);
                                    i += 6;
                                }
                                else
                                {
                                    sb.Append(value[i]);
                                }
                            }
                        }
                        break;
                }
            }

            XlsxAssert(count >= _strings.Count);
            XlsxAssert(uniqueCount == _strings.Count);
        }

        private void LoadThemes(XmlReader reader)
        {
            var name = string.Empty;
            _clrSchema.Clear();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "a:clrScheme":
                                XlsxAssert(reader.Depth == 2);
                                name = string.Empty;
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "name":
                                            name = reader.Value;
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            default:
                                if (!string.IsNullOrEmpty(name) && reader.Name.StartsWith("a:"))
                                {
                                    var key = reader.Name.Substring(2);
                                    var clr = ReadDrawingColor(reader);
                                    if (clr != Color.FromArgb(0, 255, 255, 255) && !_clrSchema.ContainsKey(key))
                                    {
                                        _clrSchema.Add(key, clr);
                                        switch (key)
                                        {
                                            case "lt1":
                                                _clrSchema.Add("bg1", clr);
                                                break;

                                            case "lt2":
                                                _clrSchema.Add("bg2", clr);
                                                break;

                                            case "dk1":
                                                _clrSchema.Add("tx1", clr);
                                                break;

                                            case "dk2":
                                                _clrSchema.Add("tx2", clr);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    XmlFormat(reader);
                                    while (reader.MoveToNextAttribute())
                                    {
                                        XmlFormat(reader);
                                    }
                                }
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "a:clrScheme":
                                name = string.Empty;
                                break;

                            default:
                                XmlFormat(reader);
                                while (reader.MoveToNextAttribute())
                                {
                                    XmlFormat(reader);
                                }
                                break;
                        }
                        break;

                    default:
                        XmlFormat(reader);
                        break;
                }
            }
        }

        private void LoadStyles(XmlReader reader)
        {
            _book._fonts.Clear();

            var fontCount = 0;
            var xfCount = 0;
            var fonts = new List<XLFont>();
            var fills = new List<XLStyle>();
            var borders = new List<XLStyle>();

            _book._styles.Clear();
            var indexedColors = new List<Color>();

            var isStyleElement = true;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "numFmts":
                                XlsxAssert(reader.Depth == 1);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "count":
                                            ToInteger(reader.Value);
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "numFmt":
                                {
                                    var idx = -1;
                                    string formatCode = null;
                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "numFmtId":
                                                idx = ToInteger(reader.Value);
                                                break;
                                            case "formatCode":
                                                formatCode = reader.Value;
                                                break;
                                            default:
                                                XmlFormat(reader);
                                                break;
                                        }
                                    }
                                    XlsxAssert(idx >= 0 && formatCode != null && formatCode.Length > 0);
                                    if (_book._formats.ContainsKey((short)idx))
                                    {
                                        _book._formats[(short)idx] = formatCode;
                                    }
                                    else
                                    {
                                        _book._formats.Add((short)idx, formatCode);
                                    }
                                }
                                break;

                            case "fonts":
                                XlsxAssert(reader.Depth == 1);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "count":
                                            fontCount = ToInteger(reader.Value);
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "font":
                                //check to make sure we dont exceed max number of fonts
                                if (fonts.Count < fontCount)
                                {
                                    fonts.Add(ReadFont(reader, _book));
                                    if (fonts.Count == 1)
                                    {
                                        _book.DefaultFont = fonts[0];
                                    }
                                }
                                break;

                            case "fills":
                                XlsxAssert(reader.Depth == 1);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "count":
                                            ToInteger(reader.Value);
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "fill":
                                XlsxAssert(reader.Depth == 2 || reader.Depth == 3);
                                fills.Add(ReadFillStyle(reader, _book));
                                break;

                            case "borders":
                                XlsxAssert(reader.Depth == 1);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "count":
                                            ToInteger(reader.Value);
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "border":
                                XlsxAssert(reader.Depth == 2 || reader.Depth == 3);
                                borders.Add(ReadFillBorder(reader, _book));
                                break;

                            case "cellStyleXfs":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "count":
                                            xfCount = ToInteger(reader.Value);
                                            isStyleElement = true;
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "cellXfs":
                                XlsxAssert(reader.Depth == 1);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "count":
                                            xfCount = ToInteger(reader.Value);
                                            isStyleElement = false;
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "xf":
                                XlsxAssert(reader.Depth == 2);
                                if (xfCount > 0)
                                {
                                    var isEmpty = reader.IsEmptyElement;
                                    var style = new XLStyle(_book);

                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "numFmtId":
                                                var iNumFmt = ToInteger(reader.Value);
                                                if (iNumFmt > 0)
                                                {
                                                    style._ifmt = (short)iNumFmt;
                                                    if (_book._formats.ContainsKey((short)iNumFmt))
                                                    {
                                                        style.Format = _book._formats[(short)iNumFmt];
                                                    }
                                                }
                                                break;

                                            case "fontId":
                                                {
                                                    var iFont = ToInteger(reader.Value);
                                                    style.Font = fonts[iFont];
                                                }
                                                break;

                                            case "fillId":
                                                {
                                                    var iFill = ToInteger(reader.Value);
                                                    if (iFill > 0)
                                                    {
                                                        var clearStyle = fills[iFill];
                                                        if (clearStyle.PatternColor != Color.FromArgb(0, 255, 255, 255))
                                                        {
                                                            style.PatternColor = clearStyle.PatternColor;
                                                        }
                                                        if (clearStyle.BackColor != Color.FromArgb(0, 255, 255, 255))
                                                        {
                                                            style.BackColor = clearStyle.BackColor;
                                                        }
                                                        style.BackPattern = clearStyle.BackPattern;
                                                    }
                                                }
                                                break;

                                            case "borderId":
                                                {
                                                    var iBorder = ToInteger(reader.Value);
                                                    var clearStyle = borders[iBorder];
                                                    style.BorderLeft = clearStyle.BorderLeft;
                                                    style.BorderRight = clearStyle.BorderRight;
                                                    style.BorderTop = clearStyle.BorderTop;
                                                    style.BorderBottom = clearStyle.BorderBottom;

                                                    style.BorderColorLeft = clearStyle.BorderColorLeft;
                                                    style.BorderColorRight = clearStyle.BorderColorRight;
                                                    style.BorderColorTop = clearStyle.BorderColorTop;
                                                    style.BorderColorBottom = clearStyle.BorderColorBottom;

                                                    style.Diagonal = clearStyle.Diagonal;
                                                    style.DiagonalStyle = clearStyle.DiagonalStyle;
                                                    style.DiagonalColor = clearStyle.DiagonalColor;
                                                }
                                                break;

                                            default:
                                                XmlFormat(reader);
                                                break;
                                        }
                                    }

                                    //handle the inner attributes
                                    if (!isEmpty)
                                    {
                                        ReadStyleAttributes(reader, style);
                                    }

                                    //cell style XFs only provide the default style
                                    if (isStyleElement)
                                    {
                                        _defaultStyle = new XLStyle(_book);
                                        _defaultStyle.Font = _book.DefaultFont;
                                        if (!_defaultStyle.Equals(style) && style.Font.Equals(_book.DefaultFont))
                                        {
                                            _defaultStyle = style;
                                        }
                                    } else
                                    {
                                        _book._styles.Add(style);
                                    }
                                }
                                break;

                            case "colors":
                                XlsxAssert(reader.Depth == 1);
                                break;

                            case "indexedColors":
                                XlsxAssert(reader.Depth == 2);
                                break;

                            case "rgbColor":
                                XlsxAssert(reader.Depth == 3);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "rgb":
                                            var color = ToInteger(reader.Value, 16);
                                            indexedColors.Add(
                                                Color.FromArgb(
                                                    (byte)(color >> 24), 
                                                    (byte)((color & 0x00FF0000) >> 16),
                                                    (byte)((color & 0x0000FF00) >> 8),
                                                    (byte)(color & 0xFF))
                                            );
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            default:
                                while (reader.MoveToNextAttribute())
                                {
                                    XmlFormat(reader);
                                }
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "indexedColors":
                                _book.ApplyPalette(indexedColors.ToArray(), true);
                                break;
                        }
                        break;
                }
            }
        }

        private void LoadBook(XmlReader reader)
        {
            var firstTab = 0;
            var selectedTab = 0;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "bookViews":
                                XlsxAssert(reader.Depth == 1);
                                break;

                            case "workbookView":
                                XlsxAssert(reader.Depth == 2);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "firstSheet":
                                            firstTab = ToInteger(reader.Value);
                                            break;

                                        case "activeTab":
                                            selectedTab = ToInteger(reader.Value);
                                            break;
                                    }
                                }
                                break;

                            case "sheets":
                                XlsxAssert(reader.Depth == 1);
                                _book.Sheets.Clear();
                                break;

                            case "sheet":
                                {
                                    XlsxAssert(reader.Depth == 2);
                                    var index = -1;
                                    var visible = true;
                                    var name = string.Empty;
                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "name":
                                                name = reader.Value;
                                                break;

                                            case "sheetId":
                                                ToInteger(reader.Value);
                                                break;

                                            case "state":
                                                if (reader.Value.Equals("hidden"))
                                                {
                                                    visible = false;
                                                }
                                                break;

                                            case "r:id":
                                                if (reader.Value.StartsWith("rId"))
                                                {
                                                    index = ToInteger(reader.Value.Substring(3));
                                                }
                                                break;
                                        }
                                    }
                                    if (index == -1) break;

                                    var body = _relationships["workbook"];
                                    if (!body.ContainsKey(index)) break;

                                    var fullPath = body[index];
                                    if (!fullPath.StartsWith("worksheets")) break;

                                    var sheet = _book.Sheets.Add();
                                    if (name != string.Empty)
                                    {
                                        sheet.Name = name;
                                    }
                                    sheet.Visible = visible;
                                }
                                break;

                            case "definedNames":
                                XlsxAssert(reader.Depth == 1);
                                _book.NamedRanges.Clear();
                                break;

                            case "definedName":
                                {
                                    XlsxAssert(reader.Depth == 2);

                                    var localSheetId = 0;
                                    var hidden = false;
                                    var name = string.Empty;
                                    var comment = string.Empty;

                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "name":
                                                name = reader.Value;
                                                break;

                                            case "comment":
                                                comment = reader.Value;
                                                break;

                                            case "hidden":
                                                hidden = ToInteger(reader.Value) == 1;
                                                break;

                                            case "localSheetId":
                                                localSheetId = ToInteger(reader.Value) + 1;
                                                break;
                                        }
                                    }
                                    if (name.Length <= 0) break;

                                    XlsxAssert(reader.Read());

                                    if (XLNamedRange.GetBuiltInCode(name) == 0) break;

                                    XLCellRange[] references = null;
                                    try
                                    {
                                        references = XLNamedRange.ParseDefinition(
                                            BiffFormula.ToStack(_book, reader.Value, FormulaType.NamedRange)
                                        );
                                    }
                                    catch (Exception)
                                    {
                                        references = null;
                                    }

                                    if (references == null || references.Length <= 0) break;

                                    var namedRange = _book.NamedRanges.Add(name, references);
                                    if (namedRange == null) break;
                                    namedRange.TabSheet = localSheetId;

                                    if (hidden)
                                    {
                                        namedRange.Options = namedRange.Options | NamedRangeFlags.Hidden;
                                    }

                                    if (comment.Length <= 0) break;

                                    namedRange.Comment = comment;
                                }
                                break;

                            case "workbookPr":
                                XlsxAssert(reader.Depth == 1);
                                _book._use1904DateSystem = (reader.GetAttribute("date1904") == "1");
                                break;

                            case "calcPr":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "calcId":
                                            break;

                                        case "fullCalcOnLoad":
                                            switch (reader.Value)
                                            {
                                                case "false":
                                                case "manual":
                                                    _book.CalculationMode = CalculationMode.Manual;
                                                    break;

                                                case "true":
                                                case "auto":
                                                    _book.CalculationMode = CalculationMode.Auto;
                                                    break;

                                                case "autoNoTable":
                                                    _book.CalculationMode = CalculationMode.AutoNoTable;
                                                    break;

                                                default:
                                                    _book.CalculationMode = (CalculationMode)ToInteger(reader.Value);
                                                    break;
                                            }
                                            break;

                                        case "calcMode":
                                            switch (reader.Value)
                                            {
                                                case "manual":
                                                    _book.CalculationMode = CalculationMode.Manual;
                                                    break;

                                                case "auto":
                                                    _book.CalculationMode = CalculationMode.Auto;
                                                    break;

                                                case "autoNoTable":
                                                    _book.CalculationMode = CalculationMode.AutoNoTable;
                                                    break;

                                                default:
                                                    XmlFormat(reader);
                                                    continue;
                                            }
                                            break;
                                    }
                                }
                                break;

                            default:
                                XmlFormat(reader);
                                break;
                        }
                        break;
                }
            }
            if (selectedTab > 0)
            {
                _book.Sheets.FirstIndex = firstTab;
                _book.Sheets.SelectedIndex = selectedTab;
            }
        }

        private List<string> LoadSheet(XmlReader reader, XLSheet sheet)
        {
            var pageSetup = sheet.PrintSettings;
            var defaultGridColorId = false;
            var metOddHeader = false;
            var metOddFooter = false;
            var width = -1;

            var verticalPageBreaks = 0;
            var horizontalPageBreaks = 0;

            var themeColor = Color.FromArgb(0, 255, 255, 255);
            // container for drawings
            var drawings = new List<string>();

            // section sheetView
            sheet.SelectedCells.Clear();
            XLCellRange activeCell = null;
            var activeIndex = 0;

            var xfs = new List<XLStyle>();
            foreach (var style in sheet.Book._styles)
            {
                if (!style.IsStyleXF) xfs.Add(style);
            }

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            // worksheet settings
                            case "worksheet":
                            case "sheetPr":
                            case "dimension":
                            case "mergeCells":
                            case "hyperlinks":
                            case "phoneticPr":
                            case "oleObjects":
                            case "oleObject":
                                break;

                            // sheet pr
                            case "outlinePr":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "summaryBelow":
                                            pageSetup.OutlinesBelow = reader.Value.Equals("1");
                                            break;
                                        case "summaryRight":
                                            pageSetup.OutlinesRight = reader.Value.Equals("1");
                                            break;
                                    }
                                }
                                break;

                            case "pageSetUpPr":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "fitToPage":
                                            pageSetup.AutoScale = reader.Value.Equals("1");
                                            break;
                                    }
                                }
                                break;

                            case "tabColor":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "theme":
                                            themeColor = ToThemeColor(ToInteger(reader.Value));
                                            break;

                                        case "tint":
                                            sheet.TabColor = ToTintColor(themeColor, ToDouble(reader.Value));
                                            break;

                                        case "indexed":
                                            sheet.TabColor = sheet.Book.ColorFromIndex(ToInteger(reader.Value));
                                            break;

                                        case "rgb":
                                            var color = ToInteger(reader.Value, 16);
                                            sheet.TabColor = Color.FromArgb(
                                                (byte)(color >> 24), 
                                                (byte)((color & 0x00FF0000) >> 16),
                                                (byte)((color & 0x0000FF00) >> 8),
                                                (byte)(color & 0xFF));
                                            break;
                                    }
                                }
                                break;

                            // sheet views
                            case "sheetViews":
                                XlsxAssert(reader.Depth == 1);
                                break;

                            case "sheetView":
                                XlsxAssert(reader.Depth == 2);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "tabSelected":
                                        case "workbookViewId":
                                            break;

                                        case "showZeros":
                                            if (reader.Value.Equals("0"))
                                            {
                                                sheet.ShowZeros = false;
                                            }
                                            break;

                                        case "showGridLines":
                                            if (reader.Value.Equals("0"))
                                            {
                                                sheet.ShowGridLines = false;
                                            }
                                            break;

                                        case "showRowColHeaders":
                                            if (reader.Value.Equals("0"))
                                            {
                                                sheet.ShowHeaders = false;
                                            }
                                            break;

                                        case "zoomScale":
                                            sheet.Scale = ToInteger(reader.Value);
                                            break;
                                    }
                                }
                                break;

                            case "defaultGridColor":
                                if (ToInteger(reader.Value) == 0)
                                {
                                    defaultGridColorId = true;
                                }
                                break;

                            case "colorId":
                                if (defaultGridColorId)
                                {
                                    sheet.GridColor = sheet.Book.ColorFromIndex(ToInteger(reader.Value));
                                    defaultGridColorId = false;
                                }
                                break;

                            case "selection":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "activeCell":
                                            activeCell = new XLCellRange(sheet, reader.Value);
                                            break;

                                        case "activeCellId":
                                            activeIndex = ToInteger(reader.Value);
                                            break;

                                        case "sqref":
                                            foreach (var strRange in reader.Value.Split(' '))
                                            {
                                                var range = new XLCellRange(sheet, strRange);
                                                if (activeCell != null && activeCell.ToString().Equals(range.ToString()))
                                                {
                                                    activeIndex = sheet.SelectedCells.Count;
                                                }
                                                sheet.SelectedCells.Add(range);
                                            }
                                            sheet.SelectedCells.ActiveIndex = activeIndex;
                                            break;
                                    }
                                }
                                break;
                            // Pane

                            case "pane":
                                XlsxAssert(reader.Depth == 3);
                                var xSplit = sheet.Columns.Frozen;
                                var ySplit = sheet.Rows.Frozen;
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "activePane":
                                        case "topLeftCell":
                                            break;
                                        case "xSplit":
                                            xSplit = ToInteger(reader.Value);
                                            break;

                                        case "ySplit":
                                            ySplit = ToInteger(reader.Value);
                                            break;

                                        case "state":
                                            if (reader.Value.Equals("frozen"))
                                            {
                                                sheet.Columns.Frozen = xSplit;
                                                sheet.Rows.Frozen = ySplit;
                                            }
                                            break;
                                    }
                                }
                                break;

                            case "sheetFormatPr":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "defaultColWidth":
                                            sheet.DefaultColumnWidth = (int)(_book.TwipsPerChar * ToDouble(reader.Value));
                                            break;

                                        case "defaultRowHeight":
                                            sheet.DefaultRowHeight = (int)(20 * ToDouble(reader.Value));
                                            sheet._defRowHeightFlags = 0x00;
                                            break;

                                        case "customHeight":
                                            sheet._defRowHeightFlags = 0x0D;
                                            if (ToInteger(reader.Value) == 1)
                                            {
                                                sheet._defRowHeightFlags |= 0x1000;
                                            }
                                            break;

                                        case "outlineLevelRow":
                                            var outlineLevelRow = ToInteger(reader.Value);
                                            break;

                                        case "outlineLevelCol":
                                            var outlineLevelCol = ToInteger(reader.Value);
                                            break;
                                    }
                                }
                                break;

                            // Columns
                            case "cols":
                                XlsxAssert(reader.Depth == 1);
                                break;

                            case "col":
                                {
                                    XlsxAssert(reader.Depth == 2);
                                    var min = -1;
                                    var max = -1;
                                    var hidden = false;
                                    var outlineLevel = -1;
                                    var collapsed = false;
                                    width = -1;

                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "min":
                                                min = ToInteger(reader.Value) - 1;
                                                break;
                                            case "max":
                                                max = ToInteger(reader.Value) - 1;
                                                break;
                                            case "hidden":
                                                XlsxAssert(min > -1 && max > -1 && min <= max);
                                                hidden = ToInteger(reader.Value) == 1;
                                                for (var j = min; j <= Math.Min(18277, max); j++)
                                                {
                                                    var column = sheet.Columns[j];
                                                    column.Visible = !hidden;
                                                }
                                                break;

                                            case "style":
                                                XlsxAssert(min > -1 && max > -1 && min <= max);
                                                var style = xfs[ToInteger(reader.Value)];
                                                for (var i = min; i <= Math.Min(18277, max); i++)
                                                {
                                                    var column = sheet.Columns[i];
                                                    column._style = style;
                                                }
                                                break;

                                            case "width":
                                                XlsxAssert(min > -1 && max > -1 && min <= max);
                                                width = (int)Math.Round(_book.TwipsPerChar * ToDouble(reader.Value));
                                                for (var i = min; i <= Math.Min(18277, max); i++)
                                                {
                                                    var column = sheet.Columns[i];
                                                    column.Width = width;
                                                }
                                                break;

                                            case "customWidth":
                                                XlsxAssert(min > -1 && max > -1 && min <= max);
                                                for (var i = min; i <= Math.Min(18277, max); i++)
                                                {
                                                    var column = sheet.Columns[i];
                                                    column.Width = width;
                                                }
                                                break;

                                            case "outlineLevel":
                                                outlineLevel = ToInteger(reader.Value.ToString());
                                                XlsxAssert(min > -1 && max > -1 && min <= max);
                                                for (var i = min; i <= Math.Min(18277, max); i++)
                                                {
                                                    var column = sheet.Columns[i];
                                                    column.OutlineLevel = outlineLevel;
                                                }
                                                break;

                                            case "collapsed":
                                                collapsed = ToInteger(reader.Value.ToString()) == 1;
                                                XlsxAssert(min > -1 && max > -1 && min <= max);
                                                for (var i = min; i <= Math.Min(18277, max); i++)
                                                {
                                                    var column = sheet.Columns[i];
                                                    column.Collapsed = collapsed;
                                                }
                                                break;

                                            default:
                                                XmlFormat(reader);
                                                break;
                                        }

                                    }
                                }
                                break;

                            // Sheet data
                            case "sheetData":
                                ReadData(reader, sheet, xfs);
                                break;

                            // sheet protection
                            case "sheetProtection":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "objects":
                                        case "scenarios":
                                            break;

                                        case "sheet":
                                            sheet.Locked = reader.Value.Equals("1");
                                            break;
                                    }
                                }
                                break;

                            // merged cells
                            case "mergeCell":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "ref":
                                            var cells = reader.Value.Split(':');
                                            XlsxAssert(cells.Length == 2);
                                            int row1, row2;
                                            int col1, col2;

                                            FromA1Format(cells[0].Trim(), out row1, out col1);
                                            FromA1Format(cells[1].Trim(), out row2, out col2);
                                            var range = new XLCellRange(row1, row2, col1, col2);

                                            sheet.MergedCells.Add(range);
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            // hyperlinks
                            case "hyperlink":
                                {
                                    var row = -1;
                                    var col = -1;
                                    var rows = 0;
                                    var cols = 0;

                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "display":
                                                break;
                                            case "ref":
                                                FromA1Format(reader.Value, out row, out col, out rows, out cols);
                                                break;
                                            case "r:id":
                                                {
                                                    XlsxAssert(row >= 0 && col >= 0 && rows > 0 && cols > 0);
                                                    var id = ToInteger(reader.Value.Substring(3));
                                                    var targets = _relationships["sheet" + (1 + _book.Sheets.IndexOf(sheet)).ToString()];
                                                    XlsxAssert(targets != null && targets.ContainsKey(id));
                                                    for (var r = 0; r < rows; r++)
                                                    {
                                                        for (var s = 0; s < cols; s++)
                                                        {
                                                            sheet[row + r, col + s].Hyperlink = targets[id];
                                                        }
                                                    }
                                                }
                                                break;
                                            case "location":
                                                XlsxAssert(row >= 0 && col >= 0 && rows > 0 && cols > 0);
                                                for (var r = 0; r < rows; r++)
                                                {
                                                    for (var s = 0; s < cols; s++)
                                                    {
                                                        sheet[row + r, col + s].Hyperlink = reader.Value;
                                                    }
                                                }
                                                break;
                                            default:
                                                XmlFormat(reader);
                                                break;
                                        }
                                    }
                                }
                                break;

                            // print settings
                            case "pageMargins":
                                if (reader.Depth != 1)
                                {
                                    break;
                                }
                                pageSetup = sheet.PrintSettings;
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "left":
                                            pageSetup.MarginLeft = ToDouble(reader.Value);
                                            break;
                                        case "right":
                                            pageSetup.MarginRight = ToDouble(reader.Value);
                                            break;
                                        case "top":
                                            pageSetup.MarginTop = ToDouble(reader.Value);
                                            break;
                                        case "bottom":
                                            pageSetup.MarginBottom = ToDouble(reader.Value);
                                            break;
                                        case "header":
                                            pageSetup.MarginHeader = ToDouble(reader.Value);
                                            break;
                                        case "footer":
                                            pageSetup.MarginFooter = ToDouble(reader.Value);
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "printOptions":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "horizontalCentered":
                                            if (ToInteger(reader.Value) == 1)
                                            {
                                                pageSetup.CenterHorizontal = true;
                                            }
                                            break;
                                        case "verticalCentered":
                                            if (ToInteger(reader.Value) == 1)
                                            {
                                                pageSetup.CenterVertical = true;
                                            }
                                            break;
                                        case "headings":
                                            if (ToInteger(reader.Value) == 1)
                                            {
                                                pageSetup.PrintHeaders = true;
                                            }
                                            break;

                                        case "gridLines":
                                            if (ToInteger(reader.Value) == 1)
                                            {
                                                pageSetup.PrintGridlines = true;
                                            }
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "pageSetup":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "paperSize":
                                            pageSetup.PaperKind = (short)ToInteger(reader.Value);
                                            break;

                                        case "scale":
                                            pageSetup.ScalingFactor = ToInteger(reader.Value);
                                            break;

                                        case "firstPageNumber":
                                            pageSetup.StartPage = ToInteger(reader.Value);
                                            break;

                                        case "fitToWidth":
                                            pageSetup.FitPagesAcross = ToInteger(reader.Value);
                                            pageSetup.AutoScale = true;
                                            break;

                                        case "fitToHeight":
                                            pageSetup.FitPagesDown = ToInteger(reader.Value);
                                            pageSetup.AutoScale = true;
                                            break;

                                        case "orientation":
                                            switch (reader.Value)
                                            {
                                                case "portrait":
                                                    pageSetup.Landscape = false;
                                                    break;

                                                case "landscape":
                                                    pageSetup.Landscape = true;
                                                    break;
                                            }
                                            break;

                                        case "blackAndWhite":
                                            if (ToInteger(reader.Value) == 1)
                                            {
                                                pageSetup.BlackAndWhite = true;
                                            }
                                            break;

                                        case "draft":
                                            if (ToInteger(reader.Value) == 1)
                                            {
                                                pageSetup.DraftQuality = true;
                                            }
                                            break;

                                        case "pageOrder":
                                            switch (reader.Value)
                                            {
                                                case "overThenDown":
                                                    pageSetup.PrintPagesInRows = true;
                                                    break;

                                                default:
                                                    pageSetup.PrintPagesInRows = false;
                                                    break;
                                            }
                                            break;

                                        case "copies":
                                            pageSetup.Copies = ToInteger(reader.Value);
                                            break;

                                        case "useFirstPageNumber":
                                        case "r:id":
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "headerFooter":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "alignWithMargins":
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "oddHeader":
                                metOddHeader = true;
                                break;

                            case "oddFooter":
                                metOddFooter = true;
                                break;

                            case "rowBreaks":
                                horizontalPageBreaks = 0;
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "manualBreakCount":
                                            break;
                                        case "count":
                                            horizontalPageBreaks = ToInteger(reader.Value);
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "colBreaks":
                                verticalPageBreaks = 0;
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "manualBreakCount":
                                            break;
                                        case "count":
                                            verticalPageBreaks = ToInteger(reader.Value);
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "brk":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "max":
                                        case "min":
                                            break;
                                        case "id":
                                            var bid = ToInteger(reader.Value) - 1;
                                            if (bid < 0) break;

                                            if (horizontalPageBreaks > 0)
                                            {
                                                sheet.Rows[bid].PageBreak = true;
                                                horizontalPageBreaks--;
                                                break;
                                            }

                                            if (verticalPageBreaks <= 0) break;
                                            
                                            sheet.Columns[bid].PageBreak = true;
                                            verticalPageBreaks--;
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "legacyDrawingHF":
                            case "legacyDrawing":
                            case "drawing":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "r:id":
                                            var id = ToInteger(reader.Value.Substring(3));
                                            var index = 1 + _book.Sheets.IndexOf(sheet);
                                            var targets = _relationships["sheet" + index.ToString()];
                                            XlsxAssert(targets != null && targets.ContainsKey(id));
                                            drawings.Add(Path.GetFileName(targets[id]));
                                            break;
                                    }
                                }
                                break;

                            default:
                                XmlFormat(reader);

                                while (reader.MoveToNextAttribute())
                                {
                                    XmlFormat(reader);
                                }
                                break;
                        }
                        break;

                    case XmlNodeType.Text:
                        if (metOddHeader)
                        {
                            pageSetup.Header = reader.Value;
                            metOddHeader = false;
                        }
                        else if (metOddFooter)
                        {
                            pageSetup.Footer = reader.Value;
                            metOddFooter = false;
                        }
                        break;
                }
            }
            return drawings;
        }

        private void ReadData(XmlReader reader, XLSheet sheet, List<XLStyle> xfs)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            var initialDepth = reader.Depth;
            var valueType = string.Empty;
            BiffFormula formula = null;
            var sharedMasters = new Dictionary<int, BiffFormula>();
            XLStyle style = null;
            XLCell cell = null;
            XLRow row = null;

            var ht = -1;
            var fRow = -1;
            var fCol = -1;
            var collapsed = 0;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "row":
                                var hidden = false;
                                var outlineLevel = -1;
                                var styleIndex = -1;
                                collapsed = -1;
                                ht = fRow = -1;

                                XlsxAssert(reader.Depth == (initialDepth + 1));

                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "r":
                                            fRow = ToInteger(reader.Value) - 1;
                                            break;
                                        case "hidden":
                                            hidden = ToInteger(reader.Value) == 1;
                                            break;
                                        case "s":
                                            styleIndex = ToInteger(reader.Value);
                                            break;
                                        case "customFormat":
                                            ToInteger(reader.Value);
                                            break;
                                        case "ht":
                                            ht = (int)Math.Round(20 * ToDouble(reader.Value));
                                            break;
                                        case "customHeight":
                                            ToInteger(reader.Value);
                                            break;
                                        case "outlineLevel":
                                            outlineLevel = ToInteger(reader.Value);
                                            break;
                                        case "collapsed":
                                            collapsed = ToInteger(reader.Value) == 1 ? 1 : 0;
                                            break;
                                        case "spans":
                                            break;
                                        case "thickTop":
                                            break;
                                        case "thickBot":
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                if (fRow == -1) break;

                                // create row
                                row = sheet.Rows[fRow];

                                // visibility
                                if (hidden)
                                {
                                    row.Visible = false;
                                }

                                // style
                                if (styleIndex != -1)
                                {
                                    row._style = xfs[styleIndex];
                                }

                                // level
                                if (outlineLevel != -1)
                                {
                                    row.OutlineLevel = outlineLevel;
                                }

                                // collapsed
                                row.Collapsed = collapsed == 1;

                                // height
                                row.Height = ht;
                                break;

                            case "is":
                                XlsxAssert(reader.Depth == (initialDepth + 3) && cell != null);
                                cell._value = ReadValue(reader, "t");
                                valueType = string.Empty;
                                break;

                            case "c":
                                XlsxAssert(reader.Depth == (initialDepth + 2));
                                formula = null;

                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "r":
                                            FromA1Format(reader.Value, out fRow, out fCol);
                                            cell = sheet[fRow, fCol];
                                            break;

                                        case "s":
                                            XlsxAssert(cell != null);
                                            cell.Style = xfs[ToInteger(reader.Value)];
                                            break;

                                        case "t":
                                            valueType = reader.Value;
                                            break;
                                    }
                                }
                                break;

                            // Formulas
                            case "f":
                                if (!_book.KeepFormulas) continue;
                                
                                XlsxAssert(reader.Depth == (initialDepth + 3));
                                XlsxAssert(cell != null);
                                AreaReference refRange = null;
                                var formulaType = FormulaType.Cell;
                                BiffFormula shrFmla = null;
                                var fIsShared = false;
                                var fCA = false;
                                var fDt2d = false;
                                var fDtr = false;
                                var nR1 = -1;
                                var nC1 = -1;
                                var nR2 = -1;
                                var nC2 = -1;
                                var si = -1;
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "ref":
                                            refRange = new AreaReference(reader.Value);
                                            break;

                                        case "si":
                                            si = ToInteger(reader.Value);
                                            break;

                                        case "aca":
                                            if (ToInteger(reader.Value) == 1)
                                            {
                                                formulaType = FormulaType.ReArray;
                                            }
                                            break;

                                        case "ca":
                                            fCA = ToInteger(reader.Value) == 1;
                                            break;

                                        case "dt2D":
                                            fDt2d = ToInteger(reader.Value) == 1;
                                            break;

                                        case "dtr":
                                            fDtr = ToInteger(reader.Value) == 1;
                                            break;

                                        case "r1":
                                            try
                                            {
                                                var r1 = new CellReference(reader.Value);
                                                nC1 = r1.Column;
                                                nR1 = r1.Row;
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            break;

                                        case "r2":
                                            try
                                            {
                                                var r2 = new CellReference(reader.Value);
                                                nC2 = r2.Column;
                                                nR2 = r2.Row;
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            break;

                                        case "t":
                                            if (reader.Value.Equals("shared"))
                                            {
                                                formulaType = FormulaType.Shared;
                                            }
                                            else if (reader.Value.Equals("array"))
                                            {
                                                formulaType = FormulaType.Array;
                                            }
                                            else if (reader.Value.Equals("dataTable"))
                                            {
                                                formulaType = FormulaType.Table;
                                            }
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }

                                reader.MoveToElement();

                                BiffFormula sharedMaster;
                                if (refRange == null && si >= 0 && sharedMasters.TryGetValue(si, out sharedMaster))
                                {
                                    // Explicit shared formula reference
                                    formula = new BiffFormula(_book);
                                    formula.SharedRow = fRow;
                                    formula.SharedColumn = fCol;
                                    shrFmla = sharedMaster;
                                    fIsShared = true;
                                }
                                else if (formulaType == FormulaType.Table)
                                {
                                    formula = new BiffFormula(_book);
                                    if (refRange != null)
                                    {
                                        formula.InputRow = nR1;
                                        formula.InputColumn = nC1;
                                        if (nC2 != -1 && nR2 != -1)
                                        {
                                            formula.SharedRow = nR2;
                                            formula.SharedColumn = nC2;
                                        }
                                        if (fDt2d)
                                        {
                                            formula.Options |= FormulaFlags.DT2D;
                                        }
                                        if (fDtr)
                                        {
                                            formula.Options |= FormulaFlags.DTR;
                                        }
                                        formula.SharedArea = refRange;
                                        formula.Sheet = sheet;
                                        fIsShared = true;
                                    }
                                }
                                else
                                {
                                    var formulaText = ReadValue(reader, reader.Name);

                                    if (refRange != null && (si >= 0 || formulaType == FormulaType.Shared || 
                                        formulaType == FormulaType.Array || formulaType == FormulaType.ReArray))
                                        // Implicity shared reference
                                    {
                                        formula = shrFmla = new BiffFormula(_book);
                                        try
                                        {
                                            formula.SharedRow = fRow;
                                            formula.SharedColumn = fCol;
                                            formula.SharedArea = refRange;
                                            formula.Sheet = sheet;
                                            formula.SetSharedText(formulaText, formulaType);
                                            sheet._sharedFormulas.Add(formula);
                                            if (si >= 0) sharedMasters[si] = formula;
                                            fIsShared = true;
                                        }
                                        catch (Exception)
                                        {
                                            shrFmla = null;
                                            formula = null;
                                        }
                                    }
                                    else if (formulaText.Length > 0)
                                    {
                                        formula = new BiffFormula(_book);
                                        formula.Sheet = sheet;
                                        try
                                        {
                                            formula.Value = formulaText;
                                        }
                                        catch (Exception)
                                        {
                                            formula = null;
                                        }
                                    }
                                }
                                
                                if (formula == null || !fIsShared) break;

                                if (fCA)
                                {
                                    formula.Options |= FormulaFlags.RecalcAlways;
                                }

                                if (si >= 0 || formulaType == FormulaType.Array || formulaType == FormulaType.ReArray)
                                {
                                    var expressionToken = new ExpressionToken(_book);
                                    expressionToken.Column = shrFmla.SharedColumn;
                                    expressionToken.Row = shrFmla.SharedRow;

                                    formula.Tokens = new Token[] { expressionToken };
                                    formula.Options = formula.Options | (formulaType == FormulaType.Array || 
                                        formulaType == FormulaType.ReArray ? FormulaFlags.Array : FormulaFlags.Shared);
                                    
                                }
                                else if (formulaType == FormulaType.Table)
                                {
                                    var tableToken = new TableToken(_book);
                                    tableToken.Column = refRange.CellReferences[0].Column;
                                    tableToken.Row = refRange.CellReferences[0].Row;

                                    formula.Tokens = new Token[] { tableToken };
                                    sheet._tableFormulas.Add(formula);

                                    if (_book.KeepFormulas)
                                    {
                                        for (var r = refRange.CellReferences[0].Row; r <= refRange.CellReferences[1].Row; r++)
                                        {
                                            for (var c = refRange.CellReferences[0].Column; c <= refRange.CellReferences[1].Column; c++)
                                            {
                                                if (tableToken.Row == r && tableToken.Column == c) continue;

                                                var formula2 = new BiffFormula(sheet);
                                                formula2.Tokens = new Token[] { tableToken.Clone(_book) };
                                                sheet[r, c]._formula = formula2;
                                            }
                                        }
                                    }
                                }
                                formula.Sheet = sheet;

                                if (!_book.KeepFormulas) break;

                                cell._formula = formula;
                                break;

                            // Values
                            case "v":
                                XlsxAssert(reader.Depth == (initialDepth + 3));
                                XlsxAssert(cell != null);
                                var value = ReadValue(reader, reader.Name);
                                switch (valueType)
                                {
                                    case "s":
                                        var index = ToInteger(value);
                                        XlsxAssert(index >= 0 && index < _strings.Count);
                                        cell._value = _strings[index];
                                        break;

                                    case "str":
                                        cell._value = value;
                                        break;

                                    case "b":
                                        var second = ToInteger(value);
                                        XlsxAssert(second == 0 || second == 1);
                                        cell._value = (second == 1 ? true : false);
                                        break;

                                    case "e":
                                        cell._value = new Exception(value);
                                        break;

                                    default:
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            var d = ToDouble(value);
                                            style = cell.Style;
                                            if (style != null && style.Format != null && style._isDateFormat) // type time
                                            {
                                                var dt = XLCell.FromExcelDate(d, _book._use1904DateSystem);
                                                cell._value = dt;
                                            }
                                            else
                                            {
                                                cell._value = d;
                                            }
                                        }
                                        break;
                                }

                                if (cell.Style == null)
                                {
                                    cell.Style = _defaultStyle;
                                }

                                if (_book.KeepFormulas && formula != null)
                                    cell._formula = formula;

                                formula = null;
                                valueType = string.Empty;
                                break;

                            default:
                                XmlFormat(reader);
                                while (reader.MoveToNextAttribute())
                                {
                                    XmlFormat(reader);
                                }
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Depth == initialDepth)
                        {
                            return;
                        }
                        break;

                    case XmlNodeType.Attribute:
                        while (reader.MoveToNextAttribute())
                        {
                            XmlFormat(reader);
                        }
                        break;

                    case XmlNodeType.Text:
                        break;

                    default:
                        XmlFormat(reader);
                        break;
                }
            }
        }

        private static void ReadStyleAttributes(XmlReader reader, XLStyle style)
        {
            var initialDepth = reader.Depth;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Attribute:
                        while (reader.MoveToNextAttribute())
                        {
                            XmlFormat(reader);
                        }
                        break;

                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "alignment":
                                XlsxAssert(reader.Depth == initialDepth);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "horizontal":
                                            style.AlignHorz = GetHorizontalAlignment(reader.Value);
                                            break;
                                        case "vertical":
                                            style.AlignVert = GetVerticalAlignment(reader.Value);
                                            break;
                                        case "textRotation":
                                            style.Rotation = ToInteger(reader.Value);
                                            break;
                                        case "wrapText":
                                            style.WordWrap = reader.Value == "1" ? true : false;
                                            break;
                                        case "indent":
                                            style.Indent = ToInteger(reader.Value);
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "protection":
                                XlsxAssert(reader.Depth == initialDepth);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "locked":
                                            style.Locked = reader.Value == "1" ? true : false;
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            default:
                                XmlFormat(reader);
                                while (reader.MoveToNextAttribute())
                                {
                                    XmlFormat(reader);
                                }
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Depth > initialDepth)
                        {
                            break;
                        }
                        return;

                    default:
                        XmlFormat(reader);
                        break;
                }
            }
        }

        private static string ReadValue(XmlReader reader, string name)
        {
            string readedValue = null;
            if (reader.IsEmptyElement)
            {
                return string.Empty;
            }
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (name != string.Empty && !name.Equals(reader.Name))
                        {
                            return string.Empty;
                        }
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Text:
                        readedValue = reader.Value;
                        break;

                    case XmlNodeType.EndElement:
                        return readedValue;

                    default:
                        XmlFormat(reader);
                        break;
                }
            }
            XlsxAssert(false);
            return string.Empty;
        }

        // reads subelements of color and encapsulated elements
        private static void ReadLine(XmlReader reader, C1XLBook book, out XLLineStyleEnum lineStyle, out Color lineColor)
        {
            var initialDepth = reader.Depth;
            lineStyle = XLLineStyleEnum.None;
            var clr = Color.FromArgb(0, 255, 255, 255);
            lineColor = Color.FromArgb(0, 255, 255, 255);

            while (reader.MoveToNextAttribute())
            {
                switch (reader.Name)
                {
                    case "style":
                        lineStyle = GetLineStyle(reader.Value);
                        break;
                    default:
                        XmlFormat(reader);
                        break;
                }
            }

            reader.MoveToElement();
            if (reader.IsEmptyElement)
            {
                return;
            }

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
// ReSharper disable RedundantEmptySwitchSection
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "color":
                                XlsxAssert(reader.Depth == initialDepth + 1);

                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "auto":
                                            if (ToInteger(reader.Value) == 1)
                                            {
                                                lineColor = Color.FromArgb(255, 0, 0, 0);
                                            }
                                            break;
                                        case "theme":
                                            clr = ToThemeColor(ToInteger(reader.Value));
                                            break;
                                        case "tint":
                                            lineColor = ToTintColor(clr, ToDouble(reader.Value));
                                            break;
                                        case "indexed":
                                            var indexedColor = ToInteger(reader.Value);
                                            lineColor = book.ColorFromIndex(indexedColor);
                                            break;
                                        case "rgb":
                                            var color = Convert.ToUInt32(reader.Value, 16);
                                            lineColor = Color.FromArgb(
                                                (byte)(color >> 24), 
                                                (byte)((color & 0x00FF0000) >> 16), 
                                                (byte)((color & 0x0000FF00) >> 8), 
                                                (byte)(color & 0xFF));
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;
                            default:
                                XmlFormat(reader);
                                while (reader.MoveToNextAttribute())
                                {
                                    XmlFormat(reader);
                                }
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Depth == initialDepth)
                        {
                            return;
                        }
                        break;
                    default:
                        XmlFormat(reader);
                        break;
// ReSharper restore RedundantEmptySwitchSection
                }
            }
        }

        // reads subelements of border and encapsulated elements
        private static XLStyle ReadFillBorder(XmlReader reader, C1XLBook book)
        {
            var style = new XLStyle(book);
            var initialDepth = reader.Depth;
            XLLineStyleEnum lineStyle;
            Color lineColor;
            while (reader.MoveToNextAttribute())
            {
                switch (reader.Name)
                {
                    case "diagonalUp":
                        style.Diagonal = XLDiagonalFlags.Backward;
                        continue;

                    case "diagonalDown":
                        style.Diagonal = XLDiagonalFlags.Forward;
                        continue;

                    default:
                        continue;
                }
            }
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "left":
                                XlsxAssert(reader.Depth == initialDepth + 1);
                                ReadLine(reader, book, out lineStyle, out lineColor);
                                style.BorderColorLeft = lineColor;
                                style.BorderLeft = lineStyle;
                                break;

                            case "right":
                                XlsxAssert(reader.Depth == initialDepth + 1);
                                ReadLine(reader, book, out lineStyle, out lineColor);
                                style.BorderColorRight = lineColor;
                                style.BorderRight = lineStyle;
                                break;

                            case "top":
                                XlsxAssert(reader.Depth == initialDepth + 1);
                                ReadLine(reader, book, out lineStyle, out lineColor);
                                style.BorderColorTop = lineColor;
                                style.BorderTop = lineStyle;
                                break;

                            case "bottom":
                                XlsxAssert(reader.Depth == initialDepth + 1);
                                ReadLine(reader, book, out lineStyle, out lineColor);
                                style.BorderColorBottom = lineColor;
                                style.BorderBottom = lineStyle;
                                break;

                            case "diagonal":
                                XlsxAssert(reader.Depth == initialDepth + 1);
                                ReadLine(reader, book, out lineStyle, out lineColor);
                                style.DiagonalColor = lineColor;
                                style.DiagonalStyle = lineStyle;
                                break;

                            default:
                                XmlFormat(reader);
                                while (reader.MoveToNextAttribute())
                                {
                                    XmlFormat(reader);
                                }
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == "border")
                        {
                            return style;
                        }
                        break;

                    default:
                        XmlFormat(reader);
                        break;
                }
            }
            return style;
        }

        // reads subelements of fill and encapsulated elements
        private static XLStyle ReadFillStyle(XmlReader reader, C1XLBook book)
        {
            var style = new XLStyle(book);
            var pattern = XLPatternEnum.Solid;
            var initialDepth = reader.Depth;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "patternFill":
                                XlsxAssert(reader.Depth == initialDepth + 1);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "patternType":
                                            pattern = GetPattern(reader.Value);
                                            break;
                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "bgColor":
                            case "fgColor":
                                var isBk = reader.Name.Equals("bgColor");
                                var color = Color.FromArgb(0, 255, 255, 255);
                                XlsxAssert(reader.Depth == initialDepth + 2);
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "auto":
                                            break;

                                        case "theme":
                                            color = ToThemeColor(ToInteger(reader.Value));
                                            break;

                                        case "tint":
                                            color = ToTintColor(color, ToDouble(reader.Value));
                                            break;

                                        case "rgb":
                                            var rgb = ToInteger(reader.Value, 16);
                                            color = Color.FromArgb(
                                                (byte)(rgb >> 24), 
                                                (byte)((rgb & 0x00FF0000) >> 16), 
                                                (byte)((rgb & 0x0000FF00) >> 8),
                                                (byte)(rgb & 0xFF));
                                            break;

                                        case "indexed":
                                            var i = ToInteger(reader.Value);
                                            if (i < 64) // 64 - system, foreground color, not background
                                            {
                                                color = book.ColorFromIndex(i);
                                            }
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                if (pattern == XLPatternEnum.Solid && isBk)
                                {
                                    style.PatternColor = color;
                                }
                                else if (pattern == XLPatternEnum.Solid && !isBk)
                                {
                                    style.BackColor = color;
                                }
                                else if (pattern != XLPatternEnum.Solid && isBk)
                                {
                                    style.BackColor = color;
                                }
                                else if (pattern != XLPatternEnum.Solid && !isBk)
                                {
                                    style.PatternColor = color;
                                }
                                break;

                            default:
                                XmlFormat(reader);
                                while (reader.MoveToNextAttribute())
                                {
                                    XmlFormat(reader);
                                }
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == "fill")
                        {
                            style.BackPattern = pattern;
                            return style;
                        }
                        break;

                    default:
                        XmlFormat(reader);
                        break;
                }
            }
            return style;
        }

        // reads subelements of font and encapsulated elements
        private static XLFont ReadFont(XmlReader reader, C1XLBook book)
        {
            float fontSize = 10;
            var fontName = "Arial";
            var fontColor = Color.FromArgb(255, 0, 0, 0);
            var fontUnderlineStyle = XLUnderlineStyle.None;
            var fontStrikethrough = false;
            var fontItalic = false;
            var fontBold = false;
            var fontSuperscript = false;
            var fontSubscript = false;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "vertAlign":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "val":
                                            switch (reader.Value)
                                            {
                                                case "superscript":
                                                    fontSuperscript = true;
                                                    break;

                                                case "subscript":
                                                    fontSubscript = true;
                                                    break;
                                            }
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "sz":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "val":
                                            fontSize = (float)ToDouble(reader.Value);
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "name":
                            case "rFont":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "val":
                                            fontName = reader.Value;
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "charset":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "val":
                                            var charset = ToInteger(reader.Value);
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "color":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "theme":
                                            fontColor = ToThemeColor(ToInteger(reader.Value));
                                            break;

                                        case "tint":
                                            fontColor = ToTintColor(fontColor, ToDouble(reader.Value));
                                            break;

                                        case "indexed":
                                            var i = ToInteger(reader.Value);
                                            fontColor = book.ColorFromIndex(i);
                                            break;

                                        case "rgb":
                                            var rgb = Convert.ToInt32(reader.Value, 16);
                                            fontColor = Color.FromArgb(
                                                (byte)(rgb >> 24), 
                                                (byte)((rgb & 0x00FF0000) >> 16), 
                                                (byte)((rgb & 0x0000FF00) >> 8),
                                                (byte)(rgb & 0xFF));
                                            break;

                                        default:
                                            XmlFormat(reader);
                                            break;
                                    }
                                }
                                break;

                            case "b":
                                fontBold = true;
                                break;

                            case "i":
                                fontItalic = true;
                                break;

                            case "u":
                                fontUnderlineStyle = XLUnderlineStyle.Single;
                                break;

                            case "strike":
                                fontStrikethrough = true;
                                break;

                            default:
                                XmlFormat(reader);
                                while (reader.MoveToNextAttribute())
                                {
                                    XmlFormat(reader);
                                }
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "font":
                            case "rPr":
                                var fontScript = XLFontScript.None;
                                if (fontSuperscript || fontSubscript)
                                {
                                    fontScript = fontSuperscript ? XLFontScript.Superscript : XLFontScript.Subscript;
                                }
                                var font = new XLFont(fontName, fontSize, fontBold, fontItalic, fontStrikethrough, 
                                    fontScript, fontUnderlineStyle, fontColor);
                                return font;
                        }
                        break;

                    default:
                        XmlFormat(reader);
                        break;
                }
            }
            return null;
        }

        private Color ReadDrawingColor(XmlReader reader)
        {
            var alpha = 255;
            var name = reader.Name;
            var clr = Color.FromArgb(0, 0, 0, 0);
            var readedColor = string.Empty;
            double tint = 0;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "a:sysClr":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "val":
                                            break;
                                        case "lastClr":
                                            readedColor = reader.Value;
                                            break;
                                    }
                                }
                                break;

                            case "a:srgbClr":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "val":
                                            readedColor = reader.Value;
                                            break;
                                    }
                                }
                                break;

                            case "a:alpha":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "val":
                                            alpha = ToInteger(reader.Value);
                                            break;
                                    }
                                }
                                break;

                            case "a:tint":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "val":
                                            tint = ToDouble(reader.Value) / 100000;
                                            break;
                                    }
                                }
                                break;

                            case "a:schemeClr":
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "val":
                                            if (_clrSchema.ContainsKey(reader.Value))
                                            {
                                                clr = _clrSchema[reader.Value];
                                            }
                                            break;
                                    }
                                }
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (!reader.Name.Equals(name))
                        {
                            break;
                        }
                        if (clr != Color.FromArgb(0, 0, 0, 0))
                        {
                            if (tint != 0)
                            {
                                return ToTintColor(clr, tint);
                            }
                            return clr;
                        }
                        if (readedColor != string.Empty && readedColor.Length == 6)
                        {
                            var iRed = ToInteger(readedColor.Substring(0, 2), 16);
                            var iGreen = ToInteger(readedColor.Substring(2, 2), 16);
                            var iBlue = ToInteger(readedColor.Substring(4, 2), 16);
                            return Color.FromArgb((byte)alpha, (byte)iBlue, (byte)iGreen, (byte)iRed);
                        }
                        return Color.FromArgb(0, 255, 255, 255);
                }
            }
            return Color.FromArgb(0, 255, 255, 255);
        }

        internal static void XmlFormat(XmlReader reader)
        {
        }

        #region Helpers

        private string ConvertPath(string path)
        {
            var sb = new StringBuilder(path);
            sb.Replace("%20", " ");
            return sb.ToString();
        }

        private static XLAlignHorzEnum GetHorizontalAlignment(string alignment)
        {
            switch (alignment.ToLower())
            {
                case "none":
                    return XLAlignHorzEnum.Undefined;

                case "left":
                    return XLAlignHorzEnum.Left;

                case "right":
                    return XLAlignHorzEnum.Right;

                case "center":
                    return XLAlignHorzEnum.Center;

                case "justify":
                    return XLAlignHorzEnum.Justify;

                case "fill":
                    return XLAlignHorzEnum.Fill;

                case "general":
                    return XLAlignHorzEnum.General;

                case "centercontinuous":
                    return XLAlignHorzEnum.Selection;

                case "distributed":
                    return XLAlignHorzEnum.Distributed;

                default:
                    return XLAlignHorzEnum.Undefined;
            }
        }

        private static XLAlignVertEnum GetVerticalAlignment(string alignment)
        {
            switch (alignment.ToLower())
            {
                case "none":
                    return XLAlignVertEnum.Undefined;

                case "top":
                    return XLAlignVertEnum.Top;

                case "bottom":
                    return XLAlignVertEnum.Bottom;

                case "center":
                    return XLAlignVertEnum.Center;

                case "justify":
                    return XLAlignVertEnum.Justify;

                default:
                    return XLAlignVertEnum.Undefined;
            }
        }

        private static XLPatternEnum GetPattern(string pattern)
        {
            switch (pattern)
            {
                case "none":
                    return XLPatternEnum.None;

                case "solid":
                    return XLPatternEnum.Solid;

                case "mediumGray":
                    return XLPatternEnum.Gray50;

                case "darkGray":
                    return XLPatternEnum.Gray75;

                case "lightGray":
                    return XLPatternEnum.Gray25;

                case "darkHorizontal":
                    return XLPatternEnum.HorizontalStripe;

                case "darkVertical":
                    return XLPatternEnum.VerticalStripe;

                case "darkDown":
                    return XLPatternEnum.ReverseDiagonalStripe;

                case "darkUp":
                    return XLPatternEnum.DiagonalStripe;

                case "darkGrid":
                    return XLPatternEnum.DiagonalCrosshatch;

                case "darkTrellis":
                    return XLPatternEnum.ThickDiagonalCrosshatch;

                case "lightHorizontal":
                    return XLPatternEnum.ThinHorizontalStripe;

                case "lightVertical":
                    return XLPatternEnum.ThinVerticalStripe;

                case "lightDown":
                    return XLPatternEnum.ThinReverseDiagonalStripe;

                case "lightUp":
                    return XLPatternEnum.ThinDiagonalStripe;

                case "lightGrid":
                    return XLPatternEnum.ThinHorizontalCrosshatch;

                case "lightTrellis":
                    return XLPatternEnum.ThinDiagonalCrosshatch;

                case "gray0625":
                    return XLPatternEnum.Gray06;

                case "gray125":
                    return XLPatternEnum.Gray12;

                default:
                    return XLPatternEnum.None;
            }
        }

        private static XLLineStyleEnum GetLineStyle(string lineStyle)
        {
            switch (lineStyle)
            {
                case "none":
                    return XLLineStyleEnum.None;

                case "thin":
                    return XLLineStyleEnum.Thin;

                case "medium":
                    return XLLineStyleEnum.Medium;

                case "dashed":
                    return XLLineStyleEnum.Dashed;

                case "dotted":
                    return XLLineStyleEnum.Dotted;

                case "thick":
                    return XLLineStyleEnum.Thick;

                case "double":
                    return XLLineStyleEnum.Double;

                case "hair":
                    return XLLineStyleEnum.Hair;

                case "mediumDashed":
                    return XLLineStyleEnum.MediumDashed;

                case "dashDot":
                    return XLLineStyleEnum.ThinDashDotted;

                case "mediumDashDot":
                    return XLLineStyleEnum.MediumDashDotted;

                case "dashDotDot":
                    return XLLineStyleEnum.ThinDashDotDotted;

                case "mediumDashDotDot":
                    return XLLineStyleEnum.MediumDashDotDotted;

                case "slantDashDot":
                    return XLLineStyleEnum.SlantedMediumDashDotted;

                default:
                    return XLLineStyleEnum.None;
            }
        }

        internal static void FromA1Format(string a1format, out int row, out int col)
        {
            int rows, cols;
            FromA1Format(a1format, out row, out col, out rows, out cols);
        }

        internal static void FromA1Format(string a1format, out int row, out int col, out int rows, out int cols)
        {
            rows = cols = row = col = 0;

            XlsxAssert(a1format != null && a1format.Length > 0);
            var refRange = new AreaReference(a1format);
            var references = refRange.CellReferences;
            XlsxAssert(references.Length > 0 && references.Length <= 2);

            col = references[0].Column;
            row = references[0].Row;
            rows = cols = 1;

            if (references.Length > 1)
            {
                cols = references[1].Column - col + 1;
                rows = references[1].Row - row + 1;
                XlsxAssert(rows >= 1 && cols >= 1);
            }
        }

        private static DateTime ToDateTimeFromUniversal(string value)
        {
            var dateTime = DateTime.Now;
            try
            {
                dateTime = DateTime.ParseExact(value.Replace('T', ' ').Trim(), "u",
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                XlsxAssert(false);
            }
            return dateTime;
        }

        private static int ToInteger(string value)
        {
            return ToInteger(value, 10);
        }

        private static int ToInteger(string value, int fromBase)
        {
            long iValue = 0;
            try
            {
                iValue = Convert.ToInt64(value, fromBase);
            }
            catch
            {
                XlsxAssert(false);
            }
            return (int)iValue;
        }

        private static double ToDouble(string value)
        {
            double dValue = 0;
            try
            {
                dValue = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                XlsxAssert(false);
            }
            return dValue;
        }

        private static Color ToThemeColor(int theme)
        {
            switch (theme)
            {
                case 0:
                    return Color.FromArgb(255, 255, 255, 255);

                case 1:
                    return Color.FromArgb(255, 0, 0, 0);

                case 2:
                    return Color.FromArgb(255, 238, 236, 225);

                case 3:
                    return Color.FromArgb(255, 31, 73, 125);

                case 4:
                    return Color.FromArgb(255, 79, 129, 189);

                case 5:
                    return Color.FromArgb(255, 192, 80, 77);

                case 6:
                    return Color.FromArgb(255, 155, 187, 89);

                case 7:
                    return Color.FromArgb(255, 128, 100, 162);

                case 8:
                    return Color.FromArgb(255, 75, 172, 198);

                case 9:
                    return Color.FromArgb(255, 247, 150, 70);

                case 10:
                    return Color.FromArgb(255, 0, 72, 255);

                default:
                    return Color.FromArgb(255, 255, 255, 255);
            }
        }

        private static Color ToTintColor(Color clearColor, double tint)
        {
            if (tint == 0 || double.IsNaN(tint)) 
                return clearColor;

            var a = clearColor.A;
            var r = clearColor.R;
            var g = clearColor.G;
            var b = clearColor.B;
            if (tint > 0)
            {
                r = (byte) Math.Round(255 - (1 - tint) * (255 - r));
                g = (byte) Math.Round(255 - (1 - tint) * (255 - g));
                b = (byte) Math.Round(255 - (1 - tint) * (255 - b));
            }
            else
            {
                a = (byte)Math.Round((1 + tint) * a);
                r = (byte)Math.Round((1 + tint) * r);
                g = (byte)Math.Round((1 + tint) * g);
                b = (byte)Math.Round((1 + tint) * b);
            }
            return AlphaBlendPixel(Color.FromArgb(a, r, g, b), Color.FromArgb(255, 255, 255, 255));
        }

        /// <summary> 
        /// Blend two overlapping source and destination color pixels 
        /// </summary> 
        /// <param name="S">Source pixel color</param> 
        /// <param name="D">Destination pixel color</param> 
        /// <returns>Color blend of source and destination</returns> 
        public static System.Windows.Media.Color AlphaBlendPixel(System.Windows.Media.Color S, System.Windows.Media.Color D)
        {
            var o = new System.Windows.Media.Color();
            float da = S.A + ((255 - S.A)*D.A/255);
            float fAlphaRatio;
            if (da == 0) fAlphaRatio = 0;
            else fAlphaRatio = S.A*255/da;
            var iAlphaRatio = 255 - fAlphaRatio;
            o.A = (byte) da;
            o.B = (byte) ((S.B*fAlphaRatio + D.B*iAlphaRatio)/255f);
            o.G = (byte) ((S.G*fAlphaRatio + D.G*iAlphaRatio)/255f);
            o.R = (byte) ((S.R*fAlphaRatio + D.R*iAlphaRatio)/255f);
            return o;
        }

        #endregion

        public OpenXmlReader(C1XLBook book) 
        {
            _relations = new Dictionary<string, string>();
            _extensions = new Dictionary<string, string>();
            _relationships = new Dictionary<string, Dictionary<int, string>>();
            _clrSchema = new Dictionary<string, Color>();
            _strings = new List<string>();
            _images = new Dictionary<string, WriteableBitmap>();
            _book = book;
        }

        public bool Sst
        {
            get
            {
                return _relations.ContainsKey("/xl/sharedStrings.xml");
            }
        }

        private Dictionary<string, Dictionary<int, string>> _relationships;
        private Dictionary<string, string> _extensions;
        private Dictionary<string, string> _relations;
        private Dictionary<string, Color> _clrSchema;
        private Dictionary<string, WriteableBitmap> _images;
        private XLStyle _defaultStyle;

        private List<string> _strings;
        private C1ZipFile _zipFile;
        private C1XLBook _book;
    }
}
