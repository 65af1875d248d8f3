/*
 * Base for color transforms; it serializes nothing unless a subclass overrides WriteToSWFStream.
 */
namespace C1.C1Flash.Base
{
	internal class FACXForm : IFSerialize
	{
		public FACXForm()
		{
		}
		public virtual void WriteToSWFStream(FSWFStream stream)
		{
		}
	}
}
