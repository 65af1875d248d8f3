/*
 * A templated item that shows the Current or NotCurrent visual state according to its IsCurrent
 * property. The state is set without animation when the template is applied. It is set again with
 * transitions once the control is loaded and each time IsCurrent changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FennoRa;

namespace FennoRa.DataGrid.Filters
{
  [TemplateVisualStateAttribute(Name = "Current", GroupName = "CurrencyStates")]
  [TemplateVisualStateAttribute(Name = "NotCurrent", GroupName = "CurrencyStates")]
  public class DataGridFilterItem : ContentControl
  {
    #region Common Custom Code
    /// <summary>
    /// DataGridFilterList sets IsCurrent through a binding to its CurrentItem.
    /// </summary>
    public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register("IsCurrent", typeof(bool), typeof(DataGridFilterItem), new PropertyMetadata(new PropertyChangedCallback(OnIsCurrentPropertyChanged)));
    public static readonly DependencyProperty SelectedBackgroundProperty =
      DependencyProperty.Register("SelectedBackground",
      typeof(System.Windows.Media.Brush),
      typeof(DataGridFilterItem), null);

    public DataGridFilterItem()
    {
      DefaultStyleKey = typeof(DataGridFilterItem);
      // Reapplies the state once the control is loaded, this time allowing transitions.
      Loaded += (s, e) =>
      {
        this.ChangeVisualStateCurrency(true);
      };
      this.SetCustomDefaultValues();
    }
    
    public override void OnApplyTemplate()
    {
      string errors = string.Empty;
      base.OnApplyTemplate();
      if (!string.IsNullOrEmpty(errors))
      {
        if (base.Template == null)
        {
          return;
        }
        if (!PlatformIndependent.IsInDesignMode(this))
        {
          throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to DataGridFilterItem.\nDetails: {0}", errors));
        }
      }
      else
      {
        // Goes straight to the state for the current IsCurrent value, so a fresh template starts
        // in the right state without playing a transition.
        ChangeVisualStateCurrency(false);
      }
    }
    #endregion



    #region Private methods
    private void SetCustomDefaultValues()
    {

    }

    /// <summary>
    /// Handles the Currency state changes by using the IsCurrent field.
    /// </summary>
    protected void ChangeVisualStateCurrency(bool useTransitions)
    {
      // The two checks are exclusive, so exactly one state is requested per call; IsCurrent
      // defaults to false, so an item starts as NotCurrent.
      if (IsCurrent)
      {
        VisualStateHelper.GoToState(this, "Current",  useTransitions);
      }
      if (!IsCurrent)
      {
        VisualStateHelper.GoToState(this, "NotCurrent", useTransitions);
      }
    }

    #endregion Private methods

    #region Public Properties and Events

    /// <summary>
    /// Gets or sets IsCurrent, whether the current item is selected or not
    /// </summary>
    public bool IsCurrent
    {
      get { return (bool)GetValue(IsCurrentProperty); }
      set { SetValue(IsCurrentProperty, value); }
    }

    [System.ComponentModel.Category("Appearance")]
    public System.Windows.Media.Brush SelectedBackground
    {
      get { return (System.Windows.Media.Brush)GetValue(SelectedBackgroundProperty); }
      set { SetValue(SelectedBackgroundProperty, value); }
    }

    private static void OnIsCurrentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // The callback is registered on this type, so d is a DataGridFilterItem or a subclass of it.
      DataGridFilterItem ctrl = d as DataGridFilterItem;
      ctrl.ChangeVisualStateCurrency(true);
    }
    
    #endregion Public Properties and Events
  }
}
