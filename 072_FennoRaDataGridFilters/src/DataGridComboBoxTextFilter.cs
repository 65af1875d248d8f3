/*
 * Filters a column through a lookup list rather than by the cell text itself. The typed text, the
 * items of ItemsSource, DisplayMemberPath, ValueMemberPath and SelectedOperation are handed to
 * DataGridTextFilterHelper.GetMatchingValues. The values it returns become a single EqualsTo
 * condition on the column.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.DataGrid.Filters
{
    public class DataGridComboBoxTextFilter : DataGridTextFilter
    {

        #region ItemsSource and properties Settings

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
              "ItemsSource",
              typeof(IEnumerable),
              typeof(DataGridComboBoxTextFilter),
              new PropertyMetadata(null)
         );

        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        public static readonly DependencyProperty DisplayMemberPathProperty =
       DependencyProperty.Register(
         "DisplayMemberPath",
         typeof(string),
         typeof(DataGridComboBoxTextFilter),
         new PropertyMetadata("")
    );

        public string DisplayMemberPath
        {
            get
            {
                return (string)GetValue(DisplayMemberPathProperty);
            }
            set
            {
                SetValue(DisplayMemberPathProperty, value);
            }
        }


        public static readonly DependencyProperty ValueMemberPathProperty =
           DependencyProperty.Register(
             "ValueMemberPath",
             typeof(string),
             typeof(DataGridComboBoxTextFilter),
             new PropertyMetadata("")
        );

        public string ValueMemberPath
        {
            get
            {
                return (string)GetValue(ValueMemberPathProperty);
            }
            set
            {
                SetValue(ValueMemberPathProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// A null ItemsSource is treated as an empty sequence, so the helper gets no items to
        /// match.
        /// </summary>
        protected override DataGridFilterState GetFilter()
        {
            string filterText = FilterText;
            IEnumerable<object> itemsSource;

            if (ItemsSource != null)
                itemsSource = ItemsSource.Cast<object>();
            else
                itemsSource = new List<object>();

            List<object> list = DataGridTextFilterHelper.GetMatchingValues(filterText, itemsSource, DisplayMemberPath, ValueMemberPath, SelectedOperation);

            var filterState = new DataGridFilterState();
            // The matched values go in as one EqualsTo condition whose Value is the whole list,
            // with no combination since there is only one condition.
            filterState.FilterInfo = new List<DataGridFilterInfo>()
            {
               new DataGridFilterInfo(){Value = list,
               FilterOperation = DataGridFilterOperation.EqualsTo,
               FilterCombination = DataGridFilterCombination.None,
                         FilterType = DataGridFilterType.Text}
            };
            return filterState;
        }
        /// <summary>
        /// Only a null state is handled: it resets the operation to Undefined and clears the text,
        /// while a non-null state leaves both unchanged.
        /// </summary>
        protected override void SetFilter(DataGridFilterState filterState)
        {
            if (filterState == null)
            {
                SelectedOperation = DataGridFilterOperation.Undefined;
                FilterText = "";
            }
        }
    }

}
