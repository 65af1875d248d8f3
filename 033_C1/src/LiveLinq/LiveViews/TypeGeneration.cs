using System;
using System.Reflection;
using System.Reflection.Emit;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// The in-memory module that holds the item types generated for enhanced views.
	/// </summary>
	internal static class TypeGeneration
	{
		private static ModuleBuilder _module;

		internal static ModuleBuilder Module
		{
			get
			{
				if (_module == null)
				{
					var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(
						new AssemblyName("VelteNor LiveLinq enhanced item types"), AssemblyBuilderAccess.Run);
					_module = assembly.DefineDynamicModule("EnhancedItemTypes");
				}
				return _module;
			}
		}
	}
}
