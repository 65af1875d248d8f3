/*
 * Provides the design-time floatie for a RibbonToggleGroup. It shows when the toggle group overlay
 * glyph is over this group and the cursor is on it, and it opens below the group's label glyph.
 * Its menu extends the base items with an Add ToggleButton command, and a settings button attaches
 * the floatie to the group. Adding a button runs inside a designer transaction, with change
 * notifications raised on the group's Items property.
 */
namespace C1.Win.C1Ribbon.Design
{
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Drawing;
  using System.Drawing.Design;
  using System.Windows.Forms;
  using System.Windows.Forms.Design;
  using System.Windows.Forms.Design.Behavior;
  using C1.Framework;
  using C1.Util.Design;
  using C1.Util.Design.Floaties;
  using C1.Util.Localization;
  
  internal class ToggleGroupFloatieDesigner : RibbonItemBehavior
  {
    private RibbonToggleGroup _button;
    private PropertyDescriptor _pd;

    internal ToggleGroupFloatieDesigner(RibbonToggleGroup button)
      : base(button)
    {
        _button = button;
        ((ViewElement)((RibbonItem)_button).GetViewElement()).SetAutoResizeHandles(false);
    }

    /// <summary>
    /// All five conditions must hold, including that the overlay currently targets this exact
    /// instance.
    /// </summary>
    internal override bool CanShow()
    {
        ToggleGroupGlyph ag = designer.GetOverlayB();
        return ag != null && 
            !_button.Collapsed && 
            Object.ReferenceEquals(ag.GetCurrentGroup(), _button) && 
            designer.ContainsGroup(_button) &&
            designer.IsCursorOverGlyph(ag);
    }

    internal override Point GetPopupLocation()
    {
        Rectangle r = designer.GetLabelGlyphBounds(_button, false);
        return ((Control)(designer.GetRootControl())).PointToScreen(new Point(r.X, r.Y + r.Height));
    }

    internal override void CreatePopup()
    {
        popup = new PopupFloatie(this);
        popup.HelpVisibleChanged += new EventHandler(OnHelpVisibleChanged);
        BuildMenuItems(false);

        dropDownButton.DropDown.Items.Add(new ToolStripSeparator());

        ToolStripMenuItem tbAdd = new ToolStripMenuItem();
        tbAdd.Image = RibbonCursors.GetToggleButtonImage();
        tbAdd.Click += new EventHandler(tbAdd_Click);
        tbAdd.Text = LocalizedStrings.GetString("Add ToggleButton");
        dropDownButton.DropDown.Items.Add(tbAdd);

        ToolStripButton tsb = new ToolStripButton();
        tsb.Image = RibbonCursors.GetSettingsImage();
        tsb.Click += new EventHandler(tsb_Click);
        tsb.ToolTipText = LocalizedStrings.GetString("Miscellaneous Settings");
        ((PopupFloatie)popup).Items.Add(tsb);
    }

    /// <summary>
    /// The Items descriptor is looked up here because the change notifications in tbAdd_Click need
    /// it.
    /// </summary>
    internal override void Attach(RibbonDesignContext context)
    {
        base.Attach(context);

        _pd = TypeDescriptor.GetProperties(_button)["Items"];
    }

    private void tbAdd_Click(object sender, EventArgs e)
    {
        DesignerTransaction tran = designer.GetDesignerHost().CreateTransaction();

        RibbonToggleButton item = new RibbonToggleButton();
        ((RibbonItem)item).Init();
        // If the change is refused, the new item is disposed and the transaction cancelled, so
        // nothing is added.
        if (!designer.NotifyComponentChanging(_button, _pd))
        {
            item.Dispose();
            tran.Cancel();
            return;
        }

        _button.Items.Add(item);
        designer.NotifyComponentChanged(_button, _pd);
        tran.Commit();

        designer.ResetGroup();
    }

    #region tsb_Click
    private void tsb_Click(object sender, EventArgs e)
    {
        designer.GetDesignHost().AttachFloatie(popup, sender as ToolStripItem, new ComponentFloatieTarget(_button));
    }
    #endregion
  }
}
