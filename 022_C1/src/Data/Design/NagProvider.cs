/*
 * Watches the designer's model for changes and sets the Evaluation attached property on
 * C1DataSource items whose license does not validate. NagProvider only links NagConnector to the
 * designer through the FeatureConnector attribute. The connector subscribes to ModelChanged when a
 * ModelService is available and unsubscribes when it is disposed. Each change event installs a
 * design-time license context. It then checks the added items or, if nothing was added, the
 * distinct parents of the changed properties.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Services;
using Microsoft.Windows.Design.Editing;
using C1.Util.Licensing;
using FennoRa.Data;
using System.Windows.Controls;
using FennoRa.Data.RiaServices;

namespace C1.Data.Design
{
  //marks C1DataSource instances without a valid license as evaluation
  [FeatureConnector(typeof(NagConnector))]
  public class NagProvider : FeatureProvider
  {
    public NagProvider()
    {            
    }
  }

  public class NagConnector : FeatureConnector<FeatureProvider>
  {
    private ModelService modelService;
    
    public NagConnector(FeatureManager manager): base(manager)
    {
      try
      {
        // If the lookup throws NotSupportedException, modelService stays null and no handler is
        // attached.
        modelService = manager.Context.Services.GetRequiredService<ModelService>();          
      }
      catch (NotSupportedException) 
      {  
      }
      if (modelService != null)
      {
        modelService.ModelChanged += new EventHandler<ModelChangedEventArgs>(modelService_ModelChanged);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && modelService != null)
      {
        // Removing with a new delegate works because delegate equality compares the target and the
        // method.
        modelService.ModelChanged -= new EventHandler<ModelChangedEventArgs>(modelService_ModelChanged);                
        modelService = null;
      }
      base.Dispose(disposing);
    }
  
    private static bool IsC1DataSource(Type t)
    {
      // Uses an exact type match, so subclasses of C1DataSource are not treated as data sources
      // here.
      return t == typeof(C1DataSource);
    }

    private void modelService_ModelChanged(object sender, ModelChangedEventArgs e)
    {
      // The license context is replaced before any validation, so ProviderInfo.Validate runs under
      // design-time licensing.
      LicenseManager.CurrentContext = new DesigntimeLicenseContext();
      //check if a C1DataSource was added to the model
      if(e.ItemsAdded.Count() > 0 )
      { 
        //get all added instances of C1DataSource
        var added = e.ItemsAdded.Where(x => IsC1DataSource(x.ItemType));
        foreach (ModelItem modelItem in added)
        {          
          SetNagIfRequired(modelItem);
        }
      }      
      else if( e.PropertiesChanged.Count() > 0)
      {
        //get all C1DataSources for which a property changed
        var changed = e.PropertiesChanged.Select(mp => mp.Parent).Distinct()
          .Where(x => IsC1DataSource(x.ItemType));
        foreach (ModelItem modelItem in changed)
        {          
          SetNagIfRequired(modelItem);
        }
      }
    }

    private static void SetNagIfRequired(ModelItem control)
    {
      var prop = control.Properties[new PropertyIdentifier(typeof(LicenseMode), "Evaluation")];      
      var val = prop.Value;
      // If Evaluation is already set to true, the item is left alone and no validation runs.
      if (prop.IsSet && val != null && Equals(true, val.GetCurrentValue()) )        
      {
        return;
      }
      var info = ProviderInfo.Validate(control.ItemType, null);
      if( ! info.IsValid)
      {      
        try
        {
          // Any exception from setting the property is swallowed, which leaves the item unmarked.
          prop.SetValue(true);
        }
        catch (Exception)
        {            
        }
      }       
    }
  }  
}
