namespace C1.LiveLinq
{
	/// <summary>
	/// Tells whether another object shares this implementer's source.
	/// </summary>
	internal interface ISourceProvider
	{
		bool HasSameSourceAs(object other);
	}
}
