/*
 * Flags licensed controls with a Nag value while they are edited in a WPF designer. NagConnector
 * listens to the designer model's change events, and NagProvider runs when an item gets its
 * defaults; both install a design-time license context and call SetNagIfRequired. That method
 * finds the control's qualifying base type, validates it and sets Nag to true only when validation
 * fails. AboutContextMenuProvider adds an About item for the selected control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Services;
using Microsoft.Windows.Design.Interaction;
using System.Windows;
using System.Windows.Controls;

using FennoRa;
using C1.Util.Licensing;

public class NagConnector : FeatureConnector<FeatureProvider>
{
    ModelService modelService;
    public NagConnector(FeatureManager manager) :
        base(manager)
    {
        try
        {
            // If the service is unavailable, the catch leaves modelService null and no change
            // handler is attached.
            modelService = manager.Context.Services.GetRequiredService<ModelService>();
        }
        catch (NotSupportedException) { }
        if (modelService != null)
        {
            modelService.ModelChanged += modelService_ModelChanged;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (modelService != null)
            {
                // Detaching the handler stops the service from keeping this connector alive after
                // disposal.
                modelService.ModelChanged -= modelService_ModelChanged;
                modelService = null;
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Walks from t up through its base types and returns the first one whose assembly qualifies.
    /// For example, a control declared in an assembly that references FennoRa but lacks the
    /// attribute is skipped, and its base type is tested next. Returns null for types that are not
    /// FrameworkElements or have no qualifying ancestor.
    /// </summary>
    private static Type LicensedBaseType(Type t)
    {
        if (!typeof(FrameworkElement).IsAssignableFrom(t))
        {
            return null;
        }
        while (t != null)
        {
            var a = t.Assembly;
            // The type qualifies only if its assembly is FennoRa or references it, and that
            // assembly carries a C1ProductInfoAttribute; matching by attribute name avoids a
            // compile-time dependency on the attribute type.
            if (!new[] { a.GetName() }.Concat(a.GetReferencedAssemblies()).All(x => x.Name != "FennoRa"))
            {
                foreach (var attr in a.GetCustomAttributes(false))
                {
                    if (attr.GetType().Name == "C1ProductInfoAttribute")
                    {
                        return t;
                    }
                }
            }
            t = t.BaseType;
        }
        return null;
    }

    void modelService_ModelChanged(object sender, ModelChangedEventArgs e)
    {
        // The license context must be in place before SetNagIfRequired validates anything.
        LicenseManager.CurrentContext = new DesigntimeLicenseContext();

        // Reading the static field forces C1NagScreen's type initialization before the Nag
        // property is looked up.
        C1NagScreen.NagProperty.GetType();
        if (e.ItemsAdded.Count() > 0)
        {
            IList<ModelItem> items = e.ItemsAdded.ToList();
            // When the only added item is a UIElementCollection, the elements in its source
            // collection are checked instead.
            if (items.Count == 1 && typeof(UIElementCollection).IsAssignableFrom(items[0].ItemType))
            {
                items = (items[0].Source != null) ? items[0].Source.Collection : null;
            }
            foreach (var x in items.Where(x => LicensedBaseType(x.ItemType) != null))
            {
                SetNagIfRequired(x);
            }
        }
        else if (e.PropertiesChanged.Count() > 0)
        {
            // Each changed property maps to its owning item, and Distinct makes an item with
            // several changed properties get checked once.
            foreach (var x in e.PropertiesChanged.Select(mp => mp.Parent).Distinct().Where(x => LicensedBaseType(x.ItemType) != null))
            {
                SetNagIfRequired(x);
            }
        }
    }

    internal static void SetNagIfRequired(ModelItem control)
    {
        var nagProp = control.Properties[new PropertyIdentifier(typeof(C1NagScreen), "Nag")];
        var nagValue = nagProp.Value;
        // Validation is skipped only when Nag is explicitly true, so calling this again on a
        // flagged control changes nothing.
        if (!nagProp.IsSet || nagValue == null || !object.Equals(true, nagValue.GetCurrentValue())) // nag is not set or has no value or not set to true -> check license
        {
            var t = LicensedBaseType(control.ItemType);
            if (t != null)
            {
                var info = ProviderInfo.Validate(t, null);
                // A valid license leaves Nag untouched; only a failed validation turns it on.
                if (!info.IsValid)
                {
                    try
                    {
                        // Errors from SetValue are swallowed so the designer keeps working.
                        nagProp.SetValue(true);
                    }
                    catch (Exception) { /*DesignTime Exception*/ }
                }
            }
        }
    }
}

/// <summary>
/// The attribute attaches NagConnector to the designer feature that this initializer belongs to.
/// </summary>
[FeatureConnector(typeof(NagConnector))]
public class NagProvider : DefaultInitializer
{
    public override void InitializeDefaults(ModelItem item, EditingContext context)
    {
        LicenseManager.CurrentContext = new DesigntimeLicenseContext();

        NagConnector.SetNagIfRequired(item);
    }

    public override void InitializeDefaults(ModelItem item)
    {
        // Passes a null context, which the other overload never reads.
        InitializeDefaults(item, null);
    }
}

internal class AboutContextMenuProvider : PrimarySelectionContextMenuProvider
{
    public AboutContextMenuProvider()
    {
        MenuAction aboutAction = new MenuAction("About");
        aboutAction.Execute += ShowAboutBox;
        this.Items.Add(aboutAction);
        // Refreshes the caption for the current selection; a selected Button reads "About
        // Button...".
        UpdateItemStatus += (s, e) => 
        {
            aboutAction.DisplayName = String.Format("About {0}...", e.Selection.PrimarySelection.ItemType.Name);
        };
    }

    void ShowAboutBox(object sender, MenuActionEventArgs e)
    {
        // Shows nothing when there is no primary selection.
        if (e.Selection != null && e.Selection.PrimarySelection != null)
        {
            ProviderInfo.ShowAboutBox(e.Selection.PrimarySelection.GetCurrentValue());
        }
    }
}
