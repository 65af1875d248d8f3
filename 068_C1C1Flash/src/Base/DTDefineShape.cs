/*
 * Writes a DefineShape tag: the ID, the bounds, then the shape-with-style data.
 */
namespace C1.C1Flash.Base
{
	internal class DTDefineShape : DefTag
	{
		FRect _shapeBounds;
		ShapeWithStyle _shapeWithStyle;

		public DTDefineShape(FRect bounds) : base() 
		{
			_shapeBounds = bounds;
		}

		public ShapeWithStyle Shapes
		{
			get
			{
				// The shape data exists only after Shapes is first read, so it must be read before
				// WriteToSWFStream is called.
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

			stream.AppendTag(SWFTags.DefineShape,fs.Size,fs);
		}
	}
}
