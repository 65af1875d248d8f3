/*
 * Axis- and side-neutral helpers that let docking layout code work unchanged in either direction.
 * An Orientation picks X or Y, Width or Height, and the vertical or horizontal members of tab
 * controls and splitters. A Heading picks the Lo or Hi member of nodes and splitters. Dock and
 * DropPosition convert into these, and the setters take Rect and Size by ref so the change reaches
 * the caller's struct.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Docking
{
    internal static class Isotropy
    {
        /// <summary>
        /// Depends on Lo being 0 and Hi being 1, so 1 - value swaps them.
        /// </summary>
        public static Heading GetOpposite(this Heading heading)
        {
            return (Heading)(1 - (int)heading);
        }

        /// <summary>
        /// Over names no edge, so it throws, as does any undefined value.
        /// </summary>
        public static Dock AsDock(this DropPosition position)
        {
            switch (position)
            {
                case DropPosition.Left: return Dock.Left;
                case DropPosition.Top: return Dock.Top;
                case DropPosition.Right: return Dock.Right;
                case DropPosition.Bottom: return Dock.Bottom;
                default: throw new ArgumentException();
            }
        }

        /// <summary>
        /// Left and Top are the low end of their axis, while Right and Bottom are the high end.
        /// </summary>
        public static Heading GetHeading(this Dock dock)
        {
            switch (dock)
            {
                case Dock.Left: case Dock.Top: return Heading.Lo;
                case Dock.Right: case Dock.Bottom: return Heading.Hi;
                default: throw new ArgumentException();
            }
        }

        #region Geometry

        /// <summary>
        /// Vertical reads Y, and anything else reads X.
        /// </summary>
        public static double GetCoordinate(this Orientation orientation, Point point)
        {
            return orientation == Orientation.Vertical ? point.Y : point.X;
        }

        public static double GetStart(this Orientation orientation, Rect r)
        {
            return orientation == Orientation.Vertical ? r.Y : r.X;
        }
        /// <summary>
        /// Rect is a struct, so without ref the change would be made on a copy.
        /// </summary>
        public static void SetStart(this Orientation orientation, ref Rect r, double value)
        {
            if (orientation == Orientation.Vertical)
            {
                r.Y = value;
            }
            else
            {
                r.X = value;
            }
        }

        public static double GetLength(this Orientation orientation, Rect r)
        {
            return orientation == Orientation.Vertical ? r.Height : r.Width;
        }
        public static void SetLength(this Orientation orientation, ref Rect r, double value)
        {
            if (orientation == Orientation.Vertical)
            {
                r.Height = value;
            }
            else
            {
                r.Width = value;
            }
        }

        public static double GetLength(this Orientation orientation, Size s)
        {
            return orientation == Orientation.Vertical ? s.Height : s.Width;
        }
        /// <summary>
        /// Passed by ref for the same reason, since Size is a struct.
        /// </summary>
        public static void SetLength(this Orientation orientation, ref Size s, double value)
        {
            if (orientation == Orientation.Vertical)
            {
                s.Height = value;
            }
            else
            {
                s.Width = value;
            }
        }

        /// <summary>
        /// Uses the rendered ActualHeight or ActualWidth from the last layout pass, not the
        /// requested size.
        /// </summary>
        public static double GetActualLength(this Orientation orientation, FrameworkElement e)
        {
            return orientation == Orientation.Vertical ? e.ActualHeight : e.ActualWidth;
        }


        /// <summary>
        /// Vertical reads the tab control's DockMinHeight, and horizontal reads DockMinWidth.
        /// </summary>
        public static double GetDockMinLength(this Orientation orientation, C1DockTabControl tabControl)
        {
            return orientation == Orientation.Vertical ? tabControl.DockMinHeight : tabControl.DockMinWidth;
        }
        public static double GetDockLength(this Orientation orientation, C1DockTabControl tabControl)
        {
            return orientation == Orientation.Vertical ? tabControl.DockHeight : tabControl.DockWidth;
        }

        /// <summary>
        /// Vertical returns VerticalFill, and otherwise HorizontalFill.
        /// </summary>
        public static bool GetFill(this Orientation orientation, C1DockTabControl tabControl)
        {
            return orientation == Orientation.Vertical ? tabControl.VerticalFill : tabControl.HorizontalFill;
        }


        /// <summary>
        /// A tab control keeps one LeafNode per orientation, and this picks the one for the given
        /// axis.
        /// </summary>
        public static LeafNode GetNode(this Orientation orientation, C1DockTabControl tabControl)
        {
            return orientation == Orientation.Vertical ? tabControl.VerticalNode : tabControl.HorizontalNode;
        }
        /// <summary>
        /// A splitter also keeps one leaf node per axis, read here.
        /// </summary>
        public static LeafNode GetNode(this Orientation orientation, C1DockSplitter splitter)
        {
            return orientation == Orientation.Vertical ? splitter.VerticalNode : splitter.HorizontalNode;
        }
        public static void SetNode(this Orientation orientation, C1DockTabControl tabControl, LeafNode value)
        {
            if (orientation == Orientation.Vertical)
            {
                tabControl.VerticalNode = value;
            }
            else
            {
                tabControl.HorizontalNode = value;
            }
        }
        public static void SetNode(this Orientation orientation, C1DockSplitter splitter, LeafNode value)
        {
            if (orientation == Orientation.Vertical)
            {
                splitter.VerticalNode = value;
            }
            else
            {
                splitter.HorizontalNode = value;
            }
        }


        /// <summary>
        /// Lo returns the parent's Lo child, and Hi returns its Hi child.
        /// </summary>
        public static Node GetChild(this Heading heading, ParentNode parent)
        {
            return heading == Heading.Lo ? parent.Lo : parent.Hi;
        }
        public static Node GetNode(this Heading heading, C1DockSplitter splitter)
        {
            return heading == Heading.Lo ? splitter.Lo : splitter.Hi;
        }
        /// <summary>
        /// Writes the splitter's Lo or Hi neighbour chosen by the heading.
        /// </summary>
        public static void SetNode(this Heading heading, C1DockSplitter splitter, Node value)
        {
            if (heading == Heading.Lo)
            {
                splitter.Lo = value;
            }
            else
            {
                splitter.Hi = value;
            }
        }

        #endregion
    }
}
