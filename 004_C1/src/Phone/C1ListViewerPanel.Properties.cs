using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    public partial class C1ListViewerPanel
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to Fill. A change clears both cached ratios before UpdateZoom, so the new mode
        /// is computed from current sizes.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register(
                "Zoom",
                typeof(C1ZoomUnit),
                typeof(C1ListViewerPanel),
                new PropertyMetadata(C1ZoomUnit.Fill, (d, a) =>
                {
                    var panel = d as C1ListViewerPanel;

                    panel.InvalidateOneItemZoom();
                    panel.InvalidateFillZoom();

                    panel.UpdateZoom();
                }));

        #endregion

        #region Properties

        /// <summary>
        /// These properties forward to Owner, which must be set. Only ScrollViewer checks for a
        /// missing owner.
        /// </summary>
        public double ItemWidth
        {
            get
            {
                return Owner.ItemWidth;
            }
        }

        public double ItemHeight
        {
            get
            {
                return Owner.ItemHeight;
            }
        }

        public Thickness Padding
        {
            get
            {
                return Owner.Padding;
            }
        }

        public Orientation Orientation
        {
            get
            {
                return Owner.Orientation;
            }
        }

        public double ViewportGap
        {
            get
            {
                return Owner.ViewportGap;
            }
        }

        public double ViewportPreviewGap
        {
            get
            {
                return Owner.ViewportPreviewGap;
            }
        }

        protected ScrollViewer ScrollViewer
        {
            get
            {
                if (Owner != null)
                {
                    return Owner.ScrollViewer;
                }

                return null;
            }
        }

        internal C1ListViewerViewport Viewport
        {
            get
            {
                return _viewport;
            }
        }

        /// <summary>
        /// An unset (NaN) item size becomes infinity, so items size themselves on that axis.
        /// </summary>
        protected virtual Size MeasureSize
        {
            get
            {
                return new Size(
                    double.IsNaN(ItemWidth) ? double.PositiveInfinity: ItemWidth,
                    double.IsNaN(ItemHeight)
                        ? double.PositiveInfinity
                        : ItemHeight
                    );
            }
        }

        /// <summary>
        /// Generates, prepares and measures the container for item 0 at infinite size and in Full
        /// state, adding it as a child if needed. The result is cached until Refresh. With no
        /// items, or no C1ListViewerItem from the generator, it returns an empty size and caches
        /// nothing.
        /// </summary>
        internal Size EstimatedItemSize
        {
            get
            {
                if (_firstItemDesiredSize.HasValue)
                {
                    return _firstItemDesiredSize.Value;
                }
                    
                if (Owner.Items.Count > 0)
                {
                    // Children is read before using the generator, as in GeneratorForPanel. The
                    // value is unused.
                    var ignore = Children;
                    IItemContainerGenerator generator = this.ItemContainerGenerator;

                    bool isNewlyRealized;
                    GeneratorPosition position = generator.GeneratorPositionFromIndex(0);

                    using (generator.StartAt(position, GeneratorDirection.Forward, true))
                    {
                        C1ListViewerItem dummyItem = generator.GenerateNext(out isNewlyRealized) as C1ListViewerItem;
                        if (dummyItem != null)
                        {
                            dummyItem.State = C1ListBoxItemState.Full;
                            if (!this.Children.Contains(dummyItem))
                            {
                                this.AddInternalChild(dummyItem);
                            }

                            generator.PrepareItemContainer(dummyItem);
                            AfterItemPrepared(dummyItem);

                            dummyItem.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            _firstItemDesiredSize = dummyItem.DesiredSize;

                            return _firstItemDesiredSize.Value;
                        }
                    }
                }

                return new Size();
            }
        }

        /// <summary>
        /// Every item starts at the fixed item length or item 0's estimate, and is replaced once
        /// that item is measured. Example: 50 items with an estimate of 120 give a total of 6000
        /// until measured.
        /// </summary>
        internal AggregatingTable<double, DoubleSumAggregator> ScrollingTable
        {
            get
            {
                if (_table == null)
                {
                    var defaultSize = (double)(Orientation == Orientation.Vertical ? MeasureSize.Height != double.PositiveInfinity
                                    ? MeasureSize.Height
                                    : EstimatedItemSize.Height : MeasureSize.Width != double.PositiveInfinity 
                                    ? MeasureSize.Width
                                    : EstimatedItemSize.Width);

                    var lengths = new double[Owner.Items.Count];
                    for (int i = 0; i < lengths.Length; i++)
                    {
                        lengths[i] = defaultSize;
                    }

                    _table = new AggregatingTable<double, DoubleSumAggregator>(lengths);
                }

                return _table;
            }
        }

        /// <summary>
        /// Widest cross-axis length seen, in absolute units. It only grows until Refresh resets it
        /// to 0.
        /// </summary>
        internal double NonScrollingLength
        {
            get;
            set;
        }

        #endregion
    }
}
