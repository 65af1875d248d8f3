/*
 * Drives the ribbon and status-bar designers on a design surface built at run time, and checks
 * what their floaties, smart tags and default action do to the designed form and its container.
 * HostServices fills in services the surface lacks. The static constructor makes the host pick
 * designer subclasses that answer InheritanceAttribute themselves. Designed hosts the surface's
 * view in a shown window, and SmartDesigners writes a RibbonDesignContext into each designer's
 * private field; Dispose undoes that, and the main floatie, before the surface goes. Tests reach a
 * floatie's private popup, click an action found by its text, then assert on components and
 * collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;
using C1.C1Preview.Design;
using C1.C1Preview.Design.Localization;
using C1.Util.Design.Floaties;
using C1.Win.C1Ribbon;
using C1.Win.C1Ribbon.Design;
using Xunit;

namespace C1.Tests
{
	// the Visual Studio services a design surface does not offer on its own; Mono's System.Design
	// leaves BehaviorService, DesignerActionService and DesignerActionUIService unimplemented, so
	// those are bare objects of its own, which the actions tested here do not call
	internal class HostServices : IEventBindingService, IDesignerSerializationService, IMenuCommandService
	{
		/// <summary>
		/// one HostServices object answers all three interfaces; the other services come from
		/// elsewhere, and SmartDesigners calls this before any design context is made
		/// </summary>
		public static void AddTo(DesignSurface surface)
		{
			IServiceContainer services = (IServiceContainer)surface.GetService(typeof(IServiceContainer));
			HostServices host = new HostServices();
			services.AddService(typeof(IEventBindingService), host);
			services.AddService(typeof(IDesignerSerializationService), host);
			services.AddService(typeof(IMenuCommandService), host);
			// GetUninitializedObject makes the instance without running any constructor, while
			// CreateInstance with nonPublic true, below, calls the non-public parameterless
			// constructor
			services.AddService(typeof(DesignerActionService), System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DesignerActionService)));
			// the event service is borrowed from a fresh DesignSurfaceManager, which serves one of
			// its own
			services.AddService(typeof(IDesignerEventService), new DesignSurfaceManager().GetService(typeof(IDesignerEventService)));
			services.AddService(typeof(BehaviorService), Activator.CreateInstance(typeof(BehaviorService), true));
			services.AddService(typeof(DesignerActionUIService), Activator.CreateInstance(typeof(DesignerActionUIService), true));
		}

		// the bare objects are taken back before the surface disposes its services
		public static void RemoveFrom(DesignSurface surface)
		{
			// only the three bare objects are taken out; the host object and the event service
			// stay registered
			IServiceContainer services = (IServiceContainer)surface.GetService(typeof(IServiceContainer));
			services.RemoveService(typeof(BehaviorService));
			services.RemoveService(typeof(DesignerActionUIService));
			services.RemoveService(typeof(DesignerActionService));
		}

		/// <summary>
		/// a handler is named from the site name, an underscore and the event name, so a button
		/// sited as "button1" gets "button1_Click"; every ShowCode overload below answers false, so
		/// no code view opens
		/// </summary>
		public string CreateUniqueMethodName(IComponent component, EventDescriptor e) { return component.Site.Name + "_" + e.Name; }
		public ICollection GetCompatibleMethods(EventDescriptor e) { return new string[0]; }
		public EventDescriptor GetEvent(PropertyDescriptor property) { return null; }
		public PropertyDescriptorCollection GetEventProperties(EventDescriptorCollection events) { return PropertyDescriptorCollection.Empty; }
		public PropertyDescriptor GetEventProperty(EventDescriptor e) { return null; }
		public bool ShowCode() { return false; }
		public bool ShowCode(int lineNumber) { return false; }
		public bool ShowCode(IComponent component, EventDescriptor e) { return false; }
		/// <summary>
		/// Serialize hands the objects back in an ArrayList, while Deserialize always yields an
		/// empty array, so nothing comes back from a serialized set
		/// </summary>
		public ICollection Deserialize(object serializationData) { return new object[0]; }
		public object Serialize(ICollection objects) { return new ArrayList(objects); }
		/// <summary>
		/// commands are kept in the order added; FindCommand returns the first with an equal
		/// CommandID, so a second command with the same ID is not found while the first is
		/// registered
		/// </summary>
		private readonly List<MenuCommand> _commands = new List<MenuCommand>();
		/// <summary>
		/// a new empty collection on each read; AddVerb and RemoveVerb keep nothing
		/// </summary>
		public DesignerVerbCollection Verbs { get { return new DesignerVerbCollection(); } }
		public void AddCommand(MenuCommand command) { _commands.Add(command); }
		public void AddVerb(DesignerVerb verb) { }
		public MenuCommand FindCommand(CommandID commandID) { return _commands.FirstOrDefault(c => c.CommandID.Equals(commandID)); }
		/// <summary>
		/// runs the command found for the ID and reports whether there was one; an unknown ID runs
		/// nothing and gives false
		/// </summary>
		public bool GlobalInvoke(CommandID commandID) { MenuCommand c = FindCommand(commandID); if (c != null) c.Invoke(); return c != null; }
		public void RemoveCommand(MenuCommand command) { _commands.Remove(command); }
		public void RemoveVerb(DesignerVerb verb) { }
		public void ShowContextMenu(CommandID menuID, int x, int y) { }
	}

	// Mono's ControlDesigner leaves InheritanceAttribute unimplemented; a designed control here is
	// never inherited
	internal class MonoRibbonDesigner : C1RibbonDesigner
	{
		/// <summary>
		/// every instance answers NotInherited, whatever component it designs
		/// </summary>
		protected override InheritanceAttribute InheritanceAttribute
		{
			get { return InheritanceAttribute.NotInherited; }
		}

		/// <summary>
		/// lets a test call the designer's CreateMainFloatie; the floatie is then read from the
		/// private _mainFloatie field, and Dispose disposes it if present
		/// </summary>
		public void StartMainFloatie()
		{
			CreateMainFloatie();
		}
	}

	internal class MonoStatusBarDesigner : C1StatusBarDesigner
	{
		protected override InheritanceAttribute InheritanceAttribute
		{
			get { return InheritanceAttribute.NotInherited; }
		}
	}

	// the item designer, noting the default action it runs and the default event of its item
	internal class RecordingItemDesigner : RibbonItemDesigner
	{
		/// <summary>
		/// one list for the whole process, so the test that reads it clears it first; each entry is
		/// the item's text, a dot and its default event's name, such as "Paste.Click"
		/// </summary>
		public static readonly List<string> DefaultActions = new List<string>();

		public override void DoDefaultAction()
		{
			// the entry is written before the base action runs, so it stands even if the base call
			// throws
			DefaultActions.Add(((RibbonItem)Component).Text + "." + TypeDescriptor.GetDefaultEvent(Component).Name);
			base.DoDefaultAction();
		}
	}

	public class DesignerTests
	{
		/// <summary>
		/// the attributes are added to the types, so every C1Ribbon and C1StatusBar a designer host
		/// creates from here on gets the subclass designer; a static constructor runs before the
		/// first test instance is made
		/// </summary>
		static DesignerTests()
		{
			TypeDescriptor.AddAttributes(typeof(C1Ribbon), new DesignerAttribute(typeof(MonoRibbonDesigner)));
			TypeDescriptor.AddAttributes(typeof(C1StatusBar), new DesignerAttribute(typeof(MonoStatusBarDesigner)));
		}

		// a form being designed, with a ribbon and a status bar the designer host created
		private sealed class Designed : IDisposable
		{
			/// <summary>
			/// a surface whose root component is a Form; Host, Ribbon and StatusBar all come from
			/// it
			/// </summary>
			public readonly DesignSurface Surface = new DesignSurface(typeof(Form));
			public readonly IDesignerHost Host;
			public C1Ribbon Ribbon;
			public C1StatusBar StatusBar;
			public readonly Form View;

			/// <summary>
			/// the components are made through the host so they are sited and get designers, then
			/// join the root form's controls, and only then is the view put in a real window and
			/// shown, so element bounds and screen points in the tests are real; DoEvents lets that
			/// window handle its pending messages
			/// </summary>
			public Designed()
			{
				Host = (IDesignerHost)Surface.GetService(typeof(IDesignerHost));
				// creation runs inside Modal.Close, the helper the tests also wrap around calls
				// that may open a dialog
				Modal.Close(delegate
				{
					Ribbon = (C1Ribbon)Host.CreateComponent(typeof(C1Ribbon));
					StatusBar = (C1StatusBar)Host.CreateComponent(typeof(C1StatusBar));
				});
				((Control)Host.RootComponent).Controls.Add(Ribbon);
				((Control)Host.RootComponent).Controls.Add(StatusBar);
				// a fixed 700 by 400 client area at the screen's top left corner keeps the ribbon
				// where Cursor.Position can be moved onto it
				View = new Form { ClientSize = new Size(700, 400), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
				Control view = (Control)Surface.View;
				view.Dock = DockStyle.Fill;
				View.Controls.Add(view);
				View.Show();
				Application.DoEvents();
			}

			/// <summary>
			/// looked up through the host on each read; the cast holds only because the static
			/// constructor swapped the designer type
			/// </summary>
			public MonoRibbonDesigner Designer
			{
				get { return (MonoRibbonDesigner)Host.GetDesigner(Ribbon); }
			}

			public MonoStatusBarDesigner StatusBarDesigner
			{
				get { return (MonoStatusBarDesigner)Host.GetDesigner(StatusBar); }
			}

			// gives both designers the design context they get inside Visual Studio
			public RibbonDesignContext SmartDesigners()
			{
				// services go in first; then for each designer, status bar before ribbon, a
				// context is made, written into its private _sh field and its idle timer started,
				// and the ribbon's context is handed back for the test to drive
				HostServices.AddTo(Surface);
				RibbonDesignContext bar = RibbonDesignContext.Create(StatusBar, StatusBarDesigner);
				// the field is looked up on the base designer type because reflection with
				// NonPublic does not return private fields declared in a base class
				typeof(C1StatusBarDesigner).GetField("_sh", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(StatusBarDesigner, bar);
				bar.StartIdleTimer();
				RibbonDesignContext context = RibbonDesignContext.Create(Ribbon, Designer);
				typeof(C1RibbonDesigner).GetField("_sh", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Designer, context);
				context.StartIdleTimer();
				return context;
			}

			// lets the designers go back to the plain mode they started in, since their disposal
			// would otherwise reach Mono's unimplemented BehaviorService
			public void Dispose()
			{
				// each designer's runtime type is a subclass, so BaseType is the class that
				// declares _sh; a null context means SmartDesigners never ran, as in the localize
				// test, and there is nothing to undo
				foreach (object designer in new object[] { Designer, StatusBarDesigner })
				{
					FieldInfo sh = designer.GetType().BaseType.GetField("_sh", BindingFlags.Instance | BindingFlags.NonPublic);
					RibbonDesignContext context = (RibbonDesignContext)sh.GetValue(designer);
					if (context != null)
					{
						((IDesignerContext)designer).ClearFloatieOwners();
						context.StopIdleTimer();
						sh.SetValue(designer, null);
					}
				}
				// set only if the test called StartMainFloatie
				FieldInfo main = typeof(C1RibbonDesigner).GetField("_mainFloatie", BindingFlags.Instance | BindingFlags.NonPublic);
				if (main.GetValue(Designer) != null)
					((IDisposable)main.GetValue(Designer)).Dispose();
				// the bare services leave before the surface is disposed, and the window holding
				// the view goes before the surface itself
				HostServices.RemoveFrom(Surface);
				View.Dispose();
				Surface.Dispose();
			}
		}

		/// <summary>
		/// the floatie owner the designer holds for a view element, which the test first registers
		/// through one of the Add...FloatieOwner calls
		/// </summary>
		private static RibbonActionsFloatie Owner(C1RibbonDesigner designer, C1.Framework.ViewElement element)
		{
			return designer.GetFloatieOwner(element);
		}

		/// <summary>
		/// depth-first search on Text or ToolTipText, so an icon-only action is found by its
		/// tooltip, going into each drop-down's items; the first match in collection order wins,
		/// and a missing action gives null, so the PerformClick that follows fails the test with a
		/// NullReferenceException
		/// </summary>
		private static ToolStripItem Find(ToolStripItemCollection items, string text)
		{
			foreach (ToolStripItem item in items)
			{
				if (item.Text == text || item.ToolTipText == text)
					return item;
				ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
				ToolStripItem found = dropDown == null ? null : Find(dropDown.DropDown.Items, text);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// the owner's private popup field, which holds the floatie's toolstrip items
		/// </summary>
		private static PopupFloatie Popup(RibbonActionsFloatie owner)
		{
			return (PopupFloatie)typeof(RibbonActionsFloatie).GetField("popup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		[Fact]
		public void SmartDesignerActionsAddATabAGroupAndItemsToTheDesignedRibbonAndStatusBar()
		{
			using (Designed d = new Designed())
			{
				// the static constructor's swap is in effect before anything else is checked
				Assert.IsType<MonoRibbonDesigner>(d.Host.GetDesigner(d.Ribbon));
				d.SmartDesigners();

				// the main floatie's "Add Tab" adds a tab with a first group and selects it
				d.Designer.StartMainFloatie();
				// CreateMainFloatie keeps the floatie only in the private _mainFloatie field
				MainFloatie main = (MainFloatie)typeof(C1RibbonDesigner).GetField("_mainFloatie", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d.Designer);
				Find(main.Items, "Add Tab").PerformClick();
				RibbonTab tab = Assert.Single(d.Ribbon.Tabs.Cast<RibbonTab>());
				RibbonGroup first = Assert.Single(tab.Groups.Cast<RibbonGroup>());
				Assert.Same(tab, d.Ribbon.SelectedTab);
				Assert.Contains(tab, d.Host.Container.Components.Cast<IComponent>());
				Assert.Contains(first, d.Host.Container.Components.Cast<IComponent>());

				// the tab's floatie adds a group, the group's floatie an item
				((IDesignerContext)d.Designer).AddTabFloatieOwner(tab);
				Find(Popup(Owner(d.Designer, tab.GetViewElement())).Items, "Add Group").PerformClick();
				Assert.Equal(2, tab.Groups.Count);
				RibbonGroup group = tab.Groups[1];
				((IDesignerContext)d.Designer).AddGroupFloatieOwner(group);
				Find(Popup(Owner(d.Designer, group.GetViewElement())).Items, "Add Button").PerformClick();
				RibbonButton button = Assert.IsType<RibbonButton>(Assert.Single(group.Items.Cast<RibbonItem>()));
				Assert.Contains(button, d.Host.Container.Components.Cast<IComponent>());
				// the finished actions leave no designer transaction open on the host
				Assert.False(d.Host.InTransaction);

				// the smart tag sets the visual style and puts the toolbar below the ribbon
				C1RibbonDesigner.RibbonActionList actions = new C1RibbonDesigner.RibbonActionList(d.Designer, RibbonDesignContext.Create(d.Ribbon, d.Designer));
				Assert.Contains(actions.GetSortedActionItems().Cast<DesignerActionItem>(), i => i.DisplayName == "Load Ribbon Template...");
				actions.VisualStyle = VisualStyle.Office2007Black;
				actions.QatLocationProp = C1RibbonDesigner.RibbonActionList.QatLocation.BelowRibbon;
				Assert.Equal(VisualStyle.Office2007Black, d.Ribbon.VisualStyle);
				Assert.True(d.Ribbon.Qat.BelowRibbon);

				// the status bar's left pane floatie adds an item to that pane
				((IDesignerContext)d.StatusBarDesigner).InvertGroupFlags(false);
				RibbonActionsFloatie pane = d.StatusBarDesigner.GetFloatieOwner(d.StatusBar.GetPanes().GetLeftPane());
				Find(Popup(pane).Items, "Add Button").PerformClick();
				Assert.IsType<RibbonButton>(Assert.Single(d.StatusBar.LeftPaneItems.Cast<RibbonItem>()));
			}
		}

		[Fact]
		public void TheFloatieOfASelectedItemIsBuiltForItAndShowsUnderItWhileThePointerIsOnIt()
		{
			using (Designed d = new Designed())
			{
				RibbonDesignContext context = d.SmartDesigners();
				// tab, group and button are added to the live ribbon directly rather than through
				// the host
				RibbonTab tab = new RibbonTab { Text = "Home" };
				d.Ribbon.Tabs.Add(tab);
				RibbonGroup group = new RibbonGroup { Text = "Clipboard" };
				tab.Groups.Add(group);
				RibbonButton paste = new RibbonButton { Text = "Paste" };
				group.Items.Add(paste);
				// DoEvents lets the ribbon lay out the new item so GetElementBounds gives its box
				Application.DoEvents();

				// what the designer does when the item is selected: it joins the selection and gets
				// its floatie, with the item's actions
				context.GetGroups().Add(paste);
				((IDesignerContext)d.Designer).AddItemFloatieOwner(paste);
				RibbonActionsFloatie owner = Owner(d.Designer, paste.GetViewElement());
				// the owner for an item is a RibbonItemBehavior, whose popup holds the item
				// actions checked below
				Assert.IsType<RibbonItemBehavior>(owner);
				PopupFloatie popup = Popup(owner);
				foreach (string action in new[] { "Cut", "Delete", "Change Image", "Text Settings", "Miscellaneous Settings", "Add to Quick Access Toolbar" })
					Assert.NotNull(Find(popup.Items, action));

				// with the pointer on the item the floatie may show, at the item's lower left corner
				Rectangle r = d.Ribbon.GetElementBounds(paste.GetViewElement());
				IFloatieHost host = owner;
				Cursor.Position = d.Ribbon.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
				Assert.True(host.IsVisible());
				Assert.Equal(d.Ribbon.PointToScreen(new Point(r.X, r.Bottom)), host.Location());
				// shown by hand, the popup takes the location its host reports
				popup.Show();
				Assert.True(popup.Visible);
				Assert.Equal(host.Location(), popup.Location);
				popup.Hide();

				// not once the pointer has left it, nor for an item that is not selected
				Cursor.Position = d.Ribbon.PointToScreen(new Point(r.Right + 40, r.Bottom + 40));
				Assert.False(host.IsVisible());
				// the pointer goes back onto the item, yet with the selection cleared the floatie
				// stays hidden
				context.GetGroups().Clear();
				Cursor.Position = d.Ribbon.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
				Assert.False(host.IsVisible());
			}
		}

		[Fact]
		public void TheLocalizeSmartTagActionListsTheRibbonStringsWithTheirDefaultValues()
		{
			using (Designed d = new Designed())
			{
				// no SmartDesigners here: the localize list is there without a design context, and
				// Single fails unless there is exactly one list with one method item
				LocalizeActionList localize = d.Designer.ActionLists.OfType<LocalizeActionList>().Single();
				DesignerActionMethodItem action = localize.GetSortedActionItems().OfType<DesignerActionMethodItem>().Single();
				Assert.Equal("Localize...", action.DisplayName);
				List<string> rows = new List<string>();
				// the smart-tag panel calls the action's method by its name (Mono does not implement
				// DesignerActionMethodItem.Invoke)
				List<string> dialogs = Modal.Close(() => localize.GetType().GetMethod(action.MemberName, Type.EmptyTypes).Invoke(localize, null), form =>
				{
					foreach (DataGridViewRow row in ((StringsDesigner)form).Grid.Rows)
						rows.Add(row.Cells[0].Value + "=" + row.Cells[1].Value);
				});
				// exactly one dialog opened, the strings designer, given by its type and title
				Assert.Equal(new[] { "StringsDesigner: Localize Strings - C1.Win.C1Ribbon" }, dialogs);
				// sorted, since the grid's row order is not under test; each row is a string's key
				// and its default value
				Assert.Equal(new[] { "ApplicationMenu=File", "NewGroup=Group", "NewTab=Tab" }, rows.OrderBy(r => r));
			}
		}

		[Fact]
		public void DoubleClickingARibbonButtonOnTheDesignSurfaceRunsItsDefaultActionForItsClickEvent()
		{
			using (Designed d = new Designed())
			{
				RibbonDesignContext context = d.SmartDesigners();
				RibbonTab tab = new RibbonTab { Text = "Home" };
				d.Ribbon.Tabs.Add(tab);
				RibbonGroup group = new RibbonGroup { Text = "Clipboard" };
				tab.Groups.Add(group);
				RibbonButton paste = new RibbonButton { Text = "Paste" };
				// the attribute is set on this instance before it joins the group, since the item
				// is sited and gets its designer when it is added
				TypeDescriptor.AddAttributes(paste, new DesignerAttribute(typeof(RecordingItemDesigner)));
				group.Items.Add(paste);
				// clears entries left by earlier tests in the same process
				RecordingItemDesigner.DefaultActions.Clear();

				// a double-click on the button under the pointer runs its designer's default action,
				// which makes the handler of the item's default event; Mono leaves Behavior's
				// constructor and its own OnMouseDoubleClick (called last) unimplemented, so the
				// design glyph's behavior is a bare object given its context
				context.SetCurrentGroup(paste);
				// no constructor runs; the private m_EC field is then set to the ribbon context by
				// hand
				RibbonDesignBehavior behavior = (RibbonDesignBehavior)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(RibbonDesignBehavior));
				typeof(RibbonDesignBehavior).GetField("m_EC", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(behavior, context);
				// the NotImplementedException comes after the default action has run, so it is
				// swallowed and the recorded entry checked
				try
				{
					behavior.OnMouseDoubleClick(null, MouseButtons.Left, Point.Empty);
				}
				catch (NotImplementedException)
				{
				}
				// one entry: the button's text with its default event, Click
				Assert.Equal(new[] { "Paste.Click" }, RecordingItemDesigner.DefaultActions);
			}
		}

		[Fact]
		public void DeletingAGroupThroughItsFloatieTakesItAndItsItemsOffTheDesignedForm()
		{
			using (Designed d = new Designed())
			{
				d.SmartDesigners();
				RibbonTab tab = new RibbonTab { Text = "Home" };
				d.Ribbon.Tabs.Add(tab);
				RibbonGroup keep = new RibbonGroup { Text = "Keep" };
				RibbonGroup group = new RibbonGroup { Text = "Font" };
				tab.Groups.Add(keep);
				tab.Groups.Add(group);
				// the button sits one level deeper, inside a toolbar in the group, yet is still a
				// component of the host's container
				RibbonToolBar bar = new RibbonToolBar();
				group.Items.Add(bar);
				RibbonButton bold = new RibbonButton { Text = "B" };
				bar.Items.Add(bold);
				Assert.Contains(bold, d.Host.Container.Components.Cast<IComponent>());

				((IDesignerContext)d.Designer).AddGroupFloatieOwner(group);
				// Delete reaches through the toolbar, so the asserts below check every nested
				// component left the container while the other group stayed
				Find(Popup(Owner(d.Designer, group.GetViewElement())).Items, "Delete").PerformClick();

				Assert.Equal(new[] { keep }, tab.Groups.Cast<RibbonGroup>());
				IComponent[] components = d.Host.Container.Components.Cast<IComponent>().ToArray();
				Assert.DoesNotContain(group, components);
				Assert.DoesNotContain(bar, components);
				Assert.DoesNotContain(bold, components);
				Assert.Contains(keep, components);
			}
		}

		[Fact]
		public void ClearingAGroupOrTabTheChangeServiceRefusesLeavesItsItems()
		{
			using (Designed d = new Designed())
			{
				RibbonDesignContext context = d.SmartDesigners();
				RibbonTab tab = new RibbonTab { Text = "Home" };
				d.Ribbon.Tabs.Add(tab);
				RibbonGroup group = new RibbonGroup { Text = "Clipboard" };
				tab.Groups.Add(group);
				RibbonButton paste = new RibbonButton { Text = "Paste" };
				group.Items.Add(paste);

				// a read-only document refuses every change; each refusal is reported in a message box
				IComponentChangeService changes = (IComponentChangeService)d.Host.GetService(typeof(IComponentChangeService));
				// throwing CheckoutException from ComponentChanging is how a change is refused;
				// this handler refuses every one
				ComponentChangingEventHandler readOnly = delegate { throw new CheckoutException("read-only"); };
				changes.ComponentChanging += readOnly;
				// both clears run inside Modal.Close so the message box reporting each refusal
				// does not block the test
				Modal.Close(() => { context.ClearGroup(group); context.ClearTab(tab); });
				// removed at once so nothing after the clears is refused
				changes.ComponentChanging -= readOnly;

				// the refused clears removed nothing: the tab keeps its group, the group its
				// button, and the button stays in the container
				Assert.Equal(new[] { group }, tab.Groups.Cast<RibbonGroup>());
				Assert.Equal(new RibbonItem[] { paste }, group.Items.Cast<RibbonItem>());
				Assert.Contains(paste, d.Host.Container.Components.Cast<IComponent>());
			}
		}
	}
}
