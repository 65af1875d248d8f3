using System;
using System.ComponentModel;

namespace C1.Util
{
	/// <summary>
	/// Description attribute that names its text by a key; the grid carries no string table,
	/// so the key is the description.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class C1DescriptionAttribute : DescriptionAttribute
	{
		public C1DescriptionAttribute(string key) : base(key)
		{
		}
	}
}
