namespace C1.C1Flash.Base
{
	public class FActionWaitForFrame2 : FActionRecord
	{
		private ushort _skipCount;

		public FActionWaitForFrame2(ushort skipCount)
		{
			this._skipCount = skipCount;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			// Uses its own action code, distinct from FActionWaitForFrame; the payload holds only the
			// one-byte skip count.
			stream.WriteByte((uint)FActions.WaitForFrame2);
			stream.WriteWord(1);
			stream.WriteByte(this._skipCount);
		}
	}
}
