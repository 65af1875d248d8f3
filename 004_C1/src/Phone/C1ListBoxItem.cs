using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
  /// <summary>
  /// Represents an item within the C1ListBox control.
  /// </summary>
  [TemplatePart(Name = HintingElementName, Type = typeof(FrameworkElement))]
  [TemplatePart(Name = HintingCheckMarkElementName, Type = typeof(FrameworkElement))]
  public class C1ListBoxItem : C1ListViewerItem
  {
    internal const string HintingElementName = "Hinting";
    internal const string HintingCheckMarkElementName = "HintingCheckMark";
    
    private bool _isSelected;

    internal bool _isLoaded = false;
    internal FrameworkElement _elementHinting;
    internal FrameworkElement _elementHintingCheckMark;

    #region Initialize Template
    private void OnAfterApplyTemplate()
    {
      this.UpdateSelectionStates(false);
    }

    /// <summary>
    /// The item's visual slides with the finger but is held to ±HINTING_THRESHOLD. For example, an
    /// offset of 35 becomes 20 and an offset of -8 stays -8.
    /// </summary>
    internal void Hinting(Orientation orientation, double offset)
    {
      double hinting = 0;
      if (Math.Abs(offset) < C1ListBox.HINTING_THRESHOLD)
      {
        hinting = offset;
      }
      else
      {
        hinting = C1ListBox.HINTING_THRESHOLD * Math.Sign(offset);
      }

      TranslateTransform elementTransform = this.GetHintingTransform();
      if (orientation == System.Windows.Controls.Orientation.Vertical)
      {
        elementTransform.Y = hinting;
      }
      else
      {
        elementTransform.X = hinting;
      }
      // The check-mark appears as soon as any hint movement starts, not only after the threshold
      // is crossed.
      this._elementHintingCheckMark.Opacity = 1;
    }

    /// <summary>
    /// The slide and check-mark are reset when the drag ends, whatever the selection result.
    /// </summary>
    internal void StopHinting()
    {
      TranslateTransform elementTransform = this.GetHintingTransform();
      elementTransform.X = elementTransform.Y = 0;
      this._elementHintingCheckMark.Opacity = 0;
    }

    /// <summary>
    /// A TranslateTransform is made lazily, replacing any render transform of another type.
    /// </summary>
    private TranslateTransform GetHintingTransform()
    {
      TranslateTransform elementTransform = this._elementHinting.RenderTransform as TranslateTransform;
      if (elementTransform == null)
      {
        elementTransform = new TranslateTransform();
        this._elementHinting.RenderTransform = elementTransform;
      }
      return elementTransform;
    }
    #endregion Initialize Template

    #region Pointer Handling
    /// <summary>
    /// Called before the <see cref="E:System.Windows.UIElement.MouseEnter" /> event occurs.
    /// </summary>
    /// <param name="e">Event data for the event.</param>
    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      VisualStateHelper.GoToState(this, "PointerOver", true);
    }

    /// <summary>
    /// Called before the <see cref="E:System.Windows.UIElement.MouseLeave" /> event occurs.
    /// </summary>
    /// <param name="e">Event data for the event.</param>
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      VisualStateHelper.GoToState(this, "Normal", true);
    } 
    #endregion Pointer Handling
    #region Custom implementation of DP: IsSelected

    /// <summary>
    /// Gets or sets a value that indicates whether the item is selected.
    /// </summary>
    public bool IsSelected
    {
      get
      {
        return this._isSelected;
      }

      // Only the list sets this. The visual state changes only on a real change, so setting the
      // same value again does not replay the transition.
      internal set
      {
        if (this._isSelected != value)
        {
          this._isSelected = value;
          this.UpdateSelectionStates(true);
        }
      }
    }

    private void UpdateSelectionStates(bool useTransitions = true)
    {
      if (this.IsSelected)
      {
        VisualStateHelper.GoToState(this, "Selected", useTransitions);
      }
      else
      {
        VisualStateHelper.GoToState(this, "NotSelected", useTransitions);
      }
    }
    #endregion Custom implementation of DP: IsSelected

    #region Custom implementation of DP: SelectedBackground

    /// <summary>
    /// Identifies the <see cref="C1ListBoxItem.SelectedBackground"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedBackgroundProperty =
        DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1ListBoxItem), null);

    /// <summary>
    /// Gets or sets the background color of items.
    /// </summary>
    public Brush SelectedBackground
    {
      get { return (Brush)this.GetValue(SelectedBackgroundProperty); }
      set { this.SetValue(SelectedBackgroundProperty, value); }
    }

    #endregion Custom implementation of DP: SelectedBackground
    #region Custom implementation of DP: MouseOverBrush

    /// <summary>
    /// Identifies the <see cref="C1ListBoxItem.MouseOverBrush"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1ListBoxItem), null);

    /// <summary>
    /// Gets or sets color of items on mouse hover.
    /// </summary>
    public Brush MouseOverBrush
    {
      get { return (Brush)this.GetValue(MouseOverBrushProperty); }
      set { this.SetValue(MouseOverBrushProperty, value); }
    }

    #endregion Custom implementation of DP: MouseOverBrush
    #region Initialize New Instance
    /// <summary>
    /// Initializes a new instance of the <see cref="C1ListBoxItem" /> class.
    /// </summary>
    public C1ListBoxItem()
    {
      this.DefaultStyleKey = typeof(C1ListBoxItem);
    }
    #endregion Initialize New Instance

    public override void OnApplyTemplate()
    {
      string errors = string.Empty;
      base.OnApplyTemplate();

      this._isLoaded = true;

      this._elementHinting = this.GetTemplateChild<FrameworkElement>(HintingElementName, true, ref errors);
      this._elementHintingCheckMark = this.GetTemplateChild<FrameworkElement>(HintingCheckMarkElementName, true, ref errors);

      if (!string.IsNullOrEmpty(errors))
      {
        // On missing template parts the item is marked unloaded. With no template it returns
        // quietly, and the designer is spared the exception.
        this._isLoaded = false;
        if (this.Template == null)
        {
          return;
        }
        else if (!PlatformIndependent.IsInDesignMode(this))
        {
          throw new InvalidOperationException(
             string.Format(System.Globalization.CultureInfo.InvariantCulture,
              "Template cannot be applied to C1ListBoxItem.\nDetails: {0}", errors));
        }
      }
      else
      {
        // Visual states are applied without transitions so a recycled or new item shows its state
        // at once.
        this.OnAfterApplyTemplate();
      }
    }

    // TemplatePartAttributes exist for the "benefit" of Blend, not for the control.
    private T GetTemplateChild<T>(string childName, bool required, ref string errors)
        where T : class
    {
      var result = base.GetTemplateChild(childName);
      ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, result, required, ref errors);
      return result as T;
    }
    private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors)
       where T : class
    {
      var result = root.Resources[resourceName];
      ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, result, required, ref errors);
      return result as T; 
    }
    private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
    {
      return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
    } 
  }
}
