/*
 * Holds print settings as public fields: scale mode, document name, margin and page limit.
 */
using System.Windows;

namespace FennoRa.FlexGrid
{
    internal class PrintParameters
    {
        public ScaleMode _scaleMode;
        public string _docName = string.Empty;
        public Thickness _margin = new Thickness(96);
        public int _maxPages = 100;
    }
}
