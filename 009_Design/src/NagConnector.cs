/*
 * At design time, sets the attached C1NagScreen.Nag property to true on licensed controls that
 * fail license validation. NagProvider runs the check when a control is first initialized.
 * NagConnector is attached through the FeatureConnector attribute and repeats the check when items
 * are added or properties change. Both paths install a design-time license context first and use
 * LicensedBaseType to pick the type to validate.
 */
using C1.Util.Licensing;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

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
        this.InitializeDefaults(item, null);
    }

}

public class NagConnector : FeatureConnector<FeatureProvider>
{
    private ModelService modelService;

    public NagConnector(FeatureManager manager)
        : base(manager)
    {
        try
        {
            // GetRequiredService throws NotSupportedException when the service is absent; the
            // connector then subscribes to nothing and stays inert.
            this.modelService = manager.Context.Services.GetRequiredService<ModelService>();
        }
        catch (NotSupportedException) { }

        if (this.modelService != null)
        {
            this.modelService.ModelChanged += new EventHandler<ModelChangedEventArgs>(modelService_ModelChanged);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.modelService != null)
        {
            this.modelService.ModelChanged -= new EventHandler<ModelChangedEventArgs>(modelService_ModelChanged);
            this.modelService = null;
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Walks from t up the base-type chain and returns the first type whose assembly is, or
    /// references, C1.Phone.8 and carries an attribute whose type is named C1ProductInfoAttribute.
    /// Returns null for types that are not FrameworkElements or when no type in the chain
    /// qualifies.
    /// </summary>
    private static Type LicensedBaseType(Type t)
    {
        if (!typeof(FrameworkElement).IsAssignableFrom(t))
        {
            return null;
        }
        while (t != null)
        {
            var assembly = t.Assembly;
            var assemblyNames = new[] { assembly.GetName() }.Concat(assembly.GetReferencedAssemblies());

            // first check assemblies referenced
            if (!assemblyNames.All(x => x.Name != "C1.Phone.8"))
            {
                // then check the attribute
                foreach (var attribute in assembly.GetCustomAttributes(false))
                {
                    if (attribute.GetType().Name == "C1ProductInfoAttribute")
                    {
                        return t;
                    }
                }
            }
            t = t.BaseType;
        }
        return null;
    }

    private void modelService_ModelChanged(object sender, ModelChangedEventArgs e)
    {
        LicenseManager.CurrentContext = new DesigntimeLicenseContext();

        C1.Phone.C1NagScreen.NagProperty.GetType();
        if (e.ItemsAdded.Count() > 0)
        {
            IList<ModelItem> items = e.ItemsAdded.ToList();
            // A single added UIElementCollection stands for a group of children, so the items of
            // the collection held by its source property are checked instead.
            if (items.Count == 1 && typeof(UIElementCollection).IsAssignableFrom(items[0].ItemType))
            {
                items = items[0].Source != null ? items[0].Source.Collection : null;
            }
            foreach (var control in items.Where(x => LicensedBaseType(x.ItemType) != null))
            {
                SetNagIfRequired(control);
            }
        }
        else if (e.PropertiesChanged.Count() > 0)
        {
            // Several property changes on one control yield that control once per change; Distinct
            // keeps the check to once per control.
            foreach (var control in e.PropertiesChanged.Select(mp => mp.Parent).Distinct().Where(x => LicensedBaseType(x.ItemType) != null))
            {
                SetNagIfRequired(control);
            }
        }
    }

    internal static void SetNagIfRequired(ModelItem control)
    {
        var p = control.Properties[new Microsoft.Windows.Design.Metadata.PropertyIdentifier(typeof(C1.Phone.C1NagScreen), "Nag")];
        var val = p.Value;
        // A Nag value that is already true needs no work; an unset, null or other value goes on to
        // validation.
        if (!p.IsSet || val == null || !object.Equals(true, val.GetCurrentValue()))
        {
            var t = LicensedBaseType(control.ItemType);
            if (t != null)
            {
                // check for licensing
                LicenseInfo info = ProviderInfo.Validate(t, null);
                if (!info.IsValid)
                {
                    try
                    {
                        // Errors while setting the property are swallowed so the designer keeps
                        // working.
                        p.SetValue(true);
                    }
                    catch (Exception) { }
                }
            }
        }
    }



}
