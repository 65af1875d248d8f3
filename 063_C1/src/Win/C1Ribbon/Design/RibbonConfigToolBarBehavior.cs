namespace C1.Win.C1Ribbon.Design
{
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Drawing;
  using System.Windows.Forms;
  using C1.Framework;
  using C1.Util.Design.Floaties;
  using C1.Util.Localization;
  using C1.Win.C1Ribbon;

  #region RibbonConfigToolBarBehavior

  /// <summary>
  /// Provides the business logic for the floatie associated with a configuration toolbar of a ribbon.
  /// </summary>
  internal class RibbonConfigToolBarBehavior : RibbonActionsFloatie
  {
    private RibbonConfigToolBar configToolBar;
    private PropertyDescriptor itemsProperty;

    #region Ctor

    /// <summary>
    /// Floatie behaviour for a ribbon configuration toolbar. The toolbar's view element is made
    /// non-selectable on the design surface, so clicks on it do not select it as a component; the
    /// floatie is the only way to edit it.
    /// </summary>
    internal RibbonConfigToolBarBehavior(RibbonConfigToolBar toolBar)
    {
      configToolBar = toolBar;
      configToolBar.GetViewElement().SetDesignSelectable(false);
    }
#endregion Ctor

#region Proprietà

    internal override ViewElement TargetElement
    {
      get
      {
        return configToolBar.GetViewElement();
      }
    }

#endregion Proprietà

#region Metodi

    protected override bool CanCopy()
    {
      return false;
    }

    protected override bool CanPaste()
    {
      return false;
    }

    protected override bool CanDelete()
    {
      return false;
    }

    internal override bool CanShow()
    {
      // The floatie shows only when these all hold: a config toolbar glyph exists, the toolbar is
      // unlocked, that glyph currently points at this same toolbar, the toolbar is visible, and
      // the glyph is active. The reference check stops a floatie for one toolbar from appearing
      // while another toolbar is current.
      ConfigToolBarGlyph glyph = designer.GetOverlayD();
      return glyph != null && !configToolBar.IsLocked && object.ReferenceEquals(glyph.GetCurrentToolBar(), configToolBar) && designer.ContainsGroup(configToolBar) && designer.IsCursorOverGlyph(glyph);
    }

    internal override Point GetPopupLocation()
    {
      // The floatie is anchored in screen coordinates at the bottom-left corner of the toolbar
      // bounds.
      Rectangle r = designer.GetLabelGlyphBounds(configToolBar, false);
      return designer.GetRootControl().PointToScreen(new Point(r.X, r.Y + r.Height));
    }

    internal override void CreatePopup()
    {
      // A fresh popup is built on each call. The drop-down button must be created before
      // AddMenuEntry runs, because entries are added to its DropDown.
      popup = new PopupFloatie(this);
      popup.HelpVisibleChanged += new EventHandler(this.OnHelpVisibleChanged);
      this.CreateDropDownButton();
      AddMenuEntry(RibbonCursors.GetButtonImage(), new EventHandler(this.AddButtonHandler), "Add Button");
      AddMenuEntry(RibbonCursors.GetCheckBoxImage(), new EventHandler(this.AddCheckBoxHandler), "Add CheckBox");
      AddMenuEntry(RibbonCursors.GetColorPickerImage(), new EventHandler(this.AddColorPickerHandler), "Add ColorPicker");
      AddMenuEntry(RibbonCursors.GetComboBoxImage(), new EventHandler(this.AddComboBoxHandler), "Add ComboBox");
      AddMenuEntry(RibbonCursors.GetDatePickerImage(), new EventHandler(this.AddDatePickerHandler), "Add DatePicker");
      // The font combo box reuses the combo box image. Only the entry text and the handler tell
      // the two apart.
      AddMenuEntry(RibbonCursors.GetComboBoxImage(), new EventHandler(this.AddFontComboBoxHandler), "Add Font ComboBox");
      AddMenuEntry(RibbonCursors.GetGalleryImage(), new EventHandler(this.AddGalleryHandler), "Add Gallery");
      AddMenuEntry(RibbonCursors.GetLabelImage(), new EventHandler(this.AddLabelHandler), "Add Label");
      AddMenuEntry(RibbonCursors.GetMenuImage(), new EventHandler(this.AddMenuHandler), "Add Menu");
      AddMenuEntry(RibbonCursors.GetNumericBoxImage(), new EventHandler(this.AddNumericBoxHandler), "Add NumericBox");
      AddMenuEntry(RibbonCursors.GetProgressBarImage(), new EventHandler(this.AddProgressBarHandler), "Add ProgressBar");
      AddMenuEntry(RibbonCursors.GetSeparatorImage(), new EventHandler(this.AddSeparatorHandler), "Add Separator");
      AddMenuEntry(RibbonCursors.GetSplitButtonImage(), new EventHandler(this.AddSplitButtonHandler), "Add SplitButton");
      AddMenuEntry(RibbonCursors.GetTextBoxImage(), new EventHandler(this.AddTextBoxHandler), "Add TextBox");
      AddMenuEntry(RibbonCursors.GetTimePickerImage(), new EventHandler(this.AddTimePickerHandler), "Add TimePicker");
      AddMenuEntry(RibbonCursors.GetToggleButtonImage(), new EventHandler(this.AddToggleButtonHandler), "Add ToggleButton");
      AddMenuEntry(RibbonCursors.GetTrackBarImage(), new EventHandler(this.AddTrackBarHandler), "Add TrackBar");
      // ControlHost opens a type picker instead of creating a fixed item type.
      AddMenuEntry(RibbonCursors.GetControlHostImage(), new EventHandler(this.AddHandler), "Add ControlHost");
      ToolStripButton miscButton = new ToolStripButton();
      miscButton.Image = RibbonCursors.GetMiscSettingsImage();
      miscButton.Click += new EventHandler(this.MiscSettingsHandler);
      miscButton.ToolTipText = LocalizedStrings.GetString("Miscellaneous Settings");
      popup.Items.Add(miscButton);
    }

    /// <summary>
    /// Aggiunge una voce al menu a discesa per l'aggiunta degli elementi.
    /// </summary>
    private void AddMenuEntry(Image image, EventHandler handler, string text)
    {
      ToolStripMenuItem menuItem = new ToolStripMenuItem();
      menuItem.Image = image;
      menuItem.Click += handler;
      menuItem.Text = LocalizedStrings.GetString(text);
      dropDownButton.DropDown.Items.Add(menuItem);
    }

    internal override void Attach(RibbonDesignContext context)
    {
      base.Attach(context);
      // Items is looked up once here and reused by AddItem. AddItem therefore depends on Attach
      // having run first.
      itemsProperty = designer.GetProperty(configToolBar, "Items");
    }

    /// <summary>
    /// Aggiunge l'elemento passato come parametro
    /// </summary>
    private void AddItem(RibbonItem ri)
    {
      // The transaction groups the initialisation, the collection change and the add into one undo
      // step. Every exit path must either commit or cancel it.
      DesignerTransaction t = designer.GetDesignerHost().CreateTransaction();
      // ogni elemento della ribbon deve essere inizializzato
      ri.Init();
      // abilito il cambio delle collection, cosi' che possa salvare lo stato del controllo
      if (!designer.NotifyComponentChanging(configToolBar, itemsProperty))
      {
        // The change was refused, for example because the file is read-only or a check-out failed.
        // The new item is disposed and the transaction is cancelled, so nothing stays half-added.
        ri.Dispose();
        t.Cancel();
        return;
      }
      // The add happens between BeginComponentChange and EndComponentChange so the designer
      // records the Items collection before and after the change. Moving the add outside that pair
      // would break undo.
      configToolBar.Items.Add(ri);
      designer.NotifyComponentChanged(configToolBar, itemsProperty);
      t.Commit();
      // The active control is refreshed only after the commit, so the surface redraws with the
      // committed item.
      designer.ResetGroup();
    }

#region Event handlers 

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di pulsanti.
    /// </summary>
    private void AddButtonHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonButton());
    }

      /// <summary>
      /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di check box.
      /// </summary>
      private void AddCheckBoxHandler(object sender, EventArgs e)
      {
          AddItem(new RibbonCheckBox());
      }

      /// <summary>
      /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di color picker.
      /// </summary>
      private void AddColorPickerHandler(object sender, EventArgs e)
      {
          AddItem(new RibbonColorPicker());
      }

      /// <summary>
      /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di combo box.
      /// </summary>
      private void AddComboBoxHandler(object sender, EventArgs e)
      {
          AddItem(new RibbonComboBox());
      }

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di selezione data.
    /// </summary>
    private void AddDatePickerHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonDatePicker());
    }

      /// <summary>
      /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di un combo box con le font.
      /// </summary>
      private void AddFontComboBoxHandler(object sender, EventArgs e)
      {
        AddItem(new RibbonFontComboBox());
      }

      /// <summary>
      /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di gallery.
      /// </summary>
      private void AddGalleryHandler(object sender, EventArgs e)
      {
        AddItem(new RibbonGallery());
      }

      /// <summary>
      /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di label.
      /// </summary>
      private void AddLabelHandler(object sender, EventArgs e)
      {
        AddItem(new RibbonLabel());
      }

      /// <summary>
      /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di menu.
      /// </summary>
      private void AddMenuHandler(object sender, EventArgs e)
      {
        AddItem(new RibbonMenu());
      }

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di numeric box.
    /// </summary>
    private void AddNumericBoxHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonNumericBox());
    }

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di progress bar.
    /// </summary>
    private void AddProgressBarHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonProgressBar());
    }

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di separatore.
    /// </summary>
    private void AddSeparatorHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonSeparator());
    }

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di pulsante split.
    /// </summary>
    private void AddSplitButtonHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonSplitButton());
    }

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di text box.
    /// </summary>
    private void AddTextBoxHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonTextBox());
    }

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di time picker.
    /// </summary>
    private void AddTimePickerHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonTimePicker());
    }

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di toggle button.
    /// </summary>
    private void AddToggleButtonHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonToggleButton());
    }

    /// <summary>
    /// Gestore dell'evento click sull'apposito pulsante per l'aggiunta di trackbar.
    /// </summary>
    private void AddTrackBarHandler(object sender, EventArgs e)
    {
      AddItem(new RibbonTrackBar());
    }

    /// <summary>
    /// Handler dell'aggiunta di un controllo di un tipo diverso da quelli nativi. In questo caso viene
    /// visualizzato un elenco di tipi e l'utente seleziona quale controllo aggiungere.
    /// </summary>
    private void AddHandler(object sender, EventArgs args)
    {
      ControlHostTypeDialog pd = new ControlHostTypeDialog(designer.GetDesignerHost(), true);
      RibbonItem ri = null;
      // An item is created only when the dialog returns OK. The selected constructor is called
      // with no arguments and its result is cast to RibbonItem.
      if (pd.ShowDialog() == DialogResult.OK)
      {
        ri = (RibbonItem)pd.GetSelectedConstructor().Invoke(new object[0]);
      }
      // The dialog is disposed before the item is added, so the add's transaction runs with no
      // dialog open.
      if (pd != null) 
        pd.Dispose();
      if (ri != null)
        this.AddItem(ri);
    }

    /// <summary>
    /// Gestore dell'evento click sul pulsante delle impostazioni secondarie.
    /// </summary>
    private void MiscSettingsHandler(object sender, EventArgs e)
    {
      designer.GetDesignHost().AttachFloatie(popup, sender as ToolStripItem, new ComponentFloatieTarget(configToolBar));
    }

    #endregion //Event handlers 

    #endregion Metodi
  }

  #endregion RibbonConfigToolBarBehavior
}
