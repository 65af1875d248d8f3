/*
 * Provides the design-time behavior of a C1StatusBar. Initialize only builds the full designer
 * when the component is not inherited read-only. In that case it creates a RibbonDesignContext
 * (_sh), adds an adorner with the ribbon glyphs, subscribes to selection changes and adds
 * load/save template verbs. Floatie owners (RibbonActionsFloatie) are kept in a list, one per
 * selected item or status bar pane. They are attached to the context right away, or after the
 * designer host finishes loading. An editor form opened from a floatie is tracked in _floatieForm:
 * opening it hides floatie help, and closing it restores the help unless the floatie was
 * deactivated. While child elements of the bar are selected, the standard Cut, Copy, Paste and
 * Delete commands are removed from the menu command service. They are put back when that selection
 * clears or when the designer is disposed.
 */
namespace C1.Win.C1Ribbon.Design {
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Windows.Forms.Design.Behavior;
    using System.Diagnostics.CodeAnalysis;
    using C1.Framework;
    using C1.Util.Design.Floaties;
    using C1.Util.Win;
    using C1.Util.Localization;
    using C1.Util.Licensing;

    /// <summary>
    /// Implements both IDesignerContext and IRibbonDesignHost for the shared ribbon design code.
    /// The tab, group, QAT, config toolbar, application menu and item-rectangle hooks are empty
    /// here, so only item and pane floaties are managed.
    /// </summary>
    internal class C1StatusBarDesigner : ControlDesigner, IDesignerContext, IRibbonDesignHost {
        #region Fields

        /// <summary>
        /// Stays null when the component is inherited read-only or RibbonDesignContext.Create
        /// returns null. Most members check it and fall back to base ControlDesigner behavior or do
        /// nothing.
        /// </summary>
        private RibbonDesignContext _sh;
        private Adorner _adorner;
        private C1StatusBar _statusBar;
        /// <summary>
        /// Created lazily by AddFloatieOwner. AddItemFloatieOwner and AddStatusBarPaneFloatieOwner
        /// first remove any owner for the same target element, so each element keeps at most one
        /// owner.
        /// </summary>
        private List<RibbonActionsFloatie> _floatieOwners;
        /// <summary>
        /// The single editor form currently opened from a floatie; AttachFloatie closes any earlier
        /// one before replacing it.
        /// </summary>
        private EditCommand _floatieForm;
        private InplaceTextForm _inplaceForm;

        /// <summary>
        /// Commands saved by DisableStandardMenuCommands while they are removed from the menu
        /// command service; they are non-null only during that time.
        /// </summary>
        private MenuCommand _paste;
        private MenuCommand _delete;
        private MenuCommand _copy;
        private MenuCommand _cut;

        private bool _initialized;
        /// <summary>
        /// Set through SetFloatieDeactivated; tells FloatieFormClosed to skip restoring floatie
        /// help once, then it is reset.
        /// </summary>
        private bool _floatieDeactivated;
        private bool _floatieFormShown;
        private bool _dropDownVisible;
        private bool _inplaceFormVisible;

        #endregion

        #region  IDesignerContext members
        
        bool IDesignerContext.Initialized() {
            return _initialized;
        }
        
        bool IDesignerContext.IsUndoing() {
                // Reports false when the designer host offers no UndoEngine service.
                UndoEngine undo = (UndoEngine)_sh.GetDesignerHost().GetService(typeof(UndoEngine));
                return undo != null && undo.UndoInProgress;
        }

        IComponentChangeService IDesignerContext.ChangeService() {
            return _sh.GetComponentChangeService();
        }

        IDesignerHost IDesignerContext.DesignerHost() {
            return _sh.GetDesignerHost();
        }

        ISelectionService IDesignerContext.SelectionService() {
            return _sh.GetSelectionService();
        }

        bool IDesignerContext.ChangePropertyValue(Component component, PropertyDescriptor pd) {
            return _sh.NotifyComponentChanging(component, pd);
        }

        void IDesignerContext.CommitPropertyValue(Component component, PropertyDescriptor pd) {
            _sh.NotifyComponentChanged(component, pd);
        }

        void IDesignerContext.CommitChanges() {
            _sh.ResetGroupIfNeeded();
        }

        void IDesignerContext.CreateItemRectangleForm(object item) {
        }

        void IDesignerContext.CreateFloatieForm(RibbonGroup group) {
        }

        void IDesignerContext.CreateFloatieForm(RibbonTab tab) {
        }

        void IDesignerContext.ClearFloatieOwners() {
            ClearFloatieOwners();
        }

        void IDesignerContext.CreateFloatieOwner(RibbonQat qat) {
        }

        void IDesignerContext.CreateFloatieOwner(RibbonConfigToolBar configToolBar) {
        }

        void IDesignerContext.CreateFloatieOwner(RibbonApplicationMenu appMenu) {
        }

        /// <summary>
        /// In this designer the call rebuilds the floatie owner of one status bar pane, and
        /// isRightPane selects which pane.
        /// </summary>
        void IDesignerContext.InvertGroupFlags(bool isRightPane) {
            AddStatusBarPaneFloatieOwner(isRightPane);
        }

        void IDesignerContext.AddTabFloatieOwner(RibbonTab tab) {
        }

        void IDesignerContext.AddGroupFloatieOwner(RibbonGroup group) {
        }

        void IDesignerContext.AddItemFloatieOwner(RibbonItem item) {
            AddItemFloatieOwner(item);
        }

        void IDesignerContext.RemoveFloatieOwner(object element) {
            // The element must be a ViewElement; any other type fails the cast with an
            // InvalidCastException.
            RemoveFloatieOwner((ViewElement)element);
        }

        #endregion

        #region  IRibbonDesignHost members
        
        bool IRibbonDesignHost.IsFloatieFormShown() {
            return _floatieFormShown;
        }

        void IRibbonDesignHost.SetFloatieFormShown(bool value) {
            _floatieFormShown = value;
        }

        bool IRibbonDesignHost.IsDropDownVisible() {
            return _dropDownVisible;
        }

        void IRibbonDesignHost.SetDropDownVisible(bool value) {
            _dropDownVisible = value;
        }

        bool IRibbonDesignHost.IsInplaceFormVisible() {
            return _inplaceFormVisible;
        }

        void IRibbonDesignHost.SetInplaceFormVisible(bool value) {
            _inplaceFormVisible = value;
        }
        
        InplaceTextForm IRibbonDesignHost.GetInplaceForm() {
            return _inplaceForm;
        }
        
        void IRibbonDesignHost.SetFloatieDeactivated() {
            _floatieDeactivated = true;
        }

        void IRibbonDesignHost.CloseMainFloatie() {
        }

        void IRibbonDesignHost.ReportError(Exception e) {
            MessageBox.Show(LocalizedStrings.GetString("Could not change property value:\n") + e.Message, LocalizedStrings.GetString("C1StatusBar Designer"));
        }

        /// <summary>
        /// Places the editor form just below the clicked floatie item, or below the floatie itself
        /// when floatieItem is null, in screen coordinates. It then shifts the form left or up so
        /// it fits inside the working area of that screen. Example: loc.X 1800, form width 300,
        /// working area right edge 1920 gives loc.X = 1920 - 300 = 1620.
        /// </summary>
        void IRibbonDesignHost.AttachFloatie(FloatieBase floatie, ToolStripItem floatieItem, EditCommand form) {
            // Closing the earlier form raises FloatieFormClosed, which clears _floatieForm and its
            // owner's InOwnerDropDown before the new form takes its place.
            if (_floatieForm != null) {
                _floatieForm.Close();
            }

            Point loc = floatieItem == null ? new Point(floatie.Bounds.Left, floatie.Bounds.Bottom) : floatie.ToolStrip.PointToScreen(new Point(floatieItem.Bounds.Left, floatieItem.Bounds.Bottom));
            Rectangle wa = Screen.FromPoint(loc).WorkingArea;
            if (loc.X + form.Width > wa.Right) loc.X = wa.Right - form.Width;
            if (loc.Y + form.Height > wa.Bottom) loc.Y = wa.Bottom - form.Height;

            // Owner links the form to the floatie; FloatieFormClosed later reads Owner back to
            // reset InOwnerDropDown.
            form.Owner = (Form)floatie;
            form.TopMost = true;
            floatie.InOwnerDropDown = true;

            _floatieForm = form;
            // Subscribed once per form and removed again in FloatieFormClosed, so a closed form
            // keeps no handler.
            _floatieForm.FormClosed += new FormClosedEventHandler(FloatieFormClosed);
            _floatieForm.Location = loc;
            _floatieForm.Attach(_sh);
            ((IRibbonDesignHost)this).Hide();
            _floatieForm.Show();
        }

        /// <summary>
        /// Runs when the current editor form closes, either by the user or through Close in
        /// AttachFloatie, Show or Dispose.
        /// </summary>
        private void FloatieFormClosed(object sender, FormClosedEventArgs e) {
            if (_floatieForm != null) {
                _floatieForm.FormClosed -= new FormClosedEventHandler(FloatieFormClosed);
                FloatieBase fb = _floatieForm.Owner as FloatieBase;
                if (fb != null) {
                    fb.InOwnerDropDown = false;
                }

                _floatieForm = null;
                // Floatie help is restored only when the editor closed by itself; when SetFloatieDeactivated
                // set _floatieDeactivated, restoring is skipped and the flag is reset for the next
                // editor.
                if (!_floatieDeactivated) {
                    ((IRibbonDesignHost)this).RestoreState();
                }
                // Reset in every case, so a deactivation affects only the editor that was open at
                // that moment.
                _floatieDeactivated = false;
            }
        }

        /// <summary>
        /// Closes any open editor form. The FormClosed handler runs during Close, so the shown flag
        /// and help state are handled there.
        /// </summary>
        void IRibbonDesignHost.Show() {
            if (_floatieForm != null) {
                _floatieForm.Close();
                _floatieForm = null;
            }
        }

        void IRibbonDesignHost.Hide() {
            ((IRibbonDesignHost)this).SetFloatieFormShown(true);
            if (_floatieOwners != null) {
                for (int i = 0; i < _floatieOwners.Count; i++) {
                    _floatieOwners[i].HideHelp();
                }
            }
            // Repaints the adorner layer so glyphs reflect the new shown state; RestoreState below
            // does the same after showing help again.
            _sh.GetBehaviorService().Invalidate();
        }

        void IRibbonDesignHost.RestoreState() {
            ((IRibbonDesignHost)this).SetFloatieFormShown(false);
            if (_floatieOwners != null) {
                for (int i = 0; i < _floatieOwners.Count; i++) {
                    _floatieOwners[i].ShowHelp();
                }
            }
            _sh.GetBehaviorService().Invalidate();
        }

        #endregion

        #region Floatie Managment

        internal List<RibbonActionsFloatie> FloatieOwners {
            get { return _floatieOwners; }
        }

        /// <summary>
        /// Lays out the status bar first, then attaches every existing floatie owner to the given
        /// context. Called from Initialize when the host is not loading, otherwise from
        /// DesignerHost_LoadComplete.
        /// </summary>
        internal void CreatePopupFloaties(RibbonDesignContext sh) {
            _statusBar.UpdateLayout();
            if (_floatieOwners != null) {
                for (int i = 0; i < _floatieOwners.Count; i++) {
                    _floatieOwners[i].Attach(sh);
                }
            }
        }

        /// <summary>
        /// Disposes each owner and empties the list but keeps the list object; Dispose sets it to
        /// null afterwards.
        /// </summary>
        internal void ClearFloatieOwners() {
            if (_floatieOwners != null) {
                for (int i = 0; i < _floatieOwners.Count; i++) {
                    _floatieOwners[i].Dispose();
                }
                _floatieOwners.Clear();
            }
        }

        internal RibbonActionsFloatie GetFloatieOwner(ViewElement element) {
            if (_floatieOwners != null) {
                foreach (RibbonActionsFloatie fo in _floatieOwners) {
                    // The casts to object force a reference comparison even if the types define
                    // their own == operator.
                    if ((object)fo.TargetElement == (object)element) {
                        return fo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing without a design context. It replaces any existing owner for the item's
        /// view element. The owner type is picked by the item's runtime type: toggle group,
        /// toolbar, separator, or the general RibbonItemBehavior for all other items.
        /// </summary>
        internal void AddItemFloatieOwner(RibbonItem item) {
            if (_sh != null) {
                RemoveFloatieOwner(item.GetViewElement());

                RibbonActionsFloatie fo;

                if (item is RibbonToggleGroup) {
                    fo = new ToggleGroupFloatieDesigner((RibbonToggleGroup)item);
                }
                else if (item is RibbonToolBar) {
                    fo = new ToolBarFloatieDesigner((RibbonToolBar)item);
                }
                else if (item is RibbonSeparator) {
                    fo = new QatSeparatorActionList((RibbonSeparator)item);
                }
                else {
                    fo = new RibbonItemBehavior(item);
                }

                AddFloatieOwner(fo);
                fo.Attach(_sh);
            }
        }

        /// <summary>
        /// Replaces the floatie owner of the left or right pane with a new StatusBarPaneActionList
        /// attached to the context.
        /// </summary>
        internal void AddStatusBarPaneFloatieOwner(bool isRightPane) {
            if (_sh != null) {
                RemoveFloatieOwner(isRightPane ? _statusBar.GetPanes().GetRightPane() : _statusBar.GetPanes().GetLeftPane());
                RibbonActionsFloatie fo = new StatusBarPaneActionList(_statusBar, isRightPane);
                AddFloatieOwner(fo);
                fo.Attach(_sh);
            }
        }

        /// <summary>
        /// Adds without checking for duplicates; the callers above remove the old owner first.
        /// </summary>
        internal void AddFloatieOwner(RibbonActionsFloatie floatieOwner) {
            if (_floatieOwners == null) {
                _floatieOwners = new List<RibbonActionsFloatie>();
            }
            _floatieOwners.Add(floatieOwner);
        }

        /// <summary>
        /// Removes and disposes only the first owner whose TargetElement is the same object, then
        /// stops.
        /// </summary>
        internal void RemoveFloatieOwner(ViewElement element) {
            if (_floatieOwners != null) {
                for (int i = 0; i < _floatieOwners.Count; i++) {
                    if (ReferenceEquals(_floatieOwners[i].TargetElement, element)) {
                        _floatieOwners[i].Dispose();
                        _floatieOwners.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs after Initialize for a newly created status bar, so _sh is already set when the
        /// pane owners are added. Without a context both pane calls do nothing.
        /// </summary>
        public override void InitializeNewComponent(IDictionary defaultValues) {
            base.InitializeNewComponent(defaultValues);
            AddStatusBarPaneFloatieOwner(false);
            AddStatusBarPaneFloatieOwner(true);
            _statusBar.UpdateLayout();
        }

        public override void Initialize(IComponent component) {
            // Assigned before base.Initialize so the field is ready for anything the base call
            // triggers.
            _statusBar = (C1StatusBar)component;
            base.Initialize(component);

            // An inherited read-only status bar gets no context, glyphs, verbs or floaties, and
            // the mouse drag overrides fall through to the base designer.
            if (InheritanceAttribute != InheritanceAttribute.InheritedReadOnly) {
                _sh = RibbonDesignContext.Create(_statusBar, this);
                if (_sh != null) {
                    _adorner = new Adorner();
                    _sh.GetBehaviorService().Adorners.Add(_adorner);
                    _adorner.Glyphs.Add(new ToggleGroupGlyph(_sh));
                    _adorner.Glyphs.Add(new ToolBarGlyph(_sh));
                    _adorner.Glyphs.Add(new DropIndicatorGlyph(_sh));
                    _adorner.Glyphs.Add(new RibbonDesignGlyph(_sh));
                    _adorner.Glyphs.Add(new RibbonTextGlyph(_sh));

                    _sh.GetSelectionService().SelectionChanged += new EventHandler(SelectionService_SelectionChanged);

                    _inplaceForm = new InplaceTextForm(_sh);
                    // The verbs call the same handlers that StatusBarActionList exposes in the
                    // smart tag panel.
                    Verbs.Add(new DesignerVerb(LocalizedStrings.GetString("Load StatusBar Template..."), new EventHandler(LoadStatusBarTemplate)));
                    Verbs.Add(new DesignerVerb(LocalizedStrings.GetString("Save StatusBar Template..."), new EventHandler(SaveStatusBarTemplate)));
                    
                    // Set before the floaties are created so IDesignerContext.Initialized reports
                    // true to them.
                    _initialized = true;
                    _sh.StartIdleTimer();

                    // While the form is still loading, floatie creation waits until the host
                    // raises LoadComplete.
                    if (!_sh.GetDesignerHost().Loading) {
                        CreatePopupFloaties(_sh);
                    }
                    else {
                        _sh.GetDesignerHost().LoadComplete += new EventHandler(DesignerHost_LoadComplete);
                    }
                }
            }
        }

        private void DesignerHost_LoadComplete(object sender, EventArgs e) {
            if (_sh != null) {
                CreatePopupFloaties(_sh);
            }
        }

        /// <summary>
        /// Uses the presence of the Delete command (held in the local named paste) as the sign that
        /// the standard commands are still registered. A second call finds no Delete and leaves the
        /// saved commands untouched.
        /// </summary>
        private void DisableStandardMenuCommands() {
            MenuCommand paste = _sh.GetMenuCommandService().FindCommand(StandardCommands.Delete);
            if (paste != null) {
                _delete = paste;
                _sh.GetMenuCommandService().RemoveCommand(_delete);
                _cut = _sh.GetMenuCommandService().FindCommand(StandardCommands.Cut);
                _sh.GetMenuCommandService().RemoveCommand(_cut);
                _copy = _sh.GetMenuCommandService().FindCommand(StandardCommands.Copy);
                _sh.GetMenuCommandService().RemoveCommand(_copy);
                _paste = _sh.GetMenuCommandService().FindCommand(StandardCommands.Paste);
                _sh.GetMenuCommandService().RemoveCommand(_paste);
            }
        }

        /// <summary>
        /// Re-adds the saved commands only when they were saved and Delete is not registered again,
        /// then clears the fields so repeated calls do nothing.
        /// </summary>
        private void EnableStandardMenuCommands() {
            MenuCommand paste = _sh.GetMenuCommandService().FindCommand(StandardCommands.Delete);
            if (_cut != null && paste == null) {
                _sh.GetMenuCommandService().AddCommand(_cut);
                _sh.GetMenuCommandService().AddCommand(_copy);
                _sh.GetMenuCommandService().AddCommand(_paste);
                _sh.GetMenuCommandService().AddCommand(_delete);
                _delete = _cut = _copy = _paste = null;
            }
        }
        
        /// <summary>
        /// Teardown runs only when a context was created. It closes forms, disposes floatie owners
        /// and restores menu commands while _sh is still valid, then detaches the adorner and the
        /// selection handler.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && _sh != null) {
                _sh.StopIdleTimer();
                if (_floatieOwners != null) {
                    ClearFloatieOwners();
                    _floatieOwners = null;
                }
                if (_inplaceForm != null) {
                    _inplaceForm.Close();
                    _inplaceForm = null;
                }
                if (_floatieForm != null) {
                    _floatieForm.Close();
                    _floatieForm = null;
                }

                EnableStandardMenuCommands();

                _sh.GetBehaviorService().Adorners.Remove(_adorner);
                _sh.GetSelectionService().SelectionChanged -= new EventHandler(SelectionService_SelectionChanged);
                _sh = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Needs the component change service. A load is wrapped in OnComponentChanging and
        /// OnComponentChanged, and Changing returning false cancels before the file is read. A load
        /// reporting failure still ends with Changed.
        /// </summary>
        internal void LoadStatusBarTemplate(Object sender, EventArgs e) {
            using (OpenFileDialog d = new OpenFileDialog()) {
                d.DefaultExt = ".xml";
                d.Filter = LocalizedStrings.GetString("XML files|*.xml|All files|*.*");
                d.Title = LocalizedStrings.GetString("Load StatusBar Template");
                IComponentChangeService ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                if ((ccs != null) && (d.ShowDialog() == DialogResult.OK)) {
                    if (!Changing(ccs)) {
                        return;
                    }
                    if (!_statusBar.Load(d.FileName)) {
                        MessageBox.Show(LocalizedStrings.GetString("Bad StatusBar XML."), d.Title);
                    }
                    Changed(ccs);
                }
            }
        }

        /// <summary>
        /// Only writes the current layout to the chosen file, so no change notifications are
        /// raised.
        /// </summary>
        internal void SaveStatusBarTemplate(Object sender, EventArgs e) {
            using (SaveFileDialog d = new SaveFileDialog()) {
                d.DefaultExt = ".xml";
                d.FileName = "statusBar";
                d.Filter = LocalizedStrings.GetString("XML files|*.xml|All files|*.*");
                d.Title = LocalizedStrings.GetString("Save StatusBar Template");
                if (d.ShowDialog() == DialogResult.OK) {
                    _statusBar.Save(d.FileName);
                }
            }
        }

        /// <summary>
        /// OnComponentChanging throws CheckoutException or InvalidOperationException when the change is not allowed;
        /// that is shown to the user and reported as false.
        /// </summary>
        private bool Changing(IComponentChangeService ccs) {
            try {
                ccs.OnComponentChanging(Component, null);
                return true;
            }
            catch (InvalidOperationException ex) {
                ((IRibbonDesignHost)this).ReportError(ex);
                return false;
            }
            catch (CheckoutException ex) {
                ((IRibbonDesignHost)this).ReportError(ex);
                return false;
            }
        }

        /// <summary>
        /// Passing null for member and values reports that the whole component changed.
        /// </summary>
        private void Changed(IComponentChangeService ccs) {
            ccs.OnComponentChanged(Component, null, null, null);
        }

        /// <summary>
        /// Rebuilds the context's group lists from the selection, keeping only elements owned by
        /// this status bar and not the bar itself. It creates missing floatie owners for those
        /// items. When the bar itself is selected, it makes sure both pane owners exist. Example:
        /// selecting two pane items leaves two entries in GroupsBackup, so standard commands are
        /// disabled. Selecting only the bar leaves zero entries and re-enables them.
        /// </summary>
        private void SelectionService_SelectionChanged(object sender, EventArgs e) {
            if (_sh != null) {
                _sh.GetActionUIService().HideUI(_statusBar);
                _sh.GetGroupsBackup().Clear();
                _sh.GetGroups().Clear();
                foreach (IComponent c in _sh.GetSelectionService().GetSelectedComponents()) {
                    RibbonElement xc = c as RibbonElement;
                    if (xc != null && ReferenceEquals(xc.Owner, _statusBar) && !ReferenceEquals(xc, _statusBar)) {
                        _sh.GetGroupsBackup().Add(xc);
                        _sh.GetGroups().Add(xc);
                        RibbonActionsFloatie fo = GetFloatieOwner(xc.GetViewElement());
                        if (fo == null && xc is RibbonItem) {
                            AddItemFloatieOwner((RibbonItem)xc);
                        }
                    }
                    if (ReferenceEquals(c, _statusBar)) {
                        RibbonActionsFloatie fo = GetFloatieOwner(_statusBar.GetPanes().GetLeftPane());
                        if (fo == null) {
                            AddStatusBarPaneFloatieOwner(false);
                        }
                        fo = GetFloatieOwner(_statusBar.GetPanes().GetRightPane());
                        if (fo == null) {
                            AddStatusBarPaneFloatieOwner(true);
                        }
                    }
                }
                _adorner.Invalidate();
                if (_sh.GetGroupsBackup().Count == 0) {
                    EnableStandardMenuCommands();
                }
                else {
                    DisableStandardMenuCommands();
                }
                _sh.ResetGroupIfNeeded();
            }
        }

        /// <summary>
        /// With a design context, a drag on the bar only selects it and the base drag is not
        /// started; OnMouseDragEnd likewise skips the base call in that case.
        /// </summary>
        protected override void OnMouseDragBegin(int x, int y) {
            if (_sh != null) {
                _sh.GetSelectionService().SetSelectedComponents(new IComponent[] {Component}, SelectionTypes.Auto);
            }
            else {
                base.OnMouseDragBegin(x, y);
            }
        }

        protected override void OnMouseDragEnd(bool cancel) {
            if (_sh == null) {
                base.OnMouseDragEnd(cancel);
            }
        }

        /// <summary>
        /// Adds a design-only EnableSmartDesigner property, hidden from serialization, that maps to
        /// the public property below. It is added only when a context exists.
        /// </summary>
        protected override void PreFilterProperties(IDictionary props) {
            base.PreFilterProperties(props);
            if (_sh != null) {
                props["EnableSmartDesigner"] = TypeDescriptor.CreateProperty(this.GetType(), "EnableSmartDesigner", typeof(bool),
                    CategoryAttribute.Design, DesignOnlyAttribute.Yes, new DefaultValueAttribute(true), new DesignResAttribute("C1StatusBar.EnableSmartDesigner", "Specifies whether the smart designer behavior is enabled."),
                    new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            }
        }

        /// <summary>
        /// Reads and writes through static RibbonDesignContext members rather than this designer's
        /// fields.
        /// </summary>
        public bool EnableSmartDesigner {
            get { return RibbonDesignContext.IsDesignTimeActive(); }
            set { RibbonDesignContext.SetDesignTimeActive(value); }
        }

        public override SelectionRules SelectionRules {
            get {
                SelectionRules rules = base.SelectionRules;
                // Removes top-edge sizing; the other sizing and move rules from the base designer
                // remain.
                rules &= ~SelectionRules.TopSizeable;
                return rules;
            }
        }

        /// <summary>
        /// Lists the image lists and every sited item of both panes, so designer operations on the
        /// bar also cover them. When none exist, the base result is returned instead of an empty
        /// list.
        /// </summary>
        public override ICollection AssociatedComponents {
            get {
                ArrayList al = null;
                C1StatusBar sb = this.Component as C1StatusBar;
                if (sb != null) {
                    if (sb.SmallImageList != null) {
                        if (al == null) al = new ArrayList();
                        al.Add(sb.SmallImageList);
                    }
                    if (sb.LargeImageList != null) {
                        if (al == null) al = new ArrayList();
                        al.Add(sb.LargeImageList);
                    }
                    foreach (RibbonItem item in sb.LeftPaneItems) {
                        if (item.Site != null) {
                            if (al == null) al = new ArrayList();
                            al.Add(item);
                        }
                    }
                    foreach (RibbonItem item in sb.RightPaneItems) {
                        if (item.Site != null) {
                            if (al == null) al = new ArrayList();
                            al.Add(item);
                        }
                    }
                }
                if (al == null) {
                    return base.AssociatedComponents;
                }
                return al;
            }
        }

        /// <summary>
        /// The status bar action list is added only with a design context. The base lists and the
        /// localize action list are always included.
        /// </summary>
        public override DesignerActionListCollection ActionLists {
            get {
                DesignerActionListCollection al = new DesignerActionListCollection();
                if (_sh != null) {
                    al.Add(new StatusBarActionList(this));
                }
                al.AddRange(base.ActionLists);
                al.Add(new C1.C1Preview.Design.LocalizeActionList(this.Control, this));
                return al;
            }
        }

        #region StatusBarActionList

        /// <summary>
        /// Smart tag panel for the status bar. Designer action items look up their members by name,
        /// so the strings below must match the method and property names of this class.
        /// </summary>
        internal class StatusBarActionList : DesignerActionList {
            private C1StatusBarDesigner _designer;

            internal StatusBarActionList(C1StatusBarDesigner designer) : base(designer._statusBar) {
                _designer = designer;
            }

            private C1StatusBar StatusBar {
                get { return _designer._statusBar; }
            }

            public override DesignerActionItemCollection GetSortedActionItems() {
                DesignerActionItemCollection dic = new DesignerActionItemCollection();
                dic.Add(new DesignerActionMethodItem(this, "LoadStatusBarTemplate", LocalizedStrings.GetString("Load StatusBar Template..."), "XmlTemplate", false));
                dic.Add(new DesignerActionMethodItem(this, "SaveStatusBarTemplate", LocalizedStrings.GetString("Save StatusBar Template..."), "XmlTemplate", false));
                dic.Add(new DesignerActionPropertyItem("VisualStyle", LocalizedStrings.GetString("Visual Style:"), "Appearance"));
                dic.Add(new DesignerActionPropertyItem("EnableSmartDesigner", LocalizedStrings.GetString("Enable Smart Designer"), "SmartDesigner"));

                // The final true also exposes About as a designer verb.
                dic.Add(new DesignerActionMethodItem(this, "ShowAboutBox", LocalizedStrings.GetString("About C1StatusBar..."), "OtherCategory", true));
                return dic;
            }

            public VisualStyle VisualStyle {
                get { return StatusBar.VisualStyle; }
                set { StatusBar.VisualStyle = value; }
            }

            public bool EnableSmartDesigner {
                get { return RibbonDesignContext.IsDesignTimeActive(); }
                set { RibbonDesignContext.SetDesignTimeActive(value); }
            }

            public void LoadStatusBarTemplate() {
                _designer.LoadStatusBarTemplate(null, EventArgs.Empty);
            }

            public void SaveStatusBarTemplate() {
                _designer.SaveStatusBarTemplate(null, EventArgs.Empty);
            }

            public void ShowAboutBox() {
                About.ShowAboutForm(Component);
            }
        }

        #endregion
    }
}
