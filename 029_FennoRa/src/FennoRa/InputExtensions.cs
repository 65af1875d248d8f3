/*
 * Extension helpers for input: a transform that falls back to identity when TransformToVisual
 * throws, the application's root visual, the top-most ancestor found by climbing the visual tree
 * and through Popup parents, and a mouse-capture call.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace FennoRa
{
    internal static class InputExtensions
    {
        public static GeneralTransform C1TransformToVisual(this UIElement element, UIElement visual)
        {
            try
            {
                return element.TransformToVisual(visual);
            }
            catch
            {
                // On any failure the identity transform is returned, so callers map points
                // unchanged instead of catching.
                return new MatrixTransform { Matrix = Matrix.Identity };
            }
        }

        internal static UIElement C1GetRootVisual(this UIElement element)
        {
            return Application.Current.RootVisual;
        }

        internal static UIElement GetTopMostParent(this UIElement element)
        {
            DependencyObject dependencyObject = element;
            while (true)
            {
                DependencyObject parentDO = VisualTreeHelper.GetParent(dependencyObject);

                if (parentDO is UIElement)
                {
                    dependencyObject = (UIElement)parentDO;
                }
                else if (parentDO != null)
                {
                    dependencyObject = parentDO;
                }
                else
                {
                    FrameworkElement fe = dependencyObject as FrameworkElement;
                    // When the visual tree runs out, the climb goes on only if the logical parent
                    // is a Popup. Otherwise it stops, returning the last object, or null if that
                    // is not a UIElement.
                    if (fe == null || !(fe.Parent is Popup)) break;

                    dependencyObject = fe.Parent;
                }
            }

            return dependencyObject as UIElement;
        }

        internal static bool TryCaptureMouse(this UIElement element)
        {
            return element.CaptureMouse();
        }
    }
}
