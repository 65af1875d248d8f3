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
		Reset,
		/// <summary>
		/// A virtual source started to fetch its items; the items it holds are being replaced.
		/// </summary>
		FetchingStarted,

		// The names that the client data code uses for the same three changes.
		ItemAdded = Add,
		Added = Add,
		ItemChanged = Modify,
		Replaced = Modify,
		ItemRemoved = Remove,
		Removed = Remove
	}
}
