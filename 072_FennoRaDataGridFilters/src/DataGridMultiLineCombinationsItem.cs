/*
 * Holds one combine choice as a nullable bool: null for none, false for Or, true for And. IsNone,
 * IsOr and IsAnd present these three values as exclusive flags for binding. Each Value assignment
 * raises change notices for all four properties, so bound views stay in step. The display texts
 * come from localized resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using FennoRa.DataGrid.Resources;

namespace FennoRa.DataGrid.Filters
{
  public class DataGridMultiLineCombinationsItem : System.Windows.Controls.Control, INotifyPropertyChanged
  {
    public DataGridMultiLineCombinationsItem()
    {
      this.DefaultStyleKey = typeof(DataGridMultiLineCombinationsItem);
    }

    private bool? _value = null;
    public bool? Value
    {
      get { return _value; }
      set 
      {
        _value = value;
        RaisePropertyChanged("Value");
        RaisePropertyChanged("IsNone");
        RaisePropertyChanged("IsOr");
        RaisePropertyChanged("IsAnd");
      }
    }

    public bool IsNone
    {
      get { return !_value.HasValue; }
      // Here and in IsOr and IsAnd, assigning false does nothing, so a flag is cleared only by
      // setting another flag to true.
      set { if (value) Value = null; }
    }

    public bool IsOr
    {
      get { return _value == false; }
      set { if (value) Value = false; }
    }

    public bool IsAnd
    {
      get { return _value == true; }
      set
      {
        if (value) Value = true;
      }
    }

    public string NoneText
    {
      get
      {
        return FennoRa_DataGrid.NumericFilter_None;
      }
    }

    public string OrText
    {
      get
      {
        return FennoRa_DataGrid.NumericFilter_Or;
      }
    }

    public string AndText
    {
      get
      {
        return FennoRa_DataGrid.NumericFilter_And;
      }
    }

    /// <summary>
    /// Starts true, so None stays enabled until a caller turns it off; each change raises
    /// IsNoneEnabled.
    /// </summary>
    private bool _lastLine = true;
    public bool IsNoneEnabled
    {
      get { return _lastLine; }
      set { _lastLine = value; RaisePropertyChanged("IsNoneEnabled"); }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
