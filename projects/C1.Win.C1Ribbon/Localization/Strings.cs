using C1.C1Preview.Localization;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// The ribbon's user-visible strings; an application may translate them (see
	/// <see cref="StringsManager"/>).
	/// </summary>
	public static class Strings
	{
		[MetaData("Caption of the application menu button")]
		public static string ApplicationMenu
		{
			get { return StringsManager.GetCustomString(typeof(Strings), "ApplicationMenu", "File"); }
		}

		[MetaData("Caption of a new tab")]
		public static string NewTab
		{
			get { return StringsManager.GetCustomString(typeof(Strings), "NewTab", "Tab"); }
		}

		[MetaData("Caption of a new group")]
		public static string NewGroup
		{
			get { return StringsManager.GetCustomString(typeof(Strings), "NewGroup", "Group"); }
		}
	}
}
