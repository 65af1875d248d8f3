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
			// The action code is followed by a length word, then the label string.
			stream.WriteByte((uint)FActions.GotoLabel);
			stream.WriteWord((uint)(this._label.Length + 1));
			this._label.WriteToSWFStream(stream);
		}
	}
}
