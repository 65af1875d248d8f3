/*
 * Extends DataTemplate with a Binding for child items and a DataTemplate for those children, both
 * kept as plain properties.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace FennoRa.OrgChart
{
    public class HierarchicalDataTemplate : DataTemplate
    {
        private Binding _itemsSource;
        /// <summary>
        /// Field-backed CLR property rather than a dependency property, so assigning it raises no
        /// change notification.
        /// </summary>
        public Binding ItemsSource
        {
            get { return this._itemsSource; }
            set { this._itemsSource = value; }
        }

        private DataTemplate _itemTemplate;
        public DataTemplate ItemTemplate
        {
            get { return this._itemTemplate; }
            set { this._itemTemplate = value; }
        }
    }
}
