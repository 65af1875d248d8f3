/*
 * Marks designer items with the attached Nag property when their licensed base type fails
 * validation. NagConnector listens to the model service and checks the items that were added or
 * whose properties changed. NagProvider runs the same check on an item when it is initialized, and
 * its attribute ties the connector to it. Both paths set a design-time license context before
 * validating.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using C1.Util.Licensing;
using System.ComponentModel;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Features;
using System.ComponentModel.Design;
using Microsoft.Windows.Design.Services;
using System.Collections.Generic;

namespace FennoRa.DataGrid.Design
{
	public class NagConnector : FeatureConnector<FeatureProvider>
	{

		public NagConnector(FeatureManager manager)
			: base(manager)
		{
			// GetRequiredService throws NotSupportedException when no ModelService exists; the
			// field then stays null and nothing is subscribed.
			try
			{
				this.modelService = manager.Context.Services.GetRequiredService<ModelService>();
			}
			catch (NotSupportedException)
			{
			}
			if (this.modelService != null)
			{
				this.modelService.ModelChanged += this.modelService_ModelChanged;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.modelService != null)
			{
				this.modelService.ModelChanged -= this.modelService_ModelChanged;
				// Clearing the field makes a second disposal skip the unsubscribe.
				this.modelService = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the first type in the chain, starting at t, whose assembly is or references
		/// FennoRa and carries a C1ProductInfoAttribute; null for non-FrameworkElement types
		/// or when none qualifies.
		/// </summary>
		private static Type LicensedBaseType(Type t)
		{
			if (!typeof(FrameworkElement).IsAssignableFrom(t))
			{
				return null;
			}

			for (; t != null; t = t.BaseType)
			{
				var asm = t.Assembly;
				// Lists the type's own assembly name plus every assembly it references. A type is
				// skipped unless one of these is named FennoRa.
				var refs = new[] { asm.GetName() }.Concat(asm.GetReferencedAssemblies());

				if (refs.All(x => x.Name != "FennoRa"))
				{
					continue;
				}

				foreach (var attr in asm.GetCustomAttributes(false))
				{
					// The attribute is matched by type name alone.
					if (attr.GetType().Name == "C1ProductInfoAttribute")
					{
						return t;
					}
				}
			}
			return null;
		}

		private void modelService_ModelChanged(object sender, ModelChangedEventArgs e)
		{
			LicenseManager.CurrentContext = new DesigntimeLicenseContext();
			FennoRa.C1NagScreen.NagProperty.GetType();
			if (e.ItemsAdded.Count() > 0)
			{
				IList<ModelItem> added = e.ItemsAdded.ToList();

				// A single added UIElementCollection stands for its owner's children, so the whole
				// collection is checked instead.
				if (added.Count == 1 && typeof(UIElementCollection).IsAssignableFrom(added[0].ItemType))
				{
					added = added[0].Source != null ? added[0].Source.Collection : null;
				}

				foreach (var control in added.Where(x => LicensedBaseType(x.ItemType) != null))
				{
					SetNagIfRequired(control);
				}
			}
			else if (e.PropertiesChanged.Count() > 0)
			{
				// Maps each changed property to its owning item, and Distinct checks an item once
				// even if several of its properties changed.
				foreach (var control in e.PropertiesChanged.Select(mp => mp.Parent).Distinct().Where(x => LicensedBaseType(x.ItemType) != null))
				{
					SetNagIfRequired(control);
				}
			}
		}

		internal static void SetNagIfRequired(ModelItem control)
		{
			ModelProperty prop = control.Properties[new PropertyIdentifier(typeof(C1NagScreen), "Nag")];
			var value = prop.Value;
			// Only an explicitly set Nag whose current value is true skips validation. Unset, null
			// or any other value goes on to the check.
			if (!prop.IsSet || value == null || !object.Equals(true, value.GetCurrentValue()))
			{
				Type licensedBase = LicensedBaseType(control.ItemType);

				if (licensedBase != null && ProviderInfo.Validate(licensedBase, null).IsValid == false)
				{
					// A failure to set the property is swallowed, so designer editing carries on.
					try
					{
						prop.SetValue(true);
					}
					catch (Exception)
					{
					}
				}
			}

		}

		private ModelService modelService;
	}

	[FeatureConnector(typeof(NagConnector))]
	public class NagProvider : DefaultInitializer
	{
		public override void InitializeDefaults(ModelItem item, Microsoft.Windows.Design.EditingContext context)
		{
			LicenseManager.CurrentContext = new DesigntimeLicenseContext();
			NagConnector.SetNagIfRequired(item);
		}

		public override void InitializeDefaults(ModelItem item)
		{
			// Passes a null context; the two-argument overload does not read it.
			this.InitializeDefaults(item, null);
		}
    }
}
