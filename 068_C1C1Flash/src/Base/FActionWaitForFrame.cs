/*
 * Writes a WaitForFrame action: its code, a length word of 3, the two-byte frame index, then a
 * one-byte skip count.
 */
namespace C1.C1Flash.Base
{
	public class FActionWaitForFrame : FActionRecord
	{
		private ushort _frameIndex;

		private ushort _skipCount;

		public FActionWaitForFrame(ushort frameIndex, ushort skipCount)
		{
			this._frameIndex = frameIndex;
			this._skipCount = skipCount;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte((uint)FActions.WaitForFrame);
			stream.WriteWord(3);
			stream.WriteWord(this._frameIndex);
			stream.WriteByte(this._skipCount);
		}
	}
}
