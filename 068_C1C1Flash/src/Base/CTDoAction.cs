using System.Collections;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// Actions run when the frame is shown, ended by a zero action code.
	/// </summary>
	internal class CTDoAction : CtrlTag
	{
		private ArrayList _actions = new ArrayList();

		public void AddAction(FActionRecord action)
		{
			_actions.Add(action);
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();
			foreach (FActionRecord action in _actions)
				action.WriteToSWFStream(dataStream);
			dataStream.WriteByte(0);
			stream.AppendTag(SWFTags.DoAction, dataStream.Size, dataStream);
		}
	}
}
