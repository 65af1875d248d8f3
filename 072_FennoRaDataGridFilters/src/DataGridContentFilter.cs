/*
 * Wraps a filter editor placed as Content and turns its edits into FilterChanged notifications.
 * The private Filter property keeps _currentFilter in step with content that implements
 * IDataGridFilterUnity: it reads the content's filter on get and pushes new values into it on set.
 * Content that also raises PropertyChanged is watched, so edits made inside the editor flow back
 * into Filter. FilterCommand calls Create to publish the filter, ClearCommand calls Clear to drop
 * it, and Load restores a state without raising FilterChanged.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using FennoRa;
using FennoRa.DataGrid.Resources;

namespace FennoRa.DataGrid.Filters
{
  public class DataGridContentFilter : System.Windows.Controls.ContentControl, IDataGridFilter
  {
    public static readonly System.Windows.DependencyProperty FilterCommandProperty = 
      System.Windows.DependencyProperty.Register(
      "FilterCommand", 
      typeof(FennoRa.C1DelegateCommand), 
      typeof(DataGridContentFilter),
      new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

    public static readonly System.Windows.DependencyProperty ClearCommandProperty = 
      System.Windows.DependencyProperty.Register(
      "ClearCommand", 
      typeof(FennoRa.C1DelegateCommand), 
      typeof(DataGridContentFilter),
      new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));
    
    /// <summary>
    /// The four brush properties have no default value or change callback, so they stay null until
    /// a style, binding or caller sets them.
    /// </summary>
    public static readonly System.Windows.DependencyProperty MouseOverBrushProperty =
      System.Windows.DependencyProperty.Register("MouseOverBrush",
      typeof(System.Windows.Media.Brush),
      typeof(DataGridContentFilter), null);

    public static readonly System.Windows.DependencyProperty PressedBrushProperty =
      System.Windows.DependencyProperty.Register("PressedBrush",
      typeof(System.Windows.Media.Brush),
      typeof(DataGridContentFilter), null);

    public static readonly System.Windows.DependencyProperty FocusBrushProperty =
      System.Windows.DependencyProperty.Register("FocusBrush",
      typeof(System.Windows.Media.Brush),
      typeof(DataGridContentFilter), null);

    public static readonly System.Windows.DependencyProperty SelectedBackgroundProperty =
      System.Windows.DependencyProperty.Register("SelectedBackground",
      typeof(System.Windows.Media.Brush),
      typeof(DataGridContentFilter), null);

    /// <summary>
    /// Holds the last filter seen or set here; the Filter getter overwrites it from the content
    /// whenever the two differ.
    /// </summary>
    private DataGridFilterState _currentFilter;

    public DataGridContentFilter()
    {
      DefaultStyleKey = typeof(DataGridContentFilter);
      // Must run in the constructor, because the Filter setter calls
      // FilterCommand.RaiseCanExecuteChanged and needs FilterCommand to exist.
      this.SetCustomDefaultValues();
    }

    #region Private Methods

    private void SetCustomDefaultValues()
    {
      FilterCommand = new FennoRa.C1DelegateCommand(p =>
        {
          Create();
        },
        p =>
        {          
          // Reading Filter also resyncs _currentFilter from the content, so the command is enabled
          // only while the resolved filter is non-null.
          return Filter != null;
        });

      ClearCommand = new FennoRa.C1DelegateCommand(p =>
        {
          Clear();
        },
        p =>
        {
          return true;
        });
    }

    protected override void OnContentChanged(object oldContent, object newContent)
    {
      // Only content that both raises PropertyChanged and exposes a Filter is hooked; other
      // content is shown but never feeds Filter.
      if (newContent is System.ComponentModel.INotifyPropertyChanged && newContent is IDataGridFilterUnity)
      {
        (newContent as System.ComponentModel.INotifyPropertyChanged).PropertyChanged += (s, e) =>
          {
            if (e.PropertyName == "Filter")
            {
              // Going through the setter refreshes FilterCommand's enabled state; the setter
              // writes nothing back, because the content already holds this value.
              Filter = (newContent as IDataGridFilterUnity).Filter;
            }
          };
      }
    }

    #endregion Private Methods

    #region Public Properties and Events

    #region IDataGridFilter Members

    public event EventHandler<FennoRa.PropertyChangedEventArgs<DataGridFilterState>> FilterChanged;


    public void Clear()
    {
      var old = Filter;
      Filter = null;
      if(FilterChanged != null)
      {
        // NewValue is read back through the getter, so it reflects what the content holds after
        // being set to null.
        FilterChanged(this, new FennoRa.PropertyChangedEventArgs<DataGridFilterState>()
          {
            OldValue = old,
            NewValue = Filter
          });
      }

    }

    public void Create()
    {
      // Taken before Filter is read, because that getter may replace _currentFilter. For example,
      // if the content moved from f1 to f2 without raising PropertyChanged, OldValue is f1 and
      // NewValue is f2.
      var old = _currentFilter;
      _currentFilter = Filter;
      if(FilterChanged != null)
      {
        FilterChanged(this, new FennoRa.PropertyChangedEventArgs<DataGridFilterState>()
          {
            OldValue = old,
            NewValue = _currentFilter
          });
      }
    }

    public void Load(DataGridFilterState filterState)
    {
      // Sets the filter into the content and refreshes FilterCommand, but raises no FilterChanged,
      // so listeners are not notified.
      Filter = filterState;
    }
    #endregion

    /// <summary>
    /// Get or set FilterCommand
    /// </summary>
    public FennoRa.C1DelegateCommand FilterCommand
    {
      get { return (FennoRa.C1DelegateCommand)GetValue(FilterCommandProperty); }
      set { SetValue(FilterCommandProperty, value); }
    }

    /// <summary>
    /// Get or set ClearCommand
    /// </summary>
    public FennoRa.C1DelegateCommand ClearCommand
    {
      get { return (FennoRa.C1DelegateCommand)GetValue(ClearCommandProperty); }
      set { SetValue(ClearCommandProperty, value); }
    }

    /// <summary>
    /// Get or set the DataGridFilterState held by the content.
    /// </summary>
    /// <see cref="FennoRa.DataGrid.Filters.DataGridFilterState"/>
    private DataGridFilterState Filter
    {
      get 
      {
        // The content wins: a different filter on an IDataGridFilterUnity content replaces the
        // cached one, and the cache alone answers for any other content.
        if (Content is IDataGridFilterUnity && ((IDataGridFilterUnity)Content).Filter != _currentFilter)
          _currentFilter = ((IDataGridFilterUnity)Content).Filter;
        return _currentFilter;
      }
      set
      {        
        if (_currentFilter != value)
        {
          _currentFilter = value;
          // Writes into the content only when the values differ; any change notice the content
          // then raises brings back the same value and stops at the check above.
          if (Content is IDataGridFilterUnity && ((IDataGridFilterUnity)Content).Filter != _currentFilter)
            ((IDataGridFilterUnity)Content).Filter = _currentFilter;
          FilterCommand.RaiseCanExecuteChanged();
        }
      }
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

  }
}
