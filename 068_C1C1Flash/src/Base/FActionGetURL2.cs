/*
 * Writes a GetURL2 action whose one payload byte holds the send method in its top two bits, then
 * four zero bits, then the load-target and load-variables flags.
 */
namespace C1.C1Flash.Base
{
	public class FActionGetURL2 : FActionRecord
	{
		public enum SendMethod
		{
			None,
			GET,
			POST
		}

		private bool _loadTarget;

		private bool _loadVariables;

		private FActionGetURL2.SendMethod _method;

		public FActionGetURL2(FActionGetURL2.SendMethod method, bool loadTarget, bool loadVariables) : base()
		{
			this._method = method;
			this._loadTarget = loadTarget;
			this._loadVariables = loadVariables;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte((uint)FActions.GetURL2);
			// These two bytes give a payload length of 1, low byte first.
			stream.WriteByte(0x01);
			stream.WriteByte(0x00);
			// The fields take 2+4+1+1 bits, which fill exactly one byte.
			stream.WriteBits((uint)this._method, 2);
			stream.WriteBits(0, 4);
			stream.WriteBits((uint)(this._loadTarget ? 1 : 0), 1);
			stream.WriteBits((uint)(this._loadVariables ? 1 : 0), 1);
		}
	}
}
