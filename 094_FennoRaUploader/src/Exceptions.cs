using System;

namespace FennoRa.Uploader
{
	/// <summary>
	/// A WebRequest exception in which an invalid URL has been provided.
	/// </summary>
	public class InvalidAddressException : Exception
	{
		/// <summary>
		/// Constructs a new instance of <see cref="InvalidAddressException"/>
		/// </summary>
		public InvalidAddressException() : base("Invalid Address") { }


		/// <summary>
		/// Constructs a new instance of <see cref="InvalidAddressException"/> with an inner exception
		/// </summary>
		/// <param name="innerException">The inner exception</param>
		public InvalidAddressException( Exception innerException ) : base("Invalid Address", innerException) {}
	}

    /// <summary>
    /// Thrown when the file size being uploaded exceeds the maximum file size.
    /// </summary>
    public class MaximumUploadSizeExceededException : Exception
    {
        /// <summary>
        /// Constructs a new <see cref="MaximumUploadSizeExceededException"/> object.
        /// </summary>
        public MaximumUploadSizeExceededException() : base("The maximum upload size has been exceeded.") { }
    }
}
