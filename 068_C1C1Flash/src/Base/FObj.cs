namespace C1.C1Flash.Base
{
	/// <summary>
	/// An object of the movie that writes itself into the SWF stream: a tag or a record.
	/// </summary>
	internal abstract class FObj : IFSerialize
	{
		public abstract void WriteToSWFStream(FSWFStream stream);
	}

	/// <summary>
	/// Base for control tags, which act on the display list instead of defining a character.
	/// </summary>
	internal abstract class CtrlTag : FObj
	{
		internal virtual bool IsShowFrame()
		{
			return false;
		}
	}
}
