using System.Windows;
using FennoRa;

namespace FennoRa.FlexGrid
{
	/// <summary>
	/// Service class for attaching a <see cref="C1FlexGridFilter"/> to a C1FlexGrid control in XAML.
	/// </summary>
	public static class C1FlexGridFilterService
	{
		/// <summary>
		/// Attached property for attaching a <see cref="C1FlexGridFilter"/> to a C1FlexGrid in XAML.
		/// </summary>
		/// <example>
		/// This example demonstrates the use of this property. 
		/// <code lang="XAML" source="CS/FlexGridFilterExamples/CS/MainPage.xaml" title="" description="" />
		/// </example>
		public static readonly DependencyProperty FlexGridFilterProperty =
			DependencyProperty.RegisterAttached("FlexGridFilter", typeof(C1FlexGridFilter), typeof(C1FlexGridFilterService),
				new PropertyMetadata(null, new PropertyChangedCallback(OnFlexGridFilterChanged)));

		/// <summary>
		/// Gets the value of a <see cref="C1FlexGridFilter"/> attached to a C1FlexGrid control with the <see cref="FlexGridFilterProperty"/>.
		/// </summary>
		/// <param name="obj">The <see cref="DependencyObject"/> to retrieve the attached value from.</param>
		/// <returns>The C1FlexGridFilter attached as a value to the <see cref="FlexGridFilterProperty"/>.</returns>
		public static C1FlexGridFilter GetFlexGridFilter(DependencyObject obj)
		{
			return (C1FlexGridFilter)obj.GetValue(FlexGridFilterProperty);
		}

		/// <summary>
		/// Sets the value of a <see cref="C1FlexGridFilter"/> to a C1FlexGrid control with the <see cref="FlexGridFilterProperty"/>.
		/// </summary>
		/// <param name="obj">The <see cref="DependencyObject"/> to attach the <see cref="FlexGridFilterProperty"/> to.</param>
		/// <param name="value">The C1FlexGridFilter to attach as a value.</param>
		public static void SetFlexGridFilter(DependencyObject obj, C1FlexGridFilter value)
		{
			obj.SetValue(FlexGridFilterProperty, value);
		}

		/// <summary>
		/// Reassigning the attached value detaches the old filter before attaching the new one, so
		/// a filter is never left pointing at a grid it was removed from. Values set on anything
		/// other than a C1FlexGrid are stored but have no effect.
		/// </summary>
		private static void OnFlexGridFilterChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			C1FlexGrid flex = o as C1FlexGrid;
			if (flex != null)
			{
				// Clearing Owner first lets the old filter release the grid before another filter
				// takes over the same grid.
				C1FlexGridFilter oldFilter = e.OldValue as C1FlexGridFilter;
				if (oldFilter != null)
				{
					oldFilter.Owner = null;
				}

				// Setting the property to null only detaches; no new owner is assigned.
				C1FlexGridFilter newFilter = e.NewValue as C1FlexGridFilter;
				if (newFilter != null)
				{
					newFilter.Owner = flex;
				}
			}
		}
	}
}
