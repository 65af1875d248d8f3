/*
 * Marks any element with a name string, read back through AboutName; derived types do not inherit
 * the mark.
 */
namespace C1.Util.Licensing
{
	using System;
	[AttributeUsage(AttributeTargets.All, Inherited=false)]
	internal class C1AboutNameAttribute : Attribute
	{
		private string _aboutName;
		public C1AboutNameAttribute(string aboutName)
		{
			_aboutName = aboutName;
		}
		public string AboutName
		{
			get { return _aboutName; }
		}
	}
}
