using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace FennoRa.Toolbar
{
	/// <summary>
	/// Represents a control that can contain both small and large 
	/// icons and a label that shows next to small icons.
	/// </summary>
	public class C1ToolbarButton : Button, IC1ToolbarControl
	{
		/// <summary>
		/// Identifies the <see cref="LabelTitle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LabelTitleProperty =
			DependencyProperty.Register("LabelTitle", typeof(string), typeof(C1ToolbarButton), new PropertyMetadata(string.Empty, OnButtonChanged));
		/// <summary>
		/// Identifies the <see cref="SmallImageSource"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SmallImageSourceProperty =
			DependencyProperty.Register("SmallImageSource", typeof(ImageSource), typeof(C1ToolbarButton), new PropertyMetadata(null, OnButtonChanged));
		/// <summary>
		/// Identifies the <see cref="LargeImageSource"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LargeImageSourceProperty =
			DependencyProperty.Register("LargeImageSource", typeof(ImageSource), typeof(C1ToolbarButton), new PropertyMetadata(null, OnButtonChanged));
		/// <summary>Identifies the <see cref="MouseOverBrush"/> dependency property.</summary>
		public static readonly DependencyProperty MouseOverBrushProperty =
			DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1ToolbarButton), null);
		/// <summary>Identifies the <see cref="PressedBrush"/> dependency property.</summary>
		public static readonly DependencyProperty PressedBrushProperty =
			DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1ToolbarButton), null);

		/// <summary>
		/// The label and both image properties share this callback. Invalidating measure makes
		/// MeasureOverride choose the visual state again from the new values.
		/// </summary>
		private static void OnButtonChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var tc = (FrameworkElement)obj;
			tc.InvalidateMeasure();
		}

		/// <summary>
		/// Gets or sets the text of button label. 
		/// </summary>
		public string LabelTitle
		{
			get
			{
				return (string)GetValue(LabelTitleProperty);
			}
			set
			{
				SetValue(LabelTitleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the image source of the button small icon.
		/// </summary>
		public ImageSource SmallImageSource
		{
			get
			{
				return (ImageSource)GetValue(SmallImageSourceProperty);
			}
			set
			{
				SetValue(SmallImageSourceProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the image source of the button large icon.
		/// </summary>
		public ImageSource LargeImageSource
		{
			get
			{
				return (ImageSource)GetValue(LargeImageSourceProperty);
			}
			set
			{
				SetValue(LargeImageSourceProperty, value);
			}
		}

		void IC1ToolbarControl.FireClick()
		{
			OnClick();
		}

		// The state last requested through ChangeState.
		private string _state;

		void IC1ToolbarControl.ChangeState(string state)
		{
			// The state is only recorded here and takes effect in the next measure pass.
			_state = state;
			InvalidateMeasure();
		}

		/// <summary>
		/// Provides the behavior for the Measure pass of Silverlight layout. Classes can override this method to define their own Measure pass behavior.
		/// </summary>
		/// <param name="availableSize">The available size that has been given by the parent.</param>
		/// <returns>The size that was required to meet the constraints.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// A state requested through ChangeState is resolved again on every measure pass for
			// the current icons and label; without one, the state derived from them is used.
			string state = ButtonHelper.GetState(_state, LargeImageSource, SmallImageSource, LabelTitle);
			if (!string.IsNullOrEmpty(state))
			{
				VisualStateManager.GoToState(this, state, false);
			}
			else
			{
				VisualStateManager.GoToState(this, ButtonHelper.GetDefaultState(LargeImageSource, SmallImageSource, LabelTitle), false);
			}
			return base.MeasureOverride(availableSize);
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> to highlight tool bar button during mouse over event.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> to highlight tool bar button during pressed event.
		/// </summary>
		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ToolbarButton"/> control.
		/// </summary>
		public C1ToolbarButton()
		{
			DefaultStyleKey = typeof(C1ToolbarButton);
		}
	}

	internal class ButtonHelper
	{
		/// <summary>
		/// A small icon without a large one gives "Small" when the label is null and "Medium"
		/// otherwise. Any other combination, including no icons at all, gives "Large". LabelTitle
		/// defaults to an empty string, not null, so "Small" needs the label set to null
		/// explicitly.
		/// </summary>
		public static string GetDefaultState(ImageSource largeImageSource, ImageSource smallImageSource, string labelTitle)
		{
			if (largeImageSource == null && smallImageSource != null)
			{
				if (labelTitle == null)
				{
					return "Small";
				}
				else
				{
					return "Medium";
				}
			}
			return "Large";
		}
		/// <summary>
		/// Only a requested "Large" is adjusted, falling back the same way as GetDefaultState. Any
		/// other requested state passes through unchanged, even when the matching icon is missing.
		/// </summary>
		public static string GetState(string state, ImageSource largeImageSource, ImageSource smallImageSource, string labelTitle)
		{
			if (state == "Large" && largeImageSource == null && smallImageSource != null)
			{
				if (labelTitle == null)
				{
					return "Small";
				}
				else
				{
					return "Medium";
				}
			}
			return state;
		}
	}
}
