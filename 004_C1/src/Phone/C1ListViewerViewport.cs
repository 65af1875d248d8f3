using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Holds the ranges and area from the last MeasureOverride. Refresh sets the indices to -1 and
    /// the area to Rect.Empty.
    /// </summary>
    internal class C1ListViewerViewport : INotifyPropertyChanged
    {
        private C1ListViewerPanel _panel;

        internal C1ListViewerViewport(C1ListViewerPanel panel)
        {
            _panel = panel;
        }

        /// <summary>
        /// Visible area in absolute (unzoomed) units.
        /// </summary>
        public Rect Dimensions
        {
            get;
            internal set;
        }

        /// <summary>
        /// Start and end of the realized range, widened by ViewportPreviewGap.
        /// </summary>
        public int StartPosition
        {
            get;
            internal set;
        }

        public int EndPosition
        {
            get;
            internal set;
        }

        /// <summary>
        /// First and last items shown in Full state, widened by ViewportGap.
        /// </summary>
        public int FirstVisibleItem
        {
            get;
            internal set;
        }

        public int LastVisibleItem
        {
            get;
            internal set;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged = null;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members
    }
}
