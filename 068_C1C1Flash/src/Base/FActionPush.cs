/*
 * Writes a Push action that holds one typed value: a string, float, boolean or unsigned integer,
 * tagged by a type code set in the constructor. The length word counts the type byte plus the
 * value bytes and is computed before the value is written.
 */
namespace C1.C1Flash.Base
{
	public class FActionPush : FActionRecord
	{
		/// <summary>
		/// Type code written before the value: 0 for string, 1 for float, 5 for boolean, 7 for
		/// integer.
		/// </summary>
		private uint _type;

		private FString _string;

		private float _float;

		private bool _bool;

		private uint _int;

		public FActionPush(string value) : base()
		{
			this._string = new FString(value, true);
			this._float = 0f;
			this._type = 0;
		}

		public FActionPush(float value) : base()
		{
			this._float = value;
			this._type = 1;
		}

		public FActionPush(bool value) : base()
		{
			this._int = (uint)(value ? 1 : 0);
			this._type = 5;
		}

		public FActionPush(uint value) : base()
		{
			this._int = value;
			this._type = 7;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte((uint)FActions.Push);
			uint length = 0;
			uint type = this._type;
			if (type == 0)
			{
				// The type byte, the string and its ending zero. For example, "abc" gives 5.
				length = (uint)(this._string.Length + 2);
			}
			else if (type == 1)
			{
				// The type byte plus four float bytes.
				length = 5;
			}
			else if (type == 5)
			{
				// The type byte plus one boolean byte.
				length = 2;
			}
			else if (type == 7)
			{
				length = 5;
			}
			stream.WriteWord(length);
			stream.WriteByte(this._type);
			if (type == 0)
			{
				this._string.WriteToSWFStream(stream);
				return;
			}
			if (type == 1)
			{
				// Writes the float's raw IEEE bit pattern as a double word, not a rounded integer.
				stream.WriteDWord(System.BitConverter.ToUInt32(System.BitConverter.GetBytes(this._float), 0));
				return;
			}
			if (type == 5)
			{
				stream.WriteByte(this._int);
				length = 1;
				return;
			}
			if (type != 7)
			{
				return;
			}
			stream.WriteDWord(this._int);
		}
	}
}
