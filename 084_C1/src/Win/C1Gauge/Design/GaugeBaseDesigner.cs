/*
 * Gives a gauge component its design-time support: Initialize casts the component, hooks the
 * gauge's owner-change events and, unless the component is inherited read-only, adds smart-tag
 * verbs. Through reflection it follows the owner's HotElementChanged event to enable the
 * item-editor verb. It sets the owner's SuppressStatus to true before, and false after, every verb
 * that edits, loads or saves. The four collection verbs open each property's CollectionEditor with
 * this designer as the editor's context and service provider, and keep that property in _property
 * so change notifications name it. The two load verbs wrap loading in a designer transaction
 * between component-changing and component-changed notifications, and cancel it on refusal or
 * failure; subclasses only choose the template kind.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

using C1.Win.C1Gauge.Design;
using C1.Util.Localization;
using C1.Shared.Design.C1Gauge;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// IDesigner implementation.
    /// </summary>
	public abstract class GaugeBaseDesigner : ComponentDesigner, ITypeDescriptorContext, IWindowsFormsEditorService
	{
        /// <summary>
        /// Set once in Initialize; every handler and interface member below reads the gauge and its
        /// Owner through this field.
        /// </summary>
        private C1GaugeBase _gauge;
        /// <summary>
        /// Stays null when the component is inherited read-only, because no verbs are created then;
        /// the hot-element handler checks for that.
        /// </summary>
        private DesignerVerb _verb;
        /// <summary>
        /// The collection property found by the last Edit verb; ITypeDescriptorContext reports it
        /// and passes it to change notifications, and it is null until one of those verbs has run.
        /// </summary>
        private PropertyDescriptor _property;

        /// <summary>
        /// Chooses which kind of template GaugeTemplateForm lists when LoadFromTemplate runs.
        /// </summary>
        internal abstract ElementSide GetTemplateType();

        /// <summary>
        /// Initializes this designer.
        /// </summary>
        /// <param name="component">Widget for which design-time is rerquested.</param>
        public override void Initialize(IComponent component)
        {
            // The cast throws if the designer is attached to anything other than a C1GaugeBase.
            this._gauge = (C1GaugeBase)component;
            this._gauge.BeforeOwnerChanged += new EventHandler(this.GaugeBase_BeforeOwnerChanged);
            this._gauge.AfterOwnerChanged += new EventHandler(this.GaugeBaseDesigner_AfterOwnerChanged);
            // AfterOwnerChanged only fires on later changes, so an owner that is already set is
            // hooked here by calling the handler directly.
            if (this._gauge.Owner != null)
            {
                GaugeBaseDesigner_AfterOwnerChanged(this, EventArgs.Empty);
            }

            base.Initialize(component);

            // Components that are inherited read-only get no verbs at all.
            if (this.InheritanceAttribute != InheritanceAttribute.InheritedReadOnly)
            {
                // add a verb entry for launching the item editor.
                this._verb = new DesignerVerb(ControlLocalizer.GetText("Launch Item Editor"), new EventHandler(this.OnLaunchItemEditor));
                this.Verbs.Add(this._verb);
                // The item-editor verb starts disabled and is only enabled once the owner reports
                // a non-null HotElement.
                this._verb.Enabled = false;
                this.Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Edit Face Shapes"), new EventHandler(this.EditFaceShapes)));
                this.Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Edit Cover Shapes"), new EventHandler(this.EditCoverShapes)));
                this.Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Edit Decorators"), new EventHandler(this.EditDecorators)));
                this.Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Edit Pointers"), new EventHandler(this.EditPointers)));
                this.Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Load From Template"), new EventHandler(this.LoadFromTemplate)));
                this.Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Save To XML File"), new EventHandler(this.SaveToXmlFile)));
                this.Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Load Appearance"), new EventHandler(this.LoadAppearance)));
                this.Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Save Appearance"), new EventHandler(this.SaveAppearance)));
            }
        }

        /// <summary>
        /// Unhooks from the old owner before it is replaced, so only the current owner keeps a
        /// handler; a fresh delegate removes the earlier one because delegates compare by target
        /// and method.
        /// </summary>
        private void GaugeBase_BeforeOwnerChanged(object sender, EventArgs e)
        {
            object owner = this._gauge.Owner;
            if (owner != null)
            {
                // The event is looked up by name, so an owner type without HotElementChanged is
                // simply not followed.
                EventInfo ei = owner.GetType().GetEvent("HotElementChanged");
                if (ei != null)
                {
                    ei.RemoveEventHandler(owner, new EventHandler(this.GaugeBaseDesigner_HotElementChanged));
                }
            }
        }

        /// <summary>
        /// Attaches to the new owner's HotElementChanged, mirroring the detach done before the
        /// change.
        /// </summary>
        private void GaugeBaseDesigner_AfterOwnerChanged(object sender, EventArgs e)
        {
            object owner = this._gauge.Owner;
            if (owner != null)
            {
                EventInfo ei = owner.GetType().GetEvent("HotElementChanged");
                if (ei != null)
                {
                    ei.AddEventHandler(owner, new EventHandler(this.GaugeBaseDesigner_HotElementChanged));
                }
            }
        }

        private void GaugeBaseDesigner_HotElementChanged(object sender, EventArgs e)
        {
            object owner = this._gauge.Owner;
            if (this._verb != null && owner != null)
            {
                // Reads the owner's HotElement by reflection, and enables the verb exactly when
                // that value is non-null.
                PropertyInfo pi = owner.GetType().GetProperty("HotElement");
                if (pi != null)
                {
                    this._verb.Enabled = (pi.GetValue(owner, null) != null);
                }
            }
        }

        private void OnLaunchItemEditor(object sender, EventArgs e)
        {
            object owner = this._gauge.Owner;
            if (owner != null)
            {
                // The editor is launched by invoking the owner's public OnLaunchEditor method with
                // no arguments; an owner without that method makes the verb do nothing.
                MethodInfo mi = owner.GetType().GetMethod("OnLaunchEditor");
                if (mi != null)
                {
                    mi.Invoke(owner, null);
                }
            }
        }

        internal void EditFaceShapes(object sender, EventArgs e)
        {
            // Closes the smart-tag panel and suppresses owner status updates before a modal editor
            // opens; the finally block restores status even if the editor throws.
            this.HideDesignerActionUI();
            this.SuppressStatus(true);
            try
            {
                // The property is stored in _property so that the context's PropertyDescriptor and
                // its change notifications refer to FaceShapes during the edit.
                this._property = TypeDescriptor.GetProperties(this._gauge).Find("FaceShapes", false);
                if (this._property != null)
                {
                    CollectionEditor editor = this._property.GetEditor(typeof(UITypeEditor)) as CollectionEditor;
                    // Passing this as both context and provider makes the editor obtain
                    // IWindowsFormsEditorService from this designer, so its dialog is shown
                    // through ShowDialog below.
                    editor.EditValue(this, this, this._gauge.FaceShapes);
                }
            }
            finally
            {
                this.SuppressStatus(false);
            }
        }

        internal void EditCoverShapes(object sender, EventArgs e)
        {
            this.HideDesignerActionUI();
            this.SuppressStatus(true);
            try
            {
                // Same steps as EditFaceShapes, applied to the CoverShapes collection.
                this._property = TypeDescriptor.GetProperties(this._gauge).Find("CoverShapes", false);
                if (this._property != null)
                {
                    CollectionEditor editor = this._property.GetEditor(typeof(UITypeEditor)) as CollectionEditor;
                    editor.EditValue(this, this, this._gauge.CoverShapes);
                }
            }
            finally
            {
                this.SuppressStatus(false);
            }
        }

        internal void EditDecorators(object sender, EventArgs e)
        {
            this.HideDesignerActionUI();
            this.SuppressStatus(true);
            try
            {
                // Same steps as EditFaceShapes, applied to the Decorators collection.
                this._property = TypeDescriptor.GetProperties(this._gauge).Find("Decorators", false);
                if (this._property != null)
                {
                    CollectionEditor editor = this._property.GetEditor(typeof(UITypeEditor)) as CollectionEditor;
                    editor.EditValue(this, this, this._gauge.Decorators);
                }
            }
            finally
            {
                this.SuppressStatus(false);
            }
        }

        internal void EditPointers(object sender, EventArgs e)
        {
            this.HideDesignerActionUI();
            this.SuppressStatus(true);
            try
            {
                // The pointer verb edits the property named MorePointers.
                this._property = TypeDescriptor.GetProperties(this._gauge).Find("MorePointers", false);
                if (this._property != null)
                {
                    CollectionEditor editor = this._property.GetEditor(typeof(UITypeEditor)) as CollectionEditor;
                    editor.EditValue(this, this, this._gauge.MorePointers);
                }
            }
            finally
            {
                this.SuppressStatus(false);
            }
        }

        internal void LoadAppearance(object sender, EventArgs e)
        {
            this.HideDesignerActionUI();
            this.SuppressStatus(true);
            try
            {
                // A sited gauge is named by its site; an unsited one uses the short type name,
                // which is used in dialog titles and transaction names.
                string gaugeName = this._gauge.Site != null ? this._gauge.Site.Name : this.GaugeTypeName;
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.DefaultExt = ".xml";
                    dlg.Filter = ControlLocalizer.GetText("XML files|*.xml|All files|*.*");
                    dlg.Title = string.Format(ControlLocalizer.GetText("Load {0} View From XML File"), gaugeName);

                    // Nothing is loaded and no transaction is opened unless the user confirms a
                    // file.
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        DesignerTransaction transaction = null;
                        // Without a designer host the load still runs, but with no transaction to
                        // undo it.
                        IDesignerHost host = (IDesignerHost)this.GetService(typeof(IDesignerHost));
                        if (host != null)
                        {
                            transaction = host.CreateTransaction(string.Format(ControlLocalizer.GetText("Load {0} View from XML file"), gaugeName));
                        }

                        // raise component changing
                        IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                        // When the change service refuses the change, the transaction is cancelled
                        // and the file is not loaded; when there is no change service at all, the
                        // load goes ahead without notifications.
                        if (changeService != null && !this.RaiseComponentChanging(changeService))
                        {
                            if (transaction != null)
                            {
                                transaction.Cancel();
                            }
                        }
                        else
                        {
                            try
                            {
                                // The changed notification and the commit only run if LoadView
                                // returns normally.
                                this._gauge.LoadView(dlg.FileName);

                                // raise changed event.
                                if (changeService != null)
                                {
                                    this.RaiseComponentChanged(changeService);
                                }

                                if (transaction != null)
                                {
                                    transaction.Commit();
                                }
                            }
                            catch (Exception ex)
                            {
                                // A load failure rolls back the transaction and reports the
                                // exception through the IDE's UI service rather than letting it
                                // escape the verb.
                                if (transaction != null)
                                {
                                    transaction.Cancel();
                                }
                                this.ShowError(ex);
                            }
                        }
                    }
                }
            }
            finally
            {
                this.SuppressStatus(false);
            }
        }

        internal void SaveAppearance(object sender, EventArgs e)
        {
            this.HideDesignerActionUI();
            this.SuppressStatus(true);
            try
            {
                string gaugeName = this._gauge.Site != null ? this._gauge.Site.Name : this.GaugeTypeName;
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.DefaultExt = ".xml";
                    // The suggested file name is the gauge name followed by the localized ".View"
                    // suffix.
                    dlg.FileName = gaugeName + ControlLocalizer.GetText(".View");
                    dlg.Filter = ControlLocalizer.GetText("XML files|*.xml|All files|*.*");
                    dlg.Title = string.Format(ControlLocalizer.GetText("Save {0} View To XML File"), gaugeName);

                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        // Saving does not change the component, so no transaction or change
                        // notification is raised; exceptions from SaveView are not caught here,
                        // but the finally block still restores status.
                        this._gauge.SaveView(dlg.FileName);
                    }
                }
            }
            finally
            {
                this.SuppressStatus(false);
            }
        }

        internal void LoadFromTemplate(object sender, EventArgs e)
        {
            this.HideDesignerActionUI();
            this.SuppressStatus(true);
            try
            {
                // The dialog is told the template kind from the subclass and the short type name;
                // a null document means nothing was chosen and loading is skipped.
                XmlDocument doc = GaugeTemplateForm.ShowTemplateDialog(this.GetTemplateType(), this.GaugeTypeName);
                if (doc != null)
                {
                    DesignerTransaction transaction = null;

                    IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
                    if (host != null)
                    {
                        string gaugeName = this._gauge.Site != null ? this._gauge.Site.Name : this.GaugeTypeName;
                        transaction = host.CreateTransaction(string.Format(ControlLocalizer.GetText("Load {0} from XML file"), gaugeName));
                    }

                    // raise component changing
                    IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                    // Follows the same refuse, load, notify and commit or cancel order as
                    // LoadAppearance, but loads the whole gauge from the chosen XmlDocument.
                    if (changeService != null && !this.RaiseComponentChanging(changeService))
                    {
                        if (transaction != null)
                        {
                            transaction.Cancel();
                        }
                    }
                    else
                    {
                        try
                        {
                            this._gauge.Load(doc);

                            // raise changed event.
                            if (changeService != null)
                            {
                                this.RaiseComponentChanged(changeService);
                            }

                            if (transaction != null)
                            {
                                transaction.Commit();
                            }
                        }
                        catch (Exception ex)
                        {
                            if (transaction != null)
                            {
                                transaction.Cancel();
                            }
                            this.ShowError(ex);
                        }
                    }
                }
            }
            finally
            {
                this.SuppressStatus(false);
            }
        }

        internal void SaveToXmlFile(object sender, EventArgs e)
        {
            this.HideDesignerActionUI();
            this.SuppressStatus(true);
            try
            {
                string gaugeName = this._gauge.Site != null ? this._gauge.Site.Name : this.GaugeTypeName;
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.DefaultExt = ".xml";
                    // Unlike SaveAppearance, the default file name is the bare gauge name, and
                    // Save writes the full gauge rather than only its view.
                    dlg.FileName = gaugeName;
                    dlg.Filter = ControlLocalizer.GetText("XML files|*.xml|All files|*.*");
                    dlg.Title = string.Format(ControlLocalizer.GetText("Save {0} To XML File"), gaugeName);

                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        this._gauge.Save(dlg.FileName);
                    }
                }
            }
            finally
            {
                this.SuppressStatus(false);
            }
        }

        private string GaugeTypeName
        {
            get
            {
                // Type.ToString gives the namespace-qualified name, and everything after the last
                // dot is kept: "A.B.Gauge" becomes "Gauge". With no dot, LastIndexOf gives -1, so
                // the whole name is returned.
                string name = this._gauge.GetType().ToString();
                return name.Substring(name.LastIndexOf('.') + 1);
            }
        }

        /// <summary>
        /// Raise the event notifying that this component is about to change, and show
        /// the error if the changing notification fails.
        /// </summary>
        /// <param name="changeService">IComponentChangeService interface.</param>
        /// <returns>True if the change is allowed, false if not.</returns>
        private bool RaiseComponentChanging(IComponentChangeService changeService)
        {
            bool changing = false;
            try
            {
                // A null member tells the change service that the whole component, not one
                // property, is about to change.
                changeService.OnComponentChanging(this._gauge, null);
                changing = true;
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is turned into a false result; any other
                // exception passes on to the calling verb.
                this.ShowError(ex);
            }
            return changing;
        }

        private void RaiseComponentChanged(IComponentChangeService changeService)
        {
            // A null member and null old and new values mark a change to the whole component,
            // paired with the changing call above.
            changeService.OnComponentChanged(this._gauge, null, null, null);
        }

        private void HideDesignerActionUI()
        {
            // hide the "DesignerAction" UI
            DesignerActionUIService actionService = (DesignerActionUIService)this.GetService(
                typeof(DesignerActionUIService));
            if (actionService != null)
            {
                // Hides the smart-tag panel for this component so it does not stay open over the
                // dialogs the verbs show.
                actionService.HideUI(this.Component);
            }
        }

        /// <summary>
        /// Suppress hotelement native status updating during coping properties from a main gauge
        /// to a collection, editing of which is opening.
        /// </summary>
        /// <param name="value">Indicates whether suppress support state updating or unsuppress.</param>
        private void SuppressStatus(bool value)
        {
            object owner = this._gauge.Owner;
            if (owner != null)
            {
                // The owner's SuppressStatus property is set by name; with no owner, or no such
                // property, this does nothing.
                PropertyInfo pi = owner.GetType().GetProperty("SuppressStatus");
                if (pi != null)
                {
                    pi.SetValue(owner, value, null);
                }
            }
        }

        private void ShowError(Exception exception)
        {
            IUIService uiService = (IUIService)this.GetService(typeof(IUIService));
            if (uiService != null)
            {
                // Without an IUIService the error is not displayed anywhere.
                uiService.ShowError(exception);
            }
        }

        #region IServiceProvider interface implementation

        object IServiceProvider.GetService(Type serviceType)
        {
            // This explicit implementation is reached only through the interface, as the
            // collection editors do; the designer's own GetService calls go to the
            // ComponentDesigner method. Asking for IWindowsFormsEditorService returns this
            // designer itself.
            if (serviceType == typeof(IWindowsFormsEditorService))
            {
                return this;
            }
            else if (this._gauge.Site != null)
            {
                // Every other service comes from the gauge's site, and an unsited gauge provides
                // none.
                return this._gauge.Site.GetService(serviceType);
            }

            return null;
        }

        #endregion // IServiceProvider interface implementation

        #region ITypeDescriptorContext interface implementation
        IContainer ITypeDescriptorContext.Container
        {
            get
            {
                ISite site = this._gauge.Site;
                // The container of the gauge's site, or null for an unsited gauge.
                return site != null ? site.Container : null;
            }
        }

        bool ITypeDescriptorContext.OnComponentChanging()
        {
            IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            bool changing = false;
            if (changeService != null)
            {
                try
                {
                    // Names the collection property from the last Edit verb as the member being
                    // changed.
                    changeService.OnComponentChanging(this._gauge, this._property);
                    changing = true;
                }
                catch (InvalidOperationException ex)
                {
                    this.ShowError(ex);
                }
            }
            // False both when no change service exists and when it throws
            // InvalidOperationException.
            return changing;
        }

        void ITypeDescriptorContext.OnComponentChanged()
        {
            IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if (changeService != null)
            {
                // Reports the same property as changed, without old or new values.
                changeService.OnComponentChanged(this._gauge, this._property, null, null);
            }
        }

        object ITypeDescriptorContext.Instance
        {
            // Editors opened by the verbs treat the gauge itself as the object being edited.
            get { return this._gauge; }
        }

        PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
        {
            // Null until one of the Edit verbs has found its property.
            get { return this._property; }
        }
        #endregion // ITypeDescriptorContext interface implementation

        #region IWindowsFormsEditorService interface implementation

        /// <summary>
        /// The drop-down call returns at once without showing the control, so only modal dialogs
        /// are supported through this service.
        /// </summary>
        void IWindowsFormsEditorService.DropDownControl(Control control) { }

        void IWindowsFormsEditorService.CloseDropDown() { }

        DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
        {
            // The editor's form is shown modally with no owner window passed in.
            return dialog.ShowDialog();
        }

        #endregion // IWindowsFormsEditorService interface implementation
    }
}
