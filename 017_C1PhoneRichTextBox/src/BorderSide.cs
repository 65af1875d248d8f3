/*
 * Describes one side of a table element's border, taking its thickness from the matching side of
 * the element's BorderThickness, and orders these sides so the stronger of two competing borders
 * compares greater. The table helper keeps the greater side when two elements share an edge.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    internal class BorderSide : System.IComparable<BorderSide>
    {
        private static readonly List<System.Type> _typePrecedence = new List<System.Type>{
                typeof(C1Table),
                typeof(C1TableRowGroup),
                typeof(C1TableRow),
                typeof(C1TableCell)
            };

        public Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Rectangle>> Lines = new Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Rectangle>>();

        public BorderSide(C1TextElement source, Dock side)
        {
            Source = source;
            Side = side;

            switch (Side)
            {
                case Dock.Left:
                    Thickness = Source.BorderThickness.Left;
                    break;
                case Dock.Right:
                    Thickness = Source.BorderThickness.Right;
                    break;
                case Dock.Top:
                    Thickness = Source.BorderThickness.Top;
                    break;
                case Dock.Bottom:
                    Thickness = Source.BorderThickness.Bottom;
                    break;
            }
        }

        public C1TextElement Source { get; private set; }
        public Dock Side { get; private set; }
        public double Thickness { get; private set; }

        /// <summary>
        /// A thicker side wins. At equal thickness, the later type in _typePrecedence wins: cell
        /// over row over row group over table, with any other type lowest at index -1. After that,
        /// the element that starts earlier in the document wins, because the content-start
        /// comparison is negated.
        /// </summary>
        public int CompareTo(BorderSide other)
        {
            var result = Thickness.CompareTo(other.Thickness);
            if (result != 0)
            {
                return result;
            }

            result = _typePrecedence.IndexOf(Source.GetType()).CompareTo(_typePrecedence.IndexOf(other.Source.GetType()));
            if (result != 0)
                return result;

            return -Source.ContentStart.CompareTo(other.Source.ContentStart);
        }
    }
}
