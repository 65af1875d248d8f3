/*
 * Converts WPF cursors and list marker styles to and from their HTML/CSS spellings. The cursor
 * mapping loses detail both ways: several CSS cursors collapse onto one WPF cursor, and unmapped
 * values give null in either direction. As a result, a round trip need not return the starting
 * value. For example, Stylus becomes "crosshair", which reads back as Cross. Marker styles are
 * written as hyphenated lowercase enum names. They are read from either HTML list type letters or
 * CSS list-style-type names.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using FennoRa.RichTextBox.Documents;

// Translators between HTML/CSS specific notations and
// internal representation of formatted text.

namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
    internal static class CursorTranslator
    {
        public static string ToHtml(Cursor cursor)
        {
            // The cursor's string form is lowercased with the invariant culture and compared with
            // names such as "ibeam". Any cursor whose text matches none of them yields null.
            string html = cursor.ToString().ToLower(CultureInfo.InvariantCulture);
            switch (html)
            {
                case "arrow":
                case "hand":
                    return html;
                case "ibeam":
                    return "text";
                case "sizens":
                    return "n-resize";
                case "sizewe":
                    return "w-resize";
                case "stylus":
                    return "crosshair";
                case "eraser":
                    return "no-drop";
                default:
                    return null;
            }
        }

        public static Cursor FromHtml(string cursor)
        {
            // Matching is case-sensitive, so "Pointer" is not recognised and yields null.
            switch (cursor)
            {
                case "default":
                    return Cursors.Arrow;
                case "pointer":
                case "hand":
                    return Cursors.Hand;
                case "text":
                case "vertical-text":
                    return Cursors.IBeam;
                case "s-resize":
                case "n-resize":
                case "row-resize":
                case "ne-resize":
                case "nw-resize":
                    return Cursors.SizeNS;
                case "w-resize":
                case "e-resize":
                case "col-resize":
                case "se-resize":
                case "sw-resize":
                    return Cursors.SizeWE;
                case "crosshair":
                    return Cursors.Cross;
                case "wait":
                case "no-drop":
                case "not-allowed":
                case "progress":
                    return Cursors.Wait;
                default:
                    return null;
            }
        }
    }

    internal static class MarkerStyleTranslator
    {
        public static string ToHtml(TextMarkerStyle markerStyle)
        {
            // For example, LowerRoman becomes "lowerroman" and then "lower-roman". Names without
            // "lower" or "upper", such as Decimal, stay as "decimal".
            string markerStyleValue = markerStyle.ToString().ToLower();
            markerStyleValue = markerStyleValue.Replace("lower", "lower-");
            markerStyleValue = markerStyleValue.Replace("upper", "upper-");
            return markerStyleValue;
        }

        public static bool TryParse(string htmlMarker, out TextMarkerStyle markerStyle)
        {
            // Single characters follow the HTML list type attribute, where case matters: "a" and
            // "A" give different styles.
            switch (htmlMarker)
            {
                case "1":
                    markerStyle = TextMarkerStyle.Decimal;
                    return true;
                case "a":
                    markerStyle = TextMarkerStyle.LowerLatin;
                    return true;
                case "A":
                    markerStyle = TextMarkerStyle.UpperLatin;
                    return true;
                case "i":
                    markerStyle = TextMarkerStyle.LowerRoman;
                    return true;
                case "I":
                    markerStyle = TextMarkerStyle.UpperRoman;
                    return true;
            }
            // For example, "lower-alpha" becomes "loweralpha" and then "lowerlatin", which matches
            // LowerLatin case-insensitively.
            htmlMarker = htmlMarker.Replace("-", string.Empty);
            htmlMarker = htmlMarker.Replace("alpha", "latin");

            bool result;
            try
            {
                markerStyle = (TextMarkerStyle)Enum.Parse(typeof(TextMarkerStyle), htmlMarker, true);
                result = true;
            }
            catch
            {
                // A name that doesn't parse reports false and leaves the out value as None.
                markerStyle = TextMarkerStyle.None;
                result = false;
            }
            return result;
        }
    }
}
