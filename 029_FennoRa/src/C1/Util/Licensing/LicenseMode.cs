/*
 * Attached boolean property that, on any framework element outside design mode, hooks the
 * element's Loaded event to show an evaluation message box, at most once because a static flag is
 * shared by all elements.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace C1.Util.Licensing
{
	public class LicenseMode
	{
		public static readonly DependencyProperty EvaluationProperty =
			DependencyProperty.RegisterAttached("Evaluation", typeof(bool), typeof(LicenseMode),
				new PropertyMetadata((s, e) =>
				{
					// don't perform any validation in Design mode
					if (DesignerProperties.GetIsInDesignMode(s))
						return;

					FrameworkElement el = s as FrameworkElement;
					// Each change of the property adds another Loaded handler to the same element;
					// the static flag keeps those repeats from showing the message again.
					el.Loaded += new RoutedEventHandler(element_Loaded);
				}));

		public static bool GetEvaluation(DependencyObject obj)
		{
			return (bool)obj.GetValue(EvaluationProperty);
		}

		public static void SetEvaluation(DependencyObject obj, bool value)
		{
			obj.SetValue(EvaluationProperty, value);
		}

		private static void element_Loaded(object sender, RoutedEventArgs e)
		{
			// The flag is set before the box is shown, so later Loaded events from this or any
			// other element skip the message.
			if (!_alreadyNagged)
			{
				_alreadyNagged = true;
				MessageBox.Show("Thank you for evaluating VelteNor Studio for Silverlight.\r\nWhen you are ready to purchase the product, please visit our store at:\r\n\r\n    http://www.veltenor.example/store", "VelteNor", MessageBoxButton.OK);
			}
		}

		private static bool _alreadyNagged;
	}
}
