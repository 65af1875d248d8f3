using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Globalization;
using FennoRa.Resources;

namespace FennoRa.Extended.PropertyGrid
{
	/// <summary>
	/// This control is used internally and you should not instantiate it manually.
	/// </summary>
	[TemplatePart(Name = AdvancedEditor.OpenButtonElementName, Type = typeof(Button))]
	[StyleTypedProperty(Property = "ButtonStyle", StyleTargetType = typeof(Button))]
	[StyleTypedProperty(Property = "WindowStyle", StyleTargetType = typeof(C1Window))]
	public class AdvancedEditor : Control
	{
		#region Label property

		/// <summary>
		/// IDentifies the <see cref="Label"/> property.
		/// </summary>
		public static readonly DependencyProperty LabelProperty =
			DependencyProperty.Register("Label", typeof(string), typeof(AdvancedEditor), null);

		#endregion

		#region Editor property
		/// <summary>
		/// IDentifies the <see cref="Editor"/> property.
		/// </summary>
		public static readonly DependencyProperty EditorProperty =
			DependencyProperty.Register("Editor", typeof(object), typeof(AdvancedEditor),
				new PropertyMetadata(OnEditorPropertyChanged));

		#endregion

		#region WindowStyle
		/// <summary>
		/// IDentifies the <see cref="WindowStyle"/> property.
		/// </summary>
		public static readonly DependencyProperty WindowStyleProperty =
			DependencyProperty.Register("WindowStyle", typeof(Style), typeof(AdvancedEditor),
				new PropertyMetadata(OnWindowStylePropertyChanged));
		#endregion

		#region ButtonStyle
		/// <summary>
		/// IDentifies the <see cref="ButtonStyle"/> property.
		/// </summary>
		public static readonly DependencyProperty ButtonStyleProperty =
			DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(AdvancedEditor),
				new PropertyMetadata(OnButtonStylePropertyChanged));

		#endregion

		#region Open dialog button

		internal const string OpenButtonElementName = "OpenButton";

		#endregion

		/// <summary>
		/// Occurs after the editor window has been opened.
		/// </summary>
		public event EventHandler WindowOpened;

		#region Fields

		C1Window _elementWindow;
		internal bool _isLoaded;
		internal Button _elementOpenButton;

		#endregion Fields

		#region Ctors (1)

		/// <summary>
		/// Creates a new instance of the <see cref="AdvancedEditor"/> class.
		/// </summary>
		public AdvancedEditor()
		{
			DefaultStyleKey = typeof(AdvancedEditor);
		}

		#endregion Ctors

		#region Event handlers (6)

		private void OnEditorChanged(object oldContent)
		{
			// Before the first open there is no window; CreateWindow applies the current Editor
			// later.
			if (_elementWindow != null)
			{
				_elementWindow.Content = Editor;
			}
		}

		private void OnWindowStyleChanged(Style oldValue)
		{
		}

		private void OnButtonStyleChanged(Style oldValue)
		{
		}

		/// <summary>
		/// Performs additional actions after the template has been applied.
		/// </summary>
		private void OnAfterApplyTemplate()
		{
			// Each template application subscribes the click handler on the new button instance.
			_elementOpenButton.Click += OnOpenButtonClick;

			OnButtonStyleChanged(null);
		}

		private void CreateWindow()
		{
			// The window is created lazily on first open and never recreated; later Editor changes
			// reach it through OnEditorChanged.
			if (_elementWindow == null)
			{
				_elementWindow = new C1Window();

				// Both hooks run right after creation because any style or Editor set earlier
				// found no window to apply to.
				OnWindowStyleChanged(null);
				OnEditorChanged(null);

				_elementWindow.ShowMaximizeButton = false;
				_elementWindow.ShowMinimizeButton = false;
				_elementWindow.Closing += _elementContentWindow_Closing;
				_elementWindow.SizeChanged += Window_SizeChanged;
				OnWindowCreated(_elementWindow);
			}
		}

		/// <summary>
		/// User can add additional customizing here.
		/// </summary>
		protected virtual void OnWindowCreated(C1Window win)
		{

		}

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Copies the rendered size back to Width and Height so a size the user drags to is
			// kept when the hidden window is shown again.
			_elementWindow.Width = e.NewSize.Width;
			_elementWindow.Height = e.NewSize.Height;
		}

		void _elementContentWindow_Closing(object sender, CancelEventArgs e)
		{
			// Closing is always cancelled and the window only hidden, so one window instance lives
			// for the life of this editor and is reused on every click.
			e.Cancel = true;
			_elementWindow.Hide();
		}

		/// <summary>
		/// Called when the open button is clicked.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> object.</param>
		protected virtual void OnOpenButtonClick(object sender, RoutedEventArgs e)
		{
			CreateWindow();

			// find the top left corner on the page
			System.Windows.Point p = TransformToVisual(Application.Current.RootVisual()).Transform(new System.Windows.Point());
			// Places the window's top left corner on this control's top left corner in root-visual
			// coordinates.
			_elementWindow.Top = p.Y;
			_elementWindow.Left = p.X;
			_elementWindow.ShowModal();

			// Raised after ShowModal returns; handlers see the window already shown.
			if (WindowOpened != null)
			{
				WindowOpened(this, new EventArgs());
			}
		}
		#endregion Event handlers
		#region Public Properties (7)

		/// <summary>
		/// Gets or sets the label of the editor.
		/// </summary>
		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}


		/// <summary>
		/// Gets or sets the advanced editor control.
		/// </summary>
		public object Editor
		{
			get { return GetValue(EditorProperty); }
			set { SetValue(EditorProperty, value); }
		}

		private static void OnEditorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Assumes the property is only registered on AdvancedEditor, so the cast result is
			// used without a null check.
			AdvancedEditor advancedEditor = d as AdvancedEditor;
			var editorOld = e.OldValue;
			advancedEditor.OnEditorChanged(editorOld);
		}

		/// <summary>
		/// A style to be applied to the inner <see cref="C1Window"/>.
		/// </summary>
		public Style WindowStyle
		{
			get { return (Style)GetValue(WindowStyleProperty); }
			set { SetValue(WindowStyleProperty, value); }
		}

		private static void OnWindowStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AdvancedEditor advancedEditor = d as AdvancedEditor;
			var styleOld = (Style)e.OldValue;
			advancedEditor.OnWindowStyleChanged(styleOld);
		}

		/// <summary>
		/// A style to be applied to the inner <see cref="Button"/>.
		/// </summary>
		public Style ButtonStyle
		{
			get { return (Style)GetValue(ButtonStyleProperty); }
			set { SetValue(ButtonStyleProperty, value); }
		}

		private static void OnButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AdvancedEditor advancedEditor = d as AdvancedEditor;
			var styleOld = (Style)e.OldValue;
			advancedEditor.OnButtonStyleChanged(styleOld);
		}
		#endregion Public Properties
		#region Methods (8)

		public override void OnApplyTemplate()
		{
			string errors = String.Empty;
			base.OnApplyTemplate();

			_isLoaded = true;
			_elementOpenButton = GetTemplateChild<Button>(OpenButtonElementName, true, ref errors);

			// A missing required part leaves the control unloaded; a null Template returns
			// quietly, design mode swallows the error, and at run time it throws.
			if (!String.IsNullOrEmpty(errors))
			{
				_isLoaded = false;
				if (Template == null)
					return;

				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Template cannot be applied to AdvancedEditor.\nDetails: {0}", errors));
			}
			else
			{
				// Only reached when the open button was found, so OnAfterApplyTemplate may use
				// _elementOpenButton without a null check.
				OnAfterApplyTemplate();
			}
		}

		/// <summary>
		/// Collects missing or mistyped parts into errors instead of throwing, so every problem is
		/// reported at once.
		/// </summary>
		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			DependencyObject element = base.GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, element, required, ref errors);
			return element as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			object resource = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
			return resource as T;
		}

		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}
		#endregion Methods
	}
}
