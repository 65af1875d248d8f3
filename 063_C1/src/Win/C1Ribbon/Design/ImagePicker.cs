using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon.Design{
	/// <summary>
	/// Base for drop-down pickers: holds the chosen image and raises events the hosting type editor
	/// listens to.
	/// </summary>
	internal class ImagePicker : UserControl{
		private Image _img;
		/// <summary>
		/// Event raised when image has been selected.
		/// </summary>
		public event EventHandler Selected;
		/// <summary>
		/// Event that indicates that user requests editing of the image.
		/// </summary>
		public event EventHandler EditRequested;

		public ImagePicker()
		{
		}
		public ImagePicker(Image img)
		{
			_img = img;
		}

		public Image SelectedImage
		{
			get { return _img; }
			set { _img = value; }
		}

		/// <summary>
		/// Raises Selected; does nothing if no handler is attached.
		/// </summary>
		internal void OnSelected()
		{
			if (Selected != null)
			{
				Selected(this, EventArgs.Empty);
			}
		}

		internal void OnEditRequested()
		{
			if (EditRequested != null)
			{
				EditRequested(this, EventArgs.Empty);
			}
		}
	}
}
