/*
 * Holds one side of an element's border: the element, which side, and that side's thickness, read
 * from the element's BorderThickness when the object is built. Sides are ordered by thickness
 * first, then by the element's type in a fixed precedence list, then by document position. When
 * two sides compete at a shared edge, this ordering lets a caller pick one. A positive CompareTo
 * result means this side ranks above the other.
 */
using System;
using System.Collections.Generic;
using C1.Phone.RichTextBox.Documents;
using System.Windows.Shapes;

namespace C1.Phone.RichTextBox
{
    internal class BorderSide : IComparable<BorderSide>
    {
        public Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Rectangle>> Lines = new Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Rectangle>>();

        /// <summary>
        /// A type later in this list wins a tie on thickness, so a cell's side outranks its row's
        /// and a table's ranks lowest of the four. Any other element type gets IndexOf -1 and ranks
        /// below all of them.
        /// </summary>
        private static readonly List<Type> _typePrecedence = new List<Type> {
        typeof(C1Table), typeof(C1TableRowGroup), typeof(C1TableRow), typeof(C1TableCell)
    };

        public BorderSide(C1TextElement source, Dock side)
        {
            this.Source = source;
            this.Side = side;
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

        public int CompareTo(BorderSide other)
        {
            var compare = Thickness.CompareTo(other.Thickness);
            if (compare != 0) return compare;

            compare = _typePrecedence.IndexOf(Source.GetType()).CompareTo(_typePrecedence.IndexOf(other.Source.GetType()));
            if (compare != 0) return compare;

            // Negated so that, of two equal sides from the same type, the one whose content starts
            // earlier compares greater.
            return -Source.ContentStart.CompareTo(other.Source.ContentStart);
        }
    }
}
