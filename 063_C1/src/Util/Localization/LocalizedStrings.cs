using System;
using System.ComponentModel;
using C1.C1Preview.Localization;

namespace C1.Util.Localization
{
	/// <summary>
	/// The designers' user-visible strings. Each key is the English text itself; an application's
	/// translation of it (see <see cref="StringsManager"/>) is used when there is one.
	/// </summary>
	internal static class LocalizedStrings
	{
		public static string GetString(string key)
		{
			return StringsManager.GetCustomString(typeof(LocalizedStrings), key, key);
		}
	}

	/// <summary>
	/// A property description the designers add, under a key that names the property.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class DesignResAttribute : DescriptionAttribute
	{
		public DesignResAttribute(string key, string description)
			: base(StringsManager.GetCustomString(typeof(DesignResAttribute), key, description))
		{
		}
	}
}
