/*
 * Shows a list of filter editors, each wrapped in a DataGridFilterItem, and keeps them sharing one
 * filter. The Items list is the XAML content property and also, through a binding to itself, the
 * ItemsSource. The PropertyChanged event of each prepared item is watched. When one editor changes
 * its Filter, that editor becomes CurrentItem, and its filter is copied to the other items and
 * raised as this list's own Filter change. CurrentItemConverter marks the container whose content
 * is CurrentItem as current.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FennoRa;
using System.Windows.Data;
using System.ComponentModel;

namespace FennoRa.DataGrid.Filters
{
  [System.Windows.Markup.ContentProperty("Items")]
  public class DataGridFilterList : System.Windows.Controls.ItemsControl, IDataGridFilterUnity, INotifyPropertyChanged
  {
    #region Common Custom Code
    public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register("CurrentItem", typeof(IDataGridFilterUnity), typeof(DataGridFilterList), new PropertyMetadata(new PropertyChangedCallback(OnCurrentItemPropertyChanged)));
    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(List<IDataGridFilterUnity>), typeof(DataGridFilterList), null);
    public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(System.Windows.Media.Brush), typeof(DataGridFilterList), null);
    public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(System.Windows.Media.Brush), typeof(DataGridFilterList), null);
    public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(System.Windows.Media.Brush), typeof(DataGridFilterList), null);
    public static readonly DependencyProperty SelectedBackgroundProperty =
      DependencyProperty.Register("SelectedBackground",
      typeof(System.Windows.Media.Brush),
      typeof(DataGridFilterList), null);

    public DataGridFilterList()
    {
      DefaultStyleKey = typeof(DataGridFilterList);
      this.SetCustomDefaultValues();
    }
    #endregion
    /// <summary>
    /// True only while the Filter setter copies a value into the items, so the Filter notices those
    /// copies raise are not taken as edits.
    /// </summary>
    bool _settingFilter = false;
    DataGridFilterState _currentFilter;

    #region Private Methods

    private void SetCustomDefaultValues()
    {
      // Items is created before the binding, so ItemsSource starts on an empty list rather than
      // null.
      Items = new List<IDataGridFilterUnity>();
      SetBinding(ItemsSourceProperty, new Binding("Items")
      {
        Source = this,      
      });
    }

    public DataGridFilterState Filter
    {
      get { return _currentFilter; }
      set
      {
        if (_currentFilter != value)
        {
          _settingFilter = true;
          this._currentFilter = value;
          // Example with items A and B, where B changes to f: the handler sets Filter to f, A is
          // assigned f and its notice is ignored while _settingFilter is true, and B is skipped
          // because it already holds f.
          foreach (var item in Items)
          {
            if(item.Filter != value)
              item.Filter = value;
          }
          _settingFilter = false;
          // Raised after the flag is cleared; a hosting DataGridContentFilter listens for this
          // name to pick up the new filter.
          RaisePropertyChanged("Filter");
        }
      }
    }


    private void OnCurrentItemChanged(IDataGridFilterUnity oldValue)
    {
    }

    #endregion Private Methods

    void DataGridFilterList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Notices raised during the setter's own broadcast are ignored, so CurrentItem stays on the
      // edited item instead of moving to each item the value is copied to.
      if (e.PropertyName == "Filter" && !_settingFilter)
      {
        // sender is the editor whose filter changed; assigning it moves the current mark through
        // the IsCurrent bindings.
        this.CurrentItem = (sender as IDataGridFilterUnity);
        if (Filter != this.CurrentItem.Filter)
          Filter = this.CurrentItem.Filter;
      }
    }

    #region Public Properties and Events

    /// <summary>
    /// Gets or sets CurrentItem, indicating the selected filter in the list.
    /// </summary>
    public IDataGridFilterUnity CurrentItem
    {
      get { return (IDataGridFilterUnity)GetValue(CurrentItemProperty); }
      set { SetValue(CurrentItemProperty, value); }
    }

    private static void OnCurrentItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      DataGridFilterList ctrl = d as DataGridFilterList;
      IDataGridFilterUnity oldValue = (IDataGridFilterUnity)(e.OldValue);
      ctrl.OnCurrentItemChanged(oldValue);
    }

    public List<IDataGridFilterUnity> Items
    {
      get { return (List<IDataGridFilterUnity>)GetValue(ItemsProperty); }
      set { SetValue(ItemsProperty, value); }
    }

    #region Mouse Brushes
    /// <summary>
    /// Gets or sets the brush that paints the Mouse hover effect.
    /// </summary>
    /// <value>The mouse over brush.</value>
    [System.ComponentModel.Category("Appearance")]
    public System.Windows.Media.Brush MouseOverBrush
    {
      get { return (System.Windows.Media.Brush)GetValue(MouseOverBrushProperty); }
      set { SetValue(MouseOverBrushProperty, value); }
    }

    [System.ComponentModel.Category("Appearance")]
    public System.Windows.Media.Brush PressedBrush
    {
      get { return (System.Windows.Media.Brush)GetValue(PressedBrushProperty); }
      set { SetValue(PressedBrushProperty, value); }
    }

    [System.ComponentModel.Category("Appearance")]
    public System.Windows.Media.Brush FocusBrush
    {
      get { return (System.Windows.Media.Brush)GetValue(FocusBrushProperty); }
      set { SetValue(FocusBrushProperty, value); }
    }

    #endregion

    [System.ComponentModel.Category("Appearance")]
    public System.Windows.Media.Brush SelectedBackground
    {
      get { return (System.Windows.Media.Brush)GetValue(SelectedBackgroundProperty); }
      set { SetValue(SelectedBackgroundProperty, value); }
    }

    #endregion Public Properties and Events

    #region Virtualization methods

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      // Items that already are a DataGridFilterItem serve as their own containers; any other item
      // gets a new one from GetContainerForItemOverride.
      return (item is DataGridFilterItem);
    }

    protected override System.Windows.DependencyObject GetContainerForItemOverride()
    {
      return new DataGridFilterItem();
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
      DataGridFilterItem cp = element as DataGridFilterItem;
      // The item becomes the container's content, which CurrentItemConverter compares against
      // CurrentItem.
      cp.Content = item;

      cp.SetBinding<DataGridFilterList>(DataGridFilterItem.BackgroundProperty, this, c => c.Background);
      cp.SetBinding<DataGridFilterList>(DataGridFilterItem.ForegroundProperty, this, c => c.Foreground);
      cp.SetBinding<DataGridFilterList>(DataGridFilterItem.BorderBrushProperty, this, c => c.BorderBrush);
      cp.SetBinding<DataGridFilterList>(DataGridFilterItem.SelectedBackgroundProperty, this, c => c.SelectedBackground);

      // IsCurrent follows CurrentItem and converts to true only for the container that holds that
      // item; afterwards the item's PropertyChanged is hooked so its Filter edits reach
      // DataGridFilterList_PropertyChanged.
      cp.SetBinding(DataGridFilterItem.IsCurrentProperty,
        new Binding("CurrentItem")
        {
          Source = this,
          Converter = new CurrentItemConverter { Container = this, Item = cp }
        });

      (item as IDataGridFilterUnity).PropertyChanged += new PropertyChangedEventHandler(DataGridFilterList_PropertyChanged);
    }

    protected override void ClearContainerForItemOverride(DependencyObject element, object item)
    {
      DataGridFilterItem cp = element as DataGridFilterItem;
      cp.Content = null;
      // Clearing IsCurrent drops its binding. A new delegate for the same method and instance
      // compares equal, so the -= that follows removes the handler added during preparation.
      cp.ClearValue(DataGridFilterItem.IsCurrentProperty);

      (item as IDataGridFilterUnity).PropertyChanged -= new PropertyChangedEventHandler(DataGridFilterList_PropertyChanged);
    }

    #endregion
    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  internal class CurrentItemConverter : IValueConverter
  {
    public DataGridFilterList Container { get; set; }
    public DataGridFilterItem Item { get; set; }

    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // A null CurrentItem marks no container as current.
      if (value == null)
      { return false; }
      var item = Item.Content as IDataGridFilterUnity;
      // Reference comparison: true only for the container whose content is the current item.
      return item == value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // ConvertBack maps true to this container's item and any other value to null.
      if (value is bool && (bool)value)
      {
        return Item.Content as IDataGridFilterUnity;
      }
      return null;
    }

    #endregion
  }
}
