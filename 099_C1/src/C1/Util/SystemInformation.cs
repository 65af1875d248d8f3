/*
 * Caches display metrics for the grid's drawing code and supplies small GDI+ image and text
 * helpers. SystemInformation fills every cached value in one GetInfo pass, started by whichever
 * getter first finds its field still at the -1 or null sentinel. CFGraphics can key out one color
 * and centers an image in its cell without scaling it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace C1.Util
{
    internal class SystemInformation
    {
        private static int _vsbw = -1;
        private static int _hsbh = -1;
        private static int _btnSize = -1;
        private static float _dpi = -1;
        private static Font _font;

        /// <summary>
        /// Reads the DPI from a Graphics on a throwaway 1x1 bitmap and derives all the sizes from
        /// it, so each getter depends on this single pass setting its field.
        /// </summary>
        private static void GetInfo()
        {
            // initialize
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                _dpi = g.DpiX;
            }
            // Width and height share one value, e.g. 96 DPI gives 13 and 144 DPI gives 15.
            _vsbw = _hsbh = GetScrollbarSize(_dpi);
            _btnSize = GetComboButtonSize(_dpi);

            // SystemFonts.DefaultFont does not return expected value...
            using (TextBox box = new TextBox())
            {
                // The font of a new TextBox is kept as the default, and the reference is kept
                // after the box is disposed.
                _font = box.Font;
            }
        }
        
        internal static int VerticalScrollBarWidth
        {
            get
            {
                if (_vsbw < 0) GetInfo();
                return _vsbw;
            }
        }

        internal static int HorizontalScrollBarHeight
        {
            get
            {
                if (_hsbh < 0) GetInfo();
                return _hsbh;
            }
        }

        internal static Font DefaultFont
        {
            get
            {
                if (_font == null) GetInfo();
                return _font;
            }
        }

        internal static int DoubleClickTime
        {
            get
            {
                return 500;
            }
        }

        internal static int ComboButtonSize
        {
            get
            {
                if (_btnSize < 0) GetInfo();
                return _btnSize;
            }
        }

        //size of the ScrollBar button
        private static int GetScrollbarSize(float dpi)
        {
            // Thresholds are tested from the highest down: 192 and above gives 25, 128 up to 192
            // gives 15, anything lower gives 13.
            if (dpi >= 192)
                return 25;
            else if (dpi >= 128)
                return 15;
            return 13;
        }

        //the button size of the ComboBox
        private static int GetComboButtonSize(float dpi)
        {
            // ControlPaint.DrawComboButton uses this as the half-width of the widest triangle row,
            // e.g. 3 at 96 DPI.
            if (dpi >= 192)
                return 7;
            else if (dpi >= 128)
                return 4;
            return 3;
        }
    }

    internal class CFGraphics
    {
        internal static ImageAttributes _attEmpty = new ImageAttributes();

        internal static void DrawString(Graphics g, string s, Font f, Brush b, Rectangle r, StringFormat fmt)
        {
            g.DrawString(s, f, b, r, fmt);
        }

        internal static SizeF MeasureString(Graphics g, string s, Font f, int wid, StringFormat sf)
        {
            return g.MeasureString(s, f);
        }

        internal static void DrawImage(Graphics g, Image img, Rectangle rc, Color transparent)
        {
            // setup ImageAttributes to get rid of image border
            ImageAttributes att = new ImageAttributes();
            // Color.Transparent means no key is set; otherwise the same low and high bound makes
            // only that color transparent.
            if (transparent != Color.Transparent)
            {
                att.SetColorKey(transparent, transparent);
            }
            DrawImage(g, img, rc, att);
        }
        internal static void DrawImage(Graphics g, Image img, Rectangle rimg, Rectangle rsrc, Color transparent)
        {
            // setup ImageAttributes to get rid of image border
            ImageAttributes att = new ImageAttributes();
            if (transparent != Color.Transparent)
            {
                att.SetColorKey(transparent, transparent);
            }
            g.DrawImage(img, rimg, rsrc.X, rsrc.Y, rsrc.Width, rsrc.Height, GraphicsUnit.Pixel, att);
        }

        internal static void DrawImage(Graphics g, Image img, Rectangle rc)
        {
            DrawImage(g, img, rc, _attEmpty);
        }

        // normal image with transparent background
        internal static void DrawImage(Graphics g, Image img, Rectangle rc, ImageAttributes att)
        {
            // center image in rectangle
            int clip = (rc.Width - img.Width) / 2;
            // Only the origin moves: a 12-pixel image in a 20-pixel cell shifts right by 4, while
            // a wider image is not shifted.
            if (clip > 0) rc.X += clip;
            clip = (rc.Height - img.Height) / 2;
            if (clip > 0) rc.Y += clip;

            // The source rectangle is the same size as the destination, so the image is drawn
            // unscaled and is cropped to the cell if it is larger.
            g.DrawImage(img, rc, 0, 0, rc.Width, rc.Height, GraphicsUnit.Pixel, att);
        }
    }
}
