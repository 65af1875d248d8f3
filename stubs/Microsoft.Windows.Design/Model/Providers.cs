// Stand-in for the IDE designer framework (Microsoft.Windows.Design.Model): the feature providers
// that a design assembly derives to set up new items and to show design-time values.
using System;
using System.Collections.ObjectModel;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;

namespace Microsoft.Windows.Design.Model
{
	/// <summary>Sets the values that a new item of a type gets when it is placed on the design surface.</summary>
	public abstract class DefaultInitializer : FeatureProvider
	{
		public virtual void InitializeDefaults(ModelItem item)
		{
		}

		/// <summary>Calls <see cref="InitializeDefaults(ModelItem)"/>.</summary>
		public virtual void InitializeDefaults(ModelItem item, EditingContext context)
		{
			InitializeDefaults(item);
		}
	}

	/// <summary>Translates the values of some properties before the design surface shows them.</summary>
	public class DesignModeValueProvider : FeatureProvider
	{
		private readonly PropertyIdentifierCollection _properties = new PropertyIdentifierCollection();

		/// <summary>The properties whose values go through <see cref="TranslatePropertyValue"/>.</summary>
		public PropertyIdentifierCollection Properties
		{
			get { return _properties; }
		}

		/// <summary>The value that the design surface shows; the value itself unless overridden.</summary>
		public virtual object TranslatePropertyValue(ModelItem item, PropertyIdentifier identifier, object value)
		{
			return value;
		}
	}

	/// <summary>A list of property identifiers.</summary>
	public class PropertyIdentifierCollection : Collection<PropertyIdentifier>
	{
		public void Add(Type ownerType, string propertyName)
		{
			Add(new PropertyIdentifier(ownerType, propertyName));
		}
	}
}
