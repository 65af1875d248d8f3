/*
 * Gives a component a minimal site that reports no container, no name and no design mode, and
 * hands every service request to the provider passed to the constructor. A flag set around the
 * forwarded call makes a request that re-enters GetService while one is in progress get null
 * instead of recursing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// ISite implementation that forwards service requests to a service provider.
	/// </summary>
	internal class ComponentSite : ISite
	{
		private IComponent m_Component;
		private System.IServiceProvider m_Provider;
		private bool m_BlockService;

		internal ComponentSite(System.IServiceProvider provider, IComponent comp)
		{
			m_Component = comp;
			m_Provider = provider;
		}

		#region ISite メンバ

		IComponent ISite.Component
		{
			get { return m_Component; }
		}

		IContainer ISite.Container
		{
			get { return null; }
		}

		bool ISite.DesignMode
		{
			get { return false; }
		}

		string ISite.Name
		{
			get {return null;}
			set {}
		}

		#endregion

		#region IServiceProvider メンバ

		public object GetService(System.Type t)
		{
			global::System.Object obj = null;

			if (!this.m_BlockService)
			{
				try
				{
					this.m_BlockService = true;
					obj = this.m_Provider.GetService(t);
				}
				finally
				{
					// Cleared in finally so that an exception from the provider cannot leave every
					// later request blocked.
					this.m_BlockService = false;
				}
			}
			return obj;
		}

		#endregion
	}
}
