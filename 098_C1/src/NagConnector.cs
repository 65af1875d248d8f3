using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Services;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

/// <summary>
/// Inserts the nag bit into new licensed controls that are not validly licensed.
/// </summary>
public class NagConnector : FeatureConnector<FeatureProvider>
{
    private ModelService modelService;

    /// <summary>
    /// Initializes a new instance of the <see cref="NagConnector"/> class.
    /// </summary>
    /// <param name="manager">The <see cref="FeatureManager"/> instance using this connector.</param>
    public NagConnector(FeatureManager manager) : base(manager)
    {
        try
        {
            //Do not let any unexpected exceptions cause major design time issues in VS - as the 
            //load can be called from a number of PropertyEditing classes
            modelService = manager.Context.Services.GetRequiredService<ModelService>();
        }
        catch (NotSupportedException)
        {
            //Some editing contexts don't support a ModelService, such as Expression Blend or the PopupWindow that contains a PropertyEditor
        }

        if (modelService != null)
            modelService.ModelChanged += new EventHandler<ModelChangedEventArgs>(modelService_ModelChanged);
    }

    // release the modelService
    protected override void Dispose(bool disposing)
    {
        if (disposing && modelService != null)
        {
            modelService.ModelChanged -= new EventHandler<ModelChangedEventArgs>(modelService_ModelChanged);
            modelService = null;
        }
        base.Dispose(disposing);
    }

    private static Type LicensedBaseType(Type t)
    {
        // Only visual elements can carry the nag mark; other types are never treated as licensed.
        if (!typeof(FrameworkElement).IsAssignableFrom(t)) return null;
        // Walks up the base types so a user class derived from a licensed control resolves to the
        // licensed ancestor.
        for (; t != null; t = t.BaseType)
        {
            Assembly a = t.Assembly;
            // An assembly counts as related if it is FennoRa itself or references it.
            var referencedAssemblies = new AssemblyName[] { a.GetName() }.Concat(a.GetReferencedAssemblies());
            // Equivalent to "any name equals FennoRa".
            if (!referencedAssemblies.All(x => x.Name != "FennoRa"))
            {
                foreach (Attribute attr in a.GetCustomAttributes(false))
                {
                    if (attr.GetType().Name == "C1ProductInfoAttribute") return t;
                }
            }
        }
        return null;
    }

    private void modelService_ModelChanged(object sender, ModelChangedEventArgs e)
    {
        // prepare for Validate() calls within this handler - this will cause the nag dialog to appear if needed.
        LicenseManager.CurrentContext = new System.ComponentModel.Design.DesigntimeLicenseContext();

        // force NagProperty to be fully imported - so our code doesn't get in the way when a user loads the project.
        Type type = FennoRa.C1NagScreen.NagProperty.GetType();

        if (e.ItemsAdded.Count() > 0)
        {
            IList<ModelItem> newItems = e.ItemsAdded.ToList();
            // Adding a whole element collection reports one item; its source collection holds the
            // actual controls.
            if (newItems.Count == 1 && typeof(UIElementCollection).IsAssignableFrom(newItems[0].ItemType))
            {
                // newItems becomes null when the collection has no source, and the loop below
                // would then throw.
                newItems = newItems[0].Source != null ? newItems[0].Source.Collection : null;
            }
            foreach (ModelItem control in
                newItems.Where(x => LicensedBaseType(x.ItemType) != null))
            {
                SetNagIfRequired(control);
            }
        }
        else if (e.PropertiesChanged.Count() > 0)
        {
            foreach (ModelItem control in
                e.PropertiesChanged.Select(mp => mp.Parent).Distinct().Where(x => LicensedBaseType(x.ItemType) != null))
            {
                SetNagIfRequired(control);
            }
        }
    }

    internal static void SetNagIfRequired(ModelItem control)
    {
        // if Nag property is already set then the item has been created and validated
        ModelProperty nagProperty = control.Properties[new PropertyIdentifier(typeof(FennoRa.C1NagScreen), "Nag")];
        var value = nagProperty.Value;
        // A Nag value already true means the control was validated before, so validation and any
        // dialog are skipped.
        if (nagProperty.IsSet && value != null && Object.Equals(true, value.GetCurrentValue())) return;

        Type t = LicensedBaseType(control.ItemType);
        if (t != null)
        {
            C1.Util.Licensing.LicenseInfo li = C1.Util.Licensing.ProviderInfo.Validate(t, null);
            if (!li.IsValid)
            {
                try
                {
                    // Failure to set the mark is swallowed so it cannot disrupt the designer.
                    nagProperty.SetValue(true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}

/// <summary>
/// This <see cref="DefaultInitializer"/> provider ensures that all instances of FennoRa controls are 
/// validated when they are created.  It works in concert with the NagConnector feature.
/// </summary>
[FeatureConnector(typeof(NagConnector))]
public class NagProvider : DefaultInitializer
{
    /// <summary>
    /// Invoked when a new model item is being created
    /// </summary>
    /// <param name="item">The item being created</param>
    /// <param name="context">The editing context for the item</param>
    /// <remarks>
    /// Initializes default values for the element represented by the 
    /// specified <see cref="ModelItem"/>.
    /// </remarks>
    public override void InitializeDefaults(ModelItem item, EditingContext context)
    {
        // prepare for Validate() calls within this handler - this will cause the nag dialog to appear if needed.
        System.ComponentModel.LicenseManager.CurrentContext = new System.ComponentModel.Design.DesigntimeLicenseContext();
        NagConnector.SetNagIfRequired(item);
    }

    public override void InitializeDefaults(ModelItem item)
    {
        // No editing context is passed on; SetNagIfRequired works from the item alone.
        this.InitializeDefaults(item, null);
    }
}

internal class AboutContextMenuProvider : PrimarySelectionContextMenuProvider
{
    public AboutContextMenuProvider()
    {
        MenuAction action = new MenuAction("About");
        action.Execute += new EventHandler<MenuActionEventArgs>(this.ShowAboutBox);
        this.Items.Add(action);

        UpdateItemStatus += (s, e) =>
        {
            // The label names the selected control's type, e.g. "About C1Zoom...".
            action.DisplayName = string.Format("About {0}...", e.Selection.PrimarySelection.ItemType.Name);
        };
    }

    private void ShowAboutBox(object sender, MenuActionEventArgs e)
    {
        if (e.Selection != null && e.Selection.PrimarySelection != null)
        {
            C1.Util.Licensing.ProviderInfo.ShowAboutBox(e.Selection.PrimarySelection.GetCurrentValue());
        }
    }
}
