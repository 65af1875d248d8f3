namespace LorvoVik
{
	/// <summary>
	/// The platform a product is built for, read from the suffix of its prefix (see PrefixParser).
	/// </summary>
	public enum PlatformEnum
	{
		Undefined,
		DotNet,
		Silverlight,
		WindowsPhone,
	}

	/// <summary>
	/// Kinds of product items; each is the element name that lists the item in a product
	/// description. The main file of a group is also called its directory item.
	/// </summary>
	public enum ProductItemType
	{
		FileMain,
		Directory = FileMain,
		File,
		Registry,
		VBItemTemplate,
		VBProjectTemplate,
		CSItemTemplate,
		CSProjectTemplate,
		VBItemTemplate2005,
		VBProjectTemplate2005,
		CSItemTemplate2005,
		CSProjectTemplate2005,
		VBItemTemplate2008,
		VBProjectTemplate2008,
		CSItemTemplate2008,
		CSProjectTemplate2008,
	}

	/// <summary>
	/// When an updated DLL is installed into the GAC.
	/// </summary>
	public enum GacInstallModeEnum
	{
		Never,
		Update,
		OnlyIfAlreadyInstalled,
	}

	/// <summary>
	/// The build a product is updated to: the latest one, or the latest one its licence covers.
	/// </summary>
	public enum UpdateType
	{
		ToLatest,
		ToLicensed,
	}
}
