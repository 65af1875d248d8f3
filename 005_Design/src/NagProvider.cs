using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Context;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Services;

/// <summary>
/// Nag provider, resolves license information and sets nag for licensed controls in case the license is not valid
/// </summary>
[FeatureConnector(typeof(NagConnector))]
public class NagProvider : DefaultInitializer
{
	/// <summary>
	/// Enforce nag news dialog when required
	/// </summary>
	/// <param name="item"></param>
	/// <param name="context"></param>
	public override void InitializeDefaults(ModelItem item, EditingContext context)
	{
		// Placing a control from the toolbox goes through here, so it runs the same check under
		// the design-time license context as model changes do.
		LicenseManager.CurrentContext = new DesigntimeLicenseContext();
		NagConnector.SetNagIfRequired(item);
	}

	/// <summary>
	/// Enforce nag news dialog when required
	/// </summary>
	/// <param name="item"></param>
	public override void InitializeDefaults(ModelItem item)
	{
		// No editing context is needed for the check, so null is passed on.
		InitializeDefaults(item, null);
	}
}
