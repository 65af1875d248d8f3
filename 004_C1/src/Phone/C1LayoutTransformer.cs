using System.Windows.Controls;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Shows its content with the transform of its LayoutTransform property applied before layout,
    /// so that the transformed content takes the room it covers (a rotated text stands upright in
    /// a column, a scaled page takes its scaled size in a scroll viewer).
    /// </summary>
    /// <remarks>The presentation framework transforms before layout for every element; this control
    /// gives that transform a host whose template is only the content.</remarks>
    public class C1LayoutTransformer : ContentControl
    {
        public C1LayoutTransformer()
        {
            DefaultStyleKey = typeof(C1LayoutTransformer);
            Focusable = false;
        }
    }
}
