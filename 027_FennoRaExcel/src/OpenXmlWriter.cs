using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Xml;
using System.Text;
using C1.C1Zip;
using System.Reflection;
using System.Windows.Media.Imaging;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
	internal class OpenXmlWriter	{

		#region Fields

		internal const int Coefficient = 635;

		internal const string _nsMain					= "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
		internal const string _nsRelationships			= "http://schemas.openxmlformats.org/package/2006/relationships";
		internal const string _nsOfficeRelationships	= "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
		internal const string _nsContextType			= "http://schemas.openxmlformats.org/package/2006/content-types";
		internal const string _nsMainDrawing			= "http://schemas.openxmlformats.org/drawingml/2006/main";
		internal const string _nsSheetDrawing			= "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
		internal const string _nsExProperties			= "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";
		internal const string _nsPropsVTypes			= "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";
		internal const string _nsCoreProps				= "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
		internal const string _nsDc						= "http://purl.org/dc/elements/1.1/";
		internal const string _nsDcTerms				= "http://purl.org/dc/terms/";
		internal const string _nsDcMiType				= "http://purl.org/dc/dcmitype/";
		internal const string _nsXsi					= "http://www.w3.org/2001/XMLSchema-instance";
		internal const string _nsVml					= "urn:schemas-microsoft-com:vml";
		internal const string _nsOffice					= "urn:schemas-microsoft-com:office:office";
		internal const string _nsExcel					= "urn:schemas-microsoft-com:office:excel";

		private Dictionary<string, string> _extensions;
		private Dictionary<string, List<string>> _relations;
		private Dictionary<int, string> _media;

		private C1ZipFile _zipFile;
		private C1XLBook _book;
		private string _domain;

		#endregion

		#region Ctor

		public OpenXmlWriter(C1XLBook book)
		{
			_media = new Dictionary<int, string>();
			_relations = new Dictionary<string, List<string>>();
			_extensions = new Dictionary<string, string>();

			_extensions.Add("rels", "application/vnd.openxmlformats-package.relationships+xml");
			_extensions.Add("xml", "application/xml");

			_book = book;
			_domain = "xl";
			_relations.Add(_domain, new List<string>());

			Prepares = new List<Prepare>(book.Sheets.Count);
		}

		#endregion

		#region Properties

		internal List<Prepare> Prepares
		{
			get;
			private set;
		}

		#endregion

		#region Public methods

		public void Save(string fileName)
		{
			using (C1ZipFile zipFile = new C1ZipFile(fileName, true))
			{
				Save(zipFile);
			}
		}

		/// <summary>
		/// The zip wrapper is not disposed here. The stream stays open and under the caller's
		/// control.
		/// </summary>
		public void Save(Stream stream)
		{
			C1ZipFile zipFile = new C1ZipFile(stream, true);
			Save(zipFile);
		}

		public void Save(C1ZipFile zipFile)
		{
			// A workbook package needs at least one sheet, so an empty book is rejected before any
			// part is written.
			if (_book.Sheets.Count == 0)
			{
				C1XLBook.Throw(Strings.CannotSaveEmptyBook, true);
			}

			bool hasChainSheet = false;
			bool hasStringTable = false;

			_zipFile = zipFile;

			using (MemoryStream stream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(stream))
				{
					SaveRelationships(writer);
					writer.Flush();
					// Skips the first three bytes of the buffer before it is stored.
					// XmlWriter.Create with default settings writes UTF-8 with a three-byte
					// byte-order mark, so each part is added to the package without that mark. The
					// same rewind follows every part written in Save.
					stream.Position = 3;
					zipFile.Entries.Add(stream, "_rels/.rels");
				}
			}

			using (MemoryStream stream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(stream))
				{
					SaveAppProperties(writer);
					writer.Flush();
					stream.Position = 3;
					zipFile.Entries.Add(stream, "docProps/app.xml");
				}
			}

			using (MemoryStream stream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(stream))
				{
					SaveCoreProperties(writer);
					writer.Flush();
					stream.Position = 3;
					zipFile.Entries.Add(stream, "docProps/core.xml");
				}
			}

			using (MemoryStream stream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(stream))
				{
					SaveBook(writer);
					writer.Flush();
					stream.Position = 3;
					zipFile.Entries.Add(stream, "xl/workbook.xml");
				}
			}

			using (MemoryStream stream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(stream))
				{
					SaveTheme(writer);
					writer.Flush();
					stream.Position = 3;
					zipFile.Entries.Add(stream, "xl/theme/theme1.xml");
				}
			}

			// Each worksheet is numbered from one in array order, so sheet at index 0 becomes
			// worksheets/sheet1.xml. SaveBook and SaveBookRelationships derive the same numbers
			// from the same order, so all three must stay in step.
			for (int index = 0; index < _book.Sheets.Count; index++)
			{
				// While a sheet is written, _domain is switched to "sheetN" so that part names are
				// built from it. The workbook domain is restored at the end of the iteration,
				// which is why later code can index _relations by _domain.
				string tempDomain = _domain;
				_domain = "sheet" + (index + 1).ToString();

				XLSheet sheet = _book.Sheets[index];
				List<HlinkPosition> hyperlinks = null;

				using (MemoryStream stream = new MemoryStream())
				{
					using (XmlWriter writer = XmlWriter.Create(stream))
					{
						hyperlinks = SaveSheet(writer, sheet);
						writer.Flush();
						stream.Position = 3;
						// Records the worksheet part under the workbook domain. SaveContextType
						// later walks this list to emit an Override per part, so a part left out
						// here gets no content type.
						_relations[tempDomain].Add("worksheets/" + _domain + ".xml");
						zipFile.Entries.Add(stream, "xl/worksheets/" + _domain + ".xml");
					}
				}

				// The sheet relationships part is written only when at least one external
				// hyperlink is left. SaveSheet removes internal links from the returned list, so a
				// sheet whose links all point inside the book gets no .rels part.
				if (hyperlinks != null && hyperlinks.Count > 0)
				{
					using (MemoryStream stream = new MemoryStream())
					{
						using (XmlWriter writer = XmlWriter.Create(stream))
						{
							SaveSheetRelationships(writer, hyperlinks);
							writer.Flush();
							stream.Position = 3;
							zipFile.Entries.Add(stream, "xl/worksheets/_rels/" + _domain + ".xml.rels");
						}
					}
				}

				_domain = tempDomain;
			}

			// save styles
			using (MemoryStream stream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(stream))
				{
					SaveStyles(writer);
					writer.Flush();
					stream.Position = 3;
					zipFile.Entries.Add(stream, "xl/styles.xml");
				}
			}

			// sharedStrings.xml is emitted only when the table has entries. The flag set here
			// tells SaveBookRelationships whether to reserve an id for it.
			if (_book._sst.Count > 0)
			{
				using (MemoryStream tempStream = new MemoryStream())
				{
					using (XmlWriter tempWriter = XmlWriter.Create(tempStream))
					{
						SaveSharedStringTable(tempWriter);
						tempWriter.Flush();
						tempStream.Position = 3;
						_relations[_domain].Add("sharedStrings.xml");
						zipFile.Entries.Add(tempStream, "xl/sharedStrings.xml");
						hasStringTable = true;
					}
				}
			}

			// The workbook relationships and the content types are written last. Both depend on
			// state gathered above: the string-table flag, and the entries already in the zip,
			// which GetRelationType searches.
			using (MemoryStream tempStream = new MemoryStream())
			{
				using (XmlWriter tempWriter = XmlWriter.Create(tempStream))
				{
					// hasChainSheet is never set to true in Save, so no calcChain relationship is
					// ever written from here.
					SaveBookRelationships(tempWriter, hasChainSheet, hasStringTable);
					tempWriter.Flush();
					tempStream.Position = 3;
					zipFile.Entries.Add(tempStream, "xl/_rels/workbook.xml.rels");
				}
			}

			using (MemoryStream tempStream = new MemoryStream())
			{
				using (XmlWriter tempWriter = XmlWriter.Create(tempStream))
				{
					SaveContextType(tempWriter);
					tempWriter.Flush();
					tempStream.Position = 3;
					zipFile.Entries.Add(tempStream, "[Content_Types].xml");
				}
			}
		}

		#endregion

		#region Save parts of file

		#region Relationships

		private void SaveRelationships(XmlWriter writer)
		{
			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement(string.Empty, "Relationships", _nsRelationships);
			// The default namespace is declared explicitly as an attribute, beside the namespace
			// already passed to WriteStartElement. The same pattern is used in the other part
			// writers.
			writer.WriteAttributeString("xmlns", _nsRelationships);

			// Записываем элементы
			string[,] Relationships = {{"docProps/app.xml", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties"}, 
					  {"docProps/core.xml", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties"}, 
					  {"xl/workbook.xml", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"}};

			// Ids are assigned in reverse: with three rows, app.xml gets rId3, core.xml gets rId2
			// and workbook.xml gets rId1. Only uniqueness matters to a reader, but changing the
			// scheme changes the output bytes.
			int count = Relationships.GetLength(0);

			for (int i = 0; i < count; i++)
			{
				writer.WriteStartElement("Relationship");
				writer.WriteAttributeString("Id", "rId" + (count - i).ToString());
				writer.WriteAttributeString("Type", Relationships[i, 1]);
				writer.WriteAttributeString("Target", Relationships[i, 0]);
				writer.WriteEndElement();
			}

			// Закрываем первый элемент
			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();
		}

		#endregion

		#region AppProperties

		private void SaveAppProperties(XmlWriter writer)
		{
			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement(string.Empty, "Properties", _nsExProperties);
			writer.WriteAttributeString("xmlns", _nsExProperties);
			writer.WriteAttributeString("xmlns", "vt", null, _nsPropsVTypes);

			// Записываем элементы
			writer.WriteStartElement("Application");
			writer.WriteString("VelteNor Excel");
			writer.WriteEndElement();

			writer.WriteStartElement("DocSecurity");
			writer.WriteString("0");
			writer.WriteEndElement();

			writer.WriteStartElement("ScaleCrop");
			writer.WriteString("false");
			writer.WriteEndElement();

			writer.WriteStartElement("HeadingPairs");
			writer.WriteStartElement("vector", _nsPropsVTypes);
			writer.WriteAttributeString("size", "2");
			writer.WriteAttributeString("baseType", "variant");
			writer.WriteStartElement("variant", _nsPropsVTypes);
			writer.WriteStartElement("lpstr", _nsPropsVTypes);
			writer.WriteString("Worksheets");
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteStartElement("variant", _nsPropsVTypes);
			writer.WriteStartElement("i4", _nsPropsVTypes);
			// HeadingPairs holds a two-item vector: the label "Worksheets" followed by the sheet
			// count. It must agree with the size of TitlesOfParts below, which lists one name per
			// sheet.
			writer.WriteString(_book.Sheets.Count.ToString());
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteStartElement("TitlesOfParts");
			writer.WriteStartElement("vector", _nsPropsVTypes);
			writer.WriteAttributeString("size", _book.Sheets.Count.ToString());
			writer.WriteAttributeString("baseType", "lpstr");
			foreach (XLSheet sheet in _book.Sheets)
			{
				writer.WriteStartElement("lpstr", _nsPropsVTypes);
				writer.WriteString(sheet.Name);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteStartElement("Company");
			writer.WriteString("VelteNor");
			writer.WriteEndElement();

			writer.WriteStartElement("LinksUpToDate");
			writer.WriteString("false");
			writer.WriteEndElement();

			writer.WriteStartElement("SharedDoc");
			writer.WriteString("false");
			writer.WriteEndElement();

			writer.WriteStartElement("HyperlinksChanged");
			writer.WriteString("false");
			writer.WriteEndElement();

			writer.WriteStartElement("AppVersion");
			// AppVersion is derived from the executing assembly's version. For a full name such as
			// "Lib, Version=4.0.20101.123, ..." the second comma-separated field is split on '=',
			// and then on '.'. The first part is kept as the integer part and the rest are
			// concatenated after the point, giving "4.020101123", which is formatted as "4.0201".
			Assembly current = Assembly.GetExecutingAssembly();
			string version = current.FullName;
			string[] pair = version.Split(',');
			string appversion = "2.0000";
			if (pair.Length > 1)
			{
				pair = pair[1].Trim().Split('=');
				if (pair.Length > 1)
				{
					pair = pair[1].Trim().Split('.');
					if (pair.Length > 1)
					{
						StringBuilder newVersion = new StringBuilder();
						newVersion.Append(pair[0]).Append('.');
						for (int i = 1; i < pair.Length; i++)
						{
							newVersion.Append(pair[i]);
						}

						// Any conversion failure leaves the fallback "2.0000", so a malformed
						// version never stops the save.
						try
						{
							decimal v = Convert.ToDecimal(newVersion.ToString(), CultureInfo.InvariantCulture);
							appversion = v.ToString("0.0000", CultureInfo.InvariantCulture);
						}
						catch
						{ }
					}
				}
			}

			writer.WriteString(appversion);
			writer.WriteEndElement();

			// Закрываем первый элемент
			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();
		}

		#endregion

		#region CoreProperties

		private void SaveCoreProperties(XmlWriter writer)
		{
			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement("cp", "coreProperties", _nsCoreProps);
			writer.WriteAttributeString("xmlns", "cp", null, _nsCoreProps);
			writer.WriteAttributeString("xmlns", "dc", null, _nsDc);
			writer.WriteAttributeString("xmlns", "dcterms", null, _nsDcTerms);
			writer.WriteAttributeString("xmlns", "dcmitype", null, _nsDcMiType);
			writer.WriteAttributeString("xmlns", "xsi", null, _nsXsi);

			writer.WriteStartElement("creator", _nsDc);
			writer.WriteString(string.IsNullOrEmpty(_book.Author) ? "C1Excel" : _book.Author);
			writer.WriteEndElement();

			writer.WriteStartElement("lastModifiedBy", _nsCoreProps);
			writer.WriteString(string.IsNullOrEmpty(_book.Author) ? "C1Excel" : _book.Author);
			writer.WriteEndElement();

			// One timestamp is taken so that created and modified are identical.
			DateTime dt = DateTime.Now;

			writer.WriteStartElement("created", _nsDcTerms);
			writer.WriteAttributeString("xsi", "type", _nsXsi, "dcterms:W3CDTF");
			writer.WriteString(GetUniversalTime(dt));
			writer.WriteEndElement();

			writer.WriteStartElement("modified", _nsDcTerms);
			writer.WriteAttributeString("xsi", "type", _nsXsi, "dcterms:W3CDTF");
			writer.WriteString(GetUniversalTime(dt));
			writer.WriteEndElement();

			// Закрываем первый элемент
			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();
		}

		/// <summary>
		/// The "u" format gives "yyyy-MM-dd HH:mm:ssZ" in UTC. Replacing the space with 'T' yields
		/// a W3CDTF value, for example 2010-05-01T12:30:00Z.
		/// </summary>
		private static string GetUniversalTime(DateTime dt)
		{
			StringBuilder sb = new StringBuilder(dt.ToUniversalTime().ToString("u"));
			sb.Replace(' ', 'T');
			return sb.ToString();
		}

		#endregion

		#region ContextType

		private void SaveContextType(XmlWriter writer)
		{
			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement(string.Empty, "Types", _nsContextType);
			writer.WriteAttributeString("xmlns", _nsContextType);

			// Записываем вложенные элементы
			writer.WriteStartElement("Override");
			writer.WriteAttributeString("PartName", "/xl/theme/theme1.xml");
			writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.theme+xml");
			writer.WriteEndElement();

			writer.WriteStartElement("Override");
			writer.WriteAttributeString("PartName", "/xl/styles.xml");
			writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml");
			writer.WriteEndElement();

			// Default entries cover only the extensions registered in the constructor, rels and
			// xml. All other parts need an explicit Override.
			foreach (string key in _extensions.Keys)
			{
				writer.WriteStartElement("Default");
				writer.WriteAttributeString("Extension", key);
				writer.WriteAttributeString("ContentType", _extensions[key]);
				writer.WriteEndElement();
			}

			// A template package uses a different main content type from a normal workbook. This
			// is the only place the file format changes the output.
			string name = _book.FileFormat == FileFormat.OpenXmlTemplate ? "template" : "sheet";

			writer.WriteStartElement("Override");
			writer.WriteAttributeString("PartName", "/xl/workbook.xml");
			writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml." + name + ".main+xml");
			writer.WriteEndElement();

			writer.WriteStartElement("Override");
			writer.WriteAttributeString("PartName", "/docProps/app.xml");
			writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.extended-properties+xml");
			writer.WriteEndElement();

			string relationType;
			// Only the workbook domain's relation list is walked. The content type suffix is
			// derived from the part name through GetRelationType, with "sheet" renamed
			// "worksheet". Hyperlink and image relations are skipped because they are not package
			// parts with an override.
			foreach (string relation in _relations[_domain])
			{
				relationType = GetRelationType(relation);
				if (!relationType.StartsWith("hyperlink") && !relationType.Equals("image"))
				{
					if (relationType.Equals("sheet"))
					{
						relationType = "worksheet";
					}

					writer.WriteStartElement("Override");
					writer.WriteAttributeString("PartName", "/" + _domain + "/" + relation);
					// Drawing parts live outside the spreadsheetml content-type family, so they
					// get a shorter prefix.
					if (relationType.Equals("drawing"))
					{
						writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument." + relationType + "+xml");
					}
					else
					{
						writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml." + relationType + "+xml");
					}
					writer.WriteEndElement();
				}
			}

			writer.WriteStartElement("Override");
			writer.WriteAttributeString("PartName", "/docProps/core.xml");
			writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-package.core-properties+xml");
			writer.WriteEndElement();

			// Закрываем первый элемент
			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();
		}

		#endregion

		#region DrawingTheme

		private void SaveTheme(XmlWriter writer)
		{
			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement("a", "theme", _nsMainDrawing);

			// Записываем вложенные элементы
			writer.WriteAttributeString("xmlns", "a", null, _nsMainDrawing);
			writer.WriteAttributeString("name", "Office Theme");

			writer.WriteStartElement("themeElements", _nsMainDrawing);
			writer.WriteStartElement("clrScheme", _nsMainDrawing);
			{
				writer.WriteAttributeString("name", "Office");

				writer.WriteStartElement("dk1", _nsMainDrawing);
				{
					writer.WriteStartElement("sysClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "windowText");
					writer.WriteAttributeString("lastClr", "000000");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				writer.WriteStartElement("lt1", _nsMainDrawing);
				{
					writer.WriteStartElement("sysClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "window");
					writer.WriteAttributeString("lastClr", "FFFFFF");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				writer.WriteStartElement("dk2", _nsMainDrawing);
				{
					writer.WriteStartElement("srgbClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "1F497D");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				writer.WriteStartElement("lt2", _nsMainDrawing);
				{
					writer.WriteStartElement("srgbClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "EEECE1");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				// The six accent colors are emitted as accent1 to accent6 in array order.
				string[] accentHex = { "4F81BD", "C0504D", "9BBB59", "8064A2", "4BACC6", "F79646" };

				for (int i = 0; i < accentHex.Length; i++)
				{
					writer.WriteStartElement("accent" + (i + 1).ToString(), _nsMainDrawing);
					{
						writer.WriteStartElement("srgbClr", _nsMainDrawing);
						writer.WriteAttributeString("val", accentHex[i]);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}

				writer.WriteStartElement("hlink", _nsMainDrawing);
				{
					writer.WriteStartElement("srgbClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "0000FF");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				writer.WriteStartElement("folHlink", _nsMainDrawing);
				{
					writer.WriteStartElement("srgbClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "800080");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			// Шрифты
			writer.WriteStartElement("fontScheme", _nsMainDrawing);
			{
				writer.WriteAttributeString("name", "Office");

				// Each row holds a script code, the major-font typeface and an optional minor-font
				// typeface. An empty third column means the minor font reuses the second column.
				string[,] thaiFonts = {
										  {"Grek", "", ""}, {"Cyrl", "", ""}, {"Jpan", "ＭＳ Ｐゴシック", ""},
										  {"Hang", "맑은 고딕", ""}, {"Hans", "宋体", ""}, {"Hant", "微軟正黑體", "新細明體"},
										  {"Arab", "Times New Roman", "Arial"}, {"Hebr", "Times New Roman", "Arial"},
										  {"Thai", "Angsana New", "Cordia New"}, {"Ethi", "Nyala", ""}, {"Beng", "Vrinda", ""},
										  {"Gujr", "Shruti", ""}, {"Khmr", "MoolBoran", "DaunPenh"}, {"Knda", "Tunga", ""},
										  {"Guru", "Raavi", ""}, {"Cans", "Euphemia", ""}, {"Cher", "Plantagenet Cherokee", ""},
										  {"Yiii", "Microsoft Yi Baiti", ""}, {"Tibt", "Microsoft Himalaya", ""},
										  {"Thaa", "MV Boli", ""}, {"Deva", "Mangal", ""}, {"Telu", "Gautami", ""},
										  {"Taml", "Latha", ""}, {"Syrc", "Estrangelo Edessa", ""}, {"Orya", "Kalinga", ""},
										  {"Mlym", "Kartika", ""}, {"Laoo", "DokChampa", ""}, {"Sinh", "Iskoola Pota", ""},
										  {"Mong", "Mongolian Baiti", ""}, {"Viet", "Times New Roman", "Arial"},
									  };
				writer.WriteStartElement("majorFont", _nsMainDrawing);
				{
					writer.WriteStartElement("latin", _nsMainDrawing);
					writer.WriteAttributeString("typeface", "Cambria");
					writer.WriteEndElement();

					writer.WriteStartElement("ea", _nsMainDrawing);
					writer.WriteAttributeString("typeface", string.Empty);
					writer.WriteEndElement();

					writer.WriteStartElement("cs", _nsMainDrawing);
					writer.WriteAttributeString("typeface", string.Empty);
					writer.WriteEndElement();

					for (int i = 0; i < thaiFonts.GetLength(0); i++)
					{
						writer.WriteStartElement("font", _nsMainDrawing);
						writer.WriteAttributeString("script", thaiFonts[i, 0]);
						writer.WriteAttributeString("typeface", thaiFonts[i, 1]);
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();

				writer.WriteStartElement("minorFont", _nsMainDrawing);
				{
					writer.WriteStartElement("latin", _nsMainDrawing);
					writer.WriteAttributeString("typeface", "Calibri");
					writer.WriteEndElement();

					writer.WriteStartElement("ea", _nsMainDrawing);
					writer.WriteAttributeString("typeface", string.Empty);
					writer.WriteEndElement();

					writer.WriteStartElement("cs", _nsMainDrawing);
					writer.WriteAttributeString("typeface", string.Empty);
					writer.WriteEndElement();

					for (int i = 0; i < thaiFonts.GetLength(0); i++)
					{
						writer.WriteStartElement("font", _nsMainDrawing);
						writer.WriteAttributeString("script", thaiFonts[i, 0]);
						string font = thaiFonts[i, 2];
						if (font != string.Empty)
						{
							writer.WriteAttributeString("typeface", font);
						}
						else
						{
							writer.WriteAttributeString("typeface", thaiFonts[i, 1]);
						}
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			// Начало fmtScheme
			writer.WriteStartElement("fmtScheme", _nsMainDrawing);
			writer.WriteAttributeString("name", "Office");

			writer.WriteStartElement("fillStyleLst", _nsMainDrawing);
			{
				writer.WriteStartElement("solidFill", _nsMainDrawing);
				{
					writer.WriteStartElement("schemeClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "phClr");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				// Each row is one gradient stop: position, tint, shade and satMod. An empty string
				// omits that child element, which WriteGradFill checks by length.
				string[,] gradFills = { {"0", "50000", "98000", "300000"}, {"25000", "37000", "98000", "300000"}, {"100000", "5000", "", "350000"}};

				WriteGradFill(writer, gradFills, true);

				gradFills = new string[,] {{"0", "", "75000", "160000"}, {"62000", "", "", "125000"}, {"100000", "80000", "", "140000"}};
				WriteGradFill(writer, gradFills, false);
			}
			writer.WriteEndElement();

			// Line widths are in EMUs. 6350 EMU is half a point, since 12700 EMU make one point.
			string[,] lnDescription = { {"6350", "solid"}, { "25400", "solid" }, { "34925", "solid" }};

			writer.WriteStartElement("lnStyleLst", _nsMainDrawing);
			for (int i = 0; i < lnDescription.GetLength(0); i++)
			{
				writer.WriteStartElement("ln", _nsMainDrawing);
				writer.WriteAttributeString("w", lnDescription[i, 0]);
				writer.WriteAttributeString("cap", "rnd");
				writer.WriteAttributeString("cmpd", "sng");
				writer.WriteAttributeString("algn", "ctr");

				writer.WriteStartElement("solidFill", _nsMainDrawing);
				{
					writer.WriteStartElement("schemeClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "phClr");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				writer.WriteStartElement("prstDash", _nsMainDrawing);
				writer.WriteAttributeString("val", lnDescription[i, 1]);
				writer.WriteEndElement();

				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			// Effect Style
			string[,] effectDescription = {
											  {"63500", "", "", "25400", "5400000", "", "43137", "", "", "", "", "", ""}, 
											  {"50800", "", "", "38100", "5400000", "", "45882", "0", "16500000", "12700", "powder", "", "50800"}, 
											  {"12700", "25000", "28000", "38100", "5400000", "-100000", "", "0", "0", "", "", "139700", "38100"}
										  };

			writer.WriteStartElement("effectStyleLst", _nsMainDrawing);
			for (int i = 0; i < effectDescription.GetLength(0); i++)
			{
				writer.WriteStartElement("effectStyle", _nsMainDrawing);
				writer.WriteStartElement("effectLst", _nsMainDrawing);

				string blurRad = effectDescription[i, 0];
				string stA = effectDescription[i, 1];
				string endPos = effectDescription[i, 2];
				string dist = effectDescription[i, 3];
				string dir = effectDescription[i, 4];
				string sy = effectDescription[i, 5];

				// A non-empty stA value selects a reflection effect. Otherwise the effect is an
				// outer shadow, so rows meant as shadows must leave that column empty.
				writer.WriteStartElement(stA != string.Empty ? "reflection" : "outerShdw", _nsMainDrawing);
				if (blurRad != string.Empty)
				{
					writer.WriteAttributeString("blurRad", blurRad);
				}
				if (stA != string.Empty)
				{
					writer.WriteAttributeString("stA", stA);
				}
				if (endPos != string.Empty)
				{
					writer.WriteAttributeString("endPos", endPos);
				}
				if (dist != string.Empty)
				{
					writer.WriteAttributeString("dist", dist);
				}
				if (dir != string.Empty)
				{
					writer.WriteAttributeString("dir", dir);
				}
				if (sy != string.Empty)
				{
					writer.WriteAttributeString("sy", sy);
				}

				string alpha = effectDescription[i, 6];
				if (alpha != string.Empty)
				{
					writer.WriteStartElement("srgbClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "000000");
					writer.WriteStartElement("alpha", _nsMainDrawing);
					writer.WriteAttributeString("val", alpha);
					writer.WriteEndElement();
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
				writer.WriteEndElement();

				string rev = effectDescription[i, 7];
				string rev1 = effectDescription[i, 8];
				string contourW = effectDescription[i, 9];
				string prstMaterial = effectDescription[i, 10];
				string w = effectDescription[i, 11];
				string h = effectDescription[i, 12];

				// scene3d and sp3d are written only when a camera or light-rig rotation is given.
				// The third column group is ignored otherwise.
				if (rev != string.Empty || rev1 != string.Empty)
				{
					writer.WriteStartElement("scene3d", _nsMainDrawing);

					if (rev != string.Empty)
					{
						writer.WriteStartElement("camera", _nsMainDrawing);

						writer.WriteAttributeString("prst", "orthographicFront");
						writer.WriteAttributeString("fov", "0");

						writer.WriteStartElement("rot", _nsMainDrawing);
						writer.WriteAttributeString("lat", "0");
						writer.WriteAttributeString("lon", "0");
						writer.WriteAttributeString("rev", rev);
						writer.WriteEndElement();

						writer.WriteEndElement();
					}

					if (rev1 != string.Empty)
					{
						writer.WriteStartElement("lightRig", _nsMainDrawing);

						// A light-rig rotation of "0" selects the threePt rig. Any other value
						// selects contrasting.
						writer.WriteAttributeString("rig", rev1 != "0" ? "contrasting" : "threePt");
						writer.WriteAttributeString("dir", "t");

						writer.WriteStartElement("rot", _nsMainDrawing);
						writer.WriteAttributeString("lat", "0");
						writer.WriteAttributeString("lon", "0");
						writer.WriteAttributeString("rev", rev1);
						writer.WriteEndElement();

						writer.WriteEndElement();
					}

					writer.WriteEndElement();

					writer.WriteStartElement("sp3d", _nsMainDrawing);

					if (contourW != string.Empty)
					{
						writer.WriteAttributeString("contourW", contourW);
					}
					if (prstMaterial != string.Empty)
					{
						writer.WriteAttributeString("prstMaterial", prstMaterial);
					}

					writer.WriteStartElement("bevelT", _nsMainDrawing);
					if (w != string.Empty)
					{
						writer.WriteAttributeString("w", w);
					}
					if (h != string.Empty)
					{
						writer.WriteAttributeString("h", h);
					}
					writer.WriteEndElement();

					writer.WriteStartElement("contourClr", _nsMainDrawing);
					writer.WriteStartElement("schemeClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "phClr");
					writer.WriteEndElement();
					writer.WriteEndElement();

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writer.WriteStartElement("bgFillStyleLst", _nsMainDrawing);
			{
				writer.WriteStartElement("solidFill", _nsMainDrawing);
				{
					writer.WriteStartElement("schemeClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "phClr");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				string[,] gradFills = {{"0", "", "75000", "250000"}, {"20000", "", "85000", "175000"}, {"100000", "5000", "", "350000"}};

				WriteGradFill(writer, gradFills, true);

				gradFills = new string[,]{{"0", "", "50000", "145000"}, {"30000", "", "65000", "155000"}, {"100000", "60000", "", "170000"}};

				WriteGradFill(writer, gradFills, true);
			}
			writer.WriteEndElement();

			// Конец fmtScheme
			writer.WriteEndElement();

			// Конец themeElements
			writer.WriteEndElement();

			writer.WriteStartElement("objectDefaults", _nsMainDrawing);
			writer.WriteEndElement();

			writer.WriteStartElement("extraClrSchemeLst", _nsMainDrawing);
			writer.WriteEndElement();

			// Закрываем первый элемент
			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();
		}

		private void WriteGradFill(XmlWriter writer, string[,] gfills, bool scaled)
		{
			writer.WriteStartElement("gradFill", _nsMainDrawing);
			writer.WriteAttributeString("rotWithShape", "1");

			writer.WriteStartElement("gsLst", _nsMainDrawing);
			{
				for (int i = 0; i < gfills.GetLength(0); i++)
				{
					writer.WriteStartElement("gs", _nsMainDrawing);
					writer.WriteAttributeString("pos", gfills[i, 0]);

					writer.WriteStartElement("schemeClr", _nsMainDrawing);
					writer.WriteAttributeString("val", "phClr");

					if (gfills[i, 1].Length > 0)
					{
						writer.WriteStartElement("tint", _nsMainDrawing);
						writer.WriteAttributeString("val", gfills[i, 1]);
						writer.WriteEndElement();
					}
					if (gfills[i, 2].Length > 0)
					{
						writer.WriteStartElement("shade", _nsMainDrawing);
						writer.WriteAttributeString("val", gfills[i, 2]);
						writer.WriteEndElement();
					}
					if (gfills[i, 3].Length > 0)
					{
						writer.WriteStartElement("satMod", _nsMainDrawing);
						writer.WriteAttributeString("val", gfills[i, 3]);
						writer.WriteEndElement();
					}

					writer.WriteEndElement();

					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();

			writer.WriteStartElement("lin", _nsMainDrawing);
			writer.WriteAttributeString("ang", "16200000");
			writer.WriteAttributeString("scaled", scaled ? "1" : "0");
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		#endregion

		#region Styles

		private void SaveStyles(XmlWriter writer)
		{
			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement("styleSheet", _nsMain);

			// Number format ids below 176 are treated as built-in and are not written. Only custom
			// formats at 176 and above go into numFmts, and count must match the number of entries
			// emitted.
			int count = 0;
			foreach (short ifmt in _book._formats.Keys)
			{
				if (ifmt >= C1XLBook.FIRSTUSERFORMAT)
				{
					count++;
				}
			}

			if (count > 0)
			{
				writer.WriteStartElement("numFmts");
				writer.WriteAttributeString("count", count.ToString());

				foreach (short ifmt in _book._formats.Keys)
				{
					if (ifmt >= C1XLBook.FIRSTUSERFORMAT)
					{
						writer.WriteStartElement("numFmt");
						writer.WriteAttributeString("numFmtId", ifmt.ToString());
						writer.WriteAttributeString("formatCode", _book._formats[ifmt]);
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			}

			List<XLStyle> predefinedStyles = new List<XLStyle>();
			List<XLStyle> fontStyles = new List<XLStyle>();
			List<XLStyle> fillStyles = new List<XLStyle>();
			List<XLStyle> borderStyles = new List<XLStyle>();

			// Fill ids 0 and 1 are reserved: a default empty fill and gray125. Every cell fill
			// index is built on that pairing, so these two entries must stay first and in this
			// order.
			XLStyle style = new XLStyle(_book);
			XLStyle gray12 = new XLStyle(_book);
			gray12.BackPattern = XLPatternEnum.Gray12;
			fillStyles.Add(style);
			fillStyles.Add(gray12);

			XLFont defaultFont = null;
			// Инициализируем множества стилей
			for (int i = 0; i < _book._styles.Count; i++)
			{
				style = _book._styles[i];

				// Only styles that are not style XFs become cellXfs entries. Their position in
				// this list is the "s" index used in the sheets, and SaveSheet rebuilds the list
				// with the same filter and order.
				if (!style.IsStyleXF)
				{
					predefinedStyles.Add(style);
				}

				bool isEqual = false;

				foreach (XLStyle s in fontStyles)
				{
					if (FontEquals(style, s))
					{
						isEqual = true;
						break;
					}
				}

				// Fonts are added only once some style has a font. The first such font becomes
				// defaultFont, and later styles without a font reuse it. Styles before the first
				// font are not added, so fontId 0 is that first font.
				if (style.Font != null || defaultFont != null)
				{
					if (!isEqual)
					{
						if (defaultFont == null)
						{
							defaultFont = style.Font;
						}
						fontStyles.Add(style);
					}
				}

				isEqual = false;

				foreach (XLStyle s in fillStyles)
				{
					if (FillEquals(style, s))
					{
						isEqual = true;
						break;
					}
				}

				if (!isEqual)
				{
					// Styles at index 20 or below never contribute new fills, so they fall back to
					// fillId 0 unless they match a fill already in the list.
					if (i > 20)
					{
						fillStyles.Add(style);
					}
				}

				isEqual = false;

				foreach (XLStyle s in borderStyles)
				{
					if (BorderEquals(style, s))
					{
						isEqual = true;
						break;
					}
				}

				if (!isEqual)
				{
					borderStyles.Add(style);
				}
			}

			#region Формируем ifnt

			writer.WriteStartElement("fonts");
			writer.WriteAttributeString("count", fontStyles.Count.ToString());

			foreach (XLStyle s in fontStyles)
			{
				XLFont ft = s.Font != null ? s.Font : defaultFont;
				// The font is written only if it is found in the book's font list. A style whose
				// font is not there adds nothing to <fonts> while still being counted, so count
				// could exceed the number of written entries.
				for (int i = 0; i < _book._fonts.Count; i++)
				{
					XLFont f = _book._fonts[i];
					if (f.Equals(ft))
					{
						WriteFont(writer, f); 
						break;
					}
				}
			}

			writer.WriteEndElement();

			#endregion

			#region Формируем kfill

			writer.WriteStartElement("fills");
			writer.WriteAttributeString("count", fillStyles.Count.ToString());

			foreach (XLStyle s in fillStyles)
			{
				writer.WriteStartElement("fill");
				writer.WriteStartElement("patternFill");

				writer.WriteAttributeString("patternType", GetPatternText(s.BackPattern));

				// For solid fills OOXML draws fgColor, so BackColor is written as fgColor. For
				// patterns, PatternColor is the foreground and BackColor is the background.
				if (s.BackPattern == XLPatternEnum.Solid)
				{
					if (!XLStyle.IsTransparent(s.BackColor))
					{
						WriteColor(writer, "fgColor", s.BackColor);
					}

					if (!XLStyle.IsTransparent(s.PatternColor))
					{
						WriteColor(writer, "bgColor", s.PatternColor);
					}
				}
				else
				{
					if (!XLStyle.IsTransparent(s.PatternColor))
					{
						WriteColor(writer, "fgColor", s.PatternColor);
					}

					if (!XLStyle.IsTransparent(s.BackColor))
					{
						WriteColor(writer, "bgColor", s.BackColor);
					}
				}

				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			#endregion

			#region Формируем kbord

			writer.WriteStartElement("borders");
			writer.WriteAttributeString("count", borderStyles.Count.ToString());

			foreach (XLStyle s in borderStyles)
			{
				writer.WriteStartElement("border");

				if (s.Diagonal != XLDiagonalFlags.None)
				{
					switch (s.Diagonal)
					{
						// Backward maps to diagonalUp and Forward to diagonalDown. Any other flag
						// value writes neither attribute.
						case XLDiagonalFlags.Backward:
							writer.WriteAttributeString("diagonalUp", "1");
							break;
						case XLDiagonalFlags.Forward:
							writer.WriteAttributeString("diagonalDown", "1");
							break;
					}
				}

				writer.WriteStartElement("left");
				if (s.BorderLeft != XLLineStyleEnum.None)
				{
					writer.WriteAttributeString("style", GetLineText(s.BorderLeft));
					// Transparent white (alpha 0) is used as the "no color" marker, so the border
					// gets its style but no color element.
					if (s.BorderColorLeft != Color.FromArgb(0, 255, 255, 255))
					{
						WriteColor(writer, "color", s.BorderColorLeft);
					}
				}
				writer.WriteEndElement();

				writer.WriteStartElement("right");
				if (s.BorderRight != XLLineStyleEnum.None)
				{
					writer.WriteAttributeString("style", GetLineText(s.BorderRight));
					if (s.BorderColorRight != Color.FromArgb(0, 255, 255, 255))
					{
						WriteColor(writer, "color", s.BorderColorRight);
					}
				}
				writer.WriteEndElement();

				writer.WriteStartElement("top");
				if (s.BorderTop != XLLineStyleEnum.None)
				{
					writer.WriteAttributeString("style", GetLineText(s.BorderTop));
					if (s.BorderColorTop != Color.FromArgb(0, 255, 255, 255))
					{
						WriteColor(writer, "color", s.BorderColorTop);
					}
				}
				writer.WriteEndElement();

				writer.WriteStartElement("bottom");
				if (s.BorderBottom != XLLineStyleEnum.None)
				{
					writer.WriteAttributeString("style", GetLineText(s.BorderBottom));
					if (s.BorderColorBottom != Color.FromArgb(0, 255, 255, 255))
					{
						WriteColor(writer, "color", s.BorderColorBottom);
					}
				}
				writer.WriteEndElement();

				writer.WriteStartElement("diagonal");
				if (s.DiagonalStyle != XLLineStyleEnum.None)
				{
					writer.WriteAttributeString("style", GetLineText(s.DiagonalStyle));
					if (s.DiagonalColor != Color.FromArgb(0, 255, 255, 255))
					{
						WriteColor(writer, "color", s.DiagonalColor);
					}
				}
				writer.WriteEndElement();

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			#endregion

			#region Формируем kxfstyle

			// A single master cell-style xf is written, so every cellXfs entry refers to xfId 0.
			writer.WriteStartElement("cellStyleXfs");
			writer.WriteAttributeString("count", "1");

			writer.WriteStartElement("xf");
			writer.WriteAttributeString("numFmtId", "0");
			writer.WriteAttributeString("fontId", "0");
			writer.WriteAttributeString("fillId", "0");
			writer.WriteAttributeString("borderId", "0");

			writer.WriteEndElement();

			writer.WriteEndElement();

			#endregion

			#region Формируем kxf и kstyle

			writer.WriteStartElement("cellXfs");
			writer.WriteAttributeString("count", predefinedStyles.Count.ToString());

			for (int l = 0; l < predefinedStyles.Count; l++)
			{
				XLStyle xls = predefinedStyles[l];
				writer.WriteStartElement("xf");

				// A style with an empty Format gets numFmtId 0 (General), whatever _ifmt holds.
				int numFmtId = 0;
				if (xls.Format != string.Empty)
				{
					numFmtId = xls._ifmt;
				}

				writer.WriteAttributeString("numFmtId", numFmtId.ToString());

				int fontId = 0;
				// Each index lookup repeats the equality test used when the lists were built. No
				// match leaves the id at 0, and the apply* flags below are set only for ids other
				// than 0.
				for (int i = 0; i < fontStyles.Count; i++)
				{
					XLStyle s = fontStyles[i];
					if (FontEquals(xls, s))
					{
						fontId = i;
						break;
					}
				}
				writer.WriteAttributeString("fontId", fontId.ToString());

				int fillId = 0;
				for (int i = 0; i < fillStyles.Count; i++)
				{
					XLStyle s = fillStyles[i];
					if (FillEquals(xls, s))
					{
						fillId = i;
						break;
					}
				}
				writer.WriteAttributeString("fillId", fillId.ToString());

				int borderId = 0;
				for (int i = 0; i < borderStyles.Count; i++)
				{
					XLStyle s = borderStyles[i];
					if (BorderEquals(xls, s))
					{
						borderId = i;
						break;
					}
				}
				writer.WriteAttributeString("borderId", borderId.ToString());

				writer.WriteAttributeString("xfId", "0");

				if (fontId != 0)
				{
					writer.WriteAttributeString("applyFont", "1");
				}

				if (fillId != 0)
				{
					writer.WriteAttributeString("applyFill", "1");
				}

				if (borderId != 0)
				{
					writer.WriteAttributeString("applyBorder", "1");
				}

				if (numFmtId != 0)
				{
					writer.WriteAttributeString("applyNumberFormat", "1");
				}

				// An alignment element is written only when it differs from the default: no wrap,
				// no rotation, no indent, General horizontal, and Bottom vertical.
				bool applyAlignment = xls.WordWrap || xls.Rotation != 0 || xls.Indent != 0;

				if (!applyAlignment)
				{
					applyAlignment =
						(xls.AlignHorz != XLAlignHorzEnum.Undefined && xls.AlignHorz != XLAlignHorzEnum.General) ||
						(xls.AlignVert != XLAlignVertEnum.Undefined && xls.AlignVert != XLAlignVertEnum.Bottom);
				}

				if (applyAlignment)
				{
					writer.WriteAttributeString("applyAlignment", "1");
				}

				if (!xls.Locked)
				{
					writer.WriteAttributeString("applyProtection", "1");
				}

				if (applyAlignment)
				{
					writer.WriteStartElement("alignment");

					if (xls.AlignHorz != XLAlignHorzEnum.Undefined && xls.AlignHorz != XLAlignHorzEnum.General)
					{
						writer.WriteAttributeString("horizontal", GetAlignmentText(xls.AlignHorz));
					}

					if (xls.AlignVert != XLAlignVertEnum.Undefined && xls.AlignVert != XLAlignVertEnum.Bottom)
					{
						writer.WriteAttributeString("vertical", GetAlignmentText(xls.AlignVert));
					}

					// Rotation is left out for Fill and centerContinuous alignment.
					if (xls.Rotation != 0 && xls.AlignHorz != XLAlignHorzEnum.Fill && xls.AlignHorz != XLAlignHorzEnum.Selection)
					{
						writer.WriteAttributeString("textRotation", xls.Rotation.ToString());
					}

					if (xls.WordWrap)
					{
						writer.WriteAttributeString("wrapText", "1");
					}

					if (xls.Indent != 0)
					{
						writer.WriteAttributeString("indent", xls.Indent.ToString());
					}

					writer.WriteEndElement();
				}

				if (!xls.Locked)
				{
					writer.WriteStartElement("protection");

					writer.WriteAttributeString("locked", "0");

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			#endregion

			#region Формируем kcells

			writer.WriteStartElement("cellStyles");
			// hasHyperlink is fixed to false, so only the Normal cell style is written.
			bool hasHyperlink = false;

			writer.WriteAttributeString("count", hasHyperlink ? "2" : "1");

			writer.WriteStartElement("cellStyle");
			if (hasHyperlink)
			{
				writer.WriteAttributeString("name", "Hyperlink");
				writer.WriteAttributeString("xfId", "1");
				writer.WriteAttributeString("builtinId", "8");
			}

			writer.WriteAttributeString("name", "Normal");
			writer.WriteAttributeString("xfId", "0");
			writer.WriteAttributeString("builtinId", "0");

			writer.WriteEndElement();

			writer.WriteEndElement();

			#endregion

			#region Формируем подзаписи

			// dxfs
			writer.WriteStartElement("dxfs");
			writer.WriteAttributeString("count", "0");
			writer.WriteEndElement();

			// tableStyles
			writer.WriteStartElement("tableStyles");
			writer.WriteAttributeString("count", "0");
			writer.WriteAttributeString("defaultTableStyle", "TableStyleMedium9");
			writer.WriteEndElement();

			// When the book has a custom palette, it is written as indexedColors, in palette
			// order, so that "indexed" color references resolve against it.
			if (_book.Palette != null && _book.Palette.Length > 0)
			{
				writer.WriteStartElement("colors");
				writer.WriteStartElement("indexedColors");
				foreach (Color clr in _book.Palette)
				{
					writer.WriteStartElement("rgbColor");
					writer.WriteAttributeString("rgb", XLStyle.GetHexColor(clr));
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			#endregion

			// Закрываем первый элемент
			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();
		}

		/// <summary>
		/// Compares only RGB and ignores alpha.
		/// </summary>
		internal static bool IsEqual(Color clr1, Color clr2)
		{
			return clr1.R == clr2.R && clr1.G == clr2.G && clr1.B == clr2.B;
		}

		internal void WriteColor(XmlWriter writer, string name, Color clr)
		{
			WriteColor(writer, name, clr, false);
		}

		internal void WriteColor(XmlWriter writer, string name, Color clr, bool onlyRgb)
		{
			writer.WriteStartElement(name);

			if (onlyRgb)
			{
				writer.WriteAttributeString("rgb", XLStyle.GetHexColor(clr));
			}
			else
			{
				// The color is mapped to a palette index. 0x7FFF is mapped to theme color 1. An
				// index whose palette entry matches the RGB is written as "indexed". Any other
				// color is written as explicit ARGB.
				int ifnt = _book.IndexFromColor(clr);

				if (ifnt == 0x7FFF)
				{
					writer.WriteAttributeString("theme", "1");
				}
				else if (IsEqual(clr, _book.ColorFromIndex(ifnt)) || IsEqual(clr, XLStyle.ColorFromIndex(ifnt)))
				{
					writer.WriteAttributeString("indexed", ifnt.ToString());
				}
				else
				{
					writer.WriteAttributeString("rgb", XLStyle.GetHexColor(clr));
				}
			}
			writer.WriteEndElement();
		}

		internal void WriteFont(XmlWriter writer, XLFont xlf)
		{
			WriteFont(writer, xlf, false);
		}

		/// <summary>
		/// The same writer produces a cell-style &lt;font&gt; and, when sst is true, a rich-text
		/// &lt;rPr&gt;. These differ only in the root and font-name element names.
		/// </summary>
		private void WriteFont(XmlWriter writer, XLFont xlf, bool sst)
		{
			writer.WriteStartElement(sst ? "rPr" : "font");

			if (xlf.Script != XLFontScript.None)
			{
				writer.WriteStartElement("vertAlign");
				writer.WriteAttributeString("val", xlf.Script == XLFontScript.Superscript ? "superscript" : "subscript");
				writer.WriteEndElement();
			}

			if (xlf.Bold)
			{
				writer.WriteElementString("b", "");
			}

			if (xlf.Italic)
			{
				writer.WriteElementString("i", "");
			}

			if (xlf.Underline != XLUnderlineStyle.None)
			{
				writer.WriteElementString("u", "");
			}

			if (xlf.Strikeout)
			{
				writer.WriteElementString("strike", "");
			}

			writer.WriteStartElement("sz");
			writer.WriteAttributeString("val", xlf.FontSize.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			// Transparent white and opaque black are both left out, so such fonts take the default
			// text color.
			if (xlf.Color != Color.FromArgb(0, 255, 255, 255) && xlf.Color != Color.FromArgb(255, 0, 0, 0))
			{
				WriteColor(writer, "color", xlf.Color);
			}

			writer.WriteStartElement(sst ? "rFont" : "name");
			writer.WriteAttributeString("val", xlf.FontName);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		#endregion

		#region Book

		private void SaveBook(XmlWriter writer)
		{

			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement(string.Empty, "workbook", _nsMain);
			writer.WriteAttributeString("xmlns", _nsMain);
			writer.WriteAttributeString("xmlns", "r", null, _nsOfficeRelationships);

			// Записываем вложенные элементы
			writer.WriteStartElement("fileVersion");
			writer.WriteAttributeString("appName", "xl");
			writer.WriteAttributeString("lastEdited", "4");
			writer.WriteAttributeString("lowestEdited", "4");
			writer.WriteAttributeString("rupBuild", "4505");
			writer.WriteEndElement();

			writer.WriteStartElement("workbookPr");
			writer.WriteEndElement();

			writer.WriteStartElement("bookViews");
			writer.WriteStartElement("workbookView");

			writer.WriteAttributeString("xWindow", "100");
			writer.WriteAttributeString("yWindow", "100");
			writer.WriteAttributeString("windowWidth", "9000");
			writer.WriteAttributeString("windowHeight", "8000");
			// Zero is the default for firstSheet and activeTab, so both attributes appear only
			// when they are positive.
			if (_book.Sheets.FirstIndex > 0)
			{
				writer.WriteAttributeString("firstSheet", _book.Sheets.FirstIndex.ToString());
			}
			if (_book.Sheets.SelectedIndex > 0)
			{
				writer.WriteAttributeString("activeTab", _book.Sheets.SelectedIndex.ToString());
			}

			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteStartElement("sheets");
			for (int index = 0; index < _book.Sheets.Count; index++)
			{
				// The sheetId and relationship id both equal the position plus one.
				// SaveBookRelationships must map rIdN to worksheets/sheetN.xml for the same N.
				string id = (index + 1).ToString();

				XLSheet sheet = _book.Sheets[index];

				writer.WriteStartElement("sheet");
				writer.WriteAttributeString("name", sheet.Name);
				writer.WriteAttributeString("sheetId", id);

				if (!sheet.Visible)
				{
					writer.WriteAttributeString("state", "hidden");
				}

				writer.WriteAttributeString("r", "id", _nsOfficeRelationships, "rId" + id);

				writer.WriteEndElement();
			}

			// Закрываем sheets
			writer.WriteEndElement();

			if (_book.NamedRanges.Count > 0)
			{
				writer.WriteStartElement("definedNames");

				StringBuilder range = new StringBuilder();
				foreach (XLNamedRange name in _book.NamedRanges)
				{
					// Only named ranges that are Corrected and refer to cells are written.
					// Name-only entries are skipped.
					if (name.Corrected && !name.IsNameOnly)
					{
						writer.WriteStartElement("definedName");
						writer.WriteAttributeString("name", GetRangeName(name));
						if (name.Comment.Length > 0)
						{
							writer.WriteAttributeString("comment", name.Comment);
						}

						// TabSheet is one-based, with 0 meaning workbook scope. localSheetId is
						// zero-based, so TabSheet 2 becomes localSheetId 1.
						if (name.TabSheet > 0)
						{
							writer.WriteAttributeString("localSheetId", (name.TabSheet - 1).ToString());
						}

						if ((name.Options & NamedRangeFlags.Hidden) != 0)
						{
							writer.WriteAttributeString("hidden", "1");
						}

						// The builder is reused for each name. Ranges are joined with commas, for
						// example "Sheet1!A1:B2,Sheet1!D4".
						range.Remove(0, range.Length);

						foreach (XLCellRange cr in name.CellRanges)
						{
							if (range.Length > 0)
							{
								range.Append(',');
							}
							range.Append(cr.ToString());
						}

						writer.WriteValue(range.ToString());
						writer.WriteEndElement();
					}
				}

				// Закрываем definedNames
				writer.WriteEndElement();
			}

			string calcMode;
			switch (_book.CalculationMode)
			{
				case CalculationMode.Manual:
					calcMode = "manual";
					break;
				case CalculationMode.AutoNoTable:
					calcMode = "autoNoTable";
					break;
				default:
					calcMode = "auto";
					break;
			}

			writer.WriteStartElement("calcPr");
			writer.WriteAttributeString("calcId", "124519");
			writer.WriteAttributeString("calcMode", calcMode);
			writer.WriteEndElement();

			writer.WriteStartElement("webPublishing");
			writer.WriteAttributeString("codePage", C1XLBook.GetCodePage(CultureInfo.CurrentUICulture).ToString());
			writer.WriteEndElement();

			// Закрываем первый элемент
			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();
		}

		#region Relationships

		private void SaveBookRelationships(XmlWriter writer, bool chain, bool sst)
		{
			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement(string.Empty, "Relationships", _nsRelationships);
			writer.WriteAttributeString("xmlns", _nsRelationships);

			// Записываем вложенные элементы
			int index;
			string indexString;

			// Sheet relationship ids run from rId(count) down to rId1, and each id N targets
			// sheetN.xml, matching the r:id written in SaveBook.
			for (index = 0; index < _book.Sheets.Count; index++)
			{
				indexString = (_book.Sheets.Count - index).ToString();
				writer.WriteStartElement("Relationship");
				writer.WriteAttributeString("Id", "rId" + indexString);
				writer.WriteAttributeString("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet");
				writer.WriteAttributeString("Target", "worksheets/sheet" + indexString + ".xml");
				writer.WriteEndElement();
			}

			string[,] rels = {
								 {"calcChain.xml", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/calcChain"}, 
								 {"sharedStrings.xml", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings"}, 
								 {"styles.xml", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles"}, 
								 {"theme/theme1.xml", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme"}
							 };

			int count = rels.GetLength(0);
			// Non-sheet ids continue above the sheet ids and count down, skipping absent parts.
			// With 3 sheets, no chain and a string table, startNum is 3+4-1 = 6: sharedStrings
			// gets rId6, styles rId5 and theme rId4.
			int startNum = _book.Sheets.Count + count - (chain ? 0 : 1) - (sst ? 0 : 1);

			for (index = 0; index < count; index++)
			{
				string rel = rels[index, 0];
				if ((rel == "calcChain.xml" && !chain) || (rel == "sharedStrings.xml" && !sst))
				{
					continue;
				}

				writer.WriteStartElement("Relationship");
				writer.WriteAttributeString("Id", "rId" + startNum.ToString());
				writer.WriteAttributeString("Type", rels[index, 1]);
				writer.WriteAttributeString("Target", ConvertPath(rel));
				writer.WriteEndElement();
				startNum--;
			}

			// Закрываем первый элемент
			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();
		}

		#endregion

		private string ConvertPath(string path)
		{
			StringBuilder sb = new StringBuilder(path);
			sb.Replace(" ", "%20");
			return sb.ToString();
		}

		/// <summary>
		/// The relation type is taken from the part name. For "../drawings/drawing7.vml" the result
		/// is "drawings". Letters are kept and the text is reset at each '.', '/' or '\'. Reading
		/// stops at the first digit, or at a '.' after some letters. A name with no matching zip
		/// entry is treated as "hyperlink", which is why external URLs take that path.
		/// </summary>
		private string GetRelationType(string relation)
		{
			string _relation = relation;
			if (relation.StartsWith("../") || relation.StartsWith("..\\"))
			{
				_relation = _relation.Replace('\\', '/');
				while (_relation.StartsWith("../"))
				{
					_relation = _relation.Substring(3);
				}
			}

			bool exist = false;

			// The match is a suffix test against entries already added, so the call order in Save
			// determines which parts are found.
			foreach (C1ZipEntry entry in _zipFile.Entries)
			{
				if (entry.FileName.EndsWith(_relation))
				{
					exist = true;
					break;
				}
			}

			string result;

			if (exist)
			{
				StringBuilder sb = new StringBuilder();
				// Exam: ../drawings/drawing7.vml -> extract drawings
				foreach (char c in relation)
				{
					// Если число - прекращаем
					if (char.IsDigit(c))
					{
						break;
					}

					// Если точка или длина больше ноля
					// (Это нужно для корректной работы extract ... .extract)
					if (c == '.' && sb.Length > 0)
					{
						break;
					}

					// Пропускаем точки и косые черты
					if (c == '.' || c == '/' || c == '\\')
					{
						sb.Remove(0, sb.Length);
					}
					else
					{
						sb.Append(c);
					}
				}
				result = sb.ToString();
			}
			else
			{
				result = "hyperlink";
			}

			return result;
		}

		#region Sheet

		/// <summary>
		/// An external or internal link target anchored at a zero-based cell. Rows and Columns grow
		/// as identical links in adjacent cells are merged into one rectangle.
		/// </summary>
		internal class HlinkPosition
		{
			internal readonly string Hlink;
			internal readonly int Row;
			internal readonly int Column;

			internal HlinkPosition(string hlink)
				: this(hlink, 0, 0)
			{
			}

			internal HlinkPosition(string hlink, int row, int col)
			{
				Hlink = hlink;
				Row = row;
				Column = col;

				Rows = 1;
				Columns = 1;
			}

			internal int Rows
			{
				get;
				set;
			}

			internal int Columns
			{
				get;
				set;
			}
		}

		/// <summary>
		/// A run of indices from Minimum to Maximum. Position is the index the run was started from
		/// and whose settings describe it.
		/// </summary>
		internal class Extreme
		{
			#region Properties

			internal int Minimum
			{
				get;
				set;
			}

			internal int Maximum
			{
				get;
				set;
			}

			internal int Position
			{
				get;
				private set;
			}

			#endregion

			#region Ctor

			internal Extreme(int pos, int min, int max)
			{
				Position = pos;
				Minimum = min;
				Maximum = max;
			}

			#endregion
		}

		/// <summary>
		/// Per-sheet extents and breaks gathered before writing. SaveSheet reads these values
		/// through Prepares, indexed by the sheet's position, so Prepares must hold one entry per
		/// sheet in book order before Save is called.
		/// </summary>
		internal class Prepare
		{
			#region Properties

			internal int MinRow
			{
				get;
				set;
			}

			internal int MaxRow
			{
				get;
				set;
			}

			internal int MinCol
			{
				get;
				set;
			}

			internal int MaxCol
			{
				get;
				set;
			}

			internal List<int> RowBreaks
			{
				get;
				private set;
			}

			internal List<int> ColBreaks
			{
				get;
				private set;
			}

			internal List<Extreme> Extrimes 
			{
				get;
				private set;
			}

			#endregion

			#region Ctor

			internal Prepare(XLSheet sheet)
			{
				MaxRow = 0;
				MaxCol = 0;
				// Minimums start at the row and column counts so that the first cell found lowers
				// them.
				MinRow = sheet.Rows.Count;
				MinCol = sheet.Columns.Count;

				RowBreaks = new List<int>();
				ColBreaks = new List<int>();
				Extrimes = new List<Extreme>();
			}

			#endregion

			/// <summary>
			/// When no cell was recorded, the minimums stay above the maximums. Clamping them makes
			/// the dimension read A1:A1 instead of an inverted range.
			/// </summary>
			internal void Done()
			{
				if (MinRow > MaxRow)
				{
					MinRow = MaxRow;
				}

				if (MinCol > MaxCol)
				{
					MinCol = MaxCol;
				}
			}
		}

		internal List<HlinkPosition> SaveSheet(XmlWriter writer, XLSheet sheet)
		{
			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement(string.Empty, "worksheet", _nsMain);
			writer.WriteAttributeString("xmlns", _nsMain);
			writer.WriteAttributeString("xmlns", "r", null, _nsOfficeRelationships);

			Prepare prepare = Prepares[_book.Sheets.IndexOf(sheet)];

			// Записываем sheetPr
			XLPrintSettings ps = sheet.PrintSettings;
			//----------------------------

			writer.WriteStartElement("sheetPr");

			// codeName is set from the sheet name only when the name starts with a non-digit.
			if (sheet.Name.Length > 0 && !char.IsDigit(sheet.Name, 0))
			{
				writer.WriteAttributeString("codeName", sheet.Name);
			}

			if (sheet.TabColor != Color.FromArgb(0, 255, 255, 255))
			{
				WriteColor(writer, "tabColor", sheet.TabColor);
			}

			if (ps.AutoScale)
			{
				writer.WriteStartElement("pageSetUpPr");
				writer.WriteAttributeString("fitToPage", "1");
				writer.WriteEndElement();
			}

			if (!ps.OutlinesBelow || !ps.OutlinesRight)
			{
				writer.WriteStartElement("outlinePr");

				if (!ps.OutlinesBelow)
				{
					writer.WriteAttributeString("summaryBelow", "0");
				}

				if (!ps.OutlinesRight)
				{
					writer.WriteAttributeString("summaryRight", "0");
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			// Записываем dimension
			writer.WriteStartElement("dimension");
			writer.WriteAttributeString("ref", ToA1Format(prepare.MinRow, prepare.MinCol) + ":" + ToA1Format(prepare.MaxRow, prepare.MaxCol));
			writer.WriteEndElement();

			// Записываем sheetViews
			writer.WriteStartElement("sheetViews");

			//sheetView
			//----------------------
			writer.WriteStartElement("sheetView");

			//sheetView -> attributes
			if (!sheet.ShowGridLines)
			{
				writer.WriteAttributeString("showGridLines", "0");
			}

			if (!sheet.ShowHeaders)
			{
				writer.WriteAttributeString("showRowColHeaders", "0");
			}

			if (!sheet.ShowZeros)
			{
				writer.WriteAttributeString("showZeros", "0");
			}

			if (sheet.Scale != 100)
			{
				writer.WriteAttributeString("zoomScale", sheet.Scale.ToString());
			}

			if (sheet.Book.Sheets.IndexOf(sheet) == sheet.Book.Sheets.SelectedIndex)
			{
				writer.WriteAttributeString("tabSelected", "1");
			}

			// A non-transparent grid color turns off the default grid color and stores its palette
			// index.
			if (sheet.GridColor != Color.FromArgb(0, 255, 255, 255))
			{
				writer.WriteAttributeString("defaultGridColor", "0");
				writer.WriteAttributeString("colorId", sheet.Book.IndexFromColor(sheet.GridColor).ToString());
			}

			writer.WriteAttributeString("workbookViewId", "0");

			// -> pane and selection
			if (sheet.Rows.Frozen > 0 || sheet.Columns.Frozen > 0)
			{
				const string strPaneIndex = "bottomRight";

				int frozenColumns = sheet.Columns.Frozen;
				int frozenRows = sheet.Rows.Frozen;

				int topRow = sheet.TopRow;
				int leftColumn = sheet.LeftColumn;

				// When the scroll position lies beyond the frozen area, the view's own topLeftCell
				// is set to the first cell after the frozen rows and columns. The pane's
				// topLeftCell then carries the scroll position.
				if ((frozenRows < topRow) || (frozenColumns < leftColumn))
				{
					writer.WriteAttributeString("topLeftCell", ToA1Format(frozenRows, frozenColumns));
				}

				writer.WriteStartElement("pane");

				if (frozenColumns > 0)
				{
					writer.WriteAttributeString("xSplit", frozenColumns.ToString());
				}

				if (frozenRows > 0)
				{
					writer.WriteAttributeString("ySplit", frozenRows.ToString());
				}

				writer.WriteAttributeString("topLeftCell", ToA1Format(topRow, leftColumn));

				switch (sheet.PaneIndex)
				{
					case XLSheet.PaneIndexEnum.HorizSplit:
						writer.WriteAttributeString("activePane", "bottomLeft");
						break;
					case XLSheet.PaneIndexEnum.VertSplit:
						writer.WriteAttributeString("activePane", "topRight");
						break;
					case XLSheet.PaneIndexEnum.TwoSplit:
						writer.WriteAttributeString("activePane", strPaneIndex);
						break;
				}

				writer.WriteAttributeString("state", "frozen");

				writer.WriteEndElement();
			}

			// Записываем все выделенные области
			if (sheet.SelectedCells.Count > 0)
			{
				int activeCellIndex = sheet.SelectedCells.ActiveIndex;
				string activeCell = string.Empty;
				string firstCell = string.Empty;
				string secondCell = string.Empty;
				string threeCell = string.Empty;
				string fourCell = string.Empty;

				StringBuilder tl = new StringBuilder();
				StringBuilder tr = new StringBuilder();
				StringBuilder bl = new StringBuilder();
				StringBuilder br = new StringBuilder();

				// Selected ranges are grouped by the pane they fall in. Ranges in one pane are
				// joined with spaces for sqref. The pane's active cell is the first range, or the
				// one at ActiveIndex, reduced to its top-left cell. activeCell ends as the last
				// range seen.
				for (int index = 0; index < sheet.SelectedCells.Count; index++)
				{
					XLCellRange r = sheet.SelectedCells[index];

					string localStr = r.ToCellString();

					int idx = localStr.IndexOf('!');

					if (idx != -1)
					{
						localStr = localStr.Substring(idx + 1);
					}

					activeCell = localStr;

					switch (sheet.GetPane(r))
					{
						case XLSheet.PaneEnum.TopLeft:
							if (index == activeCellIndex || firstCell == string.Empty) // Если совпадают то
							{
								firstCell = localStr.Split(':')[0];
							}

							if (tl.Length > 0)
							{
								tl.Append(' ');
							}
							tl.Append(localStr);
							break;

						case XLSheet.PaneEnum.TopRight:
							if (index == activeCellIndex || secondCell == string.Empty) // Если совпадают то
							{
								secondCell = localStr.Split(':')[0];
							}

							if (tr.Length > 0)
							{
								tr.Append(' ');
							}
							tr.Append(localStr);
							break;

						case XLSheet.PaneEnum.BottomLeft:
							if (index == activeCellIndex || threeCell == string.Empty) // Если совпадают то
							{
								threeCell = localStr.Split(':')[0];
							}

							if (bl.Length > 0)
							{
								bl.Append(' ');
							}
							bl.Append(localStr);
							break;

						case XLSheet.PaneEnum.BottomRight:
							if (index == activeCellIndex || fourCell == string.Empty) // Если совпадают то
							{
								fourCell = localStr.Split(':')[0];
							}

							if (br.Length > 0)
							{
								br.Append(' ');
							}
							br.Append(localStr);
							break;
					}
				}

				bool hx;

				// Записываем тег selection
				//-------------------------------
				if (tl.Length > 0)
				{
					writer.WriteStartElement("selection");

					if (activeCell.Equals(tl.ToString()))
					{
						switch (sheet.PaneIndex)
						{
							case XLSheet.PaneIndexEnum.HorizSplit:
								writer.WriteAttributeString("pane", "bottomLeft");
								break;
							case XLSheet.PaneIndexEnum.VertSplit:
								writer.WriteAttributeString("pane", "topRight");
								break;
							case XLSheet.PaneIndexEnum.TwoSplit:
								break;
							case XLSheet.PaneIndexEnum.NoSplit:
								break;
						}

						hx = true;
					}
					else
					{
						hx = false;
					}

					// Очищаем StringBuilder
					bl.Remove(0, bl.Length);

					// Записываем данные
					//-------------------------
					if (!string.IsNullOrEmpty(firstCell) && sheet.PaneIndex != XLSheet.PaneIndexEnum.NoSplit)
					{
						writer.WriteAttributeString("activeCell", firstCell);
					}

					if (activeCellIndex > 0 && tr.Length == 0 && bl.Length == 0 && br.Length == 0)
					{
						writer.WriteAttributeString("activeCellId", activeCellIndex.ToString());
					}

					writer.WriteAttributeString("sqref", tl.ToString());
					// -------------------------

					writer.WriteEndElement();
				}
				else
				{
					hx = false;
				}

				// topRight - selection
				//----------------------
				if (!hx)
				{
					if (tr.Length > 0 || sheet.PaneIndex == XLSheet.PaneIndexEnum.VertSplit || sheet.PaneIndex == XLSheet.PaneIndexEnum.NoSplit)
					{
						writer.WriteStartElement("selection");

						writer.WriteAttributeString("pane", "topRight");

						if (!string.IsNullOrEmpty(secondCell))
						{
							writer.WriteAttributeString("activeCell", secondCell);
						}

						if (tr.Length > 0)
						{
							writer.WriteAttributeString("sqref", tr.ToString());
						}
						else
						{
							if (!string.IsNullOrEmpty(activeCell) && !activeCell.Equals(tl.ToString()))
							{
								if (sheet.PaneIndex == XLSheet.PaneIndexEnum.VertSplit)
								{
									writer.WriteAttributeString("sqref", activeCell);
								}
							}
						}

						writer.WriteEndElement();
					}
				}
				// -----------------------------------------------

				// bottomLeft - selection
				//-----------
				if (!hx)
				{
					if (bl.Length > 0 || sheet.PaneIndex == XLSheet.PaneIndexEnum.HorizSplit || sheet.PaneIndex == XLSheet.PaneIndexEnum.NoSplit)
					{
						writer.WriteStartElement("selection");

						writer.WriteAttributeString("pane", "bottomLeft");

						if (!string.IsNullOrEmpty(threeCell))
						{
							writer.WriteAttributeString("activeCell", threeCell);
						}

						if (bl.Length > 0)
						{
							writer.WriteAttributeString("sqref", bl.ToString());
						}
						else
						{
							if (!string.IsNullOrEmpty(activeCell) && !activeCell.Equals(tl.ToString()))
							{
								if (sheet.PaneIndex == XLSheet.PaneIndexEnum.HorizSplit)
								{
									writer.WriteAttributeString("sqref", activeCell);
								}
							}
						}

						writer.WriteEndElement();
					}
				}
				// -----------------------------------------------

				// bottomRight - selection
				//-----------
				if (br.Length > 0 || sheet.PaneIndex == XLSheet.PaneIndexEnum.NoSplit)
				{
					writer.WriteStartElement("selection");

					writer.WriteAttributeString("pane", "bottomRight");

					if (!string.IsNullOrEmpty(fourCell))
					{
						writer.WriteAttributeString("activeCell", fourCell);
					}
					else if (!string.IsNullOrEmpty(activeCell))
					{
						writer.WriteAttributeString("activeCell", activeCell.Split(':')[0]);
					}

					if (tl.Length == 0 && br.Length > 0)
					{
						writer.WriteAttributeString("sqref", br.ToString());
					}
					else
					{
						if (!string.IsNullOrEmpty(activeCell) && !activeCell.Equals(tl.ToString()))
						{
							writer.WriteAttributeString("sqref", activeCell);
						}
					}

					writer.WriteEndElement();
				}
				// -----------------------------------------------
			}

			// |--sheetView
			writer.WriteEndElement();

			// |--sheetViews
			writer.WriteEndElement();

			// Записываем sheetFormatPr
			//----------------------------
			writer.WriteStartElement("sheetFormatPr");

			// Widths are stored in twips and converted to character units by dividing by the
			// book's twips per character.
			float colWidth = (float)sheet.DefaultColumnWidth / (float)_book.TwipsPerChar;

			writer.WriteAttributeString("defaultColWidth", colWidth.ToString(CultureInfo.InvariantCulture));

			// Heights are stored in twips, and 20 twips make one point. 255 twips gives 12.75 pt,
			// the height treated here as the non-custom default.
			float rowHeight = sheet.DefaultRowHeight / 20f;

			writer.WriteAttributeString("defaultRowHeight", rowHeight.ToString(CultureInfo.InvariantCulture));

			if ((rowHeight != 12.75f) || ((sheet._defRowHeightFlags & 4096) != 0))
			{
				writer.WriteAttributeString("customHeight", "1");
			}

			if (sheet.RowMaxLevel > 0)
			{
				writer.WriteAttributeString("outlineLevelRow", sheet.RowMaxLevel.ToString());
			}

			if (sheet.ColumnMaxLevel > 0)
			{
				writer.WriteAttributeString("outlineLevelCol", sheet.ColumnMaxLevel.ToString());
			}

			writer.WriteEndElement();

			// Вычисляем порядковые номера стилей

			List<XLStyle> predefinedStyles = new List<XLStyle>();

			foreach (XLStyle s in _book._styles)
			{
				if (!s.IsStyleXF)
				{
					predefinedStyles.Add(s);
				}
			}

			// Записываем cols
			Extreme lastColumn = null;

			List<Extreme> colExt = new List<Extreme>();

			// Adjacent columns with equal visibility, width, style and outline level are merged
			// into one <col> span. Columns with all default settings break a run and are not
			// written.
			for(int i = 0; i < sheet.Columns.Count; i++)
			{
				XLColumn col = sheet.Columns[i];
				if (lastColumn != null)
				{
					XLColumn lastCol = sheet.Columns[lastColumn.Position];

					if ((lastCol.Visible == col.Visible) && (lastCol.Width == col.Width) && (lastCol._style == col._style) && (lastCol.OutlineLevel == col.OutlineLevel))
					{
						lastColumn.Maximum += 1;
						continue;
					}
				}

				// A width of -1 means "use the default", so such a column needs no entry.
				if (col.Visible && col.Width == -1 && col._style == null && col.OutlineLevel == 0)
				{
					lastColumn = null;
					continue;
				}

				lastColumn = new Extreme(i, i, i);
				colExt.Add(lastColumn);
			}

			if (colExt.Count > 0)
			{
				writer.WriteStartElement("cols");

				foreach (Extreme x in colExt)
				{
					writer.WriteStartElement("col");

					XLColumn column = sheet.Columns[x.Position];

					writer.WriteAttributeString("min", (1 + x.Minimum).ToString());
					writer.WriteAttributeString("max", (1 + x.Maximum).ToString());

					if (column.Visible)
					{
						float width = (float)((column.Width != -1) ? column.Width : sheet.DefaultColumnWidth) / (float)_book.TwipsPerChar;
						writer.WriteAttributeString("width", width.ToString(CultureInfo.InvariantCulture));
					}
					else
					{
						writer.WriteAttributeString("width", "0");
						writer.WriteAttributeString("hidden", "1");
					}

					if (column.Style != null)
					{
						int si = predefinedStyles.IndexOf(column.Style);
						if (si != -1)
						{
							writer.WriteAttributeString("style", si.ToString());
						}
					}

					if (column.Width != -1 || !column.Visible)
					{
						writer.WriteAttributeString("customWidth", "1");
					}

					if (column.OutlineLevel > 0)
					{
						writer.WriteAttributeString("outlineLevel", column.OutlineLevel.ToString());
					}

					if (column.Collapsed)
					{
						writer.WriteAttributeString("collapsed", "1");
					}

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}


			// Инициализируем переменные hlinkCount и hyperlinks на этапе записи sheetData
			int hlinkCount = 0;
			List<HlinkPosition> hyperlinks = new List<HlinkPosition>();

			// Записываем sheetData
			writer.WriteStartElement("sheetData");

			foreach(Extreme m in prepare.Extrimes)
			{
				int pos = m.Position;
				int min = m.Minimum;
				int max = m.Maximum;

				// A span of 0..0 is treated as "not computed", and the sheet-wide column extent is
				// used in its place.
				if (min == max && max == 0)
				{
					min = prepare.MinCol;
					max = prepare.MaxCol;
				}

				XLRow row = sheet.Rows[pos];

				writer.WriteStartElement("row");
				writer.WriteAttributeString("r", (pos + 1).ToString());
				writer.WriteAttributeString("spans", (min + 1) + ":" + (max + 1));

				if (!row.Visible)
				{
					writer.WriteAttributeString("hidden", "1");
				}

				if (row._style != null)
				{
					int si = predefinedStyles.IndexOf(row._style);
					if (si != -1)
					{
						writer.WriteAttributeString("s", si.ToString());
						writer.WriteAttributeString("customFormat", "1");
					}
				}

				if (row.Height >= 0)
				{
					float height = row.Height / 20f;
					writer.WriteAttributeString("ht", height.ToString(CultureInfo.InvariantCulture));
					writer.WriteAttributeString("customHeight", "1");
				}

				if (row.IsSubtotal)
				{
					writer.WriteAttributeString("outlineLevel", row.OutlineLevel.ToString());
				}

				if (row.Collapsed)
				{
					writer.WriteAttributeString("collapsed", "1");
				}

				// Записываем занятые ячейки сроки
				for (int j = min; j <= max; j++)
				{
					XLCell cell = sheet.GetCell(pos, j);
					if (cell != null)
					{
						// The effective style falls back from cell to row to column. It is used
						// for the "s" attribute only.
						XLStyle cellStyle = cell.Style;
						if (cellStyle == null)
						{
							cellStyle = row._style;
						}

						if (cellStyle == null)
						{
							cellStyle = sheet.Columns[j]._style;
						}

						// A cell is written only if it has a non-image value, a hyperlink, a
						// formula, or its own non-XF style. Cells holding only a WriteableBitmap,
						// or only an inherited style, are skipped.
						if (
							(cell.Value != null && !(cell.Value is WriteableBitmap)) 
							|| cell.Hyperlink != null || cell._formula != null || cell.Style != null && !cell.Style.IsStyleXF)
						{
							writer.WriteStartElement("c");
							writer.WriteAttributeString("r", ToA1Format(pos, j));

							if (cellStyle != null && !cellStyle.IsStyleXF)
							{
								int sni = predefinedStyles.IndexOf(cellStyle);
								if (sni != -1)
								{
									writer.WriteAttributeString("s", sni.ToString());
								}
							}

							if (cell.Value != null || cell._formula != null)
							{
								SaveCellValue(writer, cell.Value, cell._formula);
							}

							if (cell.Hyperlink != null)
							{
								bool dublicate = false;

								// Spaces, a few control characters, tabs and quotes are trimmed
								// from both ends, so the same link written with different padding
								// merges into one entry.
								string link = cell.Hyperlink.Trim(new char[] {' ', (char)0x00, (char)0x01, (char)0x08, (char)0x09, '\''});

								foreach (HlinkPosition hp in hyperlinks)
								{
									// A link equal to one already recorded, in the cell just right
									// of a one-row rectangle or just below a one-column rectangle,
									// grows that rectangle instead of adding a new entry.
									if (hp.Hlink.Equals(link) && 
										((pos == hp.Row && hp.Rows == 1 && j == hp.Column + hp.Columns) ||
										(j == hp.Column && hp.Columns == 1 && pos == hp.Row + hp.Rows)))
									{
										if (j == hp.Column + hp.Columns)
										{
											hp.Columns++;
										}
										if (pos == hp.Row + hp.Rows)
										{
											hp.Rows++;
										}
										dublicate = true;
									}
								}

								if (!dublicate)
								{
									hyperlinks.Add(new HlinkPosition(link, pos, j));
								}
							}

							writer.WriteEndElement();
						}
					}
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			// Записываем sheetProtection
			if (sheet.Locked)
			{
				writer.WriteStartElement("sheetProtection");
				writer.WriteAttributeString("sheet", "1");
				writer.WriteAttributeString("objects", "1");
				writer.WriteAttributeString("scenarios", "1");
				writer.WriteEndElement();
			}

			// Записываем mergecells
			if (sheet.MergedCells.Count > 0)
			{
				writer.WriteStartElement("mergeCells");
				writer.WriteAttributeString("count", sheet.MergedCells.Count.ToString());

				foreach (XLCellRange range in sheet.MergedCells)
				{
					writer.WriteStartElement("mergeCell");
					writer.WriteAttributeString("ref", ToA1Format(range.RowFrom, range.ColumnFrom) + ":" + ToA1Format(range.RowTo, range.ColumnTo));
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			// Записываем hyperlinks
			if (hyperlinks.Count > 0)
			{
				writer.WriteStartElement("hyperlinks");

				for(int k = 0; k < hyperlinks.Count; k++)
				{
					HlinkPosition hp = hyperlinks[k];

					writer.WriteStartElement("hyperlink");

					// A rectangle covering more than one cell is written as a range. Rows and
					// Columns are counts, so the last cell is start+count-1.
					if (hp.Rows > 1 || hp.Columns > 1)
					{
						writer.WriteAttributeString("ref",
						string.Format("{0}:{1}", ToA1Format(hp.Row, hp.Column), ToA1Format(hp.Row + hp.Rows - 1, hp.Column + hp.Columns - 1)));
					}
					else
					{
						writer.WriteAttributeString("ref", ToA1Format(hp.Row, hp.Column));
					}

					// Internal links ("Sheet!Ref" naming an existing sheet) go in location and are
					// removed from the list. The index steps back so the next item is not skipped.
					// External links get sequential rIds that match their order in the returned
					// list, which SaveSheetRelationships relies on.
					if (IsInternalLink(hp.Hlink, sheet.Book))
					{
						writer.WriteAttributeString("location", hp.Hlink);
						hyperlinks.RemoveAt(k);
						k--;
					}
					else
					{
						writer.WriteAttributeString("r", "id", _nsOfficeRelationships, "rId" + (1 + hlinkCount));
						hlinkCount++;
					}

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			// Записываем printOptions
			// Записываем pageMargins
			// Записываем pageSetup
			// Записываем headerFooter
			// Записываем rowBreaks
			// Завершаем выполнение...
			if (ps.CenterHorizontal || ps.CenterVertical || ps.PrintGridlines || ps.PrintHeaders)
			{
				writer.WriteStartElement("printOptions");

				if (ps.CenterHorizontal)
				{
					writer.WriteAttributeString("horizontalCentered", "1");
				}

				if (ps.CenterVertical)
				{
					writer.WriteAttributeString("verticalCentered", "1");
				}

				if (ps.PrintHeaders)
				{
					writer.WriteAttributeString("headings", "1");
				}

				if (ps.PrintGridlines)
				{
					writer.WriteAttributeString("gridLines", "1");
				}

				writer.WriteEndElement();
			}

			writer.WriteStartElement("pageMargins");

			// A negative margin means "unset". It falls back to the usual defaults in inches: 0.75
			// left and right, 1 top and bottom, 0.5 header and footer.
			double marginLeft = ps.MarginLeft < 0 ? 0.75 : ps.MarginLeft;
			double marginRight = ps.MarginRight < 0 ? 0.75 : ps.MarginRight;
			double marginTop = ps.MarginTop < 0 ? 1 : ps.MarginTop;
			double marginBottom = ps.MarginBottom < 0 ? 1 : ps.MarginBottom;
			double marginHeader = ps.MarginHeader < 0 ? 0.5 : ps.MarginHeader;
			double marginFooter = ps.MarginFooter < 0 ? 0.5 : ps.MarginFooter;

			CultureInfo invariant = CultureInfo.InvariantCulture;

			writer.WriteAttributeString("left", marginLeft.ToString(invariant));
			writer.WriteAttributeString("right", marginRight.ToString(invariant));
			writer.WriteAttributeString("top", marginTop.ToString(invariant));
			writer.WriteAttributeString("bottom", marginBottom.ToString(invariant));
			writer.WriteAttributeString("header", marginHeader.ToString(invariant));
			writer.WriteAttributeString("footer", marginFooter.ToString(invariant));
			writer.WriteEndElement();

			if (ps.PrintHeaders || ps.ScalingFactor != 100 || ps.StartPage != 1 || ps.BlackAndWhite 
				|| ps.FitPagesAcross != 0 || ps.FitPagesDown != 0 || ps.DraftQuality
				|| ps.Landscape || ps.PrintPagesInRows || ps.Copies > 1 || ps.PaperKind != 1)
			{
				writer.WriteStartElement("pageSetup");

				// Paper kind 1 is the default and is left out.
				if (ps.PaperKind != 1)
				{
					writer.WriteAttributeString("paperSize", ps.PaperKind.ToString());
				}

				if (ps.ScalingFactor != 100)
				{
					writer.WriteAttributeString("scale", ps.ScalingFactor.ToString());
				}

				if (ps.StartPage != 1)
				{
					writer.WriteAttributeString("firstPageNumber", ps.StartPage.ToString());
				}

				// fitToWidth and fitToHeight are written only with AutoScale. A value of 1 is the
				// default, so it is left out.
				if (ps.AutoScale && ps.FitPagesAcross != 1)
				{
					writer.WriteAttributeString("fitToWidth", ps.FitPagesAcross.ToString());
				}

				if (ps.AutoScale && ps.FitPagesDown != 1)
				{
					writer.WriteAttributeString("fitToHeight", ps.FitPagesDown.ToString());
				}

				writer.WriteAttributeString("orientation", ps.Landscape ? "landscape" : "portrait");

				if (ps.BlackAndWhite)
				{
					writer.WriteAttributeString("blackAndWhite", "1");
				}

				if (ps.DraftQuality)
				{
					writer.WriteAttributeString("draft", "1");
				}

				if (ps.StartPage != 1)
				{
					writer.WriteAttributeString("useFirstPageNumber", "1");
				}

				if (ps.PrintPagesInRows)
				{
					writer.WriteAttributeString("pageOrder", "overThenDown");
				}

				if (ps.Copies > 1)
				{
					writer.WriteAttributeString("copies", ps.Copies.ToString());
				}
				writer.WriteEndElement();
			}
			if (ps.Header.Length > 0 || ps.Footer.Length > 0)
			{
				writer.WriteStartElement("headerFooter");
				writer.WriteAttributeString("alignWithMargins", "0");

				if (ps.Header.Length > 0)
				{
					writer.WriteStartElement("oddHeader");
					writer.WriteString(ps.Header);
					writer.WriteEndElement();
				}

				if (ps.Footer.Length > 0)
				{
					writer.WriteStartElement("oddFooter");
					writer.WriteString(ps.Footer);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			if (prepare.RowBreaks.Count > 0)
			{
				writer.WriteStartElement("rowBreaks");
				writer.WriteAttributeString("count", prepare.RowBreaks.Count.ToString());
				writer.WriteAttributeString("manualBreakCount", prepare.RowBreaks.Count.ToString());
				for(int i = 0; i < prepare.RowBreaks.Count; i++)
				{
					writer.WriteStartElement("brk");
					// Break ids are one-based. max 16383 is the last column index, and 1048575
					// below is the last row index, so each manual break spans the whole sheet.
					writer.WriteAttributeString("id", (1 + prepare.RowBreaks[i]).ToString());
					writer.WriteAttributeString("max", "16383");
					writer.WriteAttributeString("man", "1");
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

			if (prepare.ColBreaks.Count > 0)
			{
				writer.WriteStartElement("colBreaks");

				writer.WriteAttributeString("count", prepare.ColBreaks.Count.ToString());
				writer.WriteAttributeString("manualBreakCount", prepare.ColBreaks.Count.ToString());
						
				for (int i = 0; i < prepare.ColBreaks.Count; i++)
				{
					writer.WriteStartElement("brk");
					writer.WriteAttributeString("id", (1 + prepare.ColBreaks[i]).ToString());
					writer.WriteAttributeString("max", "1048575");
					writer.WriteAttributeString("man", "1");
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();

			return hyperlinks;
		}

		/// <summary>
		/// Relationship ids run rId1 upward in list order, which must match the r:id values
		/// assigned in SaveSheet. Only "hyperlink"-typed targets are marked External.
		/// </summary>
		internal void SaveSheetRelationships(XmlWriter writer, List<HlinkPosition> hyperlinks)
		{
			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			writer.WriteStartElement("Relationships", _nsRelationships);

			for (int i = 0; i < hyperlinks.Count; i++)
			{
				HlinkPosition hp = hyperlinks[i];
				string link = hp.Hlink;

				int id = 1 + i;
				string type = GetRelationType(link);

				writer.WriteStartElement("Relationship");
				writer.WriteAttributeString("Id", "rId" + id);
				writer.WriteAttributeString("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/" + type);

				writer.WriteAttributeString("Target", ConvertPath(link));

				if (type.Equals("hyperlink"))
				{
					writer.WriteAttributeString("TargetMode", "External");
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			writer.WriteEndDocument();
		}

		/// <summary>
		/// Styles match on ForeColor, and on fonts that are both null or equal by value. One null
		/// and one non-null font never match.
		/// </summary>
		private static bool FontEquals(XLStyle s1, XLStyle s2)
		{
			if (s1.ForeColor != s2.ForeColor)
			{
				return false;
			}

			if (s1.Font == null && s2.Font == null)
			{
				return true;
			}

			if (s1.Font != null && s2.Font != null && s1.Font.Equals(s2.Font))
			{
				return true;
			}

			return false;
		}

		private static bool FillEquals(XLStyle s1, XLStyle s2)
		{
			if (s1.BackPattern == s2.BackPattern
				&& s1.PatternColor == s2.PatternColor
				&& s1.BackColor == s2.BackColor)
			{
				return true;
			}

			return false;
		}

		private static bool BorderEquals(XLStyle s1, XLStyle s2)
		{
			if (s1.BorderLeft == s2.BorderLeft
				&& s1.BorderColorLeft == s2.BorderColorLeft
				&& s1.BorderRight == s2.BorderRight
				&& s1.BorderColorRight == s2.BorderColorRight
				&& s1.BorderTop == s2.BorderTop
				&& s1.BorderColorTop == s2.BorderColorTop
				&& s1.BorderBottom == s2.BorderBottom
				&& s1.BorderColorBottom == s2.BorderColorBottom
				&& s1.Diagonal == s2.Diagonal
				&& s1.DiagonalStyle == s2.DiagonalStyle
				&& s1.DiagonalColor == s2.DiagonalColor)
			{
				return true;
			}

			return false;
		}

		#region Values

		private static string GetAlignmentText(XLAlignHorzEnum alignment)
		{
			switch (alignment)
			{
				case XLAlignHorzEnum.Undefined:
					return "none";
				case XLAlignHorzEnum.Left:
					return "left";
				case XLAlignHorzEnum.Right:
					return "right";
				case XLAlignHorzEnum.Center:
					return "center";
				case XLAlignHorzEnum.Justify:
					return "justify";
				case XLAlignHorzEnum.Fill:
					return "fill";
				case XLAlignHorzEnum.General:
					return "general";
				case XLAlignHorzEnum.Selection:
					return "centerContinuous";
				case XLAlignHorzEnum.Distributed:
					return "distributed";
				default:
					return "none";
			}
		}

		private static string GetAlignmentText(XLAlignVertEnum alignment)
		{
			switch (alignment)
			{
				case XLAlignVertEnum.Undefined:
					return "none";
				case XLAlignVertEnum.Top:
					return "top";
				case XLAlignVertEnum.Bottom:
					return "bottom";
				case XLAlignVertEnum.Center:
					return "center";
				case XLAlignVertEnum.Justify:
					return "justify";
				default:
					return "none";
			}
		}

		private static string GetPatternText(XLPatternEnum pattern)
		{
			switch (pattern)
			{
				case XLPatternEnum.None:
					return "none";
				case XLPatternEnum.Solid:
					return "solid";
				case XLPatternEnum.Gray50:
					return "mediumGray";
				case XLPatternEnum.Gray75:
					return "darkGray";
				case XLPatternEnum.Gray25:
					return "lightGray";
				case XLPatternEnum.HorizontalStripe:
					return "darkHorizontal";
				case XLPatternEnum.VerticalStripe:
					return "darkVertical";
				case XLPatternEnum.ReverseDiagonalStripe:
					return "darkDown";
				case XLPatternEnum.DiagonalStripe:
					return "darkUp";
				case XLPatternEnum.DiagonalCrosshatch:
					return "darkGrid";
				case XLPatternEnum.ThickDiagonalCrosshatch:
					return "darkTrellis";
				case XLPatternEnum.ThinHorizontalStripe:
					return "lightHorizontal";
				case XLPatternEnum.ThinVerticalStripe:
					return "lightVertical";
				case XLPatternEnum.ThinReverseDiagonalStripe:
					return "lightDown";
				case XLPatternEnum.ThinDiagonalStripe:
					return "lightUp";
				case XLPatternEnum.ThinHorizontalCrosshatch:
					return "lightGrid";
				case XLPatternEnum.ThinDiagonalCrosshatch:
					return "lightTrellis";
				case XLPatternEnum.Gray06:
					return "gray0625";
				case XLPatternEnum.Gray12:
					return "gray125";
				default:
					return "none";
			}
		}

		private static string GetLineText(XLLineStyleEnum lineStyle)
		{

			switch (lineStyle)
			{
				case XLLineStyleEnum.None:
					return "none";
				case XLLineStyleEnum.Thin:
					return "thin";
				case XLLineStyleEnum.Medium:
					return "medium";
				case XLLineStyleEnum.Dashed:
					return "dashed";
				case XLLineStyleEnum.Dotted:
					return "dotted";
				case XLLineStyleEnum.Thick:
					return "thick";
				case XLLineStyleEnum.Double:
					return "double";
				case XLLineStyleEnum.Hair:
					return "hair";
				case XLLineStyleEnum.MediumDashed:
					return "mediumDashed";
				case XLLineStyleEnum.ThinDashDotted:
					return "dashDot";
				case XLLineStyleEnum.MediumDashDotted:
					return "mediumDashDot";
				case XLLineStyleEnum.ThinDashDotDotted:
					return "dashDotDot";
				case XLLineStyleEnum.MediumDashDotDotted:
					return "mediumDashDotDot";
				case XLLineStyleEnum.SlantedMediumDashDotted:
					return "slantDashDot";
				default:
					return "none";
			}

		}
		#endregion

		#region OnRecalc

		/// <summary>
		/// Converts a zero-based row and column to A1 form using bijective base 26. For col 27:
		/// 27%26=1 gives 'B', 27/26=1, minus 1 is 0, which gives 'A', so the result is "AB". Column
		/// 0 with row 0 gives "A1".
		/// </summary>
		private static string ToA1Format(int row, int col)
		{
			StringBuilder sb = new StringBuilder();

			int c = col;

			while(true)
			{
				char x = (char)((c % 26) + 65);

				sb.Insert(0, new string(x, 1));

				c /= 26;

				if (c == 0)
				{
					break;
				}

				c--;
			}

			sb.Append(row + 1);

			return sb.ToString();
		}
		#endregion

		#region Values

		/// <summary>
		/// A link counts as internal only when it has exactly one '!' and the part before it names
		/// a sheet in the book.
		/// </summary>
		private static bool IsInternalLink(string hlink, C1XLBook book)
		{
			string[] dualLink = hlink.Split(new char[] { '!' });

			if (dualLink.Length == 2 && book.Sheets.Contains(dualLink[0]))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Built-in names get the "_xlnm." prefix. In other names, control characters are written
		/// as \xNN, and spaces or non-breaking spaces (160) become underscores. The loop rereads
		/// the length, so inserted escapes are walked over but not changed again.
		/// </summary>
		private static string GetRangeName(XLNamedRange nr)
		{
			if (nr.IsBuiltInName)
			{
				return string.Format("_xlnm.{0}", XLNamedRange.GetBuiltInName((int)nr._builtInName));
			}

			int i = 0;
			StringBuilder sb = new StringBuilder(nr.Name);
			for (; i < sb.Length; i++)
			{
				if (sb[i] < ' ')
				{
					int code = sb[i];
					sb.Remove(i, 1);
					sb.Insert(i, string.Format("\\x{0}", code.ToString("X2")));
				}
				else if (sb[i] == ' ' || sb[i] == 160)
				{
					sb[i] = '_';
				}
			}

			return sb.ToString();
		}

		#endregion

		private void SaveSharedStringTable(XmlWriter writer)
		{
			SharedStringTable sst = _book._sst;

			// Открываем документ
			//============================================================
			writer.WriteStartDocument(true);
			writer.WriteRaw(Environment.NewLine);

			// Начинаем первый элемент
			writer.WriteStartElement("sst", _nsMain);
			// count is the total number of string uses and uniqueCount is the number of entries in
			// the table.
			writer.WriteAttributeString("count", sst._total.ToString());
			writer.WriteAttributeString("uniqueCount", sst.Count.ToString());

			int index;
			string text;

			for (index = 0; index < sst.Count; index++)
			{
				text = sst[index];

				writer.WriteStartElement("si");
				// Entries beginning with an RTF header are written as rich-text runs. All others
				// are written as one plain <t>.
				if (text.StartsWith(@"{\rtf1"))
				{
					WriteRtf(writer, text);
				}
				else
				{
					WriteText(writer, text, "t", true);
				}
				writer.WriteEndElement();
			}

			// Закрываем первый элемент
			writer.WriteEndElement();

			// Закрываем документ
			writer.WriteEndDocument();
		}

		private void WriteText(XmlWriter writer, string text, string tag)
		{
			WriteText(writer, text, tag, false);
		}

		private void WriteText(XmlWriter writer, string text, string tag, bool escapes)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char v = text[i];
				// In escape mode, control characters other than CR and LF are written as _xHHHH_,
				// so a tab becomes _x0009_.
				if (escapes && v < 32 && v != 13 && v != 10)
				{
					sb.Append("_x").Append(((int)v).ToString("X4")).Append('_');
				}
				else
				{
					sb.Append(v);
				}
			}

			if (sb.Length != text.Length)
			{
				text = sb.ToString();
			}

			writer.WriteStartElement(tag);
			// Leading or trailing whitespace needs xml:space="preserve", or readers may drop it.
			if (text.Length > 0 && (char.IsWhiteSpace(text, 0) || char.IsWhiteSpace(text, text.Length - 1)))
			{
				writer.WriteAttributeString("xml", "space", null, "preserve");
			}
			writer.WriteString(text);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Runs map a starting character offset to a font index. Text before each new offset closes
		/// the current &lt;r&gt; and opens a new one. Each font is written as &lt;rPr&gt;, and the
		/// last &lt;t&gt; takes the rest of the text.
		/// </summary>
		private void WriteRtf(XmlWriter writer, string rtf)
		{
			int prevpos = 0, pos;
			XLRichText rt = new XLRichText(_book);
			rt.Rtf = rtf;

			writer.WriteStartElement("r");

			foreach (int fmt in rt.Runs.Keys)
			{
				if (fmt > prevpos)
				{
					WriteText(writer, rt.Text.Substring(prevpos, fmt - prevpos), "t");
					prevpos = fmt;
					writer.WriteEndElement();
					writer.WriteStartElement("r");
				}

				pos = rt.Runs[fmt];
				XLFont ft = _book._fonts[pos];
				WriteFont(writer, ft, true);
			}

			WriteText(writer, rt.Text.Substring(prevpos), "t");
			writer.WriteEndElement();
		}


		private void SaveCellValue(XmlWriter writer, object value, BiffFormula formula)
		{
			string sValue = string.Empty;
			string sType = string.Empty;

			// A string without a formula is stored by its shared-string index. A formula string
			// result is written inline with type "str". An empty string with no formula writes no
			// value.
			if (value is string)
			{
				if (value.ToString().Length > 0)
				{
					if (formula != null)
					{
						sValue = (string)value;
						sType = "str";
					}
					else
					{
						sValue = _book._sst.IndexOf(value as string).ToString();
						sType = "s";
					}
				}
			}
			else if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong)
			{
				sValue = value.ToString();
			}
			else if (value is float || value is double || value is decimal)
			{
				// A float goes through decimal so the double keeps the float's decimal digits. For
				// example, 0.1f becomes 0.1 rather than 0.100000001490116.
				double dValue = value is float ? Convert.ToDouble(Convert.ToDecimal(value)) : Convert.ToDouble(value);

				// NaN is written as #N/A and infinity as #DIV/0!, because neither has a numeric
				// form in the file.
				if (double.IsNaN(dValue))
				{
					sValue = "#N/A";
					sType = "e";
				}
				else if (double.IsInfinity(dValue))
				{
					sValue = "#DIV/0!";
					sType = "e";
				}
				else
				{
					sValue = dValue.ToString(CultureInfo.InvariantCulture);
				}
			}
			else if (value is bool)
			{
				sValue = (bool)value ? "1" : "0";
				sType = "b";
			}
			else if (value is DateTime)
			{
				double dt = XLCell.ToExcelDate((DateTime)value);
				sValue = dt.ToString(CultureInfo.InvariantCulture);
			}
			else if (value is Exception)
			{
				sValue = ((Exception)value).Message;
				// An error message containing "N/A" is reduced to an empty value while keeping
				// type "e".
				if (sValue.IndexOf("N/A") != -1)
				{
					sValue = string.Empty;
				}
				sType = "e";
			}
			else if (formula != null)
			{
				if (formula.Value is string)
				{
					sValue = string.Empty;
					sType = "str";
				}
				else if (formula.Value is bool)
				{
					sValue = string.Empty;
					sType = "b";
				}
				else if (formula.Value is Exception)
				{
					sValue = ((Exception)formula.Value).Message;
					if (sValue.IndexOf("N/A") != -1)
					{
						sValue = string.Empty;
					}
					sType = "e";
				}
				else if (formula.Value is double && double.IsNaN((double)formula.Value))
				{
					sValue = string.Empty;
					sType = "str";
				}
				else
				{
					sValue = "0";
				}
			}

			if (formula != null || sValue != string.Empty || sType != string.Empty)
			{
				if (sType != string.Empty)
				{
					writer.WriteAttributeString("t", sType);
				}

				if (formula != null)
				{
					// For data tables, only the main cell writes the formula element. The other
					// cells in the table emit only their values.
					if (!formula.IsTable || formula.IsMainTable)
					{
						writer.WriteStartElement("f");
						if (formula.IsShared)
						{
							writer.WriteAttributeString("t", formula.IsArray ? "array" : "shared");
							if (formula.IsParentShared)
							{
								writer.WriteAttributeString("ref", formula.SharedArea.ToString());
							}
							// Non-automatic calculation, or a formula flagged to recalculate
							// always, sets ca="1" so the cell is recalculated on load.
							if (_book.CalculationMode != CalculationMode.Auto || (formula.Options & FormulaFlags.RecalcAlways) != 0)
							{
								writer.WriteAttributeString("ca", "1");
							}

							int si = formula.SharedIndex;
							if (si >= 0)
							{
								writer.WriteAttributeString("si", si.ToString());
							}

							// Only the parent of a shared formula carries the ref and formula
							// text. Other cells point to it through si.
							if (formula.IsParentShared)
							{
								writer.WriteValue(formula.SharedText);
							}
						}
						else if (formula.IsMainTable)
						{
							writer.WriteAttributeString("t", "dataTable");
							writer.WriteAttributeString("ref", formula.SharedArea.ToString());
							if (_book.CalculationMode != CalculationMode.Auto || (formula.Options & FormulaFlags.RecalcAlways) != 0)
							{
								writer.WriteAttributeString("ca", "1");
							}
							writer.WriteAttributeString("dt2D", (formula.Options & FormulaFlags.DT2D) != 0 ? "1" : "0");
							writer.WriteAttributeString("dtr", (formula.Options & FormulaFlags.DTR) != 0 ? "1" : "0");
							writer.WriteAttributeString("r1", string.Format("{0}{1}", CellReference.ColumnToString(formula.InputColumn), formula.InputRow + 1));
							if (formula.SharedRow > 0 || formula.SharedColumn > 0)
							{
								writer.WriteAttributeString("r2", string.Format("{0}{1}", CellReference.ColumnToString(formula.SharedColumn), formula.SharedRow + 1));
							}
						}
						else
						{
							if (_book.CalculationMode != CalculationMode.Auto || (formula.Options & FormulaFlags.RecalcAlways) != 0)
							{
								writer.WriteAttributeString("ca", "1");
							}
							writer.WriteValue(formula.Text);
						}

						writer.WriteEndElement();
					}
				}
				WriteText(writer, sValue, "v", true);
			}
		}

		#endregion

		#endregion

		#endregion Save parts of file
	}
}
