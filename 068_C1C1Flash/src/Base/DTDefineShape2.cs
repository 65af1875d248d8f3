/*
 * Writes a DefineShape2 tag with the same ID, bounds and shape layout as DTDefineShape, under a
 * different tag code.
 */
namespace C1.C1Flash.Base
{
	internal class DTDefineShape2 : DefTag
	{
		FRect _shapeBounds;
		ShapeWithStyle _shapeWithStyle;

		public DTDefineShape2(FRect bounds) : base() 
		{
			_shapeBounds = bounds;
		}

		public ShapeWithStyle Shapes
		{
			get
			{
				// Created only on the first read; writing before any read finds no shape data.
				if(_shapeWithStyle == null)
					_shapeWithStyle = new ShapeWithStyle();

				return _shapeWithStyle;
			}
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream fs = new FSWFStream();

			//write id
			fs.WriteWord(ID);

			//write bounds
			_shapeBounds.WriteToSWFStream(fs);

			_shapeWithStyle.WriteToSWFStream(fs);

			stream.AppendTag(SWFTags.DefineShape2,fs.Size,fs);
		}
	}
}
