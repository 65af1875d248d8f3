using System;
using System.Globalization;
using System.Windows.Data;
using FennoRa.PdfViewer.Resources;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Text of an item of the toolbar's zoom list: a view mode by its name, a zoom factor as a
    /// whole percentage (1.5 gives "150%").
    /// </summary>
    internal class PdfZoomConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ViewMode)
            {
                switch ((ViewMode)value)
                {
                    case ViewMode.OnePage: return FennoRa_PdfViewer.ViewMode_OnePage;
                    case ViewMode.FitWidth: return FennoRa_PdfViewer.ViewMode_FitWidth;
                    case ViewMode.TwoPages: return FennoRa_PdfViewer.ViewMode_TwoPages;
                    default: return FennoRa_PdfViewer.ViewMode_Normal;
                }
            }
            if (value is double)
            {
                return Math.Round((double)value * 100).ToString(CultureInfo.InvariantCulture) + "%";
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ZoomTypeConverter().ConvertFrom(null, culture, value);
        }
    }
}
