using System;

namespace C1.Win.C1ChartBase{
	/// <summary>
	/// Use this attribute to indicate the properties added by more complex styles that are added to the control's PropertyBag at design-time
	/// </summary>
    internal class PropBagAttribute : Attribute { }
}
