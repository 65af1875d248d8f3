/*
 * Base for all action records; its default write emits nothing.
 */
namespace C1.C1Flash.Base
{
	public abstract class FActionRecord : IFSerialize
	{
		public FActionRecord() {}

		public virtual void WriteToSWFStream(FSWFStream stream) {}
	}
}
