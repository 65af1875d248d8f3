namespace FennoRa.PdfViewer
{
	using System;

	/// <summary>
	/// This is the Base class to provide support for the standard PDF security handlers
	/// </summary>
	class Encrypt
	{
		/// <summary>
		/// The standard padding string used to pad passwords to 32 bytes
		/// </summary>
		public byte[] Padding
		{
			get { return passwordPadding; }
		}

		/// <summary>
		/// Result is always 32 bytes: the password cut off at 32, or completed with the start of
		/// the padding string, e.g. a 5-byte password gets the first 27 padding bytes; null counts
		/// as empty.
		/// </summary>
		public static byte[] PadPassword(byte[] password)
		{
			if (password == null)
			{
				password = new byte[0];
			}
			byte[] bytes = new byte[32];
			int length = password.Length > bytes.Length ? bytes.Length : password.Length;
			Array.Copy(password, 0, bytes, 0, length);
			if (password.Length < bytes.Length)
			{
				Array.Copy(passwordPadding, 0, bytes, password.Length,
				   bytes.Length - password.Length);
			}
			return bytes;
		}

		private static readonly byte[] passwordPadding = new byte[]
		{
			0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41,
			0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
			0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80,
			0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
		};
	}
}
