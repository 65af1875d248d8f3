/*
 * Writes a DefineShape3 tag in the DTDefineShape layout, with alpha support switched on for its
 * shape data.
 */
namespace C1.C1Flash.Base
{
	internal class DTDefineShape3 : DefTag
	{
		FRect _shapeBounds;
		ShapeWithStyle _shapeWithStyle;

		public DTDefineShape3(FRect bounds) : base() 
		{
			_shapeBounds = bounds;
		}

		public ShapeWithStyle Shapes
		{
			get
			{
				if(_shapeWithStyle == null)
				{
					_shapeWithStyle = new ShapeWithStyle();

					// Alpha is enabled only when the object is created here, so the first read of
					// Shapes must happen before writing.
					_shapeWithStyle._supportAlpha = true;
				}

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

			stream.AppendTag(SWFTags.DefineShape3,fs.Size,fs);
		}
	}
}
