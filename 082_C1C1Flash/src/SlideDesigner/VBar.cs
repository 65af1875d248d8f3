using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

namespace C1.C1Flash.SlideDesigner
{
	/// <summary>
	/// VBar - VScrollBar
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(C1.C1Flash.Design.GenericTypeConverter))]
	internal class VBar : IDisposable
	{
		// regular scrollbar (repositioned to prevent it from using 
		// the layout when the Visible property changes)
		DesignPanel _panel;
		bool _visibility; 
		bool _disposed;
		VScrollBar _scrollBar;

		/// <summary>
		/// Construct VScrollBar
		/// </summary>
		internal VBar(DesignPanel owner)
		{
			_panel = owner;
			
			// initialize scrollbars
			_scrollBar = new VScrollBar();
			_scrollBar.Cursor = Cursors.Default;
			// Minimum and Maximum both start at zero, so the bar has no range until the owner sets
			// one and Value can only be 0.
			_scrollBar.Minimum = _scrollBar.Maximum = 0;
			_scrollBar.Scroll += new ScrollEventHandler(this.OnScroll);
			
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose VBar
		/// </summary>
		void IDisposable.Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Dispose VBar
		/// </summary>
		public virtual void Dispose(bool disposing)
		{
			if(!_disposed)
			{
				if(disposing)
				{
					_scrollBar.Scroll -= new ScrollEventHandler(this.OnScroll);
					_scrollBar.Dispose();
				}
				// Note that this is not thread safe.
				// Another thread could start disposing the object
				// after the managed resources are disposed,
				// but before the disposed flag is set to true.
				// If thread safety is necessary, it must be
				// implemented by the client.
			}
			// The flag is set even when disposing is false, so a later Dispose(true) will not
			// release the scrollbar.
			_disposed = true;
		}

		#endregion


		/// <summary>
		/// Every scroll event is passed on unchanged to the owning panel, which does the actual
		/// scrolling of the design surface.
		/// </summary>
		private void OnScroll(object sender, ScrollEventArgs e)
		{
			if (_panel != null)
			{
				_panel.ScrollVertical(e);
			}
		}

		internal VScrollBar Control
		{
			get {return _scrollBar;}
		}

		public int Width
		{
			get { return _scrollBar.Width; }
			set { _scrollBar.Width = value; }
		}

		internal int Height
		{
			get { return _scrollBar.Height; }
			set { _scrollBar.Height = value; }
		}

		internal bool Visible
		{
			get { return _scrollBar.Visible; }
			set 
			{ 
				_scrollBar.Visible = value;
				// Visibility keeps the last requested state, because the control's own Visible
				// reads false while it has no visible parent.
				_visibility = value;
			}
		}

		/// <summary>
		/// Setting Visibility records the wanted state without showing or hiding the control.
		/// </summary>
		internal bool Visibility
		{
			get { return _visibility; }
			set { _visibility = value; }
		}

		internal Point Location
		{
			get { return _scrollBar.Location; }
			set { _scrollBar.Location = value; }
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
			set 
			{	
				// Negative values are ignored here, leaving the previous LargeChange in place.
				if (value >= 0)
					_scrollBar.LargeChange = value; 
			}
		}

		internal int SmallChange
		{
			get { return _scrollBar.SmallChange; }
			set 
			{	
				// Negative values are ignored here, leaving the previous SmallChange in place.
				if (value >= 0)
					_scrollBar.SmallChange = value; 
			}
		}

		internal int Value
		{
			get { return _scrollBar.Value; }
			set 
			{	
				// Out-of-range values are clamped instead of passed on, so the setter never throws
				// for a value outside the range. With Minimum 0 and Maximum 50, setting 80 stores
				// 50.
				if (value < _scrollBar.Minimum)
					value = _scrollBar.Minimum;
				if (value > _scrollBar.Maximum)
					value = _scrollBar.Maximum;
				_scrollBar.Value = value; 
			}
		}

		public override string ToString()
		{
			return "Vertical ScrollBar";
		}
	}
}
