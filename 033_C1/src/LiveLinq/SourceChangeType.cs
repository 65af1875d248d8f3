namespace C1.LiveLinq
{
	public enum SourceChangeType
	{
		Add,
		Modify,
		Remove,
		/// <summary>
		/// Reset means the whole source changed, so no single item applies.
		/// </summary>
		Reset
	}
}
