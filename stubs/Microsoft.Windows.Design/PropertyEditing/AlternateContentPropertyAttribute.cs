// Stand-in for the IDE designer framework (Microsoft.Windows.Design.PropertyEditing): marks a
// property whose items the designer may show in place of the control's own content.
using System;

namespace Microsoft.Windows.Design.PropertyEditing
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
	public sealed class AlternateContentPropertyAttribute : Attribute
	{
	}
}
