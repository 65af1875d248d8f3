/*
 * Writes the single-byte EndDrag action code, which carries no payload.
 */
namespace C1.C1Flash.Base
{
	public class FActionEndDrag : FActionRecord
	{
		public FActionEndDrag() {}
		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte((uint)FActions.EndDrag);
		}
	}
}
