/*
 * Holds a set of tables and the relations between them, and reads and writes them as XML made of
 * an inline XSD schema followed by one element per row. Reading starts in ReadXml, which empties
 * the set. If an xs:schema block comes first, ReadSchema builds tables, columns, unique keys and
 * keyrefs from it, and rows are loaded by matching element names to tables. Otherwise
 * ReadOrCreateTable and ReadDataRow infer tables and columns from the element names. Writing goes
 * through WriteXml, which wraps WriteSchema and WriteData in a root element named after the set.
 * Names are escaped as _xHHHH_ by EncodeName and restored by DecodeName, values pass through
 * ChangeType and EncodeValue with invariant culture, and CaseSensitive and Locale changes are
 * checked against every relation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Browser;
using System.Xml;

namespace FennoRa.Data
{
    /// <summary>
    /// Represents an in-memory cache of data consisting of tables and relationships. 
    /// </summary>
    public class DataSet : NamedObject
    {
        /// <summary>
        /// Namespace URIs bound to the xs, msdata and msprop prefixes in the written schema. The
        /// reading code matches the prefix text, such as "msdata" or "xs:element", not these URIs.
        /// </summary>
        const string XS = "http://www.w3.org/2001/XMLSchema";
        const string MSDATA = "urn:schemas-microsoft-com:xml-msdata";
        const string MSPROP = "urn:schemas-microsoft-com:xml-msprop";
        /// <summary>
        /// Written as msdata:DataType for columns whose DataType is object. ReadColumn hands any
        /// msdata:DataType value to Type.GetType.
        /// </summary>
        const string OBJECT_TYPE = "System.Object, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

        /// <summary>
        /// Maps XSD type names, with their xs: prefix, to CLR types. It is filled once by the
        /// static constructor, and EncodeDataType and DecodeDataType use it in both directions.
        /// </summary>
        static Dictionary<string, Type> _xmlTypes;

        DataTableCollection _tables;
        DataRelationCollection _relations;
        /// <summary>
        /// Set by ReadXml once a schema block has been read. While it is true, ReadDataRow only
        /// fills columns that already exist and never adds new ones.
        /// </summary>
        bool _isSchemaPresent;
        /// <summary>
        /// Starts true. WriteSchema writes only the false value, and ReadSchema applies only a
        /// false value.
        /// </summary>
        bool _enforceConstraints = true;
        /// <summary>
        /// Table name taken from msdata:MainDataTable, kept decoded and written back encoded. When
        /// it is empty the attribute is left out.
        /// </summary>
        string _mainDataTable = string.Empty;
        bool _caseSensitive;
        CultureInfo _culture;
        /// <summary>
        /// Becomes true once Locale is assigned a non-null value. It decides whether WriteSchema
        /// writes msdata:Locale or msdata:UseCurrentLocale.
        /// </summary>
        bool _cultureUserSet;
        /// <summary>
        /// Only read from msdata:UseCurrentLocale and written back to it. Nothing else in this
        /// class consults it.
        /// </summary>
        bool _useCurrentLocale = true;

        /// <summary>
        /// Matches one escape sequence of the form _xHHHH_, with four hex digits in either letter
        /// case. DecodeName turns each match back into a single character.
        /// </summary>
        static Regex _rxName = new Regex(@"_x[0-9a-f][0-9a-f][0-9a-f][0-9a-f]_", RegexOptions.IgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSet"/> class.
        /// </summary>
        /// <param name="name">Name of the <see cref="DataSet"/>.</param> 
        public DataSet(string name)
        {
            // Locale starts as the thread's current culture, and _cultureUserSet stays false until
            // Locale is assigned.
            _culture = CultureInfo.CurrentCulture;
            Name = name;
            // The table collection receives this set as its owner. Relations are created
            // separately and are watched through CollectionChanged.
            _tables = new DataTableCollection(this);
            _relations = new DataRelationCollection();
            _relations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_relations_CollectionChanged);
        }

        /// <summary>
        /// Runs on every change to Relations, including Clear. It sets ChildRelations and
        /// ParentRelations to null on each table currently in the set.
        /// </summary>
        void _relations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ResetTableRelations();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSet"/> class.
        /// </summary>
        public DataSet()
            : this(null)
        {
        }

        /// <summary>
        /// Static constructor that fills the type map. Both xs:byte and xs:unsignedByte map to
        /// byte, so EncodeDataType returns whichever of the two keys the dictionary yields first
        /// for typeof(byte).
        /// </summary>
        static DataSet()
        {
            _xmlTypes = new Dictionary<string, Type>();
            _xmlTypes["xs:byte"] = typeof(byte);
            _xmlTypes["xs:sbyte"] = typeof(sbyte);
            _xmlTypes["xs:unsignedByte"] = typeof(byte);
            _xmlTypes["xs:char"] = typeof(char);
            _xmlTypes["xs:int"] = typeof(int);
            _xmlTypes["xs:short"] = typeof(short);
            _xmlTypes["xs:long"] = typeof(long);
            _xmlTypes["xs:uint"] = typeof(uint);
            _xmlTypes["xs:ushort"] = typeof(ushort);
            _xmlTypes["xs:ulong"] = typeof(ulong);
            _xmlTypes["xs:float"] = typeof(float);
            _xmlTypes["xs:double"] = typeof(double);
            _xmlTypes["xs:decimal"] = typeof(decimal);
            _xmlTypes["xs:string"] = typeof(string);
            _xmlTypes["xs:boolean"] = typeof(bool);
            _xmlTypes["xs:dateTime"] = typeof(DateTime);
            _xmlTypes["xs:base64Binary"] = typeof(byte[]);
            _xmlTypes["xs:anyType"] = typeof(object);
        }

        /// <summary>
        /// Gets the name of this DataSet.
        /// </summary>
        public string DataSetName
        {
            // DataSetName is just another view of Name. Setting either one changes the root
            // element and schema id that GetEncodedName produces.
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Gets the collection of tables in this DataSet.
        /// </summary>
        public DataTableCollection Tables
        {
            get { return _tables; }
        }

        /// <summary>
        /// Gets the collection of DataRelation objects.
        /// </summary>
        public DataRelationCollection Relations
        {
            get { return _relations; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether constraint rules are followed when
        /// attempting any update operation.
        /// </summary>
        public bool EnforceConstraints
        {
            get { return _enforceConstraints; }
            set
            {
                // Only a real change acts. Switching from false to true first calls
                // EnableConstraints on every table, and the flag is stored only after that call
                // returns, so an exception from a table leaves the flag false.
                if (_enforceConstraints != value)
                {
                    if (value)
                    {
                        EnableConstraints();
                    }
                    _enforceConstraints = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether string comparisons within
        /// the data tables are case-sensitive.
        /// </summary>
        public bool CaseSensitive
        {
            get { return _caseSensitive; }
            set
            {
                if (_caseSensitive != value)
                {
                    // The new value is stored before ValidateCaseConstraint runs. If the check
                    // fails, the old value is restored before the ArgumentException is thrown, and
                    // no table has been touched yet.
                    bool oldValue = _caseSensitive;
                    _caseSensitive = value;
                    if (!ValidateCaseConstraint())
                    {
                        _caseSensitive = oldValue;
                        throw CannotChangeCaseLocale();
                    }
                    // Each table receives the new value only after validation has passed.
                    foreach (DataTable table in Tables)
                    {
                        table.SetCaseSensitiveValue(value, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at the first relation whose parent and child tables differ in
        /// CaseSensitive. With no relations it returns true.
        /// </summary>
        internal bool ValidateCaseConstraint()
        {
            DataRelation relation = null;
            for (int i = 0; i < Relations.Count; i++)
            {
                relation = Relations[i];
                if (relation.ChildTable.CaseSensitive != relation.ParentTable.CaseSensitive)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets or sets the Locale information used to
        /// compare strings within the table.
        /// </summary>
        public CultureInfo Locale
        {
            get { return _culture; }
            set
            {
                // A null assignment is ignored entirely. Assigning a culture equal to the current
                // one skips SetLocaleValue but still marks the locale as user set, so WriteSchema
                // will then write msdata:Locale instead of UseCurrentLocale.
                if (value != null)
                {
                    if (!_culture.Equals(value))
                    {
                        SetLocaleValue(value, true);
                    }
                    _cultureUserSet = true;
                }
            }
        }

        /// <summary>
        /// Applies a culture to the set and, in two passes, to every table that does not serialize
        /// its own locale, and undoes everything if the relation check fails or a table throws.
        /// Example: with two tables where the second throws in the second pass, exceptionCount is 2
        /// when the finally block runs, so the undo loop reverts Tables[0] and Tables[1].
        /// </summary>
        internal void SetLocaleValue(CultureInfo value, bool userSet)
        {
            // Ends as true only if both passes completed. The finally block reads it to decide
            // whether to undo.
            bool changed = false;
            bool errorThrown = false;
            // Counts the tables entered in the second pass, including one that threw. The undo
            // loop uses it to know how far to go.
            int exceptionCount = 0;
            CultureInfo previousCulture = _culture;
            bool previousCultureUserSet = _cultureUserSet;

            try
            {
                _culture = value;
                _cultureUserSet = userSet;
                foreach (DataTable table in Tables)
                {
                    // First pass: a table that serializes its own locale keeps it, and every other
                    // table gets the new culture.
                    if (!table.ShouldSerializeLocale())
                    {
                        table.SetLocaleValue(value, false, false);
                    }
                }
                // The relation check runs after the first pass, so it compares the tables' updated
                // locales.
                changed = ValidateLocaleConstraint();
                if (changed)
                {
                    changed = false;
                    foreach (DataTable table in Tables)
                    {
                        exceptionCount++;
                        if (!table.ShouldSerializeLocale())
                        {
                            table.SetLocaleValue(value, false, true);
                        }
                    }
                    changed = true;
                }
            }
            catch
            {
                // Marks that an exception is already propagating, so the finally block does not
                // replace it with the CannotChangeCaseLocale error.
                errorThrown = true;
                throw;
            }
            finally
            {
                // Runs when validation failed or any step threw. It restores the set's culture and
                // user-set flag, then resets the tables through the same two passes.
                if (!changed)
                {
                    _culture = previousCulture;
                    _cultureUserSet = previousCultureUserSet;
                    foreach (DataTable table in Tables)
                    {
                        if (!table.ShouldSerializeLocale())
                        {
                            table.SetLocaleValue(previousCulture, false, false);
                        }
                    }
                    try
                    {
                        for (int i = 0; i < exceptionCount; i++) //with this we ensures that undo does not fail.
                        {
                            if (!Tables[i].ShouldSerializeLocale())
                            {
                                Tables[i].SetLocaleValue(previousCulture, false, true);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception raised during the undo is swallowed unless
                        // IsCatchableExceptionType rejects its type, so the earlier outcome still
                        // decides what the caller sees.
                        if (!IsCatchableExceptionType(e))
                            throw;
                    }
                    // Only the validation-failure path throws here; an exception already in flight
                    // is left to propagate.
                    if (!errorThrown)
                    {
                        throw CannotChangeCaseLocale();
                    }
                }
            }
        }

        /// <summary>
        /// Treats an exception as catchable unless it is one of five listed types or any
        /// SecurityException subtype. The first five comparisons are exact, so a subclass of one of
        /// those types still counts as catchable.
        /// </summary>
        static internal bool IsCatchableExceptionType(Exception e)
        {
            // a 'catchable' exception is defined by what it is not.
            Type type = e.GetType();

            return ((type != typeof(StackOverflowException)) &&
                     (type != typeof(OutOfMemoryException)) &&
                     (type != typeof(System.Threading.ThreadAbortException)) &&
                     (type != typeof(NullReferenceException)) &&
                     (type != typeof(AccessViolationException)) &&
                     !typeof(System.Security.SecurityException).IsAssignableFrom(type));
        }

        static internal Exception CannotChangeCaseLocale()
        {
            // Shared error for both CaseSensitive and Locale changes that would leave related
            // tables mismatched.
            return new ArgumentException("Cannot change CaseSensitive or Locale property. This change would lead to at least one DataRelation or Constraint to have different Locale or CaseSensitive settings between its related tables.");
        }

        /// <summary>
        /// Compares Locale.Name of the parent and child tables for every relation and returns false
        /// at the first mismatch. Two culture objects with the same name count as equal.
        /// </summary>
        internal bool ValidateLocaleConstraint()
        {
            DataRelation relation = null;
            for (int i = 0; i < Relations.Count; i++)
            {
                relation = Relations[i];
                if (relation.ChildTable.Locale.Name != relation.ParentTable.Locale.Name)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads XML schema and data from the specified stream.
        /// </summary>
        /// <param name="stream">Stream to read xml from.</param>
        public void ReadXml(Stream stream)
        {
            // CheckCharacters is off, so characters outside the XML character range do not stop
            // the reader.
            var settings = new XmlReaderSettings();
            settings.CheckCharacters = false;
            // The XmlReader is disposed after loading. Whether the stream closes too depends on
            // XmlReaderSettings.CloseInput, which is left at its default of false here.
            using (var xr = XmlReader.Create(stream, settings))
            {
                ReadXml(xr);
            }
        }

        /// <summary>
        /// Reads XML schema and data into the <see cref="DataSet"/> using the specified <see cref="XmlReader"/>. 
        /// </summary>
        /// <param name="xr">
        /// The <see cref="XmlReader"/> with which to read.
        /// </param>
        public void ReadXml(XmlReader xr)
        {
            // Loading always starts from an empty set: all tables and relations are removed. The
            // schema flag is cleared so that input without a schema infers its columns.
            Reset();
            _isSchemaPresent = false;

            // After MoveToContent the reader sits on the root element, and the loop's first Read
            // moves to its first child, so the root itself never becomes a table.
            xr.MoveToContent();
            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element)
                {
                    // A diffgram element is rejected outright.
                    if (xr.LocalName == "diffgram")
                    {
                        throw new ArgumentException("Diffgrams are not supported.");
                    }
                    else if (xr.LocalName.ToLower() == "schema")
                    {
                        // Only an element whose qualified name is exactly xs:schema is read. Any
                        // other element whose local name is schema, in any letter case, throws.
                        if (xr.Name == "xs:schema")
                        {
                            // ReadSchema works on a subtree of the schema element. The outer
                            // reader then continues, and every later element whose decoded name
                            // matches a table becomes one row of that table.
                            ReadSchema(xr.ReadSubtree());
                            _isSchemaPresent = true;

                            // Every table enters load mode before the first row and leaves it
                            // after the last one, so the whole data section is bracketed.
                            foreach (DataTable table in Tables)
                            {
                                table.BeginLoadData();
                            }

                            while (xr.Read())
                            {
                                if (xr.NodeType == XmlNodeType.Element)
                                {
                                    // An element whose decoded name is not a table is not treated
                                    // as a row, but the loop still walks into its children, so a
                                    // nested element with a table's name does become a row.
                                    string name = DecodeName(xr.Name);
                                    if (Tables[name] is DataTable table)
                                    {
                                        DataRow row = ReadDataRow(table, xr.ReadSubtree());

                                        table.Rows.Add(row);
                                        // Rows loaded from XML are set to Unchanged right after
                                        // being added, so they do not count as additions.
                                        row.SetRowState(DataRowState.Unchanged);
                                    }
                                }
                            }

                            foreach (DataTable table in Tables)
                            {
                                table.EndLoadData();
                            }
                            // The inner loop has already read to the end of the document, so the
                            // outer loop stops here.
                            break;
                        }

                        throw new ArgumentException("This schema type is not supported.");
                    }
                    else
                    {
                        // Without a schema, the root's first child element and each later element
                        // read by the loop below go to ReadOrCreateTable, which creates a table
                        // for any name it has not seen.
                        ReadOrCreateTable(xr);

                        while (xr.Read())
                        {
                            if (xr.NodeType == XmlNodeType.Element)
                            {
                                ReadOrCreateTable(xr);
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads XML schema and data into the <see cref="DataSet"/> from the specified string containing XML.
        /// </summary>
        /// <param name="xml">String containing XML to read as DataSet.</param>
        public void ReadXmlFromString(string xml)
        {
            // Same reader settings as the stream overload, applied to an in-memory string. Both
            // the XmlReader and the StringReader are disposed when loading ends.
            using (var sr = new StringReader(xml))
            {
                var settings = new XmlReaderSettings();
                settings.CheckCharacters = false;
                using (var xr = XmlReader.Create(sr, settings))
                {
                    ReadXml(xr);
                }
            }
        }

        /// <summary>
        /// Writes the current <see cref="DataSet"/> schema and data to the specified <see cref="Stream"/>.
        /// </summary>
        /// <param name="stream">
        /// Stream where XML will be written. UTF-8 encoding is used.
        /// </param>
        public void WriteXml(Stream stream)
        {
            // Indented output. XmlWriter.Create over a stream writes UTF-8 unless the settings say
            // otherwise.
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            using (var xw = XmlWriter.Create(stream, settings))
            {
                WriteXml(xw);
            }
        }

        /// <summary>
        /// Writes the current data for the DataSet using the specified XmlWriter.
        /// </summary>
        /// <param name="xw">
        /// An <see cref="XmlWriter"/> that writes XML to a stream, file, string, <see cref="TextReader"/>, or another <see cref="XmlReader"/>.
        /// </param>
        public void WriteXml(XmlWriter xw)
        {
            // <xs:schema ...> ... </xs:schema> and <DataSetName> ... </DataSetName>
            xw.WriteStartElement(GetEncodedName());

            // The schema is written inside the root element, before any rows. ReadXml only takes
            // the schema path when xs:schema is the root's first child element.
            WriteSchema(xw);

            WriteData(xw);

            xw.WriteEndElement();
        }

        /// <summary>
        /// Gets the XML representation of the data stored in the <see cref="DataSet"/>.
        /// </summary>
        public string GetXml()
        {
            string xml;
            using (var w = new StringWriter(CultureInfo.InvariantCulture))
            {
                if (w != null)
                {
                    // With no settings, XmlWriter.Create writes without indentation. The writer is
                    // disposed, which flushes its output, before the text is taken from the
                    // StringWriter.
                    using (var xw = XmlWriter.Create(w))
                    {
                        // <xs:schema ...> ... </xs:schema> and <DataSetName> ... </DataSetName>
                        WriteXml(xw);
                    }
                }

                xml = w.ToString();
            }

            return xml;
        }

        /// <summary>
        /// Clears the data in the <see cref="DataSet"/> by calling Clear for each table.
        /// </summary>
        public void Clear()
        {
            // Only rows are removed; tables, columns and relations stay, unlike Reset.
            foreach (DataTable table in Tables)
            {
                table.Rows.Clear();
            }
        }

        /// <summary>
        /// Resets the table.
        /// </summary>
        /// <remarks>
        /// Clears the Tables collection by removing all tables.
        /// </remarks>
        public virtual void Reset()
        {
            // Tables are cleared first, so the ResetTableRelations call triggered by clearing
            // Relations finds no tables to visit.
            Tables.Clear();
            Relations.Clear();
        }

        /// <summary>
        /// Commits all the changes made to this <see cref="DataSet"/> since the last time <see cref="AcceptChanges"/> was called.
        /// </summary>
        public void AcceptChanges()
        {
            foreach (DataTable table in Tables)
            {
                // Each table commits its own rows. The set keeps no change state of its own.
                table.AcceptChanges();
            }
        }

        /// <summary>
        /// Gets whether this <see cref="DataSet"/> has changes, including new, deleted, or modified rows.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                // Stops at the first table that reports changes. An empty set reports none.
                foreach (DataTable table in Tables)
                {
                    if (table.HasChanges)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether there are errors in any of the rows in any of the tables
        /// of this <see cref="DataSet"/>.
        /// </summary>
        [Browsable(false)]
        public bool HasErrors
        {
            get
            {
                // Stops at the first table with errors. With no tables the result is false.
                for (int i = 0; i < Tables.Count; i++)
                {
                    if (Tables[i].HasErrors)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a copy of the <see cref="DataSet"/> containing all changes made to it since it was last loaded,
        /// or the <see cref="AcceptChanges"/> method was called.
        /// </summary>
        /// <param name="state">Value of type <see cref="DataRowState"/>.</param>
        public DataSet GetChanges(DataRowState state)
        {
            // Returns null early only when nothing has changed and the requested states do not
            // include Unchanged. A request for Unchanged rows still goes on to scan the tables.
            if (HasChanges == false && ((state & DataRowState.Unchanged) == 0))
                return null;

            // The copy takes the set's name and only those tables whose GetChanges returned rows.
            // Relations and set-level settings such as Locale are not copied.
            var ds = new DataSet(Name);
            DataTable tableChanges;

            foreach (DataTable table in Tables)
            {
                tableChanges = table.GetChanges(state);
                if (tableChanges != null && tableChanges.Rows.Count > 0)
                    ds.Tables.Add(tableChanges);
            }

            // Returns null rather than an empty set when no table had matching rows.
            if (ds.Tables.Count <= 0)
                return null;

            return ds;
        }

        /// <summary>
        /// Gets a copy of the <see cref="DataSet"/> containing all changes made to it since it was last loaded,
        /// or the <see cref="AcceptChanges"/> method was called.
        /// </summary>
        public DataSet GetChanges()
        {
            // Unchanged is left out of the mask, so rows with no edits are not included.
            return GetChanges(DataRowState.Deleted | DataRowState.Modified | DataRowState.Added);
        }

        internal void ResetTableRelations()
        {
            foreach (DataTable table in Tables)
            {
                // Sets each table's relation lists to null. Only the CollectionChanged handler
                // calls this.
                table.ChildRelations = null;
                table.ParentRelations = null;
            }
        }

        internal void EnableConstraints()
        {
            foreach (DataTable table in Tables)
            {
                // Each table checks its own constraints. An exception from one table stops the
                // loop, and later tables are not visited.
                table.EnableConstraints();
            }
        }

        #region Private Methods

        /// <summary>
        /// Reads table data in NewDataSet format.
        /// </summary>
        /// <param name="xr">The reader to read node from.</param>
        void ReadOrCreateTable(XmlReader xr)
        {
            // The table name is the decoded element name. A table seen for the first time is
            // created with no columns, and ReadDataRow adds columns as it meets them.
            string name = DecodeName(xr.Name);

            if (!Tables.Contains(name))
            {
                Tables.Add(name);
            }

            DataTable table = Tables[name];
            if (table != null)
            {
                // load or create one table from element tree               
                XmlReader subtree = xr.ReadSubtree();
                // A subtree reader starts before its root, so one Read moves onto the element.
                // ReadOuterXml then copies the whole element as text for the in-memory readers
                // below.
                subtree.Read();
                string node = subtree.ReadOuterXml();
                StringReader stringReader = new StringReader(node);
                XmlReader subXmlReader = XmlReader.Create(stringReader);

                // Shape probe based on the first two element descendants in document order. If
                // they share a name, as in <T><r>1</r><r>2</r></T>, each child element is read as
                // its own row. Otherwise, as in <T><a>1</a><b>2</b></T>, the whole element becomes
                // one row.
                bool isSingleSubTreeRow = true;
                string firstRowName = string.Empty;

                subXmlReader.MoveToContent();
                while (subXmlReader.Read())
                {
                    if (subXmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (!string.IsNullOrEmpty(firstRowName))
                        {
                            if (subXmlReader.Name != firstRowName)
                            {
                                isSingleSubTreeRow = false;
                            }
                            break;
                        }
                        else
                        {
                            // Remembers the first descendant's name. The next element met decides
                            // the flag and ends the probe.
                            firstRowName = subXmlReader.Name;
                        }
                    }
                }

                // The probe reader is closed, and the same text is parsed again from the start for
                // the actual read.
                subXmlReader.Close();
                stringReader.Close();
                // may be more efficient solution should be found (reading rows using subtree reader runs very slow, ,
                // so we determine first do reading rows from tree up to one level down (XML element definition describing column
                // does not go deeper than one level so it is save operation
                // instead of subtree reader we use  stringReader (in memory) for reading so it is faster

                stringReader = new StringReader(node);
                subXmlReader = XmlReader.Create(stringReader);
                // Moves onto the root element, so the loop below starts at its children.
                subXmlReader.Read();

                if (isSingleSubTreeRow)
                {
                    while (subXmlReader.Read())
                    {
                        if (subXmlReader.NodeType == XmlNodeType.Element)
                        {
                            // Each child element is read from its own subtree, with ReadDataRow
                            // starting on that child.
                            DataRow row = ReadDataRow(table, subXmlReader.ReadSubtree());

                            table.Rows.Add(row);
                            row.SetRowState(DataRowState.Unchanged);
                        }
                    }
                }
                else
                {
                    // The whole element, root included, is read as a single row; ReadDataRow's
                    // first Read lands on the root.
                    DataRow row = ReadDataRow(table, subXmlReader.ReadSubtree());
                    table.Rows.Add(row);
                    row.SetRowState(DataRowState.Unchanged);
                }
                subXmlReader.Close();
                stringReader.Close();
            }
        }

        /// <summary>
        /// The root element name and the schema id both use the encoded set name, or NewDataSet
        /// when the name is null or empty.
        /// </summary>
        string GetEncodedName()
        {
            return string.IsNullOrEmpty(DataSetName)
                ? "NewDataSet"
                : EncodeName(DataSetName);
        }

        /// <summary>
        /// Reads XSD schema.
        /// Assumes just schema is XML stream. 
        /// </summary>
        /// <param name="xr">Reader to read schema from.</param>
        /// <returns>Returns <c>true</c> if schema was successfully read, <c>false</c> in case when schema is empty or contains no tables.</returns>
        bool ReadSchema(XmlReader xr)
        {
            // The first xs:element under the schema describes the set itself. Without one, nothing
            // is read and the method returns false.
            if (!xr.ReadToDescendant("xs:element"))
            {
                return false;
            }

            // The set takes its name from that element, replacing any name given at construction.
            Name = DecodeName(xr.GetAttribute("name"));

            // read DataSet properties
            for (bool more = xr.MoveToFirstAttribute(); more; more = xr.MoveToNextAttribute())
            {
                if (xr.Prefix == "msdata")
                {
                    switch (xr.Name)
                    {
                        case "msdata:MainDataTable":
                            // Stored decoded, the same way table names are decoded, so WriteSchema
                            // can encode it again.
                            _mainDataTable = DecodeName(xr.Value);
                            break;
                        case "msdata:CaseSensitive":
                            // The value is compared to "true" without regard to case; anything
                            // else is false. It is assigned to the field directly, so tables are
                            // not updated and relations are not checked here.
                            _caseSensitive = xr.Value.Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                            break;
                        case "msdata:Locale":
                            string cultureName = xr.Value;
                            try
                            {
                                // The locale goes through the Locale property, so tables receive
                                // it and relations are checked. Any exception, whether from an
                                // unknown culture name or from the relation check, is swallowed.
                                CultureInfo culture = new CultureInfo(cultureName);
                                Locale = culture;
                            }
                            catch { } // ignore unknown locales
                            break;
                        case "msdata:EnforceConstraints":
                            bool enforceConstraints = xr.Value.Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                            // Only a false value is applied. A true value or a missing attribute
                            // leaves the current setting as it is.
                            if (enforceConstraints == false)
                                EnforceConstraints = enforceConstraints;
                            break;
                        case "msdata:UseCurrentLocale":
                            _useCurrentLocale = xr.Value.Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                            break;
                    }
                }
                else if (xr.Prefix == "msprop")
                {
                    // Each msprop attribute is copied, undecoded, as a string extended property
                    // keyed by its local name.
                    ExtendedProperties[xr.LocalName] = xr.Value;
                }
            }

            // tables
            if (xr.ReadToFollowing("xs:complexType"))
            {
                // Each xs:element that ReadToFollowing finds inside the set's complexType subtree
                // is read by ReadTable and added as a table.
                var subtree = xr.ReadSubtree();
                while (subtree.ReadToFollowing("xs:element"))
                {
                    DataTable temp = ReadTable(subtree.ReadSubtree());
                    Tables.Add(temp);
                }
                // Skips past the complexType, so the constraint scan below starts after the table
                // definitions.
                xr.Skip();
            }

            // Maps each xs:unique name to its column, so a later xs:keyref can find its parent
            // column through the refer attribute. A keyref that comes before its unique is not
            // added.
            var uniqueConstraints = new Dictionary<string, DataColumn>();
            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "xs:unique")
                {
                    // The primary-key flag needs the exact string "true", unlike the
                    // case-insensitive checks above.
                    bool primaryKey = xr.GetAttribute("msdata:PrimaryKey") == "true";
                    ReadUniqueConstraint(xr.GetAttribute("name"), xr.ReadSubtree(), primaryKey, uniqueConstraints);
                    xr.Skip();
                }

                if ((xr.NodeType == XmlNodeType.Element) && (xr.Name == "xs:keyref"))
                {
                    string refer = xr.GetAttribute("refer");
                    // Missing rule attributes fall back to AcceptRejectRule.None and Rule.Cascade,
                    // the same values WriteRelation leaves out.
                    AcceptRejectRule acceptRule = (AcceptRejectRule)GetAttributeValue(xr, "msdata:AcceptRejectRule", typeof(AcceptRejectRule), AcceptRejectRule.None);
                    Rule deleteRule = (Rule)GetAttributeValue(xr, "msdata:DeleteRule", typeof(Rule), Rule.Cascade);
                    Rule updateRule = (Rule)GetAttributeValue(xr, "msdata:UpdateRule", typeof(Rule), Rule.Cascade);

                    if (uniqueConstraints.ContainsKey(refer))
                    {
                        // The child column comes from the keyref's own selector and field, and the
                        // parent column comes from the unique it refers to.
                        ReadRelation(xr.GetAttribute("name"), xr.ReadSubtree(), uniqueConstraints[refer],
                            acceptRule, deleteRule, updateRule);
                    }
                    xr.Skip();
                }
            }
            return true;
        }

        /// <summary>
        /// Reads data for specific row from data file.
        /// </summary>
        /// <param name="table">Instance of <see cref="DataTable"/>.</param>
        /// <param name="reader">Instance of <see cref="XmlReader"/>.</param>
        DataRow ReadDataRow(DataTable table, XmlReader reader)
        {
            // Moves onto the row element. The new row is then filled from its attributes and child
            // elements.
            reader.Read();
            DataRow row = table.NewRow(false);
            for (bool more = reader.MoveToFirstAttribute(); more; more = reader.MoveToNextAttribute())
            {
                string name = DecodeName(reader.Name);
                // Without a schema, each unknown attribute becomes a new column. With a schema,
                // unknown names find no column and are dropped.
                if (!_isSchemaPresent && !table.Columns.Contains(name))
                {
                    table.Columns.Add(name);
                }

                DataColumn column = table.Columns[name];
                if (column != null)
                {
                    // Attribute text is converted to the column's DataType by the three-argument
                    // SetValue.
                    SetValue(row, column, reader.Value);
                }
            }
            // The xml is actually in the format:
            // <row>
            //  <columnName>value</columnName>
            // </row>
            // As such, we want to read the next node down and start getting the column values.
            string parentName = reader.Name;
            // If the subtree ends right after the row element, the row keeps only its attribute
            // values.
            if (!reader.Read())
                return row;

            // Each pass moves the reader forward, through ReadInnerXml on an element or Read on
            // any other node, and the loop ends when Read reaches the end of the row subtree.
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    string name = DecodeName(reader.Name);
                    if (!_isSchemaPresent && !table.Columns.Contains(name))
                    {
                        table.Columns.Add(name);
                    }

                    DataColumn column = table.Columns[name];
                    if (column != null)
                    {
                        // A value's type comes from the element's own type attribute when present,
                        // otherwise from the column. A column with no DataType yet takes string or
                        // that attribute's type, so the first value seen fixes it; for example,
                        // <Qty type="xs:int">5</Qty> makes a new Qty column int.
                        string dataTypeAttributeValue = reader.GetAttribute("type");
                        Type dataType = null;
                        if (string.IsNullOrEmpty(dataTypeAttributeValue))
                        {
                            if (column.DataType == null)
                            {
                                dataType = typeof(String);
                                column.DataType = dataType;
                            }
                            else
                                dataType = column.DataType;
                        }
                        else
                        {
                            // An unrecognised type name makes DecodeDataType throw an
                            // ArgumentException.
                            dataType = DecodeDataType(dataTypeAttributeValue);
                            if (column.DataType == null)
                            {
                                column.DataType = dataType;
                            }
                        }

                        // ReadInnerXml leaves the reader on the next node, so this branch does not
                        // call Read. The markup still has its entities escaped, and HtmlDecode
                        // turns "A &amp; B" into "A & B".
                        String xml = reader.ReadInnerXml();
                        // "&" were converted to valid XML format earlier by Sivlerlight, hence convert them back to real 
                        // value whle reading data
                        xml = System.Windows.Browser.HttpUtility.HtmlDecode(xml);
                        // The decoded inner text is converted with the type chosen above, which
                        // may differ from the column's DataType when the column already had one.
                        SetValue(row, column, xml, dataType);
                    }
                    else
                    {
                        // An element with no matching column is consumed whole, and its content is
                        // discarded.
                        reader.ReadInnerXml();
                    }
                }
                else
                {
                    // if schema is present - reader should just skip the trash inside the table
                    // if schema is not present then we create the table with one dummy column to
                    // at least save the text content.
                    if (!_isSchemaPresent && (reader.NodeType == XmlNodeType.Text))
                    {
                        // Text directly inside the row goes into a string column named after the
                        // row element itself; with <r>5</r>, the row gets column r set to 5.
                        if (!table.Columns.Contains(parentName))
                        {
                            table.Columns.Add(parentName, typeof(String));
                        }
                        DataColumn column = table.Columns[parentName];
                        if (column != null)
                        {
                            String xml = reader.Value;
                            xml = System.Windows.Browser.HttpUtility.HtmlDecode(xml);
                            // Empty text after decoding leaves the cell untouched.
                            if (xml.Length > 0)
                            {
                                SetValue(row, column, xml, typeof(String));
                            }
                        }
                    }

                    if (!reader.Read())
                        break;
                }
            }
            return row;
        }

        /// <summary>
        /// Non-empty text is converted by ChangeType, which can throw on malformed input. Empty
        /// text sets only string columns, to an empty string; any other type leaves the cell
        /// unchanged and returns false.
        /// </summary>
        bool SetValue(DataRow row, DataColumn col, string text, Type dataType)
        {
            if (text.Length > 0)
            {
                object val = ChangeType(text, dataType);
                if (val != null)
                {
                    row[col] = val;
                    return true;
                }
            }
            else if (dataType == typeof(string))
            {
                // return empty string, unless schema requires it as null explicitly.
                row[col] = text;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the column's own DataType. A column with no type yet gets the raw text, because
        /// ChangeType returns text for a null type.
        /// </summary>
        bool SetValue(DataRow row, DataColumn col, string text)
        {
            return SetValue(row, col, text, col.DataType);
        }

        /// <summary>
        /// Copies only msprop-prefixed attributes of the current element. When the element has
        /// attributes, the reader is left on one of them.
        /// </summary>
        void ReadExtendedProperties(NamedObject obj, XmlReader xr)
        {
            for (bool more = xr.MoveToFirstAttribute(); more; more = xr.MoveToNextAttribute())
            {
                if (xr.Prefix == "msprop")
                {
                    obj.ExtendedProperties[xr.LocalName] = xr.Value;
                }
            }
        }

        /// <summary>
        /// Reads one table definition from its xs:element subtree: the name, msdata Locale and
        /// CaseSensitive, msprop properties, then columns ordered by msdata:Ordinal. Without an
        /// xs:element it returns null.
        /// </summary>
        DataTable ReadTable(XmlReader xr)
        {
            DataTable table = null;
            if (xr.ReadToDescendant("xs:element"))
            {
                string name = DecodeName(xr.GetAttribute("name"));

                table = new DataTable(name);

                for (bool more = xr.MoveToFirstAttribute(); more; more = xr.MoveToNextAttribute())
                {
                    if (xr.Prefix == "msdata")
                    {
                        switch (xr.Name)
                        {
                            case "msdata:Locale":
                                {
                                    string cultureName = xr.Value;
                                    try
                                    {
                                        CultureInfo culture = new CultureInfo(cultureName);
                                        // The culture goes through the table's Locale property. An
                                        // unknown culture name is swallowed, and the table keeps
                                        // the locale it already had.
                                        table.Locale = culture;
                                    }
                                    catch { } // ignore unknown locales
                                    break;
                                }

                            case "msdata:CaseSensitive":
                                // Case-insensitive match on "true"; any other value makes the
                                // table case-insensitive.
                                table.CaseSensitive = xr.Value.Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (xr.Prefix == "msprop")
                    {
                        table.ExtendedProperties[xr.LocalName] = xr.Value;
                    }
                }

                // columns
                var columns = new List<DataColumn>();
                // xs:element entries inside xs:sequence become element columns, and any
                // xs:attribute met afterwards, up to the end of the table subtree, becomes an
                // attribute column.
                if (xr.ReadToFollowing("xs:complexType"))
                {
                    while (xr.Read()) //Sequence
                    {
                        if (xr.NodeType == XmlNodeType.Element && xr.Name == "xs:sequence")
                        {
                            while (xr.Read() && xr.NodeType != XmlNodeType.EndElement)
                            {
                                if (xr.NodeType == XmlNodeType.Element && xr.Name == "xs:element")
                                {
                                    DataColumn col = ReadColumn(xr);
                                    columns.Add(col);
                                }
                            }
                        }
                        if (xr.NodeType == XmlNodeType.Element && xr.Name == "xs:attribute")
                        {
                            DataColumn col = ReadColumn(xr);
                            columns.Add(col);
                        }
                    }
                }
                // bubble sort by ordinal
                bool anyChange = true;
                // Columns are swapped only when strictly out of order, so equal ordinals keep
                // their schema order. For example, ordinals 2, 0, 1 become 0, 1, 2 after one pass
                // with swaps and one clean pass.
                while (anyChange)
                {
                    anyChange = false;
                    for (int i = 0; i < columns.Count - 1; i++)
                    {
                        if (columns[i].Ordinal > columns[i + 1].Ordinal)
                        {
                            DataColumn temp = columns[i];
                            columns[i] = columns[i + 1];
                            columns[i + 1] = temp;
                            anyChange = true;
                        }
                    }
                }
                // Columns are added to the table only after sorting, so the order in which they
                // are added follows the ordinals.
                foreach (DataColumn col in columns)
                {
                    table.Columns.Add(col);
                }
            }
            return table;
        }

        DataColumn ReadColumn(XmlReader xr)
        {
            DataColumn col = new DataColumn();
            // The element's name decides the mapping: xs:element gives an element column, and
            // anything else gives an attribute column.
            col.ColumnMapping = xr.Name == "xs:element" ? MappingType.Element : MappingType.Attribute;

            ReadExtendedProperties(col, xr);

            col.Name = DecodeName(xr.GetAttribute("name"));

            // An msdata:DataType value is resolved with Type.GetType, which returns null for a
            // name it cannot load. Otherwise the xs type attribute goes through the type table,
            // and string is used when it is missing.
            string dataType = xr.GetAttribute("msdata:DataType");
            if (dataType != null)
            {
                Type frameworkType = Type.GetType(dataType);
                col.DataType = frameworkType;
            }
            else
            {
                col.DataType = (Type)GetAttributeValue(xr, "type", typeof(Type), typeof(string));
            }

            col.ReadOnly = (bool)GetAttributeValue(xr, "msdata:ReadOnly", typeof(bool), false);
            col.AutoIncrement = (bool)GetAttributeValue(xr, "msdata:AutoIncrement", typeof(bool), false);
            col.AutoIncrementSeed = (int)GetAttributeValue(xr, "msdata:AutoIncrementSeed", typeof(int), 0);
            col.AutoIncrementStep = (int)GetAttributeValue(xr, "msdata:AutoIncrementStep", typeof(int), 1);
            col.Expression = (string)GetAttributeValue(xr, "msdata:Expression", typeof(string), null);
            col.Caption = (string)GetAttributeValue(xr, "msdata:Caption", typeof(string), null);
            // A column without msdata:Ordinal gets -1 passed to SetOrdinal.
            col.SetOrdinal((int)GetAttributeValue(xr, "msdata:Ordinal", typeof(int), -1));
            // The default value is converted with the type resolved just above, which is why this
            // line must come after DataType is set.
            col.DefaultValue = GetAttributeValue(xr, "default", col.DataType, null);

            // allow null            
            if (col.ColumnMapping == MappingType.Attribute)
            {
                // An attribute column allows nulls unless use is "required". An element column
                // allows them only when minOccurs is 0, since a missing minOccurs counts as 1.
                col.AllowDBNull = (string)GetAttributeValue(xr, "use", typeof(string), "optional") != "required";
            }
            else
            {
                col.AllowDBNull = (int)GetAttributeValue(xr, "minOccurs", typeof(int), 1) == 0;
            }

            // Returns from the attributes to the element itself before its children are searched.
            xr.MoveToElement();

            // max length
            if (xr.ReadToDescendant("xs:maxLength"))
            {
                col.MaxLength = (int)GetAttributeValue(xr, "value", typeof(int), -1);

                // With the self-closing maxLength that WriteColumn writes, the end tags met are
                // restriction, simpleType and then the column's own element. The loop stops on
                // that third tag, with nodeLevel at 2.
                int nodeLevel = 0;
                while (xr.Read())
                {
                    if (xr.NodeType == XmlNodeType.EndElement)
                    {
                        if (nodeLevel == 2)
                        {
                            break;
                        }
                        nodeLevel++;
                    }
                }
            }

            return col;
        }

        /// <summary>
        /// Stores the referenced column under the constraint name. If the selector or field does
        /// not resolve, nothing is stored, and keyrefs that refer to this name are not added.
        /// </summary>
        void ReadUniqueConstraint(string name, XmlReader xr, bool primaryKey, Dictionary<string, DataColumn> unique)
        {
            DataColumn col = ReadColumnReference(xr);

            if (col != null)
            {
                unique[name] = col;
                if (primaryKey)
                {
                    // A primary-key unique makes this single column the table's PrimaryKey.
                    col.Table.PrimaryKey = col;
                }
            }
        }

        void ReadRelation(string name, XmlReader xr, DataColumn parentColumn,
            AcceptRejectRule acceptRule, Rule deleteRule, Rule updateRule)
        {
            DataColumn col = ReadColumnReference(xr);

            var relation = new DataRelation(name, parentColumn, col);

            // The rules are set on the relation's child key constraint before the relation is
            // added to Relations.
            ForeignKeyConstraint keyRef = relation.ChildKeyConstraint;
            keyRef.AcceptRejectRule = acceptRule;
            keyRef.DeleteRule = deleteRule;
            keyRef.UpdateRule = updateRule;
            Relations.Add(relation);

            ReadExtendedProperties(relation, xr);
        }

        DataColumn ReadColumnReference(XmlReader xr)
        {
            DataTable t = null;
            DataColumn col = null;

            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element)
                {
                    string path;
                    switch (xr.Name)
                    {
                        case "xs:selector":
                            path = DecodeName(xr.GetAttribute("xpath"));
                            // The path is decoded before the prefix is stripped, so an escaped
                            // table name like Order_x0020_Line matches the table "Order Line".
                            if (path.StartsWith(".//"))
                            {
                                path = path.Substring(3);
                                if (Tables.Contains(path))
                                {
                                    t = Tables[path];
                                }
                            }
                            break;
                        case "xs:field":
                            path = DecodeName(xr.GetAttribute("xpath"));
                            if (path.StartsWith("@"))
                            {
                                path = path.Substring(1);
                            }
                            if (t != null && t.Columns.Contains(path))
                            {
                                col = t.Columns[path];
                            }
                            break;
                    }
                }
            }

            return col;
        }

        #endregion

        #region Private Write methods

        /// <summary>
        /// Writes the xs:schema block: one xs:element for the set with its msdata settings and a
        /// choice of table elements, then an xs:unique for each primary key, then one for each
        /// relation parent column that is not a primary key, then one xs:keyref per relation.
        /// </summary>
        void WriteSchema(XmlWriter xw)
        {
            // namespaces
            xw.WriteStartElement("xs", "schema", XS);
            xw.WriteAttributeString("id", GetEncodedName());
            // Writes an empty default namespace declaration on the schema element.
            xw.WriteAttributeString("xmlns", "", null, null);
            xw.WriteAttributeString("xmlns", "xs", null, XS);
            xw.WriteAttributeString("xmlns", "msdata", null, MSDATA);
            xw.WriteAttributeString("xmlns", "msprop", null, MSPROP);

            // dataset node
            xw.WriteStartElement("element", XS);
            xw.WriteAttributeString("name", GetEncodedName());
            xw.WriteAttributeString("IsDataSet", MSDATA, "true");
            if (!string.IsNullOrEmpty(_mainDataTable))
            {
                // Re-encoded here because _mainDataTable is kept in decoded form.
                xw.WriteAttributeString("MainDataTable", MSDATA, EncodeName(_mainDataTable));
            }
            // A user-set locale is written by name. Otherwise only the UseCurrentLocale flag is
            // written, and ReadSchema only stores that flag, so the reading set keeps its own
            // culture.
            if (_cultureUserSet)
            {
                xw.WriteAttributeString("Locale", MSDATA, Locale.ToString());
            }
            else
            {
                xw.WriteAttributeString("UseCurrentLocale", MSDATA, _useCurrentLocale.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
            }
            // bool.ToString gives True or False. ReadSchema compares without regard to case, so
            // both values read back.
            xw.WriteAttributeString("CaseSensitive", MSDATA, _caseSensitive.ToString(CultureInfo.InvariantCulture));
            if (_enforceConstraints == false) // avoid serializing "true", but serialize "false"
            {
                xw.WriteAttributeString("EnforceConstraints", MSDATA, "false");
            }
            WriteExtendedProperties(this, xw);

            xw.WriteStartElement("complexType", XS);
            // A repeating choice lets table elements appear in any number and order under the
            // root.
            xw.WriteStartElement("choice", XS);
            xw.WriteAttributeString("minOccurs", "0");
            xw.WriteAttributeString("maxOccurs", "unbounded");

            // tables            
            foreach (DataTable table in Tables)
            {
                WriteTable(xw, table);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();

            // constraints
            foreach (DataTable table in Tables)
            {
                // Only single-column primary keys exist here, so each becomes one xs:unique marked
                // PrimaryKey.
                DataColumn col = table.PrimaryKey;
                if (col != null)
                {
                    WriteUniqueConstraint(xw, col, true);
                }
            }
            // A relation parent column that is already a primary key is skipped, since its
            // xs:unique was written above. Every keyref's refer name therefore has a matching
            // unique.
            foreach (DataRelation relation in Relations)
            {
                DataColumn col = relation.ParentColumn;
                if (col != null && col.Table.PrimaryKey != col)
                {
                    WriteUniqueConstraint(xw, col, false);
                }
            }
            // Keyrefs come after every unique because ReadSchema resolves refer only against
            // uniques it has already read.
            foreach (DataRelation relation in Relations)
            {
                WriteRelation(xw, relation);
            }

            // dataset node
            xw.WriteEndElement();

            // schema
            xw.WriteEndElement();
        }

        void WriteTable(XmlWriter xw, DataTable dt)
        {
            xw.WriteStartElement("element", XS);
            xw.WriteAttributeString("name", GetEncodedTableName(dt));

            // Table-level CaseSensitive and Locale are written only when the table reports that
            // its own value should be serialized.
            if (dt.ShouldSerializeCaseSensitive())
            {
                xw.WriteAttributeString("CaseSensitive", MSDATA, dt.CaseSensitive.ToString(CultureInfo.InvariantCulture));
            }

            if (dt.ShouldSerializeLocale())
            {
                xw.WriteAttributeString("Locale", MSDATA, dt.Locale.ToString());
            }

            WriteExtendedProperties(dt, xw);

            xw.WriteStartElement("complexType", XS);

            int attributes = 0;
            foreach (DataColumn col in dt.Columns)
            {
                if (col.ColumnMapping == MappingType.Attribute)
                {
                    attributes++;
                }
            }

            // mixed is true only when a table has both element and attribute columns. Then each
            // column carries msdata:Ordinal, because the two kinds are written in separate groups;
            // with Id as an attribute and Name as an element, the schema lists Name first, and the
            // ordinals let ReadTable put Id back first.
            bool mixed = attributes > 0 && attributes != dt.Columns.Count;

            // Write columns that do not map to attributes first.
            if (attributes < dt.Columns.Count)
            {
                // The xs:sequence is written only when there is at least one element column.
                xw.WriteStartElement("sequence", XS);
                foreach (DataColumn col in dt.Columns)
                {
                    if (col.ColumnMapping == MappingType.Element)
                    {
                        WriteColumn(xw, col, mixed);
                    }
                }
                xw.WriteEndElement();
            }

            // Write columns that map to attributes.
            if (attributes > 0)
            {
                foreach (DataColumn col in dt.Columns)
                {
                    if (col.ColumnMapping == MappingType.Attribute)
                    {
                        WriteColumn(xw, col, mixed);
                    }
                }
            }

            // Closes complexType; the next call closes the table's xs:element.
            xw.WriteEndElement();            
            xw.WriteEndElement();
        }

        void WriteColumn(XmlWriter xw, DataColumn col, bool writeOrdinal)
        {
            string mapping = col.ColumnMapping == MappingType.Attribute ? "attribute" : "element";
            xw.WriteStartElement("xs", mapping, XS);
            xw.WriteAttributeString("name", EncodeName(col.Name));

            WriteExtendedProperties(col, xw);

            if (col.ReadOnly)
            {
                xw.WriteAttributeString("ReadOnly", MSDATA, "true");
            }

            if (col.AutoIncrement)
            {
                xw.WriteAttributeString("AutoIncrement", MSDATA, "true");
            }

            // Seed and step are written only when they differ from 0 and 1, the defaults
            // ReadColumn assumes.
            if (col.AutoIncrementSeed != 0)
            {
                xw.WriteAttributeString("AutoIncrementSeed", MSDATA, EncodeValue(col.AutoIncrementSeed));
            }

            if (col.AutoIncrementStep != 1)
            {
                xw.WriteAttributeString("AutoIncrementStep", MSDATA, EncodeValue(col.AutoIncrementStep));
            }

            if (!string.IsNullOrEmpty(col.Expression))
            {
                xw.WriteAttributeString("Expression", MSDATA, col.Expression);
            }

            if (!string.IsNullOrEmpty(col.Caption))
            {
                xw.WriteAttributeString("Caption", MSDATA, col.Caption);
            }

            if (writeOrdinal)
            {
                xw.WriteAttributeString("Ordinal", MSDATA, EncodeValue(col.Ordinal));
            }

            // A Guid column is typed as xs:string and given msdata:DataType with the Guid type
            // name, which ReadColumn resolves back through Type.GetType.
            if (col.DataType == typeof(Guid))
            {
                xw.WriteAttributeString("DataType", MSDATA, typeof(Guid).ToString());
                xw.WriteAttributeString("type", EncodeDataType(typeof(string)));
            }
            else if (col.MaxLength == -1)
            {
                // Only when MaxLength is -1 is a type attribute written. With a length, the
                // simpleType restriction below supplies xs:string instead. EncodeDataType throws
                // for a type that is not in the type table.
                xw.WriteAttributeString("type", EncodeDataType(col.DataType));
                if (col.DataType == typeof(Object))
                {
                    // Marks object columns so they are not read back as the default string type.
                    xw.WriteAttributeString("DataType", MSDATA, OBJECT_TYPE);
                }
            }

            if (col.DefaultValue != null)
            {
                xw.WriteAttributeString("default", EncodeValue(col.DefaultValue));
            }

            if (col.ColumnMapping == MappingType.Attribute)
            {
                // An attribute column that is the primary key is always written as required,
                // whatever AllowDBNull says.
                if (!col.AllowDBNull || col.Table.PrimaryKey == col)
                {
                    xw.WriteAttributeString("use", "required");
                }
            }
            else
            {
                // An element column gets minOccurs 0 only when it allows nulls and is not the
                // primary key, matching the rule ReadColumn applies.
                if (col.AllowDBNull && col.Table.PrimaryKey != col)
                {
                    xw.WriteAttributeString("minOccurs", "0");
                }
            }

            // maxLength is a self-closing element nested in restriction and simpleType, the shape
            // ReadColumn's end-tag count depends on.
            if (col.MaxLength >= 0)
            {
                xw.WriteStartElement("xs", "simpleType", XS);
                xw.WriteStartElement("xs", "restriction", XS);
                xw.WriteAttributeString("base", "xs:string");
                xw.WriteStartElement("xs", "maxLength", XS);
                xw.WriteAttributeString("value", col.MaxLength.ToString(CultureInfo.InvariantCulture));
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndElement();
            }

            xw.WriteEndElement(); // xs:element
        }

        /// <summary>
        /// Only non-null values are written. Keys are name-encoded, values are written as their
        /// ToString text, and each becomes an msprop attribute of the element currently open.
        /// </summary>
        void WriteExtendedProperties(NamedObject obj, XmlWriter xw)
        {
            PropertyCollection extProps = obj.GetExtendedProperties();
            if (extProps != null)
            {
                foreach (object key in extProps.Keys)
                {
                    object val = extProps[key];
                    if (val != null)
                    {
                        string name = EncodeName(key.ToString());
                        string value = EncodeValue(val.ToString());

                        xw.WriteAttributeString(name, MSPROP, value);
                    }
                }
            }
        }

        void WriteUniqueConstraint(XmlWriter xw, DataColumn col, bool primaryKey)
        {
            // The constraint name is Table_Column built from encoded names, the same key
            // WriteRelation rebuilds for refer. For table Orders and column Id this gives
            // Orders_Id, with selector .//Orders and field Id or @Id.
            string tableName = GetEncodedTableName(col.Table);
            string colName = EncodeName(col.Name);

            xw.WriteStartElement("unique", XS);
            xw.WriteAttributeString("name", string.Format("{0}_{1}", tableName, colName));

            if (primaryKey)
            {
                xw.WriteAttributeString("PrimaryKey", MSDATA, "true");
            }

            xw.WriteStartElement("selector", XS);
            xw.WriteAttributeString("xpath", string.Format(".//{0}", tableName));
            xw.WriteEndElement();

            xw.WriteStartElement("field", XS);
            if (col.ColumnMapping == MappingType.Attribute)
            {
                xw.WriteAttributeString("xpath", "@" + colName);
            }
            else
            {
                xw.WriteAttributeString("xpath", colName);
            }
            xw.WriteEndElement();

            xw.WriteEndElement();
        }

        void WriteRelation(XmlWriter xw, DataRelation rel)
        {
            string relName = EncodeName(rel.Name);
            string parentTableName = GetEncodedTableName(rel.ParentTable);
            string parentColName = EncodeName(rel.ParentColumn.Name);
            string childTableName = GetEncodedTableName(rel.ChildTable);
            string childColName = EncodeName(rel.ChildColumn.Name);

            ForeignKeyConstraint keyRef = rel.ChildKeyConstraint;

            xw.WriteStartElement("keyref", XS);
            xw.WriteAttributeString("name", relName);

            WriteExtendedProperties(rel, xw);

            // refer names the unique written for the parent column, which WriteSchema guarantees
            // exists.
            xw.WriteAttributeString("refer", string.Format("{0}_{1}", parentTableName, parentColName));

            // Rules equal to None or Cascade are left out, and ReadSchema restores those same
            // defaults when the attribute is missing.
            if (keyRef.AcceptRejectRule != AcceptRejectRule.None)
            {
                xw.WriteAttributeString("AcceptRejectRule", MSDATA, keyRef.AcceptRejectRule.ToString());
            }
            if (keyRef.UpdateRule != Rule.Cascade)
            {
                xw.WriteAttributeString("UpdateRule", MSDATA, keyRef.UpdateRule.ToString());
            }
            if (keyRef.DeleteRule != Rule.Cascade)
            {
                xw.WriteAttributeString("DeleteRule", MSDATA, keyRef.DeleteRule.ToString());
            }

            xw.WriteStartElement("selector", XS);
            xw.WriteAttributeString("xpath", string.Format(".//{0}", childTableName));
            xw.WriteEndElement();

            xw.WriteStartElement("field", XS);
            if (rel.ChildColumn.ColumnMapping == MappingType.Attribute)
            {
                xw.WriteAttributeString("xpath", "@" + childColName);
            }
            else
            {
                xw.WriteAttributeString("xpath", childColName);
            }
            xw.WriteEndElement();

            xw.WriteEndElement();
        }

        /// <summary>
        /// Each row becomes one element named after its table, with attribute columns written first
        /// and element columns after. Columns with an Expression are skipped, and null cells are
        /// left out.
        /// </summary>
        void WriteData(XmlWriter xw)
        {
            foreach (DataTable table in Tables)
            {
                string tableName = GetEncodedTableName(table);
                foreach (DataRow row in table.Rows)
                {
                    xw.WriteStartElement(tableName);

                    // attributes first
                    foreach (DataColumn col in table.Columns)
                    {
                        if (col.ColumnMapping == MappingType.Attribute && (string.IsNullOrEmpty(col.Expression)))
                        {
                            object val = row[col];
                            if (val != null)
                            {
                                // Attribute values go through EncodeValue, so dates, byte arrays
                                // and numbers use the same formats as element content.
                                xw.WriteAttributeString(EncodeName(col.Name), EncodeValue(val));
                            }
                        }
                    }

                    // then elements
                    foreach (DataColumn col in table.Columns)
                    {
                        if (col.ColumnMapping == MappingType.Element && (string.IsNullOrEmpty(col.Expression)))
                        {
                            object val = row[col];
                            if (val != null)
                            {
                                // A column typed object writes each value with its runtime type in
                                // xsi:type.
                                if (col.DataType != typeof(object))
                                {
                                    xw.WriteElementString(EncodeName(col.Name), EncodeValue(val));
                                }
                                else //Variant Type, need to write xsi namespace. 
                                {
                                    WriteVariantElement(xw, col, val);
                                }
                            }
                        }
                    }

                    xw.WriteEndElement();
                }
            }
        }

        static void WriteVariantElement(XmlWriter xw, DataColumn col, object value)
        {
            xw.WriteStartElement(EncodeName(col.Name));
            // Declares the xs and xsi prefixes on the element itself. EncodeDataType throws if the
            // value's runtime type is not in the type table.
            xw.WriteAttributeString("xsi", "type", null, EncodeDataType(value.GetType()));
            xw.WriteAttributeString("xmlns", "xs", null, XS);
            xw.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            xw.WriteString(EncodeValue(value));
            xw.WriteEndElement();
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Converts text to the requested type with invariant culture. A null, object or string
        /// target gets the text back unchanged.
        /// </summary>
        static object ChangeType(string text, Type type)
        {
            if (type == null || type == typeof(object) || type == typeof(string))
            {
                return text;
            }
            if (type == typeof(Type))
            {
                return DecodeDataType(text);
            }
            else if (type.IsEnum)
            {
                // Enum names are matched without regard to case.
                return Enum.Parse(type, text, true);
            }
            else
            {
                // http://www.w3.org/TR/xmlschema-2/#built-in-primitive-datatypes
                IFormatProvider ifp = CultureInfo.InvariantCulture;

                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Boolean:
                        return bool.Parse(text);
                    case TypeCode.Int16:
                        // NumberStyles.Any accepts thousands separators, currency symbols,
                        // parentheses and exponents, so "1,000" parses as 1000 for Int32.
                        return short.Parse(text, NumberStyles.Any, ifp);
                    case TypeCode.Int32:
                        return int.Parse(text, NumberStyles.Any, ifp);
                    case TypeCode.Int64:
                        return long.Parse(text, NumberStyles.Any, ifp);
                    case TypeCode.Decimal:
                        return decimal.Parse(text, NumberStyles.Any, ifp);
                    case TypeCode.Double:
                        return double.Parse(text, NumberStyles.Any, ifp);
                    case TypeCode.Single:
                        return float.Parse(text, NumberStyles.Any, ifp);
                    case TypeCode.DateTime:
                        //http://www.w3.org/TR/xmlschema-2/#dateTime
                        if (text.Length == 25 && text[19] == '-' && text[22] == ':')
                        {
                            // remove UTC specifier 
                            text = text.Substring(0, 19);
                        }
                        return DateTime.Parse(text, ifp);
                    default:
                        if (type == typeof(byte[]))
                        {
                            // byte[] and Guid fall through the TypeCode switch because their code
                            // is Object, so they are handled by explicit checks.
                            return Convert.FromBase64String(text);
                        }
                        if (type == typeof(Guid))
                        {
                            return new Guid(text);
                        }
                        // Any other type, such as byte or char, goes through Convert.ChangeType
                        // with invariant culture.
                        return Convert.ChangeType(text, type, ifp);
                }
            }
        }

        static string EncodeValue(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            else if (value is DateTime)
            {
                // The sortable "s" pattern writes no fraction and no offset, so sub-second
                // precision and time zone are not written.
                return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
            }
            else if (value is Byte[])
            {
                return Convert.ToBase64String((Byte[])value);
            }
            else if (value is String)
            {
                string text = (string)value;
                return (text);
            }
            else if (value is bool)
            {
                if ((bool)value)
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            else if (value is IFormattable)
            {
                IFormattable fmt = (IFormattable)value;
                // Other formattable values use invariant culture, so ChangeType can parse them
                // back the same way.
                return fmt.ToString(null, CultureInfo.InvariantCulture);
            }
            else
            {
                return value.ToString();
            }
        }

        static string GetEncodedTableName(DataTable table)
        {
            string name = EncodeName(table.Name);

            if (string.IsNullOrEmpty(name))
            {
                DataSet ds = table.DataSet;
                if (ds == null)
                {
                    name = "NewDataTable";
                }
                else
                {
                    // An empty name is replaced by the first NewDataTableN not already in use,
                    // starting at 1; if NewDataTable1 exists, the result is NewDataTable2. A table
                    // with no set simply gets NewDataTable.
                    for (int i = 1; true; i++)
                    {
                        string strObjectSuffix = "NewDataTable" + i.ToString();
                        if (!ds.Tables.Contains(strObjectSuffix))
                        {
                            name = strObjectSuffix;
                            break;
                        }
                    }
                }

                // The chosen name is stored on the table, so writing gives a nameless table a
                // lasting name.
                table.Name = name;
            }

            return name;
        }

        /// <summary>
        /// Each character that is not a letter, digit, underscore or period is replaced, all of its
        /// occurrences at once, by _x, four uppercase hex digits and _. For example, "Order Id"
        /// becomes "Order_x0020_Id". The scan restarts after each replacement until no such
        /// character remains.
        /// </summary>
        static string EncodeName(string name)
        {
            if (name == null) name = string.Empty;

            bool fAllPassed = false;
            while (!fAllPassed)
            {
                fAllPassed = true;
                foreach (char ch in name)
                {
                    if (!Char.IsLetterOrDigit(ch) && ch != '_' && ch != '.')
                    {
                        // The replacement contains only letters, digits and underscores, so each
                        // pass removes one offending character and the loop ends.
                        name = name.Replace(ch.ToString(), String.Format("_x{0:X4}_", (int)ch));
                        fAllPassed = false;
                        break;
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// Replaces the first _xHHHH_ match with the character of that hex value, then rescans from
        /// the start until no match is left, so "Order_x0020_Id" becomes "Order Id".
        /// </summary>
        static string DecodeName(string name)
        {
            bool fAllConverted = false;
            while (!fAllConverted)
            {
                fAllConverted = true;
                foreach (Match m in _rxName.Matches(name))
                {
                    int res = 0;
                    // The hex digits are lowercased and then folded in one at a time; for 0020,
                    // res goes 0, 0, 2 and then 32.
                    string s = name.Substring(m.Index + 2, 4).ToLower();
                    for (int j = 0; j < s.Length; j++)
                    {
                        char ch = s[j];
                        res *= 16;
                        res += (char.IsDigit(ch) ? ch - '0' : ch - 'a' + 10);
                    }

                    name = name.Substring(0, m.Index) + (char)res + name.Substring(m.Index + m.Length);
                    fAllConverted = false;
                    break;
                }
            }

            return name;
        }

        /// <summary>
        /// Linear search for the first XSD name mapped to the type. A type with no entry throws an
        /// ArgumentException.
        /// </summary>
        static string EncodeDataType(Type type)
        {
            foreach (string key in _xmlTypes.Keys)
            {
                if (_xmlTypes[key] == type)
                {
                    return key;
                }
            }
            throw new ArgumentException("cannot encode type: " + type);
        }

        static Type DecodeDataType(string typeName)
        {
            Type t;
            if (_xmlTypes.TryGetValue(typeName, out t))
                return t;

            // The name must match a key exactly, prefix and letter case included, as in xs:int.
            throw new ArgumentException("cannot decode type: " + typeName);
        }

        /// <summary>
        /// A missing attribute returns the default unconverted. A present one goes through
        /// ChangeType, so a malformed value throws instead of falling back to the default.
        /// </summary>
        static object GetAttributeValue(XmlReader xr, string name, Type dataType, object defaultValue)
        {
            object val = defaultValue;
            string text = xr.GetAttribute(name);
            if (text != null)
            {
                val = ChangeType(text, dataType);
            }
            return val;
        }

        #endregion
    }
}
