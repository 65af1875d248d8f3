/*
 * Makes chart settings expandable in a property grid while refusing conversion to or from string,
 * so each object is edited through its sub-properties rather than typed as text.
 */
using System;
using System.ComponentModel;

namespace C1.Win.C1ChartBase
{
	public class c1ChartTypeConverter : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType.Equals(typeof(string)))
			{
				return false;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
		{
			if (type.Equals(typeof(string)))
			{
				return false;
			}
			return base.CanConvertTo(context, type);
		}
	};

}
