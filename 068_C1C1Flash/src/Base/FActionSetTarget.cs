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
			// The target name follows the action code directly, with no length word in between.
			stream.WriteByte(0x8b);
			this._targetName.WriteToSWFStream(stream);
		}
	}
}
