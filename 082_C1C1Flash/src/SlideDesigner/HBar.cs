/*
 * Wraps a WinForms horizontal scroll bar for a DesignPanel: the bar's Scroll events are forwarded
 * to the panel's ScrollHorizontal, and the bar's size, position, range and value are exposed
 * through properties. The owner creates it, places the bar through Control and sets the range
 * before scrolling matters. Dispose unhooks the handler and releases the bar once. Through
 * GenericTypeConverter, a property grid shows it as "[HBar]".
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using C1.Util.Licensing;
using C1.C1Flash.Design;

namespace C1.C1Flash.SlideDesigner
{
    [Serializable]
    [TypeConverter(typeof(GenericTypeConverter))]
    internal class HBar : IDisposable
    {
        internal HBar(DesignPanel owner)
        {
            _panel = owner;

            _scrollBar = new HScrollBar();
            _scrollBar.Cursor = Cursors.Default;
            // Minimum and Maximum both start at 0, so the bar has no range until the owner sets
            // one.
            _scrollBar.Minimum = _scrollBar.Maximum = 0;
            _scrollBar.Scroll += new ScrollEventHandler(OnScroll);
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing; with disposing false, only the flag is
        /// set.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The handler is removed before disposal so that no later event reaches the
                    // panel.
                    _scrollBar.Scroll -= new ScrollEventHandler(OnScroll);
                    _scrollBar.Dispose();
                }
                _disposed = true;
            }
        }

        private void OnScroll(object sender, ScrollEventArgs e)
        {
            if (_panel != null)
            {
                _panel.ScrollHorizontal(e);
            }
        }


        internal HScrollBar Control
        {
            get { return _scrollBar; }
        }

        public int Height
        {
            get { return _scrollBar.Height; }
            set
            {
                _scrollBar.Height = value;
            }
        }
        internal int Width
        {
            get { return _scrollBar.Width; }
            set
            {
                _scrollBar.Width = value;
            }
        }

        internal bool Visible
        {
            get { return _scrollBar.Visible; }
            set
            {
                // Sets both the bar and _visibility, while the Visibility setter changes only the
                // flag, so the two can differ.
                _scrollBar.Visible = value;
                _visibility = value;
            }
        }
        internal bool Visibility
        {
            get { return _visibility; }
            set { _visibility = value;}
        }

        internal Point Location
        {
            get
            {
                return _scrollBar.Location;
            }
            set
            {
                _scrollBar.Location = value;
            }
        }


        internal int Maximum
        {
            get { return _scrollBar.Maximum; }
            set { _scrollBar.Maximum = value; }
        }

        internal int Minimum
        {
            get { return _scrollBar.Minimum; }
            set { _scrollBar.Minimum = value; }
        }

        internal int LargeChange
        {
            get { return _scrollBar.LargeChange; }
            // Zero or negative values are ignored and the previous step is kept.
            set { if (value > 0) _scrollBar.LargeChange = value; }
        }

        internal int SmallChange
        {
            get { return _scrollBar.SmallChange; }
            set { if (value > 0) _scrollBar.SmallChange = value; }
        }

        internal int Value
        {
            get { return _scrollBar.Value; }
            set
            {
                // Clamps to the current range, since ScrollBar.Value throws outside it: with range
                // 0 to 100, 150 becomes 100 and -5 becomes 0.
                if (value < _scrollBar.Minimum)
                    value = _scrollBar.Minimum;
                if (value > _scrollBar.Maximum)
                    value = _scrollBar.Maximum;
                _scrollBar.Value = value;
            }
        }

        public override string ToString()
        {
            return "Horizontal ScrollBar";
        }


        private DesignPanel _panel;

        private bool _visibility;

        // disposed flag
        private bool _disposed;
        private HScrollBar _scrollBar;
    }
}
