/*
 * Builds a document outline (bookmark) tree eagerly. Each node wraps one outline item, collects
 * its children by following /First and then each child's /Next link, and keeps its own /Next so
 * its parent can continue the walk. Title decodes the item's text. TargetPage reads /Dest, or the
 * /A action's /D, to find the PdfPage to show, resolving named destinations by scanning every
 * object for a /Names array. TopOffset reads the vertical position from a /Dest array.
 */
using System;
using System.Collections.Generic;

namespace FennoRa.PdfViewer
{
    class PdfOutlineNode : PdfObjectWrapper
    {
        List<PdfOutlineNode> _children;

        /// <summary>
        /// Loads the item with ID idFirst from parser.Objects and recursively builds its whole
        /// subtree before returning.
        /// </summary>
        internal PdfOutlineNode(PdfParser parser, int idFirst)
        {
            PdfObject = parser.Objects[idFirst];
            _children = new List<PdfOutlineNode>();
            var curr = PdfObject.GetPdfObject("/First");
            while (curr != null)
            {
                var child = new PdfOutlineNode(parser, curr.ID);
                _children.Add(child);
                // Each child's constructor sets its Next, which moves the walk to the following
                // sibling; the loop ends when a child has no /Next.
                curr = child.Next;
            }
            Next = PdfObject.GetPdfObject("/Next");
        }

        public PdfObject Next { get; private set; }
        public string Title
        {
            get
            {
                if (PdfObject != null)
                {
                    var title = PdfObject.Dereference(PdfObject.GetValue("/Title"));
                    var s = (title is byte[])
                        ? PdfEncoding.GetString((byte[])title)
                        : title as string;
                    return PdfParser.UnquoteString(s);
                }
                return null;
            }
        }

        /// <summary>
        /// Resolves the destination page from a /Dest array whose first element is a page object,
        /// or from a /Dest byte string naming a destination. Failing those, it tries the same two
        /// forms in the /A action's /D entry, and returns null when nothing matches.
        /// </summary>
        public PdfPage TargetPage
        {
            get
            {
                var obj = PdfObject.GetValue("/Dest");
                var objList = obj as List<Object>;
                if (objList != null && objList[0] is PdfObject)
                {
                    return GetPage((PdfObject)objList[0]);
                }
                else if (obj is byte[])
                {
                    return GetPage(PdfEncoding.GetString((byte[])obj));
                }
                var action = PdfObject.GetValue("/A") as PdfObject;
                if (action != null)
                {
                    obj = action.GetValue("/D");
                    objList = obj as List<Object>;
                    if (objList != null && objList.Count > 0 && objList[0] is PdfObject)
                    {
                        return GetPage((PdfObject)objList[0]);
                    }
                    else if (obj is byte[])
                    {
                        return GetPage(PdfEncoding.GetString((byte[])obj));
                    }
                }
                return null;
            }
        }

        private PdfPage GetPage(PdfObject obj)
        {
            foreach (var item in this.Parser.Pages)
            {
                // object.Equals compares each page's object with the destination's object, and the
                // first match wins.
                if (Equals(item.PdfObject, obj))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up a named destination by scanning every object's /Names array as alternating name
        /// and value entries. A value is either a destination array starting with the page, or an
        /// object whose /D array does. The first matching name decides the result, even when it
        /// yields null.
        /// </summary>
        private PdfPage GetPage(string name)
        {
            // Reading Dictionary loads each object from the file, so this scan can parse the whole
            // document.
            foreach (PdfObject item in this.Parser.Objects.Values)
            {
                if (item.Dictionary != null)
                {
                    object obj = null;
                    if (item.Dictionary.TryGetValue("/Names", out obj))
                    {
                        var names = obj as List<object>;
                        if (names != null && names.Count > 0)
                        {
                            for (int i = 0; i < names.Count; i += 2)
                            {
                                // Names are byte strings decoded with PdfEncoding before they are
                                // compared.
                                var entryName = PdfEncoding.GetString(names[i] as byte[]);
                                if (entryName.Equals(name))
                                {
                                    var directArr = names[i + 1] as List<object>;
                                    if (directArr != null && directArr.Count > 0)
                                    {
                                        return GetPage(directArr[0] as PdfObject);
                                    }
                                    var dependObj = names[i + 1] as PdfObject;
                                    if (dependObj != null)
                                    {
                                        var destArr = dependObj.GetValue("/D") as List<object>;
                                        if (destArr != null && destArr.Count > 0)
                                        {
                                            return GetPage(destArr[0] as PdfObject);
                                        }
                                    }
                            
                                    return null;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        public List<PdfOutlineNode> Children
        {
            get
            {
                return _children;
            }
        }

        /// <summary>
        /// Gives the vertical target position from a /Dest array. For /FitH and /FitBH the top is
        /// the third element, otherwise the fourth, as in [page /XYZ left top zoom], so [page /XYZ
        /// 0 792 0] gives 792. Missing or unparsable values, and destinations not given as a /Dest
        /// array, give 0.
        /// </summary>
        public double TopOffset
        {
            get
            {
                var obj = PdfObject.GetValue("/Dest");
                var objList = obj as List<Object>;
                if (objList != null && objList[0] is PdfObject)
                {
                    double dest = 0;
                    var kind = objList.Count > 1 && objList[1] != null ? objList[1].ToString() : null;
                    int topIndex = (kind == "/FitH" || kind == "/FitBH") ? 2 : 3;
                    if (objList.Count > topIndex && objList[topIndex] != null)
                    {
                        double.TryParse(objList[topIndex].ToString(), out dest);
                    }
                    return dest;
                }

                return 0;
            }
        }
    }
}
