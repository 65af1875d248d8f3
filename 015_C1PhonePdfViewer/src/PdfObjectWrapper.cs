/*
 * Wraps parsed PDF objects so document outline (bookmark) entries can be read as a tree.
 * PdfOutlineNode builds its whole subtree in the constructor: it follows the /First entry, then
 * each child's /Next link, recursing into every child. Title, TargetPage and TopOffset are worked
 * out again from the wrapped object's dictionary on each access. Target pages come from matching a
 * destination's first element against the parser's page list, or, for named destinations, from
 * scanning every object for a /Names array.
 */
using System;
using System.Collections.Generic;

namespace C1.Phone.PdfViewer
{
    internal abstract class PdfObjectWrapper
    {
        #region Public Properties

        /// <summary>
        /// Comes from the wrapped object, so it stays null until PdfObject has been assigned.
        /// </summary>
        public PdfParser Parser
        {
            get
            {
                if (PdfObject != null)
                    return PdfObject.Parser;
                return null;
            }
        }

        internal PdfObject  PdfObject
        {
            get;
            set;
        }

        #endregion
    }

    internal class PdfOutlineNode: PdfObjectWrapper
    {
        #region Private Fields

        private List<PdfOutlineNode> _children;

        #endregion

        #region Public Internal Methods

        #region Constructors

        /// <summary>
        /// idFirst is looked up in parser.Objects. The node wraps that object and collects its
        /// siblings-of-children before reading its own /Next.
        /// </summary>
        internal PdfOutlineNode(PdfParser parser, int idFirst)
        {
            PdfObject = parser.Objects[idFirst];
            _children = new List<PdfOutlineNode>();
            PdfObject child = PdfObject.GetPdfObject("/First");
            while (child != null)
            {
                PdfOutlineNode childNode = new PdfOutlineNode(parser, child.ID);
                _children.Add(childNode);
                // Advances using the Next value the child's constructor stored. The sibling chain
                // ends at the first child with no /Next entry.
                child = childNode.Next;
            }
            Next = PdfObject.GetPdfObject("/Next");
        }

        #endregion

        #region Public Properties

        public PdfObject Next { get ; private set; }

        public string Title
        {
            get
            {
                if (PdfObject != null)
                {
                    // Dereferenced so that an indirect title also resolves. Byte strings are
                    // turned into text through PdfEncoding before unquoting, which matches
                    // PdfObject.GetString.
                    object obj = PdfObject.Dereference(PdfObject.GetValue("/Title"));
                    string s = obj is byte[] ? PdfEncoding.GetString((byte[])obj) : obj as string;
                    s = PdfParser.UnquoteString(s);
                    return s;
                }
                return null;
            }
        }

        public PdfPage TargetPage
        {
            get
            {
                // An array /Dest gives its page object at index 0, and a byte string is treated as
                // a named destination. An array whose first entry is not a PdfObject falls through
                // to the /A action's /D entry.
                object dest = PdfObject.GetValue("/Dest");
                List<object> param = dest as List<object>;
                if (param != null)
                {
                    if (param.Count > 0 && param[0] is PdfObject)
                    {
                        return GetPage((PdfObject)param[0]);
                    }
                }
                else if (dest is byte[])
                {
                    return GetPage(PdfEncoding.GetString((byte[])dest));
                }
                PdfObject action = PdfObject.GetValue("/A") as PdfObject;
                if (action != null)
                {
                    dest = action.GetValue("/D");
                    param = dest as List<object>;
                    if (param != null)
                    {
                        if (param.Count > 0 && param[0] is PdfObject)
                        {
                            return GetPage((PdfObject)param[0]);
                        }
                    }
                    else if (dest is byte[])
                    {
                        return GetPage(PdfEncoding.GetString((byte[])dest));
                    }
                }
                return null;

            }
        }

        private PdfPage GetPage(PdfObject obj)
        {
            foreach (PdfPage page in Parser.Pages)
            {
                // PdfObject does not override Equals, so this matches only the very same object
                // instance held by the page.
                if (object.Equals(page.PdfObject, obj))
                    return page;
            }
            return null;
        }

        private PdfPage GetPage(string name)
        {
            foreach (PdfObject obj in Parser.Objects.Values)
            {
                object tree;
                if (obj.Dictionary != null && obj.Dictionary.TryGetValue("/Names", out tree))
                {
                    List<object> lst = tree as List<object>;
                    if (lst == null)
                    {
                        continue;
                    }
                    // /Names holds alternating name and value entries, so i steps by 2. The i + 1
                    // < Count test drops a trailing unpaired name; with 5 entries, pairs (0,1) and
                    // (2,3) are checked and index 4 is skipped.
                    for (int i = 0; i + 1 < lst.Count; i = i + 2)
                    {
                        string objname = PdfEncoding.GetString(lst[i] as byte[]);
                        if (objname.Equals(name))
                        {
                            // The value is either a direct destination array or an object whose /D
                            // holds one. The first name that matches ends the search, even when
                            // neither form yields a page.
                            List<object> direct = lst[i + 1] as List<object>;
                            if (direct != null && direct.Count > 0)
                                return GetPage(direct[0] as PdfObject);
                            PdfObject param = lst[i + 1] as PdfObject;
                            if (param != null)
                            {
                                List<object> po = param.GetValue("/D") as List<object>;
                                if (po != null)
                                {
                                    if (po.Count > 0)
                                    {
                                        return GetPage(po[0] as PdfObject);
                                    }
                                }
                            }
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        public List<PdfOutlineNode> Children
        {
            get { return _children; }
        }

        public double TopOffset
        {
            get
            {
                object dest = PdfObject.GetValue("/Dest");
                List<object> param = dest as List<object>;
                if (param != null && param.Count > 0 && param[0] is PdfObject)
                {
                    Double topOffset = 0.0;
                    // For [page /XYZ left top zoom] the top value is at index 3, and for [page
                    // /FitH top] it is at index 2. A missing or unparsable entry leaves the result
                    // at 0, because TryParse sets 0 when it fails.
                    int top = param.Count > 1 && (Equals(param[1], "/FitH") || Equals(param[1], "/FitBH")) ? 2 : 3;
                    if (param.Count > top)
                        double.TryParse(param[top].ToString(), out topOffset);
                    return topOffset;
                }
                return 0;
            }
        }

        #endregion
        #endregion
    }
}
