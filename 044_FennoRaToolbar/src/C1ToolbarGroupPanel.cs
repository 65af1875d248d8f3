/*
 * Lays out the controls of a toolbar group in one of two modes. When every child is a
 * C1ToolbarStrip, the children are stacked as rows. Otherwise, the children are packed left to
 * right into columns. MeasureOverride first calls CheckLayout to choose the mode. In column mode,
 * it tries the enclosing group's size definitions in order until one fits the width. Measure
 * assigns each child a size state, measures it and stores the resulting columns in _groups.
 * ArrangeOverride then reads useOldLayout and _groups as the most recent measure left them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.Toolbar
{
    /// <summary>
    /// Panel for arranging C1ToolbarGroup controls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class C1ToolbarGroupPanel : Panel
    {
        #region Helper class
        /// <summary>
        /// One column of the layout: either a single Large control or up to three smaller controls
        /// stacked. Controls and Sizes are parallel lists, so Sizes[i] is the state given to
        /// Controls[i]. Size has the widest member's width and the summed height, and Measure later
        /// raises that height to the tallest column's.
        /// </summary>
        class CtrlGroup
        {
            private List<UIElement> _ctrls = new List<UIElement>();
            private List<C1ToolbarControlSize> _sizes = new List<C1ToolbarControlSize>();

            public Size Size { get; set; }
            public List<UIElement> Controls
            {
                get
                {
                    return this._ctrls;
                }
            }
            public List<C1ToolbarControlSize> Sizes
            {
                get
                {
                    return this._sizes;
                }
            }
        }
        #endregion

        /// <summary>
        /// Measure fills this list and ArrangeOverride reads it. Each Measure call clears it first,
        /// so only the last measure attempt's packing is arranged.
        /// </summary>
        private List<CtrlGroup> _groups = new List<CtrlGroup>();
        /// <summary>
        /// Row count for the strip layout. OldMeasure sets it to the child count whenever there are
        /// children, and OldArrange divides the final height by it.
        /// </summary>
        private int nrows = 3;
        /// <summary>
        /// Recomputed by CheckLayout on every measure pass. ArrangeOverride uses whatever value the
        /// last measure left.
        /// </summary>
        private bool useOldLayout;

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToolbarGroupPanel" /> class.
        /// </summary>
        public C1ToolbarGroupPanel()
        {
        }
        #endregion

        /// <summary>
        /// True when the width chosen by the last column-mode measure still exceeds the available
        /// width. The strip layout path never updates it.
        /// </summary>
        internal bool IsCollapsed { get; private set; }

        /// <summary>
        /// Recursively walks up the visual tree and returns the nearest ancestor of type T, or null
        /// at the root. The starting element itself is never tested.
        /// </summary>
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //check if the parent matches the type we're looking for
            if (parentObject == null) return null;

            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return FindParent<T>(parentObject);
            }
        }

        /// <summary>
        /// Returns the GroupSizeDefinitions of the nearest C1ToolbarGroup visual ancestor. If there
        /// is none, it falls back to the logical Parent of the first child. It returns null when
        /// neither route finds a group.
        /// </summary>
        private System.Collections.ObjectModel.Collection<C1ToolbarGroupSizeDefinition> GetControlSizes()
        {
            C1ToolbarGroup group = FindParent<C1ToolbarGroup>(this);
            if (group != null)
            {
                return group.GroupSizeDefinitions;
            }
            else
            {
                if (Children.Count > 0)
                {
                    FrameworkElement c = Children[0] as FrameworkElement;
                    if (c!=null)
                    {
                        C1ToolbarGroup g = c.Parent as C1ToolbarGroup;
                        if (g!=null)
                        {
                            return g.GroupSizeDefinitions;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Measure panel's child elements.
        /// </summary>
        /// <param name="availableSize">Size available for panel's child elements during the measure pass</param>
        /// <returns>Desired size for the panel</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Must run before the branch, because it sets the mode that both measure and arrange
            // follow.
            CheckLayout();
            if (useOldLayout)
            {
                return OldMeasure(availableSize);
            }
            else
            {
                Size desired = new Size();

                var sizes = GetControlSizes();

                // if no sizes have been set (backward compatibility)...
                if (sizes != null && sizes.Count > 0)
                {
                    // Definitions are tried in order, and the loop stops at the first one whose
                    // width fits. For example, with 300 available, a first definition measuring
                    // 420 and a second measuring 280, it stops at the second. If none fits,
                    // desired and the children's states come from the last definition tried.
                    // Definitions with null ControlSizes are skipped.
                    foreach (C1ToolbarGroupSizeDefinition gs in sizes)
                    {
                        if (gs.ControlSizes != null)
                        {
                            // Passing true keeps drop-downs at the size the definition gives them
                            // instead of their own default.
                            desired = Measure(true, gs.ControlSizes.ToArray());
                            if (desired.Width <= availableSize.Width)
                                break; // DONE! Found good fit...
                        }
                    }
                }
                else
                {
                    // no group sizes defined....first control large, the rest medium
                    desired = Measure(false, C1ToolbarControlSize.Large, C1ToolbarControlSize.Medium);

                    // still too big! first control large, the rest small...
                    if (desired.Width > availableSize.Width)
                    {
                        // The second fallback attempt. The first child stays Large and every later
                        // child becomes Small, because Measure carries the last state forward.
                        desired = Measure(false, C1ToolbarControlSize.Large, C1ToolbarControlSize.Small);
                    }
                }


                // Compares against the width that was actually kept, which may be the last failed
                // attempt.
                IsCollapsed = desired.Width > availableSize.Width;
                return desired;
            }
        }

        /// <summary>
        /// Child i takes states[i]; children past the end of states reuse the last given state.
        /// With states (Large, Medium) and five children, the result is Large, Medium, Medium,
        /// Medium, Medium. With no states at all, every child is Small.
        /// </summary>
        private Size Measure(bool hasSizes, params C1ToolbarControlSize[] states)
        {
            Size desired = new Size();

            int count = Children.Count;
            _groups.Clear();

            if (count > 0)
            {
                CtrlGroup group = new CtrlGroup();

                C1ToolbarControlSize defaultSize = C1ToolbarControlSize.Small;

                // first pass -- assign sizes and group controls according to large vs. medium/small
                for (int i = 0; i < count; i++)
                {
                    UIElement child = Children[i];

                    C1ToolbarControlSize state = defaultSize;

                    // Updating defaultSize here is what carries the last state forward to later
                    // children.
                    if (states != null && i < states.Length)
                    {
                        defaultSize = state = states[i];
                    }

                    // Without size definitions, a drop-down picks its own size. This does not
                    // change defaultSize for the children after it.
                    if (child is C1ToolbarDropDown && !hasSizes)
                    {
                        C1ToolbarDropDown dd = (C1ToolbarDropDown)child;
                        state = dd.GetDefaultControlSize();
                    }

                    if (child is IC1ToolbarControl)
                    {
                        ((IC1ToolbarControl)child).ChangeState(state.ToString());
                    }

                    // Infinite space lets DesiredSize report the control's natural size in its new
                    // state.
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                    // controls may be wrapped! we need to check their children...

                    if (!(child is IC1ToolbarControl) && VisualTreeHelper.GetChildrenCount(child) > 0)
                    {
                        // A wrapped control is found as the first visual child. It is re-measured
                        // after its state change so that DesiredSize matches the new state.
                        DependencyObject subchild = VisualTreeHelper.GetChild(child, 0);

                        if (subchild is IC1ToolbarControl)
                        {
                            ((IC1ToolbarControl)subchild).ChangeState(state.ToString());
                            child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        }
                    }

                    // A Large control always gets a column of its own, and any pending partial
                    // column is flushed first. For example, Small, Small, Large, Small gives the
                    // columns [S,S], [L], [S].
                    if (state == C1ToolbarControlSize.Large)
                    {
                        if (group.Controls.Count > 0)
                        {
                            _groups.Add(group);
                            group = new CtrlGroup();
                        }

                        group.Size = child.DesiredSize;

                        group.Controls.Add(child);
                        group.Sizes.Add(state);
                        _groups.Add(group);
                        group = new CtrlGroup();
                    }
                    else
                    {
                        // A column is as wide as its widest member and as tall as its members
                        // stacked.
                        group.Size = new Size(Math.Max(group.Size.Width, child.DesiredSize.Width),
                            group.Size.Height + child.DesiredSize.Height);

                        group.Controls.Add(child);
                        group.Sizes.Add(state);

                        // Columns of non-Large controls are closed at three controls.
                        if (group.Controls.Count >= 3)
                        {
                            _groups.Add(group);
                            group = new CtrlGroup();
                        }
                    }
                }

                // Keeps the trailing partial column, which may hold one or two controls.
                if (group.Controls.Count > 0)
                {
                    _groups.Add(group);
                }

                // measure parent based on all groups...
                for (int i = 0; i < _groups.Count; i++)
                {
                    // The panel is as tall as the tallest column and as wide as all columns side
                    // by side.
                    desired.Height = Math.Max(desired.Height, _groups[i].Size.Height);
                    desired.Width += _groups[i].Size.Width;
                }

                // set all groups to the same height 
                // as the tallest group:
                for (int i = 0; i < _groups.Count; i++)
                {
                    // Equalizing heights lets a lone Large control stretch to the full panel
                    // height when arranged.
                    _groups[i].Size = new Size(_groups[i].Size.Width, desired.Height);
                }
            }

            return desired;
        }

        /// <summary>
        /// Arrange panel's child elements.
        /// </summary>
        /// <param name="finalSize">Size available for panel's child elements 
        /// during the arrange pass</param>
        /// <returns>Size to arrange panel as part of the final layout</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (useOldLayout)
            {
                return OldArrange(finalSize);
            }
            else
            {
                double currentWidth = 0d;

                foreach (CtrlGroup cg in _groups)
                {
                    double currentHeight = 0d;

                    for (int i = 0; i < cg.Controls.Count; i++)
                    {
                        // The taller of the final height and the column height. Only
                        // single-control columns use it, to fill the height.
                        double size = Math.Max(finalSize.Height, cg.Size.Height);
                        UIElement child = cg.Controls[i];
                        C1ToolbarControlSize state = cg.Sizes[i];

                        if (cg.Controls.Count == 1)
                        {
                            child.Arrange(new Rect(currentWidth, currentHeight, cg.Size.Width, size));
                        }
                        else
                        {
                            // Stacked controls get the column width and their own desired height,
                            // placed one below another from the top.
                            child.Arrange(new Rect(currentWidth, currentHeight, cg.Size.Width, child.DesiredSize.Height));
                        }

                        currentHeight += child.DesiredSize.Height;
                    }

                    currentWidth += cg.Size.Width;
                }


                // Reports finalSize whatever the total width of the columns.
                return finalSize;
            }

        }

        /// <summary>
        /// The strip layout is chosen only when every child is a C1ToolbarStrip. An empty Children
        /// collection also selects it, and OldMeasure then returns a zero size.
        /// </summary>
        private void CheckLayout()
        {
            useOldLayout = true;

            foreach (UIElement child in Children)
            {
                if (!(child is C1ToolbarStrip))
                {
                    useOldLayout = false;
                    break;
                }
            }
        }

        private Size OldMeasure(Size availableSize)
        {
            int count = Children.Count;
            Size desired = new Size();

            if (count > 0)
            {
                nrows = count;

                double width = availableSize.Width;
                width = width * nrows / count;

                double height = availableSize.Height;
                // Each child is measured against an equal share of the available height. For
                // example, three strips in 90 units are each measured with a height of 30.
                height = height / nrows;

                double maxWidth = 0.0;
                double totalWidth = 0.0;

                foreach (UIElement child in Children)
                {
                    child.Measure(new Size(double.PositiveInfinity, height));

                    // When the width is finite, a child wider than the available width is measured
                    // again, constrained to that width.
                    if (!double.IsInfinity(availableSize.Width))
                    {
                        double maxRc = availableSize.Width;

                        if (child.DesiredSize.Width > maxRc)
                        {
                            child.Measure(new Size(maxRc, height));
                        }

                        maxWidth = Math.Max(maxWidth, child.DesiredSize.Width);
                    }

                    totalWidth = Math.Max(totalWidth, child.DesiredSize.Width);

                    desired.Width = desired.Width + child.DesiredSize.Width;
                    desired.Height = Math.Max(desired.Height, child.DesiredSize.Height);
                }

                // The running sum in desired.Width is replaced, so the result is the widest
                // child's width. The height is the tallest child times the row count; for example,
                // children 20, 25 and 22 high over 3 rows give 75.
                desired.Width = maxWidth;
                desired.Width = Math.Max(desired.Width, totalWidth);
                desired.Height = desired.Height * nrows;
            }

            return desired;
        }

        private Size OldArrange(Size finalSize)
        {
            double x = 0;
            double y = 0;

            int count = Children.Count;
            // Each child sits at x 0 at the top of its own equal slice, at its desired size. For
            // example, a height of 90 with 3 strips places them at y 0, 30 and 60.
            double height = finalSize.Height / nrows;

            for (int i = 0; i < count; i++)
            {
                UIElement child = Children[i];
                Size desired = child.DesiredSize;
                child.Arrange(new Rect(x, y, desired.Width, desired.Height));
                y = y + height;
            }

            return finalSize;
        }
    }
}
