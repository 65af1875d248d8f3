/*
 * A list box item that records its owning GroupedListBox, marks left clicks as handled and takes
 * focus before the base handling runs, and clears its owner whenever its content becomes null.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace FennoRa.Schedule
{
    [DesignTimeVisible(false)]
    public class GroupedListBoxItem : ListBoxItem
    {
        public GroupedListBoxItem() {}
    
        public GroupedListBox Owner { get; internal set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;            
            Focus();
            base.OnMouseLeftButtonDown(e);
        }
        
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent == null)
            {
                Owner = null;
            }
        }
    }
}
