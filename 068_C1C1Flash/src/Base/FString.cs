using System.Text;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// A string of the SWF file: Windows-1252 bytes, or UTF-8 when wide codes are on, with a
	/// terminating zero when null-ended. <see cref="Length"/> counts the bytes without the zero.
	/// </summary>
	internal class FString : IFSerialize
	{
		private string _text;
		internal bool _nullend;
		internal bool _wideCode;

		public FString(string text) : this(text, false)
		{
		}

		public FString(string text, bool nullend)
		{
			_text = text == null ? string.Empty : text;
			_nullend = nullend;
		}

		public string InternalText
		{
			get { return _text; }
		}

		private byte[] Bytes
		{
			get { return (_wideCode ? Encoding.UTF8 : Encoding.GetEncoding(1252)).GetBytes(_text); }
		}

		public int Length
		{
			get { return Bytes.Length; }
		}

		public void WriteToSWFStream(FSWFStream stream)
		{
			foreach (byte b in Bytes)
				stream.WriteByte(b);
			if (_nullend)
				stream.WriteByte(0);
		}
	}
}
