using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FennoRa.Imaging
{
    /// <summary>
    /// The image that a <see cref="C1Bitmap"/> shows, and that takes a new source each time the
    /// bitmap changes or its animation moves on. The plug-in's bitmap image takes a source as often
    /// as it is set; the framework's takes one, so each source is read into a new bitmap image shown
    /// through one drawing image, which the elements that show it keep.
    /// </summary>
    internal sealed class DisplayImage
    {
        readonly ImageDrawing _drawing = new ImageDrawing();
        readonly DrawingImage _image;

        public DisplayImage()
        {
            _image = new DrawingImage(_drawing);
        }

        public void SetSource(Stream stream)
        {
            var bitmap = new BitmapImage();
            bitmap.SetSource(stream);
            _drawing.Rect = new Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
            _drawing.ImageSource = bitmap;
        }

        public static implicit operator ImageSource(DisplayImage image)
        {
            return image._image;
        }
    }
}
