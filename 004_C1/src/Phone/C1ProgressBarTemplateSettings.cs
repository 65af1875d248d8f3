using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Exposes width-based sizes to the template. Every value is computed on read from the bar, and
    /// none is stored.
    /// </summary>
    public class C1ProgressBarTemplateSettings : INotifyPropertyChanged
    {
        internal C1ProgressBarTemplateSettings(C1ProgressBar progressBar)
        {
            _progressBar = progressBar;
            // On resize every width-based value is re-announced so bindings re-read it. The bar is
            // also clipped to its bounds so moving dots do not draw outside it.
            _progressBar.SizeChanged += (s, e) =>
            {
                RaisePropertyChanged("EllipseDiameter");
                RaisePropertyChanged("EllipseOffset");
                RaisePropertyChanged("ContainerAnimationStartPosition");
                RaisePropertyChanged("ContainerAnimationEndPosition");
                RaisePropertyChanged("EllipseAnimationWellPosition");
                RaisePropertyChanged("EllipseAnimationEndPosition");
                RaisePropertyChanged("IndicatorLengthDelta");
                RaisePropertyChanged("IndicatorWidth");

                // for clipping
                _progressBar.Clip = new System.Windows.Media.RectangleGeometry { Rect = new Rect(0, 0, _progressBar.ActualWidth, _progressBar.ActualHeight) };
            };
            // Only IndicatorWidth depends on Value.
            _progressBar.ValueChanged += (s, e) => RaisePropertyChanged("IndicatorWidth");
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public double IndicatorWidth
        {
            get
            {
                Thickness padding = _progressBar.Padding;
                Thickness borderThickness = _progressBar.BorderThickness;
                // The inner width is clamped at 0. For example, width 200 with a 1 px border on
                // each side gives 198, and Value 25 in 0..100 gives 49.5. When Maximum equals
                // Minimum the double division gives NaN or Infinity and does not throw.
                double actualWidth = Math.Max(0, _progressBar.ActualWidth - padding.Left - padding.Right - borderThickness.Left - borderThickness.Right);
                return actualWidth * (_progressBar.Value - _progressBar.Minimum) / (_progressBar.Maximum - _progressBar.Minimum);
            }
        }

        public double EllipseDiameter
        {
            get
            {
                // Three size bands: width up to 180, above 180 up to 280, and above 280.
                if (_progressBar.ActualWidth <= 180.0)
                {
                    return 4.0;
                }
                if (_progressBar.ActualWidth > 280.0)
                {
                    return 6.0;
                }
                return 5.0;
            }
        }

        public double EllipseOffset
        {
            get
            {
                if (_progressBar.ActualWidth <= 180.0)
                {
                    return 4.0;
                }
                if (_progressBar.ActualWidth > 280.0)
                {
                    return 9.0;
                }
                return 7.0;
            }
        }

        public double ContainerAnimationStartPosition
        {
            get
            {
                if (_progressBar.ActualWidth <= 180.0)
                {
                    return -34;
                }
                if (_progressBar.ActualWidth > 280.0)
                {
                    return -63;
                }
                return -50.5;
            }
        }

        public double ContainerAnimationEndPosition
        {
            get
            {
                // Example: width 300 gives 300 / 2.297677 ≈ 130.6, plus -63, so about 67.6.
                return _progressBar.ActualWidth / 2.297677 + ContainerAnimationStartPosition;
            }
        }

        public double EllipseAnimationWellPosition
        {
            // Example: width 300 gives a well at 100 and an end at 200.
            get { return _progressBar.ActualWidth / 3; }
        }

        public double EllipseAnimationEndPosition
        {
            get { return EllipseAnimationWellPosition * 2; }
        }

        public double IndicatorLengthDelta
        {
            get
            {
                // This is 0 for every width.
                return _progressBar.ActualWidth * 0.0;
            }
        }

        private C1ProgressBar _progressBar;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
