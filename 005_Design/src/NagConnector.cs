/*
 * Watches the designer model for added items or changed properties and sets C1NagScreen's attached
 * Nag property on qualifying controls whose license validation fails. A control qualifies when its
 * base-type chain reaches an assembly that is or references "C1.Phone.8" and carries an attribute
 * named C1ProductInfoAttribute. The constructor subscribes to ModelService.ModelChanged when that
 * service exists, and Dispose unsubscribes. NagProvider also calls SetNagIfRequired directly
 * during default initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;

using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Context;
using Microsoft.Windows.Design.Services;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Policies;
using Microsoft.Windows.Design.Metadata;
using System.Windows.Controls;
using C1.Phone;

/// <summary>
/// ModelItem connector, allows displaying of nag dialog when drag/copy-paste controls from completely licensed assemblies
/// </summary>
public class NagConnector : FeatureConnector<FeatureProvider>
{
	private ModelService modelService;

	/// <summary>
	/// Initializes default state of connector and subscribes it to ModelChanged event
	/// </summary>
	/// <param name="manager"></param>
	public NagConnector(FeatureManager manager)
		: base(manager)
	{
		// When the context has no ModelService, GetRequiredService throws NotSupportedException.
		// That is swallowed, leaving modelService null, so no handler is attached.
		try
		{
			this.modelService = manager.Context.Services.GetRequiredService<ModelService>();
		}
		catch (NotSupportedException)
		{
		}
		if (modelService != null)
		{
			modelService.ModelChanged += new EventHandler<ModelChangedEventArgs>(this.modelService_ModelChanged);
		}
	}

	private static Type LicensedBaseType(Type t)
	{
		// Types that are not FrameworkElement return null at once. Otherwise the loop climbs the
		// base types and returns the first one whose assembly qualifies. For example, a user class
		// deriving from a C1 control in an assembly without the attribute yields the C1 base type.
		if (!typeof(FrameworkElement).IsAssignableFrom(t))
			return null;
		for (; t != null; t = t.BaseType)
		{
			var assembly = t.Assembly;
			var names = new[] { assembly.GetName() }.Concat(assembly.GetReferencedAssemblies());
			if (names.All(x => x.Name != "C1.Phone.8"))
			{
				continue;
			}
			foreach (var attr in assembly.GetCustomAttributes(false))
			{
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
		C1NagScreen.NagProperty.GetType();
		if (e.ItemsAdded.Count() > 0)
		{
			IList<ModelItem> items = e.ItemsAdded.ToList();
			// When the only added item is a UIElementCollection, the collection held by its Source
			// property is checked instead.
			if (items.Count == 1 && typeof(UIElementCollection).IsAssignableFrom(items[0].ItemType))
			{
				items = items[0].Source != null ? items[0].Source.Collection : null;
			}
			foreach (var item in items.Where(x => LicensedBaseType(x.ItemType) != null))
			{
				SetNagIfRequired(item);
			}
		}
		else if (e.PropertiesChanged.Count() > 0)
		{
			// Property changes are mapped to their owning items and deduplicated, so each control
			// is validated once.
			foreach (var item in e.PropertiesChanged.Select((mp) => mp.Parent).Distinct().Where(x => LicensedBaseType(x.ItemType) != null))
			{
				SetNagIfRequired(item);
			}
		}
	}

	internal static void SetNagIfRequired(ModelItem control)
	{
		var nag = control.Properties[new PropertyIdentifier(typeof(C1NagScreen), "Nag")];
		var nagVal = nag.Value;
		// A Nag already set to true skips license validation entirely.
		if (nag.IsSet && nagVal != null && Object.Equals(true, nagVal.GetCurrentValue()))
		{
			return;
		}
		var t = LicensedBaseType(control.ItemType);
		if (t != null)
		{
			var li = C1.Util.Licensing.ProviderInfo.Validate(t, null);
			if (li.IsValid)
			{
				return;
			}
			try
			{
				// A failure to set Nag is ignored.
				nag.SetValue(true);
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// Unsubscribes connector from ModelChanged notification
	/// </summary>
	/// <param name="disposing"></param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (this.modelService != null)
			{
				// Removal works with a new delegate because delegates with the same target and
				// method compare equal.
				this.modelService.ModelChanged -= new EventHandler<ModelChangedEventArgs>(this.modelService_ModelChanged);
				this.modelService = null;
			}
		}
		base.Dispose(disposing);
	}
}
