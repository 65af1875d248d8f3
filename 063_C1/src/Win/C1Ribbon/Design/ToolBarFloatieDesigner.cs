/*
 * Provides the design-time floatie for a RibbonToolBar. It shows only while the toolbar overlay
 * glyph targets this toolbar and the cursor is over it, and it opens below the toolbar's label
 * glyph. CreatePopup extends the base menu with one Add command per ribbon item kind, plus a
 * settings button. Every Add command funnels through AddChild. AddChild runs the insertion as a
 * designer transaction and raises changing and changed notifications on the Items property, whose
 * descriptor Attach must look up before any Add command runs.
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

  internal class ToolBarFloatieDesigner : RibbonItemBehavior
  {
    private RibbonToolBar _button;
    private PropertyDescriptor _pd;

    internal ToolBarFloatieDesigner(RibbonToolBar button)
      : base(button)
    {
        // Automatic resize handles are switched off for the toolbar's view element as soon as the
        // designer is created.
        _button = button;
        ((ViewElement)((RibbonItem)_button).GetViewElement()).SetAutoResizeHandles(false);
    }

    /// <summary>
    /// Returns true only when there is an overlay, the toolbar is not collapsed, the overlay's
    /// current toolbar is this very instance, the designer contains it and the cursor is over the
    /// glyph.
    /// </summary>
    internal override bool CanShow()
    {
        ToolBarGlyph tbig = designer.GetOverlayA();
        return tbig != null && 
            !_button.Collapsed && 
            Object.ReferenceEquals(tbig.GetCurrentToolBar(), _button) && 
            designer.ContainsGroup(_button) && 
            designer.IsCursorOverGlyph(tbig);
    }

    internal override Point GetPopupLocation()
    {
        // The label glyph bounds are in root-control coordinates, so the bottom-left corner is
        // converted to screen coordinates for the popup.
        Rectangle r = designer.GetLabelGlyphBounds(_button, false);
        return ((Control)(designer.GetRootControl())).PointToScreen(new Point(r.X, r.Y + r.Height));
    }

    /// <summary>
    /// The base menu items are built first, then a separator, then the Add commands in a fixed
    /// order, and finally the settings button on the floatie itself.
    /// </summary>
    internal override void CreatePopup()
    {
        popup = new PopupFloatie(this);
        popup.HelpVisibleChanged += new EventHandler(OnHelpVisibleChanged);
        base.BuildMenuItems(false);
        dropDownButton.DropDown.Items.Add(new ToolStripSeparator());

        ToolStripMenuItem tbAdd = new ToolStripMenuItem();
        tbAdd.Image = RibbonCursors.GetButtonImage();
        tbAdd.Click += new EventHandler(tbadd_Click);
        tbAdd.Text = LocalizedStrings.GetString("Add Button");
        dropDownButton.DropDown.Items.Add(tbAdd);

        ToolStripMenuItem cbAdd = new ToolStripMenuItem();
        cbAdd.Image = RibbonCursors.GetCheckBoxImage();
        cbAdd.Click += new EventHandler(cbadd_Click);
        cbAdd.Text = LocalizedStrings.GetString("Add CheckBox");
        dropDownButton.DropDown.Items.Add(cbAdd);

        ToolStripMenuItem cpAdd = new ToolStripMenuItem();
        cpAdd.Image = RibbonCursors.GetColorPickerImage();
        cpAdd.Click += new EventHandler(cpadd_Click);
        cpAdd.Text = LocalizedStrings.GetString("Add ColorPicker");
        dropDownButton.DropDown.Items.Add(cpAdd);

        ToolStripMenuItem comboAdd = new ToolStripMenuItem();
        comboAdd.Image = RibbonCursors.GetComboBoxImage();
        comboAdd.Click += new EventHandler(comboboxadd_Click);
        comboAdd.Text = LocalizedStrings.GetString("Add ComboBox");
        dropDownButton.DropDown.Items.Add(comboAdd);

        ToolStripMenuItem dpAdd = new ToolStripMenuItem();
        dpAdd.Image = RibbonCursors.GetDatePickerImage();
        dpAdd.Click += new EventHandler(dpadd_Click);
        dpAdd.Text = LocalizedStrings.GetString("Add DatePicker");
        dropDownButton.DropDown.Items.Add(dpAdd);

        ToolStripMenuItem fcAdd = new ToolStripMenuItem();
        // This reuses the plain combo box image for the font combo box entry.
        fcAdd.Image = RibbonCursors.GetComboBoxImage();
        fcAdd.Click += new EventHandler(comboboxfontadd_Click);
        fcAdd.Text = LocalizedStrings.GetString("Add Font ComboBox");
        dropDownButton.DropDown.Items.Add(fcAdd);

        ToolStripMenuItem galAdd = new ToolStripMenuItem();
        galAdd.Image = RibbonCursors.GetGalleryImage();
        galAdd.Click += new EventHandler(galleryadd_Click);
        galAdd.Text = LocalizedStrings.GetString("Add Gallery");
        dropDownButton.DropDown.Items.Add(galAdd);

        ToolStripMenuItem lAdd = new ToolStripMenuItem();
        lAdd.Image = RibbonCursors.GetLabelImage();
        lAdd.Click += new EventHandler(literaladd_Click);
        lAdd.Text = LocalizedStrings.GetString("Add Label");
        dropDownButton.DropDown.Items.Add(lAdd);

        ToolStripMenuItem mAdd = new ToolStripMenuItem();
        mAdd.Image = RibbonCursors.GetMenuImage();
        mAdd.Click += new EventHandler(menuadd_Click);
        mAdd.Text = LocalizedStrings.GetString("Add Menu");
        dropDownButton.DropDown.Items.Add(mAdd);

        ToolStripMenuItem nbAdd = new ToolStripMenuItem();
        nbAdd.Image = RibbonCursors.GetNumericBoxImage();
        nbAdd.Click += new EventHandler(numericboxadd_Click);
        nbAdd.Text = LocalizedStrings.GetString("Add NumericBox");
        dropDownButton.DropDown.Items.Add(nbAdd);

        ToolStripMenuItem pbAdd = new ToolStripMenuItem();
        pbAdd.Image = RibbonCursors.GetProgressBarImage();
        pbAdd.Click += new EventHandler(progbaradd_Click);
        pbAdd.Text = LocalizedStrings.GetString("Add ProgressBar");
        dropDownButton.DropDown.Items.Add(pbAdd);

        ToolStripMenuItem sAdd = new ToolStripMenuItem();
        sAdd.Image = RibbonCursors.GetSeparatorImage();
        sAdd.Click += new EventHandler(separatoradd_Click);
        sAdd.Text = LocalizedStrings.GetString("Add Separator");
        dropDownButton.DropDown.Items.Add(sAdd);

        ToolStripMenuItem sbAdd = new ToolStripMenuItem();
        sbAdd.Image = RibbonCursors.GetSplitButtonImage();
        sbAdd.Click += new EventHandler(splitbuttonadd_Click);
        sbAdd.Text = LocalizedStrings.GetString("Add SplitButton");
        dropDownButton.DropDown.Items.Add(sbAdd);

        ToolStripMenuItem tbAdd2 = new ToolStripMenuItem();
        tbAdd2.Image = RibbonCursors.GetTextBoxImage();
        tbAdd2.Click += new EventHandler(textboxadd_Click);
        tbAdd2.Text = LocalizedStrings.GetString("Add TextBox");
        dropDownButton.DropDown.Items.Add(tbAdd2);

        ToolStripMenuItem tpAdd = new ToolStripMenuItem();
        tpAdd.Image = RibbonCursors.GetTimePickerImage();
        tpAdd.Click += new EventHandler(tpAdd_Click);
        tpAdd.Text = LocalizedStrings.GetString("Add TimePicker");
        dropDownButton.DropDown.Items.Add(tpAdd);

        ToolStripMenuItem tbAdd3 = new ToolStripMenuItem();
        tbAdd3.Image = RibbonCursors.GetToggleButtonImage();
        tbAdd3.Click += new EventHandler(tbAdd3_Click);
        tbAdd3.Text = LocalizedStrings.GetString("Add ToggleButton");
        dropDownButton.DropDown.Items.Add(tbAdd3);

        ToolStripMenuItem barAdd = new ToolStripMenuItem();
        barAdd.Image = RibbonCursors.GetTrackBarImage();
        barAdd.Click += new EventHandler(barAdd_Click);
        barAdd.Text = LocalizedStrings.GetString("Add TrackBar");
        dropDownButton.DropDown.Items.Add(barAdd);

        ToolStripMenuItem controlAdd = new ToolStripMenuItem();
        controlAdd.Image = RibbonCursors.GetControlHostImage();
        controlAdd.Click += new EventHandler(controlAdd_Click);
        controlAdd.Text = LocalizedStrings.GetString("Add ControlHost");
        dropDownButton.DropDown.Items.Add(controlAdd);

        ToolStripButton tsb = new ToolStripButton();
        tsb.Image = RibbonCursors.GetSettingsImage();
        tsb.Click += new EventHandler(tsb_Click);
        tsb.ToolTipText = LocalizedStrings.GetString("Miscellaneous Settings");
        ((PopupFloatie)popup).Items.Add(tsb);
    }

    /// <summary>
    /// _pd stays null until this runs, and AddChild passes it to both change notifications.
    /// </summary>
    internal override void Attach(RibbonDesignContext context)
    {
        base.Attach(context);

        _pd = TypeDescriptor.GetProperties(_button)["Items"];
    }

    #region AddChild
    /// <summary>
    /// Shared by every Add command. The item is initialised, then the designer is asked whether the
    /// Items change may go ahead. Only after that is the item added, the change reported and the
    /// transaction committed, so the addition forms one designer transaction.
    /// </summary>
    private void AddChild(RibbonItem item)
    {
        DesignerTransaction tran = designer.GetDesignerHost().CreateTransaction();

        item.Init();
        // On refusal, the item is disposed and the transaction cancelled, so neither the item nor
        // an open transaction is left behind.
        if (!designer.NotifyComponentChanging(_button, _pd))
        {
            item.Dispose();
            tran.Cancel();
            return;
        }

        _button.Items.Add(item);
        designer.NotifyComponentChanged(_button, _pd);
        tran.Commit();

        // Runs only after a successful commit.
        designer.ResetGroup();
    }
    #endregion

    #region add from popup menu
    private void tbadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonButton());
    }

    private void cbadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonCheckBox());
    }

    private void cpadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonColorPicker());
    }

    private void comboboxadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonComboBox());
    }

    private void dpadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonDatePicker());
    }

    private void comboboxfontadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonFontComboBox());
    }

    private void galleryadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonGallery());
    }

    private void literaladd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonLabel());
    }

    private void menuadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonMenu());
    }

    private void numericboxadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonNumericBox());
    }

    private void progbaradd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonProgressBar());
    }

    private void separatoradd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonSeparator());
    }

    private void splitbuttonadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonSplitButton());
    }

    private void textboxadd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonTextBox());
    }

    private void tpAdd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonTimePicker());
    }

    private void tbAdd3_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonToggleButton());
    }

    private void barAdd_Click(object sender, EventArgs e)
    {
        AddChild(new RibbonTrackBar());
    }

    /// <summary>
    /// Asks the user for a control host type. Cancelling leaves item null, so nothing is added. The
    /// dialog is disposed whichever button closed it.
    /// </summary>
    private void controlAdd_Click(object sender, EventArgs e)
    {
        ControlHostTypeDialog form = new ControlHostTypeDialog(designer.GetDesignerHost(), true);
        RibbonItem item = null;
        if (form.ShowDialog() == DialogResult.OK)
        {
            // The chosen type is built through its parameterless constructor and cast to
            // RibbonItem before going through AddChild like the other commands.
            item = (RibbonItem)form.GetSelectedConstructor().Invoke(new object[] { });
        }
        form.Dispose();
        if (item != null)
        {
            AddChild(item);
        }
    }
    #endregion

    #region tsb_Click
    /// <summary>
    /// The floatie is attached to the toolbar as its component target, anchored on the clicked tool
    /// strip item.
    /// </summary>
    private void tsb_Click(object sender, EventArgs e)
    {
        designer.GetDesignHost().AttachFloatie(popup, sender as ToolStripItem, new ComponentFloatieTarget(_button));
    }
    #endregion
  }
}
