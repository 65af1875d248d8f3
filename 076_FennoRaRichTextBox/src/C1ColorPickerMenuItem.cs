/*
 * Builds the menu item's icon and wires up its submenu. When a generated child item is clicked,
 * the submenu closes and Brush is set to that child's data item, which feeds both the icon binding
 * and BrushChanged.
 */
using FennoRa.RichTextBox.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace FennoRa.RichTextBox
{
    public partial class C1ColorPickerMenuItem : C1MenuItem
    {
        internal bool _isLoaded;

        private void OnAfterApplyTemplate()
        {
            var icon = new ContentPresenter();
            icon.ContentTemplate = this.IconTemplate;
            // The icon's content is bound to this item's own Brush, so the icon template always
            // displays the currently picked brush.
            icon.SetBinding(ContentPresenter.ContentProperty, FennoRa.Extensions.From<C1ColorPickerMenuItem>(new Binding(), this, x => x.Brush, null));
            Icon = icon;
        }
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var menuItem = element as C1MenuItem;
            if (menuItem != null)
            {
                // The handler captures item, the data the container was prepared for. A data item
                // that is not a Brush sets Brush to null.
                menuItem.Click += (s, e) =>
                    {
                        IsSubmenuOpen = false;
                        Brush = item as Brush;
                    };
            }
        }
    }
}
