/*
 * Memberless marker for view classes such as NodeView; applied once per class and inherited by
 * subclasses.
 */
using System;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Xml;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Xml
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	internal sealed class ProvidesNodeChangesAttribute : Attribute { }
}
