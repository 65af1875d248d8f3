/*
 * Supplies a minimal ISite that resolves services through a parent provider while reporting no
 * container, no name and DesignMode false.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace C1.Win.C1Ribbon.Design
{
	internal class DesignSite : ISite
	{
		private System.ComponentModel.IComponent _component;
		private IServiceProvider _parentProvider;
		private bool _inGetService;

		internal DesignSite(IServiceProvider parenProvider, System.ComponentModel.IComponent component)
		{
			_component = component;
			_parentProvider = parenProvider;
		}

		#region ISite members

		public object GetService(Type t)
		{
			object service = null;
			// A nested lookup made while the parent provider is still resolving returns null
			// instead of calling that provider again. The finally block clears the flag even when
			// the lookup throws.
			if (!_inGetService && _parentProvider != null)
			{
				try
				{
					_inGetService = true;
					service = _parentProvider.GetService(t);
				}
				finally
				{
					_inGetService = false;
				}
			}
			return service;
		}
		System.ComponentModel.IComponent ISite.Component { get { return _component; } }
		System.ComponentModel.IContainer ISite.Container { get { return null; } }
		bool ISite.DesignMode { get { return false; } }
		string ISite.Name { get { return null; } set { } }
		#endregion
	}
}
