/*
 * Design-time designer for the C1Ribbon control. Initialize builds a RibbonDesignContext, adds an
 * adorner with the ribbon glyphs, hooks selection changes, and creates the in-place text form and
 * the main floatie toolbar; per-element floaties are attached either at once or after the designer
 * host finishes loading. Each selection change rebuilds the context's selected-element lists,
 * creates floatie owners for elements that lack one, and removes or restores the standard
 * cut/copy/paste/delete commands. AttachFloatie keeps at most one floatie edit form open, and Hide
 * and RestoreState switch help text off and on around it. Dispose undoes this setup, and the
 * nested RibbonActionList supplies the smart tag panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

using C1.Util.Localization;
using C1.Util.Licensing;
using C1.Util.Design.Floaties;
using C1.Framework;
using C1.C1Preview.Design;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// ControlDesigner for the C1Ribbon control.
	/// </summary>
	internal class C1RibbonDesigner : ControlDesigner, IDesignerContext, IRibbonDesignHost, IFloatieHost
	{
		#region [Fields]

		/// <summary>
		/// Design context; it stays null for inherited read-only components or when Create returns
		/// null, and Dispose sets it back to null, so most members treat null as designer inactive.
		/// </summary>
		private RibbonDesignContext _sh;
		/// <summary>
		/// Added to the behavior service in Initialize and removed in Dispose.
		/// </summary>
		private Adorner _adorner;
		private C1Ribbon _ribbon;
		/// <summary>
		/// Created on first AddFloatieOwner. Lookups match entries by reference on TargetElement,
		/// and one element may own several entries (a group gets two).
		/// </summary>
		private List<RibbonActionsFloatie> _floatieOwners;
		private MainFloatie _mainFloatie;
		
		/// <summary>
		/// The single edit form currently opened from a floatie; AttachFloatie replaces it, and
		/// FloatieFormClosed or IRibbonDesignHost.Show clear it.
		/// </summary>
		private EditCommand _floatieForm;
		/// <summary>
		/// Created in Initialize, handed out through GetInplaceForm, closed in Dispose.
		/// </summary>
		private InplaceTextForm _inplaceForm;

		#endregion [Fields]

		#region [Methods]

		#region [IDesignerContext]

		/// <summary>
		/// True only once Initialize has finished setting up a design context.
		/// </summary>
		bool IDesignerContext.Initialized()
		{
			return _initialized;
		}

		/// <summary>
		/// Returns false when the designer host has no UndoEngine service registered.
		/// </summary>
		bool IDesignerContext.IsUndoing()
		{
			UndoEngine ue = (UndoEngine)_sh.GetDesignerHost().GetService(typeof(UndoEngine));
			return ue != null && ue.UndoInProgress;
		}

		IComponentChangeService IDesignerContext.ChangeService()
		{
			return _sh.GetComponentChangeService();
		}
		
		IDesignerHost IDesignerContext.DesignerHost()
		{
			return _sh.GetDesignerHost();
		}

		ISelectionService IDesignerContext.SelectionService()
		{
			return _sh.GetSelectionService();
		}

		/// <summary>
		/// Returns the context's result, so callers can abandon the edit when the change
		/// notification is refused.
		/// </summary>
		bool IDesignerContext.ChangePropertyValue(Component component, PropertyDescriptor pd)
		{
			return _sh.NotifyComponentChanging(component, pd);
		}

		void IDesignerContext.CommitPropertyValue(Component component, PropertyDescriptor pd)
		{
			_sh.NotifyComponentChanged(component, pd);
		}

		void IDesignerContext.CommitChanges()
		{
			_sh.ResetGroupIfNeeded();
		}

		/// <summary>
		/// Forwards to the context's RestoreItem; an item that is not a RibbonElement throws
		/// InvalidCastException at the cast.
		/// </summary>
		void IDesignerContext.CreateItemRectangleForm(object item)
		{
			_sh.RestoreItem((RibbonElement)item);
		}

		void IDesignerContext.CreateFloatieForm(RibbonGroup group)
		{
			_sh.ClearGroup(group);
		}

		void IDesignerContext.CreateFloatieForm(RibbonTab tab)
		{
			_sh.ClearTab(tab);
		}

		void IDesignerContext.ClearFloatieOwners()
		{
			this.ClearFloatieOwners();
		}

		/// <summary>
		/// Any existing owners for the same view element are disposed first, so the element ends up
		/// with only the freshly attached owner; nothing happens without a context.
		/// </summary>
		void IDesignerContext.CreateFloatieOwner(RibbonQat qat)
		{
			if(_sh != null){
				RemoveFloatieOwner(((RibbonItem)qat).GetViewElement());
				RibbonActionsFloatie fo = new QatActionList(qat);
				AddFloatieOwner(fo);
				fo.Attach(_sh);
			}
		}

		void IDesignerContext.CreateFloatieOwner(RibbonConfigToolBar configToolBar)
		{
			if(_sh != null){
				RemoveFloatieOwner(((RibbonItem)configToolBar).GetViewElement());
				RibbonActionsFloatie fo = new RibbonConfigToolBarBehavior(configToolBar);
				AddFloatieOwner(fo);
				fo.Attach(_sh);
			}
		}

		void IDesignerContext.CreateFloatieOwner(RibbonApplicationMenu appMenu)
		{
			if(_sh != null){
				RemoveFloatieOwner(((RibbonItem)appMenu).GetViewElement());
				RibbonActionsFloatie fo = new ApplicationMenuFloatie(appMenu);
				AddFloatieOwner(fo);
				fo.Attach(_sh);
			}
		}

		void IDesignerContext.InvertGroupFlags(bool isRightPane)
		{
		}

		void IDesignerContext.AddTabFloatieOwner(RibbonTab tab)
		{
			AddTabFloatieOwner(tab);
		}

		void IDesignerContext.AddGroupFloatieOwner(RibbonGroup group)
		{
			AddGroupFloatieOwner(group);
		}
		
		void IDesignerContext.AddItemFloatieOwner(RibbonItem item)
		{
			AddItemFloatieOwner(item);
		}

		void IDesignerContext.RemoveFloatieOwner(object element)
		{
			//remove config element
			RemoveFloatieOwner((ViewElement)element);
		}
		#endregion [IDesignerContext]

		#region [IRibbonDesignHost]

		/// <summary>
		/// These getters and setters only store flags; Hide, RestoreState, IsActive and the floatie
		/// code read them.
		/// </summary>
		bool IRibbonDesignHost.IsFloatieFormShown()
		{
			return _floatieFormShown;
		}

		void IRibbonDesignHost.SetFloatieFormShown(bool value)
		{
			_floatieFormShown = value;
		}

		bool IRibbonDesignHost.IsDropDownVisible()
		{
			return drop_down_visible;
		}

		void IRibbonDesignHost.SetDropDownVisible(bool value)
		{
			drop_down_visible = value;
		}

		bool IRibbonDesignHost.IsInplaceFormVisible()
		{
			return _inplaceFormVisible;
		}

		void IRibbonDesignHost.SetInplaceFormVisible(bool value)
		{
			_inplaceFormVisible = value;
		}

		InplaceTextForm IRibbonDesignHost.GetInplaceForm()
		{
			return _inplaceForm;
		}

		void IRibbonDesignHost.SetFloatieDeactivated()
		{
			_floatieDeactivated = true;
		}

		void IRibbonDesignHost.CloseMainFloatie()
		{
		    if (_mainFloatie != null)
		        _mainFloatie.IsOpen = false;
		}

		void IRibbonDesignHost.ReportError(Exception e)
		{
			// Used by Changing to report refused component changes; the localized prefix is
			// followed by the exception message.
			MessageBox.Show(LocalizedStrings.GetString("Could not change property value:\n") + e.Message, LocalizedStrings.GetString("C1Ribbon Designer"));
		}

		/// <summary>
		/// Positions the form under the clicked toolstrip item (converted to screen coordinates),
		/// or under the floatie's bounds when no item is given, then clamps it into the working
		/// area of that screen.
		/// </summary>
		void IRibbonDesignHost.AttachFloatie(FloatieBase floatie, ToolStripItem floatieItem, EditCommand form)
		{
			// Closing a shown form raises FormClosed, so FloatieFormClosed resets the old owner
			// and clears the field before it is overwritten below.
			if (_floatieForm != null)
				_floatieForm.Close();
			Point loc = floatieItem == null
				? new Point(floatie.Bounds.Left, floatie.Bounds.Bottom)
				: floatie.ToolStrip.PointToScreen(new Point(floatieItem.Bounds.Left, floatieItem.Bounds.Bottom));
			Rectangle scr = Screen.FromPoint(loc).WorkingArea;
			// Example: working-area right edge 1920, form width 300, loc.X 1800 gives 2100 > 1920,
			// so loc.X becomes 1620.
			if (loc.X + form.Width > scr.Right)
				loc.X = scr.Right - form.Width;
			if (loc.Y + form.Height > scr.Bottom)
				loc.Y = scr.Bottom - form.Height;
			// The cast requires the floatie to be a Form; owning the form keeps it tied to that
			// floatie window.
			form.Owner = (Form)floatie;
			form.TopMost = true;
			// Reset by FloatieFormClosed when this form closes.
			floatie.InOwnerDropDown = true;
			_floatieForm = form;
			_floatieForm.FormClosed += FloatieFormClosed;
			_floatieForm.Location = loc;
			_floatieForm.Attach(_sh);
			(this as IRibbonDesignHost).Hide();
			_floatieForm.Show();
		}

		/// <summary>
		/// Detaches itself, clears the owner's InOwnerDropDown flag and forgets the form. Help text
		/// is restored unless SetFloatieDeactivated was called, and the flag is reset so it affects
		/// only this one close.
		/// </summary>
		void FloatieFormClosed(object sender, FormClosedEventArgs e)
		{
			if (_floatieForm != null)
			{
				_floatieForm.FormClosed -= FloatieFormClosed;
				FloatieBase host = _floatieForm.Owner as FloatieBase;
				if (host != null)
					host.InOwnerDropDown = false;
				_floatieForm = null;
				if (!_floatieDeactivated)
					(this as IRibbonDesignHost).RestoreState();
				_floatieDeactivated = false;
			}
		}

		/// <summary>
		/// Closes and forgets the attached floatie form, if any; used when the Actions drop-down
		/// opens.
		/// </summary>
		void IRibbonDesignHost.Show()
		{
			if (_floatieForm != null)
			{
				_floatieForm.Close();
				_floatieForm = null;
			}
		}

		/// <summary>
		/// Marks a floatie form as shown, hides help on the main floatie and on every owner, then
		/// invalidates the behavior service so glyphs repaint.
		/// </summary>
		void IRibbonDesignHost.Hide()
		{
			(this as IRibbonDesignHost).SetFloatieFormShown(true);
			//hide help text in main floatie
			_mainFloatie.ShowHelp = false;
			if(_floatieOwners != null)
				for (int i = 0; i < _floatieOwners.Count; i++)
					_floatieOwners[i].HideHelp();
			_sh.GetBehaviorService().Invalidate();
		}

		/// <summary>
		/// Inverse of Hide; the main floatie is null-checked here because it may not exist.
		/// </summary>
		void IRibbonDesignHost.RestoreState()
		{
			(this as IRibbonDesignHost).SetFloatieFormShown(false);
			if(_floatieOwners != null)
				for (int i = 0; i < _floatieOwners.Count; i++)
					_floatieOwners[i].ShowHelp();
			//show help text in main floatie
			if (_mainFloatie != null)
				_mainFloatie.ShowHelp = true;
			_sh.GetBehaviorService().Invalidate();
		}

		#endregion [IRibbonDesignHost]

		#region [FloatieOwners]

		internal List<RibbonActionsFloatie> FloatieOwners
		{
			get
			{
				return _floatieOwners;
			}
		}

		/// <summary>
		/// Attaches every existing owner to the given context; Initialize calls it directly or
		/// defers it to DesignerHost_LoadComplete.
		/// </summary>
		internal void CreatePopupFloaties(RibbonDesignContext sh)
		{
			if(_floatieOwners != null)
				for (int i = 0; i < _floatieOwners.Count; i++)
					_floatieOwners[i].Attach(sh);
		}

		/// <summary>
		/// Disposes each owner and empties the list but keeps it, so later adds reuse it; Dispose
		/// nulls it afterwards.
		/// </summary>
		internal void ClearFloatieOwners()
		{
			if(_floatieOwners != null)
			{
				for (int i = 0; i < _floatieOwners.Count; i++)
					_floatieOwners[i].Dispose();
				_floatieOwners.Clear();
			}
		}

		/// <summary>
		/// Returns the first owner whose TargetElement is the same object as element, or null when
		/// there is none or the list was never created.
		/// </summary>
		internal RibbonActionsFloatie GetFloatieOwner(ViewElement element)
		{
			if(_floatieOwners != null)
				foreach (RibbonActionsFloatie fo in _floatieOwners)
				{
					if ((object)fo.TargetElement == (object)element)
						return fo;
				}
			return null;
		}

		internal void AddTabFloatieOwner(RibbonTab tab)
		{
			if(_sh != null){
				RemoveFloatieOwner(tab.GetViewElement());
				RibbonActionsFloatie fo =
					new RibbonTabActionList(tab);
				AddFloatieOwner(fo);
				fo.Attach(_sh);
			}
		}
		
		/// <summary>
		/// Two owners are attached for one group; RemoveFloatieOwner first removes every owner
		/// already targeting the group's view element.
		/// </summary>
		internal void AddGroupFloatieOwner(RibbonGroup group)
		{
			if(_sh != null){
				RemoveFloatieOwner(group.GetViewElement());
				RibbonActionsFloatie fo = new GroupPopupAdder(group);
				AddFloatieOwner(fo);
				fo.Attach(_sh);
				fo = new GroupCursorAdder(group);
				AddFloatieOwner(fo);
				fo.Attach(_sh);
			}
		}

		/// <summary>
		/// Tests run in order and the first match wins, so a type must be tested before any type it
		/// derives from; RibbonItemBehavior is the fallback for every other item.
		/// </summary>
		internal void AddItemFloatieOwner(RibbonItem item)
		{
			if(_sh != null){
				RemoveFloatieOwner(item.GetViewElement());
				RibbonActionsFloatie fo;
				if(item is RibbonQat){
					fo = new QatActionList((RibbonQat)item);
				}
				else if(item is RibbonConfigToolBar){
					fo = new RibbonConfigToolBarBehavior((RibbonConfigToolBar)item);
				}
				else if(item is RibbonApplicationMenu){
					fo = new ApplicationMenuFloatie((RibbonApplicationMenu)item);
				}
				else if(item is RibbonControlHost){
					fo = new RibbonControlHostBehavior((RibbonControlHost)item);
				}
				else if(item is RibbonToggleGroup){
					fo = new ToggleGroupFloatieDesigner((RibbonToggleGroup)item);
				}
				else if(item is RibbonToolBar){
					fo = new ToolBarFloatieDesigner((RibbonToolBar)item);
				}
				else if(item is RibbonSeparator){
					fo = new QatSeparatorActionList((RibbonSeparator)item);
				}
				else if(item is RibbonQatGroupButton){
					fo = new QatGroupButtonActionList((RibbonQatGroupButton)item);
				}
				else{
					fo = new RibbonItemBehavior(item);
				}
				AddFloatieOwner(fo);
				fo.Attach(_sh);
			}
		}

		/// <summary>
		/// No duplicate check; callers remove existing owners for the element first.
		/// </summary>
		internal void AddFloatieOwner(RibbonActionsFloatie floatieOwner)
		{
			if(_floatieOwners == null)
				_floatieOwners = new List<RibbonActionsFloatie>();
			_floatieOwners.Add(floatieOwner);
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries not yet visited; every matching owner
		/// is disposed and removed.
		/// </summary>
		internal void RemoveFloatieOwner(ViewElement element)
		{
			if(_floatieOwners != null)
				for (int i = _floatieOwners.Count - 1; i >= 0; i--)
				{
					if (object.ReferenceEquals(_floatieOwners[i].TargetElement, element))
					{
						_floatieOwners[i].Dispose();
						_floatieOwners.RemoveAt(i);
					}
				}
		}
		#endregion [FloatieOwners]

		// This is called when the designer first loads this control.
		public override void Initialize(IComponent component)
		{
			// Set before the inherited read-only check, so GetHitTest, AssociatedComponents and
			// ActionLists still have the ribbon when no context is created.
			_ribbon = (C1Ribbon)component;
			base.Initialize(component);

			// Returning here leaves _sh null: no glyphs, verbs or floaties, and mouse drags fall
			// back to the base designer.
			if ( InheritanceAttribute == InheritanceAttribute.InheritedReadOnly )
				return;

			_sh = RibbonDesignContext.Create(_ribbon, this);

			if (_sh != null)
			{
				// create a new adorner to handle the glyphs that we will draw
				_adorner = new Adorner();
				_sh.GetBehaviorService().Adorners.Add(_adorner);

				_adorner.Glyphs.Add(new ToggleGroupGlyph(_sh));
				_adorner.Glyphs.Add(new ToolBarGlyph(_sh));
				_adorner.Glyphs.Add(new QatGlyph(_sh));
				_adorner.Glyphs.Add(new ConfigToolBarGlyph(_sh));
				_adorner.Glyphs.Add(new RibbonDesignGlyph(_sh));
				_adorner.Glyphs.Add(new RibbonTextGlyph(_sh));

				// Unsubscribed in Dispose.
				_sh.GetSelectionService().SelectionChanged += new EventHandler(SelectionService_SelectionChanged);

				_inplaceForm = new InplaceTextForm(_sh);

				Verbs.Add(new DesignerVerb(LocalizedStrings.GetString("Load Ribbon Template..."), new EventHandler(LoadRibbonTemplate)));
				Verbs.Add(new DesignerVerb(LocalizedStrings.GetString("Save Ribbon Template..."), new EventHandler(SaveRibbonTemplate)));

				this.CreateMainFloatie();

				// Set before the idle timer starts and before floaties attach, so
				// IDesignerContext.Initialized reports true during that work.
				_initialized = true;

				_sh.StartIdleTimer();

				// Floaties are attached now if the host is idle, otherwise once loading completes.
				if(!_sh.GetDesignerHost().Loading)
					CreatePopupFloaties(_sh);
				else _sh.GetDesignerHost().LoadComplete += DesignerHost_LoadComplete;
			}
		}

		private void DesignerHost_LoadComplete(object sender, EventArgs e)
		{
			if (_sh != null)
			{
				CreatePopupFloaties(_sh);
			}
		}

		/// <summary>
		/// Acts only while Delete is registered. The four commands are stored and removed, so a
		/// repeat call finds no Delete and keeps the first stored set.
		/// </summary>
		private void DisableStandardMenuCommands()
		{
			// disable standard commands
			MenuCommand delete = _sh.GetMenuCommandService().FindCommand(StandardCommands.Delete);
			if (delete != null)
			{
				// store the command for later restoration
				_delete = delete;
				// removing the command disables it and all others for copy/paste/delete/cut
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
		/// Re-adds the stored commands only if they were stored and Delete is not registered now,
		/// then clears them so a second call does nothing.
		/// </summary>
		private void EnableStandardMenuCommands()
		{
			// enable standard commands
			MenuCommand delete = _sh.GetMenuCommandService().FindCommand(StandardCommands.Delete);
			if (_cut != null && delete == null)
			{
				_sh.GetMenuCommandService().AddCommand(_cut);
				_sh.GetMenuCommandService().AddCommand(_copy);
				_sh.GetMenuCommandService().AddCommand(_paste);
				_sh.GetMenuCommandService().AddCommand(_delete);

				_delete = _cut = _copy = _paste = null;
			}
		}

		/// <summary>
		/// Teardown runs only with a context. The idle timer stops first, then the floaties and
		/// forms close, and the commands are restored while _sh is still set.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_sh != null)
				{
					_sh.StopIdleTimer();

					if (_floatieOwners != null)
					{
						ClearFloatieOwners();
						_floatieOwners = null;
					}

					if (_inplaceForm != null)
					{
						_inplaceForm.Close();
						_inplaceForm = null;
					}

					if (_floatieForm != null)
					{
						_floatieForm.Close();
						_floatieForm = null;
					}

					if (_mainFloatie != null)
					{
						_mainFloatie.Dispose();
						_mainFloatie = null;
					}
					// Must run before _sh is nulled, since it reaches the menu command service
					// through the context.
					EnableStandardMenuCommands();
					_sh.GetBehaviorService().Adorners.Remove(_adorner);
					_sh.GetSelectionService().SelectionChanged -= new EventHandler(SelectionService_SelectionChanged);
					_sh = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Runs for a newly dropped ribbon: adds a tooltip, the Qat and a default tab with one
		/// group.
		/// </summary>
		public override void InitializeNewComponent(IDictionary defaultValues)
		{
			base.InitializeNewComponent(defaultValues);

			// Initialize a ToolTip
			_ribbon.InitToolTip();
			// Create a Qat
			_ribbon.CreateQat();

			CreateInitialLayout();
		}

		private void CreateInitialLayout()
		{
			// Only a ribbon with no tabs gets the default tab and group.
			if (_ribbon.Tabs.Count == 0)
			{
				RibbonTab tab = new RibbonTab();
				tab.Init();
				_ribbon.Tabs.Add(tab);

				// create a new group
				RibbonGroup group = new RibbonGroup();
				group.Init();
				tab.Groups.Add(group);

				// set this tab as the currently selected tab
				_ribbon.SelectedTab = tab;
			}
		}

		/// <summary>
		/// The load is wrapped in change notifications so the designer records it. Without a change
		/// service the dialog is never shown because the &amp;&amp; short-circuits, and Changed is
		/// raised even when Load reports bad XML.
		/// </summary>
		internal void LoadRibbonTemplate(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				//Localization
				dlg.DefaultExt = ".xml";
				dlg.Filter = LocalizedStrings.GetString("XML files|*.xml|All files|*.*");
				dlg.Title = LocalizedStrings.GetString("Load Ribbon Template");

				IComponentChangeService ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
				if ((ccs != null) && (dlg.ShowDialog() == DialogResult.OK))
				{
					if (!Changing(ccs))
						return;

					if (!_ribbon.Load(dlg.FileName))
					{
						//Localization
						MessageBox.Show(LocalizedStrings.GetString("Bad Ribbon XML."), dlg.Title);
					}
					Changed(ccs);
				}
			}
		}

		/// <summary>
		/// Saving does not alter the ribbon, so no change notifications are raised.
		/// </summary>
		internal void SaveRibbonTemplate(object sender, EventArgs e)
		{
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				//Localization
				dlg.DefaultExt = ".xml";
				dlg.FileName = "ribbon";
				dlg.Filter = LocalizedStrings.GetString("XML files|*.xml|All files|*.*");
				dlg.Title = LocalizedStrings.GetString("Save Ribbon Template");

				if (dlg.ShowDialog() == DialogResult.OK)
					_ribbon.Save(dlg.FileName);
			}
		}

		private bool Changing(IComponentChangeService ccs)
		{
			try	{
				// A null member reports the whole component as changing; the change service throws
				// CheckoutException or InvalidOperationException when the change is refused, which
				// is reported and turned into false.
				ccs.OnComponentChanging(Component, null);
				return true;
			}
			catch (InvalidOperationException e) {
				(this as IRibbonDesignHost).ReportError(e);
				return false;
			}
			catch (CheckoutException e) {
				(this as IRibbonDesignHost).ReportError(e);
				return false;
			}
		}

		/// <summary>
		/// Null member and values report the whole component as changed, matching Changing.
		/// </summary>
		private void Changed(IComponentChangeService ccs)
		{
			ccs.OnComponentChanged(Component, null, null, null);
		}

		/// <summary>
		/// Hides the smart tag panel, rebuilds the context's selected-element lists from the new
		/// selection, and creates floatie owners for elements that have none.
		/// </summary>
		private void SelectionService_SelectionChanged(object sender, EventArgs e)
		{
			if (_sh != null)
			{
				_sh.GetActionUIService().HideUI(_ribbon);

				// clear any previously selected items
				_sh.GetGroupsBackup().Clear();
				_sh.GetGroups().Clear();

				foreach (IComponent component in _sh.GetSelectionService().GetSelectedComponents())
				{
					// Only elements owned by this ribbon count, and the ribbon itself is excluded.
					RibbonElement cd = component as RibbonElement;
					if ((cd != null) && 
						object.ReferenceEquals(cd.Owner, _ribbon) &&
						!object.ReferenceEquals(cd, _ribbon))
					{
						_sh.GetGroupsBackup().Add(cd);
						// When the element is the context's selected item, the hovered item
						// replaces it in the working list, while the backup list keeps the real
						// selection.
						if(object.ReferenceEquals(cd, _sh.GetSelectedItem()))
							cd = _sh.GetHoveredItem();
						_sh.GetGroups().Add(cd);

						RibbonActionsFloatie floatieOwner = GetFloatieOwner(cd.GetViewElement());
						if(floatieOwner == null)
						{
							if(cd is RibbonTab)
								AddTabFloatieOwner((RibbonTab)cd);
							else if(cd is RibbonGroup)
								AddGroupFloatieOwner((RibbonGroup)cd);
							else if(cd is RibbonItem)
								AddItemFloatieOwner((RibbonItem)cd);
						}
					}
				}
				_adorner.Invalidate();
				// Standard edit commands stay disabled while any element of this ribbon is
				// selected.
				if (_sh.GetGroupsBackup().Count == 0)
				{
					EnableStandardMenuCommands();
				}
				else
				{
					DisableStandardMenuCommands();
				}

				_sh.ResetGroupIfNeeded();
			}
		}

		#region [Other Methods]

		/// <summary>
		/// Builds the main floatie: an Actions drop-down with load, save, a separator and add tab,
		/// then buttons for item visibility, visual style and localization.
		/// </summary>
		protected virtual void CreateMainFloatie()
		{
			_mainFloatie = new MainFloatie(this);
			_mainFloatie.HelpVisibleChanged += FloatieHelpVisibleChanged;

			ToolStripDropDownButton btnActions = new ToolStripDropDownButton();
			btnActions.Image = RibbonCursors.GetActionsImage();
			btnActions.DropDownOpening += actionsButton_DropDownOpening;
			btnActions.DropDownClosed += actionsButton_DropDownClosed;
			btnActions.ToolTipText = LocalizedStrings.GetString("Actions");
			_mainFloatie.Items.Add(btnActions);

			ToolStripMenuItem miLoadRibbon = new ToolStripMenuItem();
			miLoadRibbon.Image = RibbonCursors.GetLoadXmlImage();
			miLoadRibbon.Click += LoadRibbonTemplate;
			miLoadRibbon.Text = LocalizedStrings.GetString("Load Ribbon Template...");
			btnActions.DropDown.Items.Add(miLoadRibbon);

			ToolStripMenuItem miSaveRibbon = new ToolStripMenuItem();
			miSaveRibbon.Image = RibbonCursors.GetSaveRibbonImage();
			miSaveRibbon.Click += SaveRibbonTemplate;
			miSaveRibbon.Text = LocalizedStrings.GetString("Save Ribbon Template...");
			btnActions.DropDown.Items.Add(miSaveRibbon);

			btnActions.DropDown.Items.Add(new ToolStripSeparator());

			ToolStripMenuItem miAddTab = new ToolStripMenuItem();
			miAddTab.Image = RibbonCursors.GetAddTabImage();
			miAddTab.Click += addTabMenuItem_Click;
			miAddTab.Text = LocalizedStrings.GetString("Add Tab");
			btnActions.DropDown.Items.Add(miAddTab);

			ToolStripButton btnItemVisibility = new ToolStripButton();
			btnItemVisibility.Image = RibbonCursors.GetItemVisibilityImage();
			btnItemVisibility.Click += OnItemVisibilityButtonClick;
			btnItemVisibility.ToolTipText = LocalizedStrings.GetString("Hide/Show Ribbon Items");
			_mainFloatie.Items.Add(btnItemVisibility);

			ToolStripButton btnColor = new ToolStripButton();
			btnColor.Image = RibbonCursors.GetStyleChangeImage();
			btnColor.Click += OnColorButtonClick;
			btnColor.ToolTipText = LocalizedStrings.GetString("Change Ribbon's Visual Style");
			_mainFloatie.Items.Add(btnColor);

			ToolStripButton btnLocalize = new ToolStripButton();
			btnLocalize.Image = RibbonCursors.GetLocalizeImage();
			btnLocalize.ToolTipText = C1.C1Preview.Design.Localization.DesignLocalizationStrings.Localizer.DesignActionCaption;
			btnLocalize.Click += OnLocalizeButtonClick;
			_mainFloatie.Items.Add(btnLocalize);

		}

		/// <summary>
		/// Copies the floatie's HelpVisible into the context's suppressed flag; when suppressed,
		/// the ribbon's ToString() is passed to SetGroupNameChanged.
		/// </summary>
		internal void FloatieHelpVisibleChanged(object sender, EventArgs e)
		{
			if (_sh != null)
			{
				_sh.SetSuppressed(((MainFloatie)sender).HelpVisible);
				if (_sh.IsSuppressed())
				{
					_sh.SetGroupNameChanged(_ribbon.ToString());
				}
			}
		}

		/// <summary>
		/// Opening the drop-down closes any attached floatie form and records that the drop-down is
		/// visible.
		/// </summary>
		private void actionsButton_DropDownOpening(object sender, EventArgs e)
		{
			(this as IRibbonDesignHost).Show();
			(this as IRibbonDesignHost).SetDropDownVisible(true);
		}

		private void actionsButton_DropDownClosed(object sender, EventArgs e)
		{
			(this as IRibbonDesignHost).SetDropDownVisible(false);
		}

		/// <summary>
		/// Adding the tab and its group share one transaction, so they form one undo step. If the
		/// Tabs check fails, the new tab is disposed and the transaction cancelled.
		/// </summary>
		private void addTabMenuItem_Click(object sender, EventArgs e)
		{
			DesignerTransaction t = _sh.GetDesignerHost().CreateTransaction();
			RibbonTab tab = new RibbonTab();
			tab.Init();
			if (!_sh.IsPropertyNullOrChanged("Tabs"))
			{
				tab.Dispose();
				t.Cancel();
				return;
			}
			_ribbon.Tabs.Add(tab);
			_sh.NotifyPropertyChanged("Tabs");

			//add group
			RibbonGroup group = new RibbonGroup();
			group.Init();
			// The group change is reported on the tab's Groups property, because the context's
			// notifications apply to ribbon properties.
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(tab);
			PropertyDescriptor prop = props.Find("Groups", false);
			_sh.NotifyComponentChanging(tab, prop);
			tab.Groups.Add(group);
			_sh.NotifyComponentChanged(tab, prop);

			t.Commit();
			// Selected after the commit, outside the transaction.
			_ribbon.SelectedTab = tab;
		}

		/// <summary>
		/// Opens the item tree editor under the clicked button via AttachFloatie.
		/// </summary>
		private void OnItemVisibilityButtonClick(object sender, EventArgs e)
		{
			(this as IRibbonDesignHost).AttachFloatie(_mainFloatie, sender as ToolStripItem, new TreeDesignerFloatie(_ribbon));
		}

		private void OnColorButtonClick(object sender, EventArgs e)
		{
			(this as IRibbonDesignHost).AttachFloatie(_mainFloatie, sender as ToolStripItem, new ColorsFloatieForm(_ribbon));
		}

		/// <summary>
		/// InOwnerDropDown stays true while localizing and is reset in finally even if Localize
		/// throws.
		/// </summary>
		private void OnLocalizeButtonClick(object sender, EventArgs e)
		{
			try
			{
				_mainFloatie.InOwnerDropDown = true;
				LocalizeActionList.Localize(this);
			}
			finally
			{
				_mainFloatie.InOwnerDropDown = false;
			}
		}

		#endregion [Other Methods]

		#region [IFloatieHost]

		Control IFloatieHost.Control
		{
			get
			{
				return _ribbon;
			}
		}

		bool IFloatieHost.IsActive()
		{
			// The floatie stays inactive while the in-place editor is shown, even when the smart designer is
			// enabled.
			return RibbonDesignContext.IsDesignTimeActive() && !(this as IRibbonDesignHost).IsInplaceFormVisible();
		}

		Form IFloatieHost.HostForm()
		{
			return _ribbon.FindForm();
		}

		IDesignerEventService IFloatieHost.DesignerEventService()
		{
			if (_sh != null)
				return _sh.GetDesignerEventService();
			return null;
		}

		/// <summary>
		/// Visible only with a context and while the cursor is inside the ribbon's display
		/// rectangle.
		/// </summary>
		bool IFloatieHost.IsVisible()
		{
			return _sh != null && _sh.IsCursorInRectangle(_ribbon.DisplayRectangle);
		}

		/// <summary>
		/// Screen position 8 pixels right of and 7 pixels above the ribbon's client origin.
		/// </summary>
		Point IFloatieHost.Location()
		{
			return _ribbon.PointToScreen(new Point(8, -7));
		}

		double IFloatieHost.Opacity()
		{
			return 1.0;
		}

		void IFloatieHost.Show()
		{
		}

		void IFloatieHost.Hide()
		{
		}

		#endregion [IFloatieHost]

		/// <summary>
		/// With a context, a drag on the ribbon only selects the ribbon; OnMouseDragEnd skips the
		/// base call to match.
		/// </summary>
		protected override void OnMouseDragBegin(int x, int y)
		{
			if (_sh != null)
			{
				ISelectionService s = _sh.GetSelectionService();
				s.SetSelectedComponents(new IComponent[] { Component }, SelectionTypes.Auto);
			}
			else
				base.OnMouseDragBegin (x, y);
		}

		protected override void OnMouseDragEnd(bool cancel)
		{
			if (_sh == null)
				base.OnMouseDragEnd (cancel);
		}

		#region [Properties]

		/// <summary>
		/// Adds EnableSmartDesigner as a design-only property on the designer type, hidden from
		/// serialization so it never reaches generated code.
		/// </summary>
		protected override void PreFilterProperties(IDictionary props)
		{
			base.PreFilterProperties (props);

			if (_sh != null)
			{
				props["EnableSmartDesigner"] = TypeDescriptor.CreateProperty(
						GetType(),
						"EnableSmartDesigner", 
						typeof(bool),
						CategoryAttribute.Design,
						DesignOnlyAttribute.Yes,
						new DefaultValueAttribute(true),
						new DescriptionAttribute("C1Ribbon.EnableSmartDesigner"),
						new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
			}
		}

		/// <summary>
		/// Stored through static RibbonDesignContext methods, not per designer instance.
		/// </summary>
		public bool EnableSmartDesigner
		{
			get
			{
				return RibbonDesignContext.IsDesignTimeActive();
			}
			set
			{
				RibbonDesignContext.SetDesignTimeActive(value);
			}
		}
		#endregion [Properties]

		#region [OverRides]

		/// <summary>
		/// The point arrives in screen coordinates; hits on a RibbonSelectionTarget are claimed so
		/// the ribbon receives design-time mouse input there.
		/// </summary>
		protected override bool GetHitTest(Point point)
		{
			ViewElement element = _ribbon.HitTest(_ribbon.PointToClient(point));
			if (element is RibbonSelectionTarget)
			{
				return true;
			}
			return base.GetHitTest (point);
		}
	
		public override SelectionRules SelectionRules
		{
			get
			{
				SelectionRules sr = base.SelectionRules;
				// Clears the Moveable flag so the designer cannot move the ribbon.
				sr &= ~SelectionRules.Moveable;
				return sr;
			}
		}

		/// <summary>
		/// Image lists are added only when set, Qat, ApplicationMenu and ConfigToolBar always, and
		/// tabs and Qat items only when sited.
		/// </summary>
		public override ICollection AssociatedComponents
		{
			get
			{
				ArrayList associatedComponents = new ArrayList();

				if(_ribbon.SmallImageList != null)
					associatedComponents.Add(_ribbon.SmallImageList);

				if(_ribbon.LargeImageList != null)
					associatedComponents.Add(_ribbon.LargeImageList);

				associatedComponents.Add(_ribbon.Qat);
				associatedComponents.Add(_ribbon.ApplicationMenu);
				associatedComponents.Add(_ribbon.ConfigToolBar);

				foreach (RibbonTab tab in _ribbon.Tabs) {
					if (tab.Site != null) {
						associatedComponents.Add(tab);
					}
				}
				foreach (RibbonItem item in _ribbon.Qat.Items) {
					if (item.Site != null) {
						associatedComponents.Add(item);
					}
				}

				return associatedComponents;
			}
		}

		#region [Smart Tags]

		/// <summary>
		/// The ribbon list needs a context, then the base lists follow; the localize list is always
		/// appended last.
		/// </summary>
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				DesignerActionListCollection actionLists = new DesignerActionListCollection();

				if (_sh != null)
				{
					actionLists.Add(new RibbonActionList(this, _sh));
				}

				actionLists.AddRange(base.ActionLists);

				actionLists.Add(new LocalizeActionList(Control, this));

				return actionLists;
			}
		}


		/// <summary>
		/// Smart tag list whose properties and methods are bound by name from GetSortedActionItems.
		/// </summary>
		internal class RibbonActionList : DesignerActionList
		{
			private C1RibbonDesigner _designer;
			private RibbonDesignContext _sh;

			internal RibbonActionList(C1RibbonDesigner designer, RibbonDesignContext sh)
				: base(designer._ribbon)
			{
				_designer = designer;
				_sh = sh;
			}

			private C1Ribbon Ribbon
			{
				get
				{
					return _designer._ribbon;
				}
			}

			#region [Options]

			/// <summary>
			/// Item names must match public members of this class; the final true puts About in the
			/// panel header.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

				actionItems.Add(new DesignerActionMethodItem(this, "LoadRibbonTemplate", LocalizedStrings.GetString("Load Ribbon Template..."), "XmlTemplate", false));
				actionItems.Add(new DesignerActionMethodItem(this, "SaveRibbonTemplate", LocalizedStrings.GetString("Save Ribbon Template..."), "XmlTemplate", false));

				actionItems.Add(new DesignerActionPropertyItem("VisualStyle", LocalizedStrings.GetString("Visual Style:"), "Appearance"));
				actionItems.Add(new DesignerActionPropertyItem("QatLocationProp", LocalizedStrings.GetString("QAT Location:"), "Appearance"));
				actionItems.Add(new DesignerActionPropertyItem("EnableSmartDesigner", LocalizedStrings.GetString("Enable Smart Designer"), "SmartDesigner"));

				actionItems.Add(new DesignerActionMethodItem(this, "ShowAboutBox", LocalizedStrings.GetString("About C1Ribbon..."), "OtherCategory", true));

				return actionItems;
			}

			public bool EnableSmartDesigner
			{
				get
				{
					return RibbonDesignContext.IsDesignTimeActive();
				}
				set
				{
					RibbonDesignContext.SetDesignTimeActive(value);
				}
			}

			public VisualStyle VisualStyle
			{
				get
				{
					return Ribbon.VisualStyle;
				}
				set
				{
					Ribbon.VisualStyle = value;
				}
			}

			public QatLocation QatLocationProp
			{
				get
				{
					if (Ribbon.Qat.BelowRibbon)
						return QatLocation.BelowRibbon;
					else
						return QatLocation.AboveRibbon;
				}
				// Goes through the property descriptor so the Qat change is reported, and stops if
				// the context's Qat check fails.
				set
				{
					PropertyDescriptor property = TypeDescriptor.GetProperties(Ribbon.Qat).Find("BelowRibbon", false);
					if (!_sh.IsPropertyNullOrChanged("Qat"))
						return;
					property.SetValue(Ribbon.Qat, (value == QatLocation.BelowRibbon));
					_sh.NotifyPropertyChanged("Qat");
				}
			}
			public enum QatLocation
			{
				AboveRibbon = 0,
				BelowRibbon = 1
			}

			public void LoadRibbonTemplate()
			{
				_designer.LoadRibbonTemplate(null, EventArgs.Empty);
			}

			public void SaveRibbonTemplate()
			{
				_designer.SaveRibbonTemplate(null, EventArgs.Empty);
			}

			/// <summary>
			/// Hides the smart tag panel before opening the About form.
			/// </summary>
			public void ShowAboutBox()
			{
				_sh.GetActionUIService().HideUI(Ribbon);
				About.ShowAboutForm(Component);
			}

			#endregion [Options]
		}

		#endregion [Smart Tags]

		#endregion [OverRides]

		#endregion [Methods]

		#region [Fields]

		private bool _initialized;
		/// <summary>
		/// Set by SetFloatieDeactivated to skip RestoreState on the next floatie form close.
		/// </summary>
		private bool _floatieDeactivated;
		private bool _floatieFormShown;

		bool drop_down_visible;
		bool _inplaceFormVisible;

		/// <summary>
		/// Commands removed by DisableStandardMenuCommands, kept for EnableStandardMenuCommands;
		/// null when nothing is stored.
		/// </summary>
		private MenuCommand _paste;
		private MenuCommand _delete;
		private MenuCommand _copy;
		private MenuCommand _cut;

		#endregion [Fields]
	}
}
