using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone.Extended
{
    /// <summary>
    /// Shows its items as covers, the selected one in front.
    /// </summary>
    public class C1CoverFlow : ItemsControl
    {
        /// <summary>
        /// Identifies the <see cref="SelectedIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(C1CoverFlow),
            new PropertyMetadata(-1, OnSelectedIndexChanged, CoerceSelectedIndex));

        /// <summary>
        /// Gets or sets the index of the cover in front; -1 when there is none.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Occurs when another cover comes to the front.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> SelectedIndexChanged;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1CoverFlowItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1CoverFlowItem;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // an index past the items' end moves to the last item (or -1 when none is left)
            CoerceValue(SelectedIndexProperty);
        }

        private static object CoerceSelectedIndex(DependencyObject d, object value)
        {
            var count = ((C1CoverFlow)d).Items.Count;
            return Math.Max(-1, Math.Min((int)value, count - 1));
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var coverFlow = (C1CoverFlow)d;
            if (coverFlow.SelectedIndexChanged != null)
                coverFlow.SelectedIndexChanged(coverFlow, new PropertyChangedEventArgs<int> { OldValue = (int)e.OldValue, NewValue = (int)e.NewValue });
        }
    }

    /// <summary>
    /// A cover of a <see cref="C1CoverFlow"/>.
    /// </summary>
    public class C1CoverFlowItem : ContentControl
    {
    }
}
