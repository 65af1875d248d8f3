/*
 * Reads one application-scoped setting, the update service address, from the .config file through
 * one shared instance; the default on the property applies when the file gives none.
 */
namespace LorvoVik.Properties
{
	/// <summary>
	/// The program's settings, read from its .config file: the address of the update service.
	/// </summary>
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the instance so that calls from several threads are synchronized;
		/// callers share it through Default.
		/// </summary>
		private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
		[global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8731/UpdateService.asmx")]
		public string LorvoVik_com_veltenor_prerelease_UpdateService
		{
			// Application-scoped, so it has no setter.
			get { return (string)this["LorvoVik_com_veltenor_prerelease_UpdateService"]; }
		}
	}
}
