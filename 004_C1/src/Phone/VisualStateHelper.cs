using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Globalization;


#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    internal static class VisualStateHelper
	{
        internal const string StateGroupCommon = "CommonStates";
        internal const string StateNormal = "Normal";
        internal const string StateMouseOver = "MouseOver";
        internal const string StateDisabled = "Disabled";

        /// <summary>
        /// Any exception from the state change is rethrown as InvalidOperationException naming the
        /// state and control type, with the original as the inner exception.
        /// </summary>
        public static void GoToState(Control control, string stateName, bool useTransitions)
		{
			try
			{
			  VisualStateManager.GoToState(control, stateName, useTransitions);
			}
			catch(Exception ex)
			{
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Cannot go to state {0} in {1}.\nPlease verify you have this state in the Style and all the storyboards reference existing elements in the template.", stateName, control.GetType().Name), ex);
			}
		 }

        /// <summary>
        /// Determines if the supplied dependency object has a single child, and if so, 
        /// it returns the descendent visual state group.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        internal static VisualStateGroup TryGetVisualStateGroup(DependencyObject dependencyObject, string groupName)
        {
            FrameworkElement frameworkElement = GetImplementationRoot(dependencyObject);
            if (null == frameworkElement)
                return null;

            // Groups live on the template root, not the control; names match ordinally, so case
            // matters, and the first match wins.
            return (from @group in VisualStateManager.GetVisualStateGroups(frameworkElement).OfType<VisualStateGroup>()
                    where string.CompareOrdinal(groupName, @group.Name) == 0
                    select @group).FirstOrDefault();
        }

        internal static FrameworkElement GetImplementationRoot(DependencyObject dependencyObject)
        {
            if (null != dependencyObject)
            {
                // Null is returned for zero or several children, or when the single child is not a
                // FrameworkElement.
                if (1 != VisualTreeHelper.GetChildrenCount(dependencyObject))
                    return null;
                return VisualTreeHelper.GetChild(dependencyObject, 0) as FrameworkElement;
            }
            return null;
        }
    }
}
