/*
 * Reads annotation and form-field properties from a dictionary keyed by PDF names. Field type,
 * flags and full name fall back to, or combine with, the /Parent entry, which GetParent resolves
 * as a PdfObject. Callers must pass already-parsed values: a four-item list for /Rect and byte
 * arrays for /T.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace FennoRa.PdfViewer
{
    internal static class AnnotationHelper
    {
        public static string GetFieldType(Dictionary<string, object> annot)
        {
            object field_type = null;
            // The annotation's own /FT wins; the parent is consulted only when it is absent.
            if (annot.TryGetValue("/FT", out field_type))
                return field_type.ToString();

            var parent = GetParent(annot);
            if (parent != null)
            {
                if (parent.GetValue("/FT") != null)
                    return parent.GetValue("/FT").ToString();
                else
                    return null;
            }
            return null;
        }

        public static Rect GetRect(Dictionary<string, object> annot)
        {
            var rect = annot["/Rect"] as List<object>;
            double x1 = Util.ParseDouble(rect[0]);
            double y1 = Util.ParseDouble(rect[1]);
            double x2 = Util.ParseDouble(rect[2]);
            double y2 = Util.ParseDouble(rect[3]);
            // Origin is the first corner; for example, [10,20,110,70] gives Rect(10,20,100,50).
            return new Rect(x1, y1, Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }

        public static uint GetFf(Dictionary<string, object> annot)
        {
            uint Ff = 0;
            var parent = GetParent(annot);

            // With a parent present, only the parent's /Ff is read and the annotation's own is
            // ignored; when none is found the result is 0.
            if (parent == null)
            {
                if (annot.ContainsKey("/Ff"))
                    Ff = uint.Parse(annot["/Ff"].ToString());
            }
            else
            {
                if (parent.GetValue("/Ff") != null)
                    Ff = uint.Parse(parent.GetValue("/Ff").ToString());
            }
            return Ff;
        }

        public static bool ParseFfCore(uint Ff, int index)
        {
            // Isolates the 1-based bit at index, so index must be 1 to 32; for example, Ff=2,
            // index=2 shifts bit 1 to bit 31 and then down to 1, giving true.
            return ((Ff << (32 - index)) >> 31 & 0x1) == 1;
        }

        public static bool IsWiget(Dictionary<string, object> annot)
        {
            // The indexer throws when /Subtype is missing, as it does in the three checks below.
            return annot["/Subtype"].ToString() == "/Widget";
        }

        public static bool IsHighLight(Dictionary<string, object> annot)
        {
            return annot["/Subtype"].ToString() == "/Highlight";
        }

        public static bool IsText(Dictionary<string, object> annot)
        {
            return annot["/Subtype"].ToString() == "/Text";
        }

        public static bool IsCaret(Dictionary<string, object> annot)
        {
            return annot["/Subtype"].ToString() == "/Caret";
        }

        public static PdfObject GetParent(Dictionary<string, object> annot)
        {
            object parent = null;
            annot.TryGetValue("/Parent", out parent);
            // Returns null when /Parent is absent or is not a PdfObject.
            return parent as PdfObject;
        }

        public static string GetFieldFullName(Dictionary<string, object> annot)
        {
            string name = "";
            if (annot.ContainsKey("/T"))
                name = PdfEncoding.GetString(annot["/T"] as byte[]);

            PdfObject parent = GetParent(annot);

            if (parent != null)
            {
                string pName = parent.GetValue("/T") == null ? "" : PdfEncoding.GetString(parent.GetValue("/T") as byte[]);
                // Only the immediate parent's /T is prefixed, with no separator, so parent "a" and
                // child "b" give "ab".
                name = pName + name;
            }
            return name;
        }

    }

}
