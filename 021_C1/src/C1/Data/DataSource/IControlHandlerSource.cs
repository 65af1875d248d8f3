using System;
using System.ComponentModel;
using SmartAssembly.Attributes;

namespace C1.Data.DataSource
{
	/// <summary>
	/// Interface implemented by objects that attach a C1DataSource to a UI control
	/// and want to use the information about which controls are assiociated with
	/// that object.
	/// </summary>
	[DoNotObfuscateType]
	[DoNotPruneType]
	internal interface IControlHandlerSource
	{
		/// <summary>
		/// Gets the scope of the view.
		/// </summary>
		ClientScope Scope { get; }

		/// <summary>
		/// Gets the lookup Info of the property with a given name.
		/// </summary>
		LookupInfo GetLookupInfo(string propertyName);

		/// <summary>
		/// Attaches a BaseControlHandler to a control.
		/// </summary>
		IDisposable AttachControlHandler(object control, BaseControlHandler handler);

		/// <summary>
		/// Gets the associated view.
		/// </summary>
		ICollectionView View { get; }
	}
}
