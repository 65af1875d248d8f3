namespace FennoRa.PdfViewer
{
	/// <summary>
	/// This class represents the password
	/// </summary>
	class Password
	{
		/// <summary>
		/// Holds the password bytes found to open the document, or null when the check fails.
		/// </summary>
		private byte[] _value; // Value of the superclass password
		/// <summary>
		/// True only when the supplied password matched the document's U entry.
		/// </summary>
		private bool _isPassword; // Is this really the password

		/// <summary>
		/// Get/Set the value of the password
		/// </summary>
		public byte[] Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Get/Set the indication whether this is the real password
		/// </summary>
		public bool IsPassword
		{
			get { return _isPassword; }
			set { _isPassword = value; }
		}
	}

	/// <summary>
	/// This represents the user password for the pdf decryption
	/// </summary>
	class UserPassword : Password
	{
	}

	/// <summary>
	/// This represents the owner password for the pdf decryption
	/// </summary>
	class OwnerPassword : Password
	{
	}
}
