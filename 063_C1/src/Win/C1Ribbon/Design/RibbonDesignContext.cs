/*
 * Gathers the Windows Forms designer services for a ribbon-style view and keeps the design-surface
 * state that the ribbon's glyphs share: the current group, hovered and selected items, the overlay
 * glyphs, pending flags and the hover element. Changes are recorded first and applied later by a
 * 100 ms idle timer, which runs the glyphs' apply calls and repaints hover only after 0.3 s
 * without new activity. Cursor tests convert screen positions into control or adorner-window
 * coordinates before testing bounds. Edits to components are wrapped in component-changing and
 * component-changed notifications. A separate designer for ribbon groups adds two design-only
 * properties that add the group to, or remove it from, the QAT collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design.Behavior;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Framework;
using C1.Util.Design;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Design;
using System.Reflection;
using C1.Util.Localization;
namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Can only be built through Create, which returns null unless every service below is present.
	/// Code that holds an instance can therefore use the service fields without checking them for
	/// null.
	/// </summary>
	internal class RibbonDesignContext
	{
		/// <summary>
		/// The ten service references from here through actionService are fetched once in the
		/// constructor. Create rejects the context if any of them is null.
		/// </summary>
		private IDesignerHost designerHost;
		private ISelectionService selectionService;
		private IComponentChangeService componentChangeService;
		private IDesignerSerializationService serializationService;
		private IEventBindingService eventBindingService;
		private IMenuCommandService menuCommandService;
		private BehaviorService behaviorService;
		private DesignerActionUIService actionUIService;
		private IDesignerEventService designerEventService;
		private DesignerActionService actionService;
		/// <summary>
		/// The element the selection glyphs work on. ResetGroup sets it to null.
		/// </summary>
		private RibbonElement currentGroup;
		/// <summary>
		/// RestoreItem reads this list at the index where an item sits in groups, so the two lists
		/// must stay index-aligned and be at least as long.
		/// </summary>
		private List<RibbonElement> groupsBackup;
		private List<RibbonElement> groups;
		private RibbonElement hoveredItem;
		private RibbonElement selectedItem;
		private RibbonDesignGlyph designGlyph;
		private ToolBarGlyph toolBarGlyph;
		private ToggleGroupGlyph toggleGroupGlyph;
		private QatGlyph qatGlyph;
		private ConfigToolBarGlyph configToolBarGlyph;
		private DropIndicatorGlyph itemGlyph;
		private RibbonTextGlyph textGlyph;
		private RibbonHost ribbonHost;
		private IRibbonDesignHost designHost;
		private XView hostView;
		/// <summary>
		/// ResetGroup puts this back to RibbonElementKind.None.
		/// </summary>
		private RibbonElementKind pendingState;
		/// <summary>
		/// Only stored and returned by its accessors. OnIdleTimerTick does not read it.
		/// </summary>
		private bool idleTimerEnabled;
		/// <summary>
		/// While true, each idle tick returns at once and leaves all pending work for a later tick.
		/// </summary>
		private bool adornerDirty;
		private System.Windows.Forms.Timer idleTimer;
		/// <summary>
		/// UTC ticks of the last MarkActivity call or hover change. The idle tick does nothing
		/// until 3,000,000 ticks (0.3 s) have passed since this value.
		/// </summary>
		private long lastActivityTicks;
		/// <summary>
		/// Set by MarkActivity and ResetGroup. The idle tick clears it when it runs the glyphs'
		/// apply calls.
		/// </summary>
		private bool activityPending;
		/// <summary>
		/// Lets StopIdleTimer run its body only once, and makes any tick that arrives after it
		/// return at once.
		/// </summary>
		private bool timerStopped;
		/// <summary>
		/// The element that should be lit. It is recorded by SetHoverElement and painted on an idle
		/// tick.
		/// </summary>
		private RibbonHoverElement hoverElement;
		/// <summary>
		/// A lit element waiting to be un-lit on the next UpdateHoverState.
		/// </summary>
		private RibbonHoverElement previousHoverElement;
		/// <summary>
		/// True between SetHoverElement recording a new target and UpdateHoverState or
		/// ClearHoverState consuming it.
		/// </summary>
		private bool hoverChanged;
		private bool suppressed;
		/// <summary>
		/// True while an element has been painted hot by UpdateHoverState. It makes the tick check
		/// whether another process is in the foreground.
		/// </summary>
		private bool hoverActive;

		/// <summary>
		/// Any service can come back null here. The checks are left to Create.
		/// </summary>
		private RibbonDesignContext(ISite site)
		{
			designerHost = (IDesignerHost)site.GetService(typeof(IDesignerHost));
			selectionService = (ISelectionService)site.GetService(typeof(ISelectionService));
			componentChangeService = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
			serializationService = (IDesignerSerializationService)site.GetService(typeof(IDesignerSerializationService));
			eventBindingService = (System.ComponentModel.Design.IEventBindingService)site.GetService(typeof(System.ComponentModel.Design.IEventBindingService));
			menuCommandService = (IMenuCommandService)site.GetService(typeof(IMenuCommandService));
			behaviorService = (BehaviorService)site.GetService(typeof(BehaviorService));
			actionUIService = (DesignerActionUIService)site.GetService(typeof(System.ComponentModel.Design.DesignerActionUIService));
			designerEventService = (IDesignerEventService)site.GetService(typeof(System.ComponentModel.Design.IDesignerEventService));
			actionService = (DesignerActionService)site.GetService(typeof(System.ComponentModel.Design.DesignerActionService));
			this.groups = new List<RibbonElement>();
			this.groupsBackup = new List<RibbonElement>();
		}

		/// <summary>
		/// Returns null when the view has no site, which means it is not on a design surface, or
		/// when any required service is missing. ribbonHost stays null when the view is not a
		/// RibbonHost.
		/// </summary>
		internal static RibbonDesignContext Create(XView view, IRibbonDesignHost host)
		{
			ISite site = view.Site;
			if (site != null)
			{
				RibbonDesignContext service = new RibbonDesignContext(site);
				if (service.GetSelectionService() != null && service.GetComponentChangeService() != null && service.GetDesignerHost() != null && service.GetMenuCommandService() != null && service.GetBehaviorService() != null && service.GetActionUIService() != null && service.GetDesignerEventService() != null && service.GetActionService() != null && service.GetEventBindingService() != null && service.GetSerializationService() != null)
				{
					service.hostView = view;
					service.designHost = host;
					service.ribbonHost = view as RibbonHost;
					return service;
				}
			}
			return null;
		}

		internal IDesignerHost GetDesignerHost()
		{
			return designerHost;
		}

		internal ISelectionService GetSelectionService()
		{
			return selectionService;
		}

		internal IComponentChangeService GetComponentChangeService()
		{
			return componentChangeService;
		}

		internal IDesignerSerializationService GetSerializationService()
		{
			return serializationService;
		}

		internal System.ComponentModel.Design.IEventBindingService GetEventBindingService()
		{
			return eventBindingService;
		}

		internal IMenuCommandService GetMenuCommandService()
		{
			return menuCommandService;
		}

		internal BehaviorService GetBehaviorService()
		{
			return behaviorService;
		}

		internal DesignerActionUIService GetActionUIService()
		{
			return actionUIService;
		}

		internal IDesignerEventService GetDesignerEventService()
		{
			return designerEventService;
		}

		internal DesignerActionService GetActionService()
		{
			return actionService;
		}

		internal RibbonDesignGlyph GetOverlayE()
		{
			return designGlyph;
		}

		internal void SetOverlayE(RibbonDesignGlyph value)
		{
			designGlyph = value;
		}

		internal RibbonElement GetCurrentGroup()
		{
			return currentGroup;
		}

		internal void SetCurrentGroup(RibbonElement value)
		{
			currentGroup = value;
		}

		internal List<RibbonElement> GetGroups()
		{
			return groups;
		}

		internal List<RibbonElement> GetGroupsBackup()
		{
			return groupsBackup;
		}

		internal RibbonElement GetHoveredItem()
		{
			return hoveredItem;
		}

		internal void SetHoveredItem(RibbonElement value)
		{
			hoveredItem = value;
		}

		internal RibbonElement GetSelectedItem()
		{
			return selectedItem;
		}

		internal void SetSelectedItem(RibbonElement value)
		{
			selectedItem = value;
		}

		/// <summary>
		/// Closes the main floatie first. It then converts the control-relative rectangle to screen
		/// coordinates and opens the in-place editor on the component resolved from currentGroup,
		/// so a QAT copy is edited through the element it stands for. Pending window messages are
		/// processed before the whole adorner window is invalidated.
		/// </summary>
		internal void ShowInplaceEditor(string text, Rectangle absoluteRectangle, Font font)
		{
			designHost.CloseMainFloatie();
			InplaceTextForm editForm = designHost.GetInplaceForm();
			Rectangle rect = hostView.RectangleToScreen(absoluteRectangle);
			editForm.ShowEditor((Component)ResolveQatItem(currentGroup), text, rect, font);
			Application.DoEvents();
			behaviorService.Invalidate();
		}

		/// <summary>
		/// Maps an element shown in the QAT to the element it represents. A QAT group button yields
		/// its InnerGroup. An item with a RibbonQat ancestor yields the owner of the first linked
		/// context that has a parent and no RibbonQat ancestor. Any other element comes back
		/// unchanged. For example, a button in the QAT that is linked to a QAT copy and to a copy
		/// in a tab group resolves to the tab group's button.
		/// </summary>
		internal RibbonElement ResolveQatItem(RibbonElement item)
		{
			if (item == null)
			{
				return null;
			}
			if (item is RibbonQatGroupButton)
			{
				return ((RibbonQatGroupButton)item).InnerGroup;
			}
			// Walks the whole ancestor chain, so a QAT several levels up still counts.
			bool parentIsQat = false;
			RibbonElement parent = item.GetParent();
			while (parent != null)
			{
				if (parent is RibbonQat)
				{
					parentIsQat = true;
					break;
				}
				parent = parent.GetParent();
			}
			if (parentIsQat && item is RibbonItem)
			{
				RibbonItem ri = (RibbonItem)item;
				// Each linked context is tested on its own: the flag is reset and the owner's
				// ancestors are walked again.
				foreach (RibbonItemContext qi in ri.GetLinkedContexts())
				{
					parentIsQat = false;
					parent = qi.GetOwnerItem().GetParent();
					// An owner with no parent cannot be chosen. The loop moves on to the next
					// context.
					if (parent != null)
					{
						do
						{
							if (parent is RibbonQat) { parentIsQat = true; break; } // found a Qat as a parent
							parent = parent.GetParent();
						} while (parent != null);
						// The first owner found outside the QAT wins. If every owner is inside the
						// QAT, or has no parent, the original item is returned.
						if (!parentIsQat)
						{
							item = qi.GetOwnerItem();
							break;
						}
					}
				}
			}
			return item;
		}

		/// <summary>
		/// Matches by reference identity, so an equal but different instance is not found.
		/// </summary>
		internal bool ContainsGroup(RibbonElement item)
		{
			bool found = false;
			for (int i = 0; i < groups.Count; i++)
			{
				if (Object.ReferenceEquals(groups[i], item))
				{
					found = true;
					break;
				}
			}
			return found;
		}

		internal RibbonTextGlyph GetRibbonMediator()
		{
			return textGlyph;
		}

		internal void SetRibbonMediator(RibbonTextGlyph value)
		{
			textGlyph = value;
		}

		internal RibbonElementKind GetPendingState()
		{
			return pendingState;
		}

		internal void SetPendingState(RibbonElementKind value)
		{
			pendingState = value;
		}

		internal ToolBarGlyph GetOverlayA()
		{
			return toolBarGlyph;
		}

		internal void SetOverlayA(ToolBarGlyph value)
		{
			toolBarGlyph = value;
		}

		internal ToggleGroupGlyph GetOverlayB()
		{
			return toggleGroupGlyph;
		}

		internal void SetOverlayB(ToggleGroupGlyph value)
		{
			toggleGroupGlyph = value;
		}

		internal QatGlyph GetOverlayC()
		{
			return qatGlyph;
		}

		internal void SetOverlayC(QatGlyph value)
		{
			qatGlyph = value;
		}

		internal ConfigToolBarGlyph GetOverlayD()
		{
			return configToolBarGlyph;
		}

		internal void SetOverlayD(ConfigToolBarGlyph value)
		{
			configToolBarGlyph = value;
		}

		internal DropIndicatorGlyph GetItemGlyph()
		{
			return itemGlyph;
		}

		internal void SetItemGlyph(DropIndicatorGlyph value)
		{
			itemGlyph = value;
		}

		internal bool IsActivityPending()
		{
			return activityPending;
		}

		internal void SetActivityPending(bool value)
		{
			activityPending = value;
		}

		/// <summary>
		/// Keeps currentGroup when it is a toggle group, toolbar, QAT, config toolbar or status
		/// bar. Otherwise, including when it is null, the full reset runs.
		/// </summary>
		internal void ResetGroupIfNeeded()
		{
			if (currentGroup is RibbonToggleGroup || currentGroup is RibbonToolBar || currentGroup is RibbonQat || currentGroup is RibbonConfigToolBar || currentGroup is C1StatusBar)
			{
				return;
			}
			ResetGroup();
		}

		/// <summary>
		/// Clears the selection state and asks each existing glyph to update its target.
		/// activityPending is set without touching lastActivityTicks, so the apply calls run on the
		/// next tick if 0.3 s has already passed since the last activity.
		/// </summary>
		internal void ResetGroup()
		{
			currentGroup = null;
			pendingState = RibbonElementKind.None;
			if (toggleGroupGlyph != null)
			{
				toggleGroupGlyph.UpdateSelection();
			}
			if (toolBarGlyph != null)
			{
				toolBarGlyph.UpdateSelection();
			}
			if (qatGlyph != null)
			{
				qatGlyph.UpdateTarget();
			}
			if (configToolBarGlyph != null)
			{
				configToolBarGlyph.UpdateTarget();
			}
			if (itemGlyph != null)
			{
				itemGlyph.RefreshPaneState();
			}
			activityPending = true;
		}

		/// <summary>
		/// Each call creates and starts a new 100 ms WinForms timer, which ticks on the UI thread.
		/// </summary>
		internal void StartIdleTimer()
		{
			idleTimer = new System.Windows.Forms.Timer();
			idleTimer.Tick += new EventHandler(OnIdleTimerTick);
			idleTimer.Interval = 100;
			idleTimer.Enabled = true;
		}

		/// <summary>
		/// Disposes the timer on the first call only. Later calls do nothing.
		/// </summary>
		internal void StopIdleTimer()
		{
			if (!timerStopped)
			{
				timerStopped = true;
				idleTimer.Dispose();
				idleTimer = null;
			}
		}

		private void OnIdleTimerTick(object sender, EventArgs e)
		{
			// Nothing is applied while adorners are being rebuilt or the in-place editor is showing; the
			// pending flags stay set so the work runs on a later tick.
			if (timerStopped || adornerDirty || designHost.IsInplaceFormVisible())
				return;

			// When hover is lit and the own process is not in the foreground, the hover is cleared
			// right away, without waiting for the quiet period.
			if (hoverActive && !C1.Util.Design.Floaties.ForegroundProcess.IsOwnProcessInForeground())
				ClearHoverState();
			
			// One tick is 100 ns, so 3,000,000 ticks is 0.3 s. For example, after MarkActivity at
			// time T, ticks at T+0.1 s and T+0.2 s do nothing. The first tick later than T+0.3 s
			// applies the pending work.
			if (DateTime.UtcNow.Ticks > lastActivityTicks + 3000000)
			{
				if (activityPending)
				{
					// The flag is cleared before the apply calls, so they run once per burst of
					// activity. A later MarkActivity schedules them again.
					activityPending = false;
					if (toggleGroupGlyph != null)
					{
						toggleGroupGlyph.ApplySelection();
					}
					if (toolBarGlyph != null)
					{
						toolBarGlyph.ApplySelection();
					}
					if (qatGlyph != null)
					{
						qatGlyph.ApplyTarget();
					}
					if (configToolBarGlyph != null)
					{
						configToolBarGlyph.ApplyTarget();
					}
					if (itemGlyph != null)
					{
						itemGlyph.ApplyPaneState();
					}
				}
				UpdateHoverState();
			}
		}

		/// <summary>
		/// Restarts the 0.3 s quiet period and requests one round of glyph apply calls.
		/// </summary>
		internal void MarkActivity()
		{
			lastActivityTicks = DateTime.UtcNow.Ticks;
			activityPending = true;
		}

		internal bool IsIdleTimerEnabled()
		{
			return idleTimerEnabled;
		}

		internal void SetIdleTimerEnabled(bool value)
		{
			idleTimerEnabled = value;
		}

		internal bool IsAdornerDirty()
		{
			return adornerDirty;
		}

		internal void SetAdornerDirty(bool value)
		{
			adornerDirty = value;
		}

		internal bool IsHoverActive()
		{
			return hoverActive;
		}

		/// <summary>
		/// Records the new hover target without painting it; UpdateHoverState does the painting on
		/// the idle tick. The old element is kept for un-highlighting only while it is lit (IsHot).
		/// </summary>
		internal void SetHoverElement(RibbonHoverElement element)
		{
			if (element != hoverElement)
			{
				lastActivityTicks = DateTime.UtcNow.Ticks;
				// An old element that was never painted hot is dropped without being remembered.
				// Example: A is lit, then B is set (previous becomes A), then C is set before any
				// tick. B is not hot, so previous stays A, and the tick un-lights A and lights C.
				if (hoverElement != null && hoverElement.IsHot())
				{
					previousHoverElement = hoverElement;
				}
				hoverElement = element;
				hoverChanged = true;
			}
		}

		/// <summary>
		/// Un-lights the remembered element before lighting the new one. When both are null,
		/// hoverActive keeps its value.
		/// </summary>
		internal void UpdateHoverState()
		{
			if (hoverChanged)
			{
				hoverChanged = false;
				if (previousHoverElement != null)
				{
					previousHoverElement.SetHot(false);
					previousHoverElement = null;
					hoverActive = false;
				}
				if (hoverElement != null)
				{
					hoverElement.SetHot(true);
					hoverActive = true;
				}
			}
		}

		/// <summary>
		/// With a change still pending, the element actually painted is previousHoverElement, or
		/// none, so it is moved back into hoverElement to be un-lit. The pending target is
		/// discarded.
		/// </summary>
		private void ClearHoverState()
		{
			if (hoverChanged)
			{
				hoverElement = previousHoverElement;
				hoverChanged = false;
				previousHoverElement = null;
			}
			if (hoverElement != null)
			{
				hoverElement.SetHot(false);
				hoverElement = null;
			}
			hoverActive = false;
		}

		internal RibbonHost GetRibbonControl()
		{
			return ribbonHost;
		}

		internal IRibbonDesignHost GetDesignHost()
		{
			return designHost;
		}

		internal XView GetRootControl()
		{
			return hostView;
		}

		/// <summary>
		/// Static, so one value is shared by every context. It starts as true.
		/// </summary>
		internal static bool IsDesignTimeActive()
		{
			return designTimeActive;
		}

		internal static void SetDesignTimeActive(bool value)
		{
			designTimeActive = value;
		}

		/// <summary>
		/// The offset of the view's origin inside the adorner window, used to move control
		/// coordinates into adorner coordinates.
		/// </summary>
		internal Point GetAdornerOffset()
		{
			return behaviorService.ControlToAdornerWindow(hostView);
		}

		/// <summary>
		/// Tests the cursor against DisplayRectangle in client coordinates.
		/// </summary>
		internal bool IsCursorOverControl()
		{
			Point p = hostView.PointToClient(Cursor.Position);
			if (hostView.DisplayRectangle.Contains(p.X, p.Y))
				return true;
			return false;
		}
		
		/// <summary>
		/// rect is in control coordinates. The cursor is moved out of screen space by subtracting
		/// the adorner window's screen origin and then the control's offset in that window.
		/// Example: cursor (500,300), adorner at (100,100), control at (20,40) gives (380,160).
		/// </summary>
		internal bool IsCursorInRectangle(Rectangle rect)
		{
			Point p = Cursor.Position;
			Point s = behaviorService.AdornerWindowToScreen();
			Point c = behaviorService.ControlToAdornerWindow(hostView);
			if (rect.Contains(p.X - s.X - c.X, p.Y - s.Y - c.Y))
				return true;
			return false;
		}

		/// <summary>
		/// An invisible element is never hit, whatever its bounds.
		/// </summary>
		internal bool IsCursorOverElement(ViewElement element)
		{
			if (!element.IsVisible())
				return false;
			
			Point p = hostView.PointToClient(Cursor.Position);
			return hostView.GetElementBounds(element).Contains(p);
		}
		
		/// <summary>
		/// Tests only the item's text bounds.
		/// </summary>
		internal bool IsCursorOverItem(RibbonItemContext item)
		{
			if (((ViewElement)item).IsVisible())
			{
				Point p = hostView.PointToClient(Cursor.Position);
				if (item.GetTextBounds(hostView).Contains(p))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Same as IsCursorOverItem, but tests the label bounds.
		/// </summary>
		internal bool IsCursorOverItemArea(RibbonItemContext item)
		{
			if (((ViewElement)item).IsVisible())
			{
				Point p = hostView.PointToClient(Cursor.Position);
				if (item.GetLabelBounds(hostView).Contains(p))
					return true;
			}
			return false;
		}

		/// <summary>
		/// A null element or one without a parent never matches. The element's own bounds are
		/// tested, not its parent's.
		/// </summary>
		internal bool IsCursorOverOwner(RibbonHoverElement element)
		{
			if (element == null || element.GetParent() == null)
				return false;
			ViewElement owner = element;
			if (owner != null && owner.IsVisible())
			{
				Point pos = hostView.PointToClient(Cursor.Position);
				if (hostView.GetElementBounds(owner).Contains(pos))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Both the target and its text element must be visible, and only the text element's bounds
		/// are tested.
		/// </summary>
		internal bool IsCursorOverSelectionTarget(RibbonSelectionTarget target)
		{
			if (((ViewElement)target).IsVisible() && ((ViewElement)target.GetTextElement()).IsVisible())
			{
				Point p = hostView.PointToClient(Cursor.Position);
				if (hostView.GetElementBounds((ViewElement)target.GetTextElement()).Contains(p))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Visibility is checked on the item, but the bounds tested are its check-box element's.
		/// </summary>
		internal bool IsCursorOverTarget(RibbonItemContext element)
		{
			if (((ViewElement)element).IsVisible())
			{
				Point p = hostView.PointToClient(Cursor.Position);
				if (hostView.GetElementBounds((ViewElement)element.GetCheckBoxElement()).Contains(p))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Glyph bounds are in adorner-window coordinates, so the cursor is moved to client
		/// coordinates and then shifted by the control's adorner offset. A glyph with zero width or
		/// height is never hit.
		/// </summary>
		internal bool IsCursorOverGlyph(Glyph g)
		{
			if (g != null)
			{
				Rectangle r = g.Bounds;
				if (r.Width > 0 && r.Height > 0)
				{
					Point p = hostView.PointToClient(Cursor.Position);
					p.Offset(behaviorService.ControlToAdornerWindow(hostView));
					if (r.Contains(p))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A missing glyph contributes Rectangle.Empty, which contains no point. The cursor is not
		/// converted at all unless at least one glyph has an area.
		/// </summary>
		internal bool IsCursorOverAnyAdorner()
		{
			Rectangle r1 = (toolBarGlyph != null ? toolBarGlyph.Bounds : Rectangle.Empty);
			Rectangle r2 = (toggleGroupGlyph != null ? toggleGroupGlyph.Bounds : Rectangle.Empty);
			Rectangle r3 = (qatGlyph != null ? qatGlyph.Bounds : Rectangle.Empty);
			Rectangle r4 = (configToolBarGlyph != null ? configToolBarGlyph.Bounds : Rectangle.Empty);
			Rectangle r5 = (itemGlyph != null ? itemGlyph.Bounds : Rectangle.Empty);
			if ((r1.Width > 0 && r1.Height > 0) || (r2.Width > 0 && r2.Height > 0) || (r3.Width > 0 && r3.Height > 0) || (r4.Width > 0 && r4.Height > 0) || (r5.Width > 0 && r5.Height > 0))
			{
				Point p = hostView.PointToClient(Cursor.Position);
				p.Offset(behaviorService.ControlToAdornerWindow(hostView));
				return r1.Contains(p) || r2.Contains(p) || r3.Contains(p) || r4.Contains(p) || r5.Contains(p);
			}
			return false;
		}

		/// <summary>
		/// Builds a 15×15 box 2 px left of and 5 px above the element's top-left corner. Example:
		/// element at (40,20) gives (38,15). With designTime and an adorner offset of (10,30), it
		/// becomes (48,45).
		/// </summary>
		internal Rectangle GetLabelGlyphBounds(RibbonToolBar tb, bool designTime)
		{
			Rectangle labelRect = hostView.GetElementBounds((ViewElement)((RibbonItem)tb).GetViewElement());
			labelRect = new Rectangle(labelRect.X - 2, labelRect.Y - 5, 15, 15);
			if (designTime)
				labelRect.Offset(behaviorService.ControlToAdornerWindow(hostView));
			return labelRect;
		}

		/// <summary>
		/// Placed 7 px above the element. When the toggle group is the first item of a toolbar, QAT
		/// or config toolbar, the box moves 17 px right. Example: element at (40,20) gives (38,13),
		/// or (55,13) when it is first.
		/// </summary>
		internal Rectangle GetLabelGlyphBounds(RibbonToggleGroup tg, bool designTime)
		{
			Rectangle labelRect = hostView.GetElementBounds((ViewElement)((RibbonItem)tg).GetViewElement());
			labelRect = new Rectangle(labelRect.X - 2, labelRect.Y - 7, 15, 15);
			RibbonElement parent = ((RibbonElement)tg).GetParent();
			if (parent is RibbonToolBar || parent is RibbonQat || parent is RibbonConfigToolBar)
			{
				if (((RibbonItemCollectionBase)((RibbonItemContainer)parent).Items).IndexOf(tg) == 0)
				{
					labelRect.X += 17;
				}
			}
			if (designTime)
				labelRect.Offset(behaviorService.ControlToAdornerWindow(hostView));
			return labelRect;
		}

		internal Rectangle GetLabelGlyphBounds(RibbonQat qat, bool designTime)
		{
			Rectangle labelRect = hostView.GetElementBounds((ViewElement)((RibbonItem)qat).GetViewElement());
			labelRect = new Rectangle(labelRect.X - 2, labelRect.Y - 5, 15, 15);
			if (designTime)
				labelRect.Offset(behaviorService.ControlToAdornerWindow(hostView));
			return labelRect;
		}

		internal Rectangle GetLabelGlyphBounds(RibbonConfigToolBar tb, bool designTime)
		{
			Rectangle labelRect = hostView.GetElementBounds((ViewElement)((RibbonItem)tb).GetViewElement());
			labelRect = new Rectangle(labelRect.X - 2, labelRect.Y - 7, 15, 15);
			if (designTime)
				labelRect.Offset(behaviorService.ControlToAdornerWindow(hostView));
			return labelRect;
		}

		/// <summary>
		/// The view must be a C1StatusBar, or the cast throws. textBox selects the right pane's
		/// bounds; otherwise the left pane's are used.
		/// </summary>
		internal Rectangle GetStatusBarGlyphBounds(bool textBox, bool designTime)
		{
			StatusBarPaneSet panes = ((C1StatusBar)hostView).GetPanes();
			Rectangle labelRect = hostView.GetElementBounds(textBox ? panes.GetRightPane() : panes.GetLeftPane());
			labelRect = new Rectangle(labelRect.X - 2, labelRect.Y - 5, 15, 15);
			if (designTime)
				labelRect.Offset(behaviorService.ControlToAdornerWindow(hostView));
			return labelRect;
		}
		
		/// <summary>
		/// Case-sensitive lookup. It returns null when no property has that name.
		/// </summary>
		internal PropertyDescriptor GetProperty(Component component, string propName)
		{
			return TypeDescriptor.GetProperties(component).Find(propName, false);
		}
		
		/// <summary>
		/// Returns false when the change service refuses the change with InvalidOperationException
		/// or CheckoutException, after reporting the error to the design host. Callers must then
		/// skip both the edit and the matching changed notification, as ClearGroup and ClearTab do.
		/// </summary>
		internal bool NotifyComponentChanging(Component component, PropertyDescriptor property)
		{
			try
			{
				componentChangeService.OnComponentChanging(component, property);
				return true;
			}
			catch (InvalidOperationException ex)
			{
				designHost.ReportError(ex);
				return false;
			}
			catch (CheckoutException ex)
			{
				designHost.ReportError(ex);
				return false;
			}
		}

		/// <summary>
		/// A null name allows the edit with no notification. Otherwise the changing notification is
		/// raised on the view, with a null descriptor if the name is unknown, and its result
		/// decides.
		/// </summary>
		internal bool IsPropertyNullOrChanged(string propName)
		{
			if (propName == null) return true;
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(hostView).Find(propName, false);
			return this.NotifyComponentChanging(hostView, propertyDescriptor);
		}

		/// <summary>
		/// Old and new values are passed as null, so listeners learn only which member changed.
		/// </summary>
		internal void NotifyComponentChanged(Component component, PropertyDescriptor property)
		{
			componentChangeService.OnComponentChanged(component, property, null, null);
		}

		/// <summary>
		/// A null name does nothing, which matches IsPropertyNullOrChanged skipping the changing
		/// notification.
		/// </summary>
		internal void NotifyPropertyChanged(string propName)
		{
			if (propName != null)
			{
				PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(hostView).Find(propName, false);
				componentChangeService.OnComponentChanged(hostView, propertyDescriptor, null, null);
			}
		}

		internal bool IsSuppressed()
		{
			return suppressed;
		}

		internal void SetSuppressed(bool value)
		{
			suppressed = value;
		}

		/// <summary>
		/// Acts only on a real text change: the hint glyph takes the text and the area it now covers
		/// is repainted.
		/// </summary>
		internal void SetGroupNameChanged(string propName)
		{
			if (textGlyph.GetText() != propName)
			{
				textGlyph.SetText(propName);
				// Strings are compared by value. The area returned by UpdateBounds is the one
				// repainted.
				InvalidateRectangle(textGlyph.UpdateBounds());
			}
		}

		/// <summary>
		/// Uses the popup host in place of the item's view element when one is attached through
		/// DesignerSkipAttribute. Nothing happens if that element is hidden. Example: bounds
		/// (10,10,50,20) with a zero adorner offset are inflated to (7,7,56,26).
		/// </summary>
		internal void InvalidateOwner(RibbonElement item)
		{
			ViewElement owner = GetHostElement(item.GetViewElement());
			if (owner.IsVisible())
			{
				Rectangle r = hostView.GetElementBounds(owner);
				r.Offset(behaviorService.ControlToAdornerWindow(hostView));
				r.Inflate(3, 3);
				behaviorService.Invalidate(r);
			}
		}

		/// <summary>
		/// Only the first reference match is replaced, by the backup at the same index. Both the
		/// old and the new element's areas are repainted. A null item, or one not in groups,
		/// changes nothing.
		/// </summary>
		internal void RestoreItem(RibbonElement item)
		{
			if (item != null)
			{
				for (int i = 0; i < groups.Count; i++)
				{
					if (Object.ReferenceEquals(groups[i], item))
					{
						RibbonElement newItem = groupsBackup[i];
						groups[i] = newItem;
						InvalidateOwner(item);
						InvalidateOwner(newItem);
						return;
					}
				}
			}
		}

		/// <summary>
		/// r is a struct copy, so the caller's rectangle is unchanged. Example: (5,5,10,10) is
		/// invalidated as (5,5,11,11).
		/// </summary>
		internal void InvalidateRectangle(Rectangle r)
		{
			r.Width += 1;
			r.Height += 1;
			behaviorService.Invalidate(r);
		}

		/// <summary>
		/// Only a RibbonItemContext carrying a DesignerSkipAttribute whose PopupHolder is a
		/// PopupHost is redirected. Every other element is returned as is.
		/// </summary>
		internal ViewElement GetHostElement(ViewElement element)
		{
			if (element is RibbonItemContext && element.GetAttribute(typeof(DesignerSkipAttribute)) is DesignerSkipAttribute)
			{
				PopupHost host = ((DesignerSkipAttribute)element.GetAttribute(typeof(DesignerSkipAttribute))).PopupHolder as PopupHost;
				if (host != null)
					return host;
			}
			return element;
		}

		/// <summary>
		/// Each item's design-surface collections are cleared first. The Items collection is
		/// cleared and disposed only if the changing notification is accepted; otherwise it is left
		/// as is.
		/// </summary>
		internal void ClearGroup(RibbonGroup group)
		{
			IEnumerator en = group.Items.GetEnumerator();
			while (en.MoveNext())
			{
				RibbonItem item = ((RibbonItem)en.Current);
				item.ClearCollectionsOnDesignSurface((IDesignerContext)designHost);
			}
			PropertyDescriptor p = TypeDescriptor.GetProperties(group).Find("Items", false);
			if (!NotifyComponentChanging(group, p))
				return;
			((RibbonItemCollectionBase)group.Items).ClearAndDispose();
			NotifyComponentChanged(group, p);
		}

		/// <summary>
		/// Clears every group's items, each with its own notification pair, before clearing and
		/// disposing the groups themselves under one pair on Groups.
		/// </summary>
		internal void ClearTab(RibbonTab tab)
		{
			IEnumerator en = tab.Groups.GetEnumerator();
			while (en.MoveNext())
			{
				RibbonGroup group = (RibbonGroup)en.Current;
				ClearGroup(group);
			}
			PropertyDescriptor p = TypeDescriptor.GetProperties(tab).Find("Groups", false);
			if (!NotifyComponentChanging(tab, p))
				return;
			tab.Groups.ClearAndDispose();
			NotifyComponentChanged(tab, p);
		}

		/// <summary>
		/// Loads EnvDTE through the designer's type resolution service. It then follows
		/// ProjectItem, ContainingProject, DTE, Debugger and CurrentMode by calling the property
		/// getters through reflection. Returns false when any type, service or assembly is missing,
		/// or when the mode name is dbgDesignMode. Any other mode returns true.
		/// </summary>
		internal static bool IsDebuggerRunning(IDesignerHost dh)
		{
			ITypeResolutionService trs = dh.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
			if (trs == null)
			{
				return false;
			}
			AssemblyName an = new AssemblyName();
			an.Name = "EnvDTE";
			Assembly a = trs.GetAssembly(an, false);
			if (a == null)
			{
				return false;
			}
			Type projItem = a.GetType("EnvDTE.ProjectItem", false, false);
			Type project = a.GetType("EnvDTE.Project", false, false);
			Type dte = a.GetType("EnvDTE._DTE", false, false);
			Type debugger = a.GetType("EnvDTE.Debugger", false, false);
			Type debugModeEnum = a.GetType("EnvDTE.dbgDebugMode", false, false);
			if (projItem == null || project == null || dte == null || debugger == null || debugModeEnum == null)
			{
				return false;
			}
			Object ppi = dh.GetService(projItem);
			if (ppi == null)
			{
				return false;
			}
			System.Reflection.MethodInfo miCproject = projItem.GetMethod("get_ContainingProject");
			Object oCproject = miCproject.Invoke(ppi, null);
			System.Reflection.MethodInfo miCdte = project.GetMethod("get_DTE");
			Object oCdte = miCdte.Invoke(oCproject, null);
			System.Reflection.MethodInfo miCdebugger = dte.GetMethod("get_Debugger");
			Object oCdebugger = miCdebugger.Invoke(oCdte, null);
			System.Reflection.MethodInfo miCurrentMode = debugger.GetMethod("get_CurrentMode");
			Object oCurrentMode = miCurrentMode.Invoke(oCdebugger, null);
			String mode = Enum.GetName(debugModeEnum, oCurrentMode);
			if (mode == "dbgDesignMode")
				return false;
			return true;
		}

		private static bool designTimeActive = true;
    }

	/// <summary>
	/// Designer for RibbonGroup components that exposes the group's items and its QAT membership at
	/// design time.
	/// </summary>
	internal class RibbonGroupDesigner : ComponentDesigner
	{
		private RibbonGroup _group;
		public override void Initialize(IComponent c)
		{
			_group = c as RibbonGroup;
			base.Initialize(c);
		}
		/// <summary>
		/// Lists only items that have a site. When there are none, the base list is returned
		/// instead of an empty one.
		/// </summary>
		public override ICollection AssociatedComponents
		{
			get
			{
				ArrayList list = null;
				IEnumerator en = _group.Items.GetEnumerator();
				while (en.MoveNext())
				{
					RibbonItem item = (RibbonItem)en.Current;
					if (item.Site != null)
					{
						if (list == null)
							list = new ArrayList();
						list.Add(item);
					}
				}
				if (list == null)
				{
					return base.AssociatedComponents;
				}
				return list;
			}
		}

		/// <summary>
		/// Adds two design-only properties that are hidden from serialization. Their component type
		/// is this designer, so the property grid reads and writes ShowInQat and ShowInQatMenu here
		/// rather than on the group. They are only added once Initialize has stored a RibbonGroup.
		/// </summary>
		protected override void PreFilterProperties(IDictionary props)
		{
			base.PreFilterProperties(props);
			if (_group != null)
			{
				props["ShowInQat"] = TypeDescriptor.CreateProperty(typeof(RibbonGroupDesigner),
					"ShowInQat",
					typeof(bool),
					CategoryAttribute.Design,
					new C1.Util.Localization.DesignResAttribute("RibbonGroup.ShowInQat", "Gets or sets whether the group should appear in the Quick Access Toolbar."),
					DesignOnlyAttribute.Yes,
					new DefaultValueAttribute(false),
                    new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

				props["ShowInQatMenu"] = TypeDescriptor.CreateProperty(typeof(RibbonGroupDesigner),
					"ShowInQatMenu",
					typeof(bool),
					CategoryAttribute.Design,
					new C1.Util.Localization.DesignResAttribute("RibbonGroup.ShowInQatMenu", "Gets or sets whether the group should appear in the \"Customize QAT\" menu."),
					DesignOnlyAttribute.Yes,
					new DefaultValueAttribute(false),
                    new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
			}
		}

		/// <summary>
		/// Reads as false, and ignores writes, when the group is not on a ribbon. Setting true adds
		/// the group only if it is absent, so repeated sets do not duplicate it. Setting false asks
		/// the designer context to create an item rectangle form for the QAT entry, then detaches,
		/// removes and disposes that entry.
		/// </summary>
		public bool ShowInQat
		{
			get
			{
				C1Ribbon ribbon = _group.Ribbon;
				if (ribbon != null)
				{
					return ribbon.Qat.Items.Contains(_group);
				}
				return false;
			}
			set
			{
				C1Ribbon ribbon = _group.Ribbon;
				if (ribbon == null) return;
				RibbonQatItemCollection items = ribbon.Qat.Items;
				int index = items.IndexOf(_group);
				if (value)
				{
					if (index < 0)
						items.Add(_group);
				}
				else if (index >= 0)
				{
					RibbonItem item = items[index];
					IDesignerContext context = ((RibbonHost)ribbon).GetDesigner();
					if (context != null)
					{
						context.CreateItemRectangleForm(item);
					}
					item.DetachFromQat();
					items.RemoveAt(index);
					item.Dispose();
				}
			}
		}

		/// <summary>
		/// Same rules as ShowInQat, applied to the QAT menu collection and without the
		/// rectangle-form step.
		/// </summary>
		public bool ShowInQatMenu
		{
			get
			{
				C1Ribbon ribbon = _group.Ribbon;
				if (ribbon != null)
				{
					return ribbon.Qat.MenuItems.Contains(_group);
				}
				return false;
			}
			set
			{
				C1Ribbon ribbon = _group.Ribbon;
				if (ribbon == null) return;
				RibbonQatItemCollection items = ribbon.Qat.MenuItems;
				int index = items.IndexOf(_group);
				if (value)
				{
					if (index < 0)
						items.Add(_group);
				}
				else if (index >= 0)
				{
					RibbonItem item = items[index];
					item.DetachFromQat();
					items.RemoveAt(index);
					item.Dispose();
				}
			}
		}
	}
}
