/*
 * Supplies design-time type descriptors that replace designers that cannot be resolved.
 * DynamicDesignerProvider wraps a parent provider. For types from the same assembly as the type it
 * was created with, and only for sited components, it returns a DesignerAttributeTypeDescriptor.
 * That descriptor rewrites the attribute list: an IDesigner-based DesignerAttribute whose type
 * name the site's type resolution service cannot resolve becomes the standard ControlDesigner, but
 * only when the component is a Windows Forms control.
 */
namespace C1.Util.Design
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;

	internal sealed class DynamicDesignerProvider : TypeDescriptionProvider
	{
		private Type _objectType;

		internal DynamicDesignerProvider(Type objectType, TypeDescriptionProvider parent) : base(parent)
		{
			this._objectType = objectType;
		}

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			IComponent component;
			if (objectType.Assembly == this._objectType.Assembly)
			{
				component = instance as IComponent;
				// Unsited instances have no service provider for resolving designers, so they get
				// the parent's descriptor unchanged.
				if (component != null && component.Site != null)
				{
					return new DesignerAttributeTypeDescriptor(base.GetTypeDescriptor(objectType, instance), component);
				}
			}
			return base.GetTypeDescriptor(objectType, instance);
		}
	}

	internal sealed class DesignerAttributeTypeDescriptor : CustomTypeDescriptor
	{
		private IServiceProvider _provider;

		private IComponent _component;

		internal DesignerAttributeTypeDescriptor(ICustomTypeDescriptor parent, IComponent component) : base(parent)
		{
			if (component != null)
			{
				this._component = component;
				this._provider = component.Site;
			}
		}

		public override AttributeCollection GetAttributes()
		{
			AttributeCollection attributes = base.GetAttributes();
			List<Attribute> arrayList = new List<Attribute>();
			foreach (Attribute attribute in attributes)
			{
				DesignerAttribute designerAttribute = attribute as DesignerAttribute;
				if (designerAttribute != null && designerAttribute.DesignerBaseTypeName.StartsWith("System.ComponentModel.Design.IDesigner"))
				{
					ITypeResolutionService service = null;
					if (this._provider != null)
					{
						service = (ITypeResolutionService)this._provider.GetService(typeof(ITypeResolutionService));
					}
					// With no resolution service, or for a component that is not a control, the
					// original attribute is kept.
					if (service != null && service.GetType(designerAttribute.DesignerTypeName) == null && this._component is System.Windows.Forms.Control)
					{
						DesignerAttribute type = new DesignerAttribute("System.Windows.Forms.Design.ControlDesigner, System.Design");
						arrayList.Add(type);
					}
					else
					{
						arrayList.Add(attribute);
					}
				}
				else
				{
					arrayList.Add(attribute);
				}
			}
			return new AttributeCollection(arrayList.ToArray());
		}
	}
}
