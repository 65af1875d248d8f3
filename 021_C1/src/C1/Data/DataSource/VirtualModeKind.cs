namespace C1.Data.DataSource
{
	/// <summary>
	/// Specifies the virtual mode of a view.
	/// </summary>
	public enum VirtualModeKind
	{
		/// <summary>
		/// Numbers are fixed because the enum is public.
		/// </summary>
		None = 0,
		Managed = 1,
		Unmanaged = 2
	}
}
