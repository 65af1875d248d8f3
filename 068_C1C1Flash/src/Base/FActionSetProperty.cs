/*
 * Writes the single-byte SetProperty action code, which has no length or payload.
 */
namespace C1.C1Flash.Base
{
	public class FActionSetProperty : FActionRecord
	{
		public FActionSetProperty() {}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte((uint)FActions.SetProperty);
		}
	}
}
