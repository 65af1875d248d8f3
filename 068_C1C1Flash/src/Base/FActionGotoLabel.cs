namespace C1.C1Flash.Base
{
	public class FActionGotoLabel : FActionRecord
	{
		private FString _label;

		public FActionGotoLabel(string label)
		{
			this._label = new FString(label, true);
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			// The label string follows the action code directly, with no length word in between.
			stream.WriteByte(0x8c);
			this._label.WriteToSWFStream(stream);
		}
	}
}
