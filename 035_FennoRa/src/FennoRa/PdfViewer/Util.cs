using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Windows.Documents;

#if FENNORA
namespace FennoRa.PdfViewer
#else
namespace C1.Phone.PdfViewer
#endif
{
    internal static class Util
    {
        public static void CopyTo(Stream source, Stream destination)
        {
            byte[] buffer = new byte[4096];
            int read;

            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Row-vector product: matrix1 is applied first, then matrix2, which matches the way PDF
        /// concatenates matrices.
        /// </summary>
        public static Matrix AppendMatrix(Matrix matrix1, Matrix matrix2)
        {
            return new Matrix(
                matrix1.M11 * matrix2.M11 + matrix1.M12 * matrix2.M21,
                matrix1.M11 * matrix2.M12 + matrix1.M12 * matrix2.M22,
                matrix1.M21 * matrix2.M11 + matrix1.M22 * matrix2.M21,
                matrix1.M21 * matrix2.M12 + matrix1.M22 * matrix2.M22,
                matrix1.OffsetX * matrix2.M11 + matrix1.OffsetY * matrix2.M21 + matrix2.OffsetX,
                matrix1.OffsetX * matrix2.M12 + matrix1.OffsetY * matrix2.M22 + matrix2.OffsetY);
        }

        /// <summary>
        /// Inverse of the 2x3 affine matrix. A zero determinant leads to infinite or NaN entries,
        /// not an exception.
        /// </summary>
        public static Matrix GetInverse(this Matrix m)
        {
            double det = m.M11 * m.M22 - m.M12 * m.M21;
            double invDet = 1 / det;
            return new Matrix(
                 m.M22 * invDet,
                -m.M12 * invDet,
                -m.M21 * invDet,
                 m.M11 * invDet,
                (m.M21 * m.OffsetY - m.OffsetX * m.M22) * invDet,
                (m.OffsetX * m.M12 - m.M11 * m.OffsetY) * invDet);
        }

        public static double ParseDouble(object obj)
        {
            double d;
            if (TryParseDouble(obj, out d))
            {
                return d;
            }
            throw new Exception("Cannot parse double.");
        }

        public static bool TryParseDouble(object obj, out double d)
        {
            // Boxed float and int values cannot be unboxed directly as double, so they are
            // converted instead.
            if (obj is float || obj is int)
            {
                d = Convert.ToDouble(obj);
                return true;
            }

            if (obj is double)
            {
                d = (double)obj;
                return true;
            }

            // Invariant culture, so "1.5" parses the same way under every locale.
            return double.TryParse(obj.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out d);
        }

        /// <summary>
        /// A single shared TextBlock is reused and returned on every call, so a caller must finish
        /// with it before the next CopyFrom.
        /// </summary>
        readonly static TextBlock _textblock = new TextBlock();
        static Stack<Run> _runPool = new Stack<Run>();

        internal static TextBlock CopyFrom(TextBlock srcTextBlock)
        {
            _textblock.VerticalAlignment = srcTextBlock.VerticalAlignment;
            _textblock.HorizontalAlignment = srcTextBlock.HorizontalAlignment;
            _textblock.RenderTransform = srcTextBlock.RenderTransform;
            _textblock.FontSize = srcTextBlock.FontSize;
            _textblock.FontWeight = srcTextBlock.FontWeight;
            _textblock.FontStyle = srcTextBlock.FontStyle;
            _textblock.FontFamily = srcTextBlock.FontFamily;
            _textblock.FontStretch = srcTextBlock.FontStretch;
            _textblock.LineHeight = srcTextBlock.LineHeight;
            _textblock.LineStackingStrategy = srcTextBlock.LineStackingStrategy;
            _textblock.SetFontSource(srcTextBlock.FontSource());

            // With one inline, copying Text is enough. Otherwise the runs are resized to the same
            // count and each run's text and size are copied.
            if (srcTextBlock.Inlines.Count == 1)
            {
                _textblock.Text = srcTextBlock.Text;
            }
            else
            {
                SetReturnRuns(srcTextBlock.Inlines.Count);

                var objTextInline = srcTextBlock.Inlines.ToArray();
                var myTextInline = _textblock.Inlines.ToArray();

                for (int i = 0; i < srcTextBlock.Inlines.Count; i++)
                {
                    var objRun = objTextInline[i] as System.Windows.Documents.Run;
                    var myRun = myTextInline[i] as System.Windows.Documents.Run;
                    myRun.Text = objRun.Text;
                    myRun.FontSize = objRun.FontSize;
                }
            }

            return _textblock;
        }

        /// <summary>
        /// Changes the shared block's run count to match the target, keeping the runs it removes in
        /// a pool for reuse.
        /// </summary>
        private static void SetReturnRuns(int count)
        {
            if (_textblock.Inlines.Count > count)
            {
                var runs = _textblock.Inlines.Cast<Run>().ToArray();

                for (var i = _textblock.Inlines.Count - 1; i >= count; i--)
                {
                    var run = runs[i];
                    _textblock.Inlines.Remove(run);
                    _runPool.Push(run);
                }
            }
            else if (_textblock.Inlines.Count < count)
            {
                for (var i = _textblock.Inlines.Count; i < count; i++)
                {
                    Run run = null;
                    if (_runPool.Count > 0)
                    {
                        run = _runPool.Pop();
                    }
                    if (run == null)
                    {
                        run = new System.Windows.Documents.Run();
                    }
                    _textblock.Inlines.Add(run);
                }
            }
        }

        public static ImageSource CreateImageSource(Stream stream)
        {
            BitmapImage imageSource = new BitmapImage();
            imageSource.SetSource(stream);
            return imageSource;
        }

        public static PointCollection Clone(this PointCollection pc)
        {
            PointCollection pc1 = new PointCollection();
            foreach (var v in pc) pc1.Add(v);
            return pc1;
        }
    }
}
