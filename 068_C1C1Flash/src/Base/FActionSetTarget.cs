namespace C1.C1Flash.Base
{
	public class FActionSetTarget : FActionRecord
	{
		private FString _targetName;

		public FActionSetTarget(string targetName)
		{
			this._targetName = new FString(targetName, true);
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			// The action code is followed by a length word, then the target name.
			stream.WriteByte((uint)FActions.SetTarget);
			stream.WriteWord((uint)(this._targetName.Length + 1));
			this._targetName.WriteToSWFStream(stream);
		}
	}
}
