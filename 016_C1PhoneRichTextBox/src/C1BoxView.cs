using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// A wrapper around content views that allows them to be sized or border
    /// and/or margin.
    /// </summary>
    public class C1BoxView : C1TextElementView
    {
        // Whether or not to fill the box by default
        internal bool Expand { get; set; }
        // Ignore margins (for whatever reason)
        internal bool PaddingOnly { get; set; }
        // Atypical border rendering for tables
        internal bool TableBorder { get; set; }

        // Calculated margin (positive if necessary)
        Thickness Margin { get { return PaddingOnly ? new Thickness() : Element.Margin.MakePositive(); } }
        // Calculated padding (positive if necessary)
        Thickness Padding { get { return Element.Padding.MakePositive(); } }
        // Calculated border (positive if necessary)
        Thickness Border
        {
            get
            {
                // PaddingOnly drops the border as well as the margin, so only padding takes up
                // space.
                if (PaddingOnly)
                    return new Thickness();

                Thickness thickness = Element.BorderThickness.MakePositive();

                C1Table table = Element as C1Table;
                // Halving applies only to a table in collapsed-border mode drawn with table border
                // rendering; an all-zero thickness skips the halving.
                if (TableBorder && table != null && table.BorderCollapse &&
                    thickness != new Thickness())
                {
                    // With collapsed borders two adjacent cells share one border line, so each
                    // side keeps half, rounded down: a thickness of 5 gives 2 per side, and 1
                    // gives 0.
                    thickness.Left = Math.Floor(thickness.Left / 2d);
                    thickness.Right = Math.Floor(thickness.Right / 2d);
                    thickness.Top = Math.Floor(thickness.Top / 2d);
                    thickness.Bottom = Math.Floor(thickness.Bottom / 2d);
                }

                return thickness;
            }
        }
        // Minimum width is the greatest of specified width, or the width of contained text
        internal override double MinimumWidth { get { return Math.Max(Content.MinimumWidth, CalculatedWidth) + HorizontalBox; } }
        // Preferred width is the greatest of specified width, or the width of contained text
        internal override double PreferredWidth { get { return Math.Max(Content.PreferredWidth, CalculatedWidth) + HorizontalBox; } }
        // Calculated, unscaled width
        double CalculatedWidth
        {
            get
            {
                C1Length width = Element.Width;
                // Only an absolute width counts here; a percentage width contributes 0 and is
                // resolved against the container in ComputeLength.
                return width.IsAbsolute ? Element.Width.Value : 0;
            }
        }

        // Location of the border stowed by the GetRectFromPosition call for later use when painting
        Point _borderPosition;
        // Flyweight dictionary - one border can be used at most once per frame per presenter
        Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Border>> _borders = new Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Border>>();

        public C1BoxView(C1TextElementView content)
            : base(content.ViewManager, content.Element)
        {
            Expand = true;
            Content = content;
            AddInternalChild(content);
        }

        // Specific case layout. No height support is needed here.
        internal override void Layout(LayoutContext context)
        {
            bool collapsed = Element.IsCollapsed;

            Size size = new Size();
            if (!collapsed)
            {
                // Margin, border and padding all lie between the box edge and its content, so a
                // margin of 10, border 2 and padding 3 on the left puts the content at X = 15.
                Point relativeOrigin = new Point(Margin.Left + Border.Left + Padding.Left,
                                                 Margin.Top + Border.Top + Padding.Top);
                foreach (C1TextElementView child in Children)
                {
                    // The lambda captures a constant computed once per layout, so the child's
                    // origin stays fixed until the next Layout replaces the delegate.
                    child.DeferredRelativeOrigin = () => relativeOrigin;
                    child.Layout(context);
                    size = new Size(Math.Max(size.Width, child.DesiredSize.Width),
                                    Math.Max(size.Height, child.DesiredSize.Height));
                }
            }

            // Absolute width and height act as minimums; larger content still grows the box.
            if (!collapsed)
                size = new Size(Math.Max(size.Width, Element.Width.IsAbsolute ? Element.Width.Value : 0),
                                Math.Max(size.Height, Element.Height.IsAbsolute ? Element.Height.Value : 0));

            // A collapsed element takes no space at all, box overhead included.
            DesiredSize = collapsed ? size : AddBox(size);
        }

        internal override void PaintOverride(C1PaintingContext context)
        {
            // Create a border once, keep it alive through this layout generation. It is possible to
            // have more than one presenter per layout generation, that is why the dictionary is keyed
            // by presenter, and that is why the generation check is needed.
            KeyValuePair<uint, Border> state;
            // A cached border is reused only when it belongs to this presenter and to the current
            // layout generation; anything else rebuilds it.
            if (!_borders.TryGetValue(context.Presenter, out state) ||
                state.Key != ViewManager.LayoutGeneration)
            {
                Border border = null;
                Brush background = Element.Background;
                Brush borderBrush = Element.BorderBrush;
                Thickness borderThickness = Border;

                // No Border is created when nothing would show, and a null value is still cached
                // so the check is not repeated this generation.
                if (background.IsVisible() ||
                    borderBrush.IsVisible() && borderThickness != new Thickness())
                {
                    // An expanding box fills its container, otherwise it uses only its own desired
                    // size.
                    Size containerSize = Expand ? GetContainerSize(Origin.Y) : DesiredSize;
                    Thickness margin = Margin;

                    border = new Border
                        {
                            BorderThickness = borderThickness,
                            CornerRadius = Element.CornerRadius,
                            BorderBrush = borderBrush,
                            Background = background,
                            Width = Math.Max(0, containerSize.Width - margin.Left - margin.Right),
                            Height = Math.Max(0, containerSize.Height - margin.Top - margin.Bottom)
                        };

                    // The position is stored at the time the border is built and reused by every
                    // later paint in the same generation.
                    _borderPosition = new Point(Origin.X + margin.Left, Origin.Y + margin.Top);
                }

                // The entry is stored even when border is null, marking this presenter as handled
                // for the current generation.
                state = new KeyValuePair<uint, Border>(ViewManager.LayoutGeneration, border);
                _borders[context.Presenter] = state;
            }

            // Paint the border, if any
            if (state.Value != null)
                context.Presenter.Paint(_borderPosition.X, _borderPosition.Y, true, state.Value);

            // Children paint after the border so the background stays behind them.
            foreach (C1TextElementView child in Children)
                child.Paint(context);
        }

        // Overridden to account for width and this box
        internal override Size GetChildAvailableSize(C1TextElementView child, double height)
        {
            Size size = base.GetChildAvailableSize(child, height);

            // Box overhead is removed before the width rule is applied, and the remainder never
            // goes below 0.
            size.Width = ComputeLength(Element.Width, Math.Max(size.Width - HorizontalBox, 0));

            return size;
        }

        // Overridden to account for width and this box
        internal override Size GetChildContainerSize(C1TextElementView child, double height)
        {
            Size size = base.GetChildContainerSize(child, height);

            // Both axes are resolved here, unlike the available size, which only narrows the
            // width.
            return new Size(ComputeLength(Element.Width, Math.Max(size.Width - HorizontalBox, 0)),
                            ComputeLength(Element.Height, Math.Max(size.Height - VerticalBox, 0)));
        }

        // Resolve a given length to available size.
        double ComputeLength(C1Length length, double available)
        {
            // If there's a parent, and it's not used for containment, then assume the parent will
            // resize the box upon layout.
            if (Parent != null && (Parent.Element == Element))
                return available;

            // A pixel length is capped at the space available; a percentage scales it, so 50
            // percent of 300 gives 150; any other unit takes all of it.
            switch (length.UnitType)
            {
                case C1LengthUnitType.Pixel:   return Math.Min(length.Value, available);
                case C1LengthUnitType.Percent: return available * length.Value / 100;
                default:                       return available;
            }
        }

        // Computers the amount horizontal space the box definition takes up
        double HorizontalBox
        {
            get
            {
                Thickness margin = Margin;
                // Right margin comes from the Margin property again rather than the local copy;
                // both hold the same value.
                return (margin.Left + Border.Left + Padding.Left +
                        Padding.Right + Border.Right + Margin.Right);
            }
        }

        // Computers the amount vertical space the box definition takes up
        double VerticalBox
        {
            get
            {
                Thickness margin = Margin;
                return (margin.Top + Border.Top + Padding.Top +
                        Padding.Bottom + Border.Bottom + Margin.Bottom);
            }
        }

        // Returns an altered size that includes the box dimensions
        Size AddBox(Size size)
        {
            // Adds six components per axis, so margin 10, border 2 and padding 3 on each side add
            // 30.
            return new Size(size.Width + HorizontalBox, size.Height + VerticalBox);
        }
    }
}
