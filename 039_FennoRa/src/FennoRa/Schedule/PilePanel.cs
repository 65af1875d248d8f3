using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents a panel displaying child elements piled on top of each other. 
    /// </summary>
    public class PilePanel : Panel
    {
        /// <summary>
        /// Creates a new instance of the <see cref="PilePanel"/> class.
        /// </summary>
        public PilePanel()
        {
        }

        /// <summary>
        /// Provides the behavior for the Arrange pass of Silverlight layout. Classes can override this method
        /// to define their own Arrange pass behavior.
        /// </summary>
        /// <param name="arrangeSize">Size that the object computes to be used for arranging child objects.</param>
        /// <returns>The size that is used.</returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var coll = Children;
            // Every visible child gets the full rectangle, so children overlap and later ones are
            // drawn on top.
            Rect r = new Rect(new Point(0, 0), arrangeSize);
            for (int i = 0, count = coll.Count; i < count; i++)
            {
                UIElement e = coll[i];
                if (e.Visibility == Visibility.Visible)
                    e.Arrange(r);
            }
            return arrangeSize;
        }

        /// <summary>
        /// Provides the behavior for the Measure pass of Silverlight layout. Classes can override this method
        /// to define their own Measure pass behavior.
        /// </summary>
        /// <param name="constraint">The available size of the panel.</param>
        /// <returns>The size that is required.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Every visible child is measured with the whole constraint. Width and height are
            // maximised separately, e.g. children of 100x20 and 50x40 give 100x40. Collapsed
            // children add nothing.
            double width = 0;
            double height = 0;
            var coll = Children;
            for (int i = 0, count = coll.Count; i < count; i++)
            {
                UIElement e = coll[i];
                if (e.Visibility == Visibility.Visible)
                {
                    e.Measure(constraint);
                    width = Math.Max(width, e.DesiredSize.Width);
                    height = Math.Max(height, e.DesiredSize.Height);
                }
            }
            return new Size(width, height);
        }
    }
}
