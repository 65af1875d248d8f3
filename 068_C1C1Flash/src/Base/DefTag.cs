/*
 * Base class for definition tags. Each one gets a fresh ID from FObjCollection.CreateID when it is
 * constructed, and the setter can replace it; this base writes nothing.
 */
namespace C1.C1Flash.Base
{
	internal class DefTag : FObj
	{
		private ushort _characterID;

		public DefTag() 
		{
			_characterID = FObjCollection.CreateID();
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			//dummy
		}

		public virtual ushort ID
		{
			get{return _characterID;}
			set{_characterID = value;}
		}
	}
}
