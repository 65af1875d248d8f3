/*
 * Emits a ShowFrame tag with no body and reports itself as a frame marker through IsShowFrame.
 */
namespace C1.C1Flash.Base
{
	internal class CTShowFrame : CtrlTag
	{
		public CTShowFrame() 
		{
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.AppendTag(SWFTags.ShowFrame,0,null);
		}

		internal override bool IsShowFrame()
		{
			return true;
		}
	}
}
