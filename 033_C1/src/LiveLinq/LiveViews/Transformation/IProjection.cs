/*
 * Declares a unary transformation that maps target updater properties to source ones and reports a
 * result type. Also declares result info giving descriptors and bindings per property path, and
 * property lookup per member binding.
 */
using System;
using System.Linq.Expressions;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.LiveViews.Transformation
{
	[DoNotObfuscateType]
	internal interface IUnaryTransformation
	{
		UpdaterProperty[] CreateSourceProperties(UpdaterProperty[] targetProperties);

		Type ResultType
		{ get; }
	}

	internal interface IViewResultInfo: IArgRefPreservation
	{
		PropertyDescriptorCollection CreateItemPropertiesOf(PropertyPath path);

		ExpressionBinding GetBindingOf(PropertyPath property);
	}

	internal interface IPropertyProvider
	{
		PropertyDescriptorCollection GetPropertiesOf(MemberBinding binding);
	}
}
