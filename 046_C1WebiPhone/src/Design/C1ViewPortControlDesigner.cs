using C1.Web.iPhone;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone.Design
{
	public class C1ViewPortControlDesigner: CompositeControlDesigner
	{
		private C1.Web.iPhone.C1ViewPort.C1ViewPort _owner;
		private DesignerActionListCollection _actions;
		/// <summary>
		/// Region index used for the content panel; the toolbar uses index 0.
		/// </summary>
		private int _propContentRegion = 1;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ViewPortControlDesigner"/> class.
		/// </summary>
		public C1ViewPortControlDesigner()
			: base()
		{
		}

		/// <summary>
		/// Initializes the designer and loads the specified component.
		/// </summary>
		/// <param name="component">The component to edit.</param>
		public override void Initialize(IComponent component)
		{
			_owner = (C1.Web.iPhone.C1ViewPort.C1ViewPort)component;
			// This enables DesignTimeHtml to proceed only when the load is complete.
			this.SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete, true);
			base.Initialize(component);
		}

		/// <summary>
		/// Gets whether this designer is resizable.
		/// </summary>
		public override bool AllowResize
		{
			// Resizing is turned off in the designer.
			get { return false; }
		}

		/// <summary>
		/// Called by the designer to allow control designers subclassed from <see cref="T:System.Web.UI.Design.ControlDesigner"/> 
		/// to create child controls to help render the control at design time.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Set the DesignerRegionAttributeName on any containers that we want to support
			// its content at design-time.
			if (_owner.ToolBarPanel != null)
			{
				// The attribute value is the region's index in the collection built by
				// GetDesignTimeHtml, where ToolBar is added first.
				_owner.ToolBarPanel.Attributes.Add(DesignerRegion.DesignerRegionAttributeName, "0");
			}
			if (_owner.ContentPanel != null)
			{
				_owner.ContentPanel.Attributes.Add(DesignerRegion.DesignerRegionAttributeName, _propContentRegion.ToString());
			}
		}

		/// <summary>
		/// Gets the HTML content to display at design time for the control that the designer is extending.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that contains the HTML content for the control that the designer is extending.
		/// </returns>
		/// <param name="regions">A collection of design regions in the control.</param>
		public override string GetDesignTimeHtml(DesignerRegionCollection regions)
		{
			// With no region collection the base output is returned and no editable regions are
			// added.
			if (regions == null) return base.GetDesignTimeHtml(regions);
			// Add a region for the toolbar.
			TemplateDefinition contentTemplateDef = new TemplateDefinition(
				this,
				"ToolBar",
				Component,
				"ToolBar");

			EditableDesignerRegion contentDesignerRegion = new TemplatedEditableDesignerRegion(contentTemplateDef);
			contentDesignerRegion.Description = "ToolBar";
			regions.Add(contentDesignerRegion);

			contentTemplateDef = new TemplateDefinition(
				this,
				"Content",
				Component,
				"Content");

			contentDesignerRegion = new TemplatedEditableDesignerRegion(contentTemplateDef);
			contentDesignerRegion.Description = "Content";
			regions.Add(contentDesignerRegion);

			return base.GetDesignTimeHtml(regions);
		}

		/// <summary>
		/// Occurs when a client clicks a designer region.
		/// </summary>
		/// <param name="e">Event data</param>
		protected override void OnClick(DesignerRegionMouseEventArgs e)
		{
			base.OnClick(e);
			if (e.Region != null)
			{
				// Refreshes the rendering so the clicked region shows as selected for editing.
				if (e.Region.Name == "Content" || e.Region.Name == "ToolBar")
					UpdateDesignTimeHtml();
			}
		}

		/// <summary>
		/// Gets the content of the specified design region.
		/// </summary>
		/// <param name="region">The designer region to query for content.</param>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the content of the region specified by the <paramref name="region"/> parameter.
		/// </returns>
		public override string GetEditableDesignerRegionContent(EditableDesignerRegion region)
		{
			// Assumes the component is sited; Component.Site is dereferenced directly.
			IDesignerHost host = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
			if (host == null)
			{
				return String.Empty;
			}

			TemplatedEditableDesignerRegion editableRegion = region as TemplatedEditableDesignerRegion;
			if (editableRegion != null)
			{
				ITemplate template = null;
				if (region.Name == "Content")
				{
					template = _owner.Content;
				}
				else if (region.Name == "ToolBar")
				{
					template = _owner.ToolBar;
				}
				if (template != null)
				{
					// Only the toolbar and content templates are persisted here; other regions
					// fall through to the base implementation.
					return ControlPersister.PersistTemplate(template, host);
				}
			}
			return base.GetEditableDesignerRegionContent(region);
		}

		/// <summary>
		/// Sets the specified design region with specified content.
		/// </summary>
		/// <param name="region">A <see cref="T:System.Web.UI.Design.EditableDesignerRegion"/> that represents the region to update with new content.</param>
		/// <param name="content">A <see cref="T:System.String"/> that represents the new content of the region specified by the <paramref name="region"/> parameter.</param>
		public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content)
		{
			if (content == null)
			{
				return;
			}

			IDesignerHost host = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
			if (host == null)
			{
				return;
			}

			if (region != null)
			{
				// Use ControlParser.ParseTemplate to get the new content of the editable region.
				ITemplate template = ControlParser.ParseTemplate(host, content);

				PropertyDescriptor descriptor = null;
				if (region.Name == "Content")
				{
					// Setting through the descriptor, rather than the property, lets the designer
					// record the change.
					descriptor = TypeDescriptor.GetProperties(Component)["Content"];
				}
				else if (region.Name == "ToolBar")
				{
					descriptor = TypeDescriptor.GetProperties(Component)["ToolBar"];
				}

				if (template != null && descriptor != null)
				{
					descriptor.SetValue(Component, template);
				}
			}
		}

		/// <summary>
		/// Gets the HTML content to display at design time when exceptions occurred.
		/// </summary>
		/// <param name="e">The exception that occurred.</param>
		/// <returns>
		/// A <see cref="T:System.String"/> that contains the HTML content.
		/// </returns>
		protected override string GetErrorDesignTimeHtml(Exception e)
		{
			return CreatePlaceHolderDesignTimeHtml(C1Localizer.GetString("Base.Exception.ErrorDesignTimeHtml"));
		}

		/// <summary>
		/// Gets the collection of smart tag verbs supported by the control.
		/// </summary>
		/// <value>A <see cref="DesignerActionListCollection"/> containing the <see cref="DesignerActionList"/> objects representing smart tag verbs.</value>
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				// Built once and cached; the base lists come first, then the viewport's own
				// actions.
				if (_actions == null)
				{
					_actions = new DesignerActionListCollection();
					_actions.AddRange(base.ActionLists);
					_actions.Add(new C1ViewPortActionList(_owner, this));
				}
				return _actions;
			}
		}
	}
}
