/*
 * Builds a SetBackgroundColor tag whose body is only the color's own serialized bytes.
 */
namespace C1.C1Flash.Base
{
	internal class CTSetBackgroundColor : CtrlTag
	{
		FColor _color;

		public CTSetBackgroundColor(FColor color)
		{
			_color = color;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			_color.WriteToSWFStream(dataStream);

			stream.AppendTag(SWFTags.SetBackgroundColor,dataStream.Size,dataStream);
		}
	}
}
