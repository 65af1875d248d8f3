using System.Windows;


namespace FennoRa.OrgChart
{
    /// <summary>
    /// Allows developers to customize template selection.
    /// </summary>
    public class DataTemplateSelector
    {
        /// <summary>
        /// Allows you to customize template selection.
        /// </summary>
        /// <param name="item">Object for which to select the template.</param>
        /// <param name="container">The container to use for the added element.</param>
        /// <returns>Appropriate data template based on custom logic.</returns>
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Default returns null, which makes the chart use ItemTemplate; override to pick a
            // template per item.
            return null;
        }

    }
}
