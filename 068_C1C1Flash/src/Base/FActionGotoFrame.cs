/*
 * Writes a GotoFrame action: its code, a length word of 2, then the two-byte frame index.
 */
namespace C1.C1Flash.Base
{
	public class FActionGotoFrame : FActionRecord
	{
		private ushort _frameIndex;

		public FActionGotoFrame(ushort frameIndex)
		{
			this._frameIndex = frameIndex;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte((uint)FActions.GotoFrame);
			stream.WriteWord(2);
			stream.WriteWord(this._frameIndex);
		}
	}
}
