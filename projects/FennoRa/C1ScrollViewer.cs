using System.Windows;
using System.Windows.Controls;

namespace FennoRa
{
    /// <summary>
    /// A scroll viewer that also scrolls when its content is dragged with a finger, and goes on
    /// for a while after the finger leaves.
    /// </summary>
    public class C1ScrollViewer : ScrollViewer
    {
        public C1ScrollViewer()
        {
            var drag = new C1DragHelper(this, C1DragHelperMode.TranslateXY | C1DragHelperMode.Inertia | C1DragHelperMode.TranslateRailX
                | C1DragHelperMode.TranslateRailY | C1DragHelperMode.Touch, 4, false, true);
            drag.DragDelta += (s, e) =>
            {
                ScrollToHorizontalOffset(HorizontalOffset - e.DeltaTranslation.X);
                ScrollToVerticalOffset(VerticalOffset - e.DeltaTranslation.Y);
            };
        }
    }
}
