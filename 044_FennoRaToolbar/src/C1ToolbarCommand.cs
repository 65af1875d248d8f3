using System;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;

namespace FennoRa.Toolbar
{
	/// <summary>
	/// Represents the command object for the <see cref="C1ToolbarButton"/> object.
	/// </summary>
	/// <seealso cref="C1ToolbarButton"/>
	public class C1ToolbarCommand : C1Command, INotifyPropertyChanged
	{
		/// <summary>
		/// These are plain fields rather than dependency properties, so bindings see changes only
		/// through PropertyChanged.
		/// </summary>
		private string _labelTitle;
		private ImageSource _smallImage;
		private ImageSource _largeImage;

		/// <summary>
		/// Gets or sets the text of the button label.
		/// </summary>
		/// <seealso cref="C1ToolbarButton"/>
		public string LabelTitle
		{
			get
			{
				return _labelTitle;
			}
			set
			{
				// The event is raised only on a real change. Strings compare by value, while the
				// image setters compare ImageSource by reference.
				if (_labelTitle != value)
				{
					_labelTitle = value;
					NotifyPropertyChanged("LabelTitle");
				}
			}
		}

		/// <summary>
		/// Gets or sets the image source of a button small icon.
		/// </summary>
		/// <seealso cref="C1ToolbarButton"/>
		public ImageSource SmallImageSource
		{
			get
			{
				return _smallImage;
			}
			set
			{
				if (_smallImage != value)
				{
					_smallImage = value;
					NotifyPropertyChanged("SmallImageSource");
				}
			}
		}

		/// <summary>
		/// Gets or sets the image source of a button large icon.
		/// </summary>
		/// <seealso cref="C1ToolbarButton"/>
		public ImageSource LargeImageSource
		{
			get
			{
				return _largeImage;
			}
			set
			{
				if (_largeImage != value)
				{
					_largeImage = value;
					NotifyPropertyChanged("LargeImageSource");
				}
			}
		}

		/// <summary>
		/// Represents the method that will handle the <see cref="INotifyPropertyChanged.PropertyChanged"/> event provided by <see cref="INotifyPropertyChanged"/> interface.
		/// </summary>
		/// <seealso cref="INotifyPropertyChanged.PropertyChanged"/>
		/// <seealso cref="INotifyPropertyChanged"/>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With no subscribers this does nothing. The sender is always this command.
		/// </summary>
		private void NotifyPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
