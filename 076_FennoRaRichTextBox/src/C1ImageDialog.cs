using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// The <see cref="FennoRa.RichTextBox.C1ImageDialog"/> control provides functionality to specify image for insertion at the <see cref="FennoRa.RichTextBox.C1RichTextBox"/> control caret position.
	/// </summary>
	[TemplatePart(Name = UrlTextElementName, Type = typeof(TextBox))]
	[TemplatePart(Name = UrlOKButtonElementName, Type = typeof(Button))]
	[TemplatePart(Name = FilePickerElementName, Type = typeof(C1FilePicker))]
	[TemplatePart(Name = FileOKButtonElementName, Type = typeof(Button))]
	public class C1ImageDialog : Control
	{
		#region ** fields

		/// <summary>
		/// Identifies the <see cref="CanUserInsertUrl"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CanUserInsertUrlProperty =
			DependencyProperty.Register("CanUserInsertUrl", typeof(bool), typeof(C1ImageDialog), new PropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="CanUserInsertFile"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CanUserInsertFileProperty =
			DependencyProperty.Register("CanUserInsertFile", typeof(bool), typeof(C1ImageDialog), new PropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="Url"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty UrlProperty =
			DependencyProperty.Register("Url", typeof(string), typeof(C1ImageDialog), null);

		/// <summary>
		/// Identifies the <see cref="Stream"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty StreamProperty =
			DependencyProperty.Register("Stream", typeof(byte[]), typeof(C1ImageDialog), null);

		/// <summary>
		/// Identifies the <see cref="Filename"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FilenameProperty =
			DependencyProperty.Register("Filename", typeof(string), typeof(C1ImageDialog), null);
		#endregion ** fields

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="FennoRa.RichTextBox.C1ImageDialog"/> class.
		/// </summary>
		public C1ImageDialog()
		{
			// The default style supplies the template whose parts OnApplyTemplate looks up;
			// without it no handlers are wired.
			DefaultStyleKey = typeof(C1ImageDialog);
		}
		#endregion ** ctor

		#region ** CanUserInsertUrl DependencyProperty

		/// <summary>
		/// Gets or sets whether a user can insert image specified by URL.
		/// </summary>
		public bool CanUserInsertUrl
		{
			get
			{
				return (bool)GetValue(CanUserInsertUrlProperty);
			}
			set
			{
				SetValue(CanUserInsertUrlProperty, value);
			}
		}
		#endregion

		#region ** CanUserInsertFile DependencyProperty

		/// <summary>
		/// Gets or sets whether a user can insert image from the hard drive.
		/// </summary>
		public bool CanUserInsertFile
		{
			get
			{
				return (bool)GetValue(CanUserInsertFileProperty);
			}
			set
			{
				SetValue(CanUserInsertFileProperty, value);
			}
		}
		#endregion

		#region ** UrlOKButtonPart

		// fire event when OK button clicked
		private void InitializeUrlOKButtonPart()
		{
			// The event carries no data; handlers read the Url property, which the template is
			// expected to bind to the text box.
			_elementUrlOKButton.Click += delegate(object sender, RoutedEventArgs e)
			{
				if (UrlSelected != null)
				{
					UrlSelected(this, EventArgs.Empty);
				}
			};
		}

		/// <summary>
		/// Occurs when selected image Url is inserting.
		/// </summary>
		public event EventHandler UrlSelected;
		#endregion ** UrlOKButtonPart

		#region ** FileOKButtonPart

		// fire event when OK button clicked
		private void InitializeFileOKButtonPart()
		{
			// The event carries no data; handlers read Stream and Filename, filled when the
			// picker's selection changed.
			_elementFileOKButton.Click += delegate(object sender, RoutedEventArgs e)
			{
				if (FileSelected != null)
				{
					FileSelected(this, EventArgs.Empty);
				}
			};
		}

		/// <summary>
		/// Occurs when selected image file is inserting.
		/// </summary>
		public event EventHandler FileSelected;
		#endregion ** FileOKButtonPart

		#region ** FilePickerPart

		private void InitializeFilePickerPart()
		{
			// The filter text comes from localized resources, so the allowed image types follow
			// the toolbar's resource file.
			_elementFilePicker.Filter = FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Insert_InsertImage_FileFilter;
			_elementFilePicker.SelectedFilesChanged += delegate(object s, EventArgs e)
			{
				if (_elementFilePicker.HasSelectedFiles)
				{
					// The whole file is read into memory at selection time, so the stream is
					// closed before any OK click and Stream keeps only bytes.
					using (System.IO.Stream stream = _elementFilePicker.OpenRead())
					{
						// The cast to int limits a single read to files under 2 GB; Stream is
						// replaced on each new selection.
						Stream = new System.IO.BinaryReader(stream).ReadBytes((int)stream.Length);
					}
					// Filename is set after Stream, so a handler observing Filename sees the
					// matching bytes already stored.
					Filename = _elementFilePicker.SelectedFileName;
				}
			};
		}

		#endregion ** FilePickerPart

		#region ** UrlTextPart

		private void InitializeUrlTextPart()
		{
			// Focus waits for Loaded because a text box not yet in the visual tree cannot take
			// focus.
			_elementUrlText.Loaded += delegate(object s, RoutedEventArgs e)
			{
				// setup focus for TextBox
				_elementUrlText.Focus();
			};
		}
		#endregion ** UrlTextPart

		#region ** Url DependencyProperty

		/// <summary>
		/// Specifies path for image for inserting.
		/// </summary>
		public string Url
		{
			get
			{
				return (string)GetValue(UrlProperty);
			}
			set
			{
				SetValue(UrlProperty, value);
			}
		}
		#endregion ** Url DependencyProperty

		#region ** Stream DependencyProperty

		/// <summary>
		/// Specifies stream data for image for inserting.
		/// </summary>
		public byte[] Stream
		{
			get
			{
				return (byte[])GetValue(StreamProperty);
			}
			set
			{
				SetValue(StreamProperty, value);
			}
		}
		#endregion ** Stream DependencyProperty

		#region ** Filename DependencyProperty

		/// <summary>
		/// Specifies file name for image for inserting.
		/// </summary>
		public string Filename
		{
			get
			{
				return (string)GetValue(FilenameProperty);
			}
			set
			{
				SetValue(FilenameProperty, value);
			}
		}
		#endregion ** Filename DependencyProperty

		#region ** template stuff

		internal const string UrlOKButtonElementName = "UrlOKButton";
		internal const string FilePickerElementName = "FilePicker";
		internal const string FileOKButtonElementName = "FileOKButton";
		internal const string UrlTextElementName = "UrlText";

		internal Button _elementUrlOKButton;
		internal C1FilePicker _elementFilePicker;
		internal Button _elementFileOKButton;
		internal TextBox _elementUrlText;
		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes
		/// (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
		/// In simplest terms, this means the method is called just before a UI element displays 
		/// in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Each lookup appends to this text, so all missing parts are reported together in one
			// exception.
			string errors = string.Empty;
			base.OnApplyTemplate();

			// safe to call twice (in case template is loaded twice) since it clears existing handlers
			_elementUrlOKButton = GetTemplateChild<Button>(UrlOKButtonElementName, true, ref errors);
			if (_elementUrlOKButton != null)
				InitializeUrlOKButtonPart();
			// The file picker is optional, so a template with only the address section still
			// applies.
			_elementFilePicker = GetTemplateChild<C1FilePicker>(FilePickerElementName, false, ref errors);
			if (_elementFilePicker != null)
				InitializeFilePickerPart();
			_elementFileOKButton = GetTemplateChild<Button>(FileOKButtonElementName, true, ref errors);
			if (_elementFileOKButton != null)
				InitializeFileOKButtonPart();
			_elementUrlText = GetTemplateChild<TextBox>(UrlTextElementName, true, ref errors);
			if (_elementUrlText != null)
				InitializeUrlTextPart();

			// check for errors
			if (!string.IsNullOrEmpty(errors))
			{
				// Without a template there is nothing to report, so missing parts are ignored
				// silently.
				if (Template == null)
					return;
				// In design mode the error is swallowed so a designer can still show an incomplete
				// template.
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Template cannot be applied to C1ImageDialog.\nDetails: {0}", errors));
			}
		}

		private T GetTemplateChild<T>(
			string childName,
			bool required,
			ref string errors) where T : class
		{
			// Casting with as yields null for a wrong type; VerifyTemplateChild records that in
			// errors when the part is required.
			System.Windows.DependencyObject child = GetTemplateChild(childName);

			FennoRa.ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
			  "template part", childName, child, required, ref errors);

			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root,
			string resourceName,
			bool required,
			ref string errors) where T : class
		{
			object resource = root.Resources[resourceName];

			FennoRa.ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
			  "resource", resourceName, resource, required, ref errors);

			return resource as T;
		}

		private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root,
		  string resourceName,
		  bool required,
		  ref string errors)
		{
			return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(
			  root, resourceName, required, ref errors);
		}
		#endregion ** template stuff
	}
}
