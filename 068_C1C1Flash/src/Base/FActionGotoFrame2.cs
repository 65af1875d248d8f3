/*
 * Writes a GotoFrame2 action whose one-byte payload is 1 when play is set, else 0.
 */
namespace C1.C1Flash.Base
{
	public class FActionGotoFrame2 : FActionRecord
	{
		private bool _play;

		public FActionGotoFrame2(bool play)
		{
			this._play = play;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte((uint)FActions.GotoFrame2);
			stream.WriteWord(1);
			stream.WriteByte((uint)(this._play ? 1 : 0));
		}
	}
}
