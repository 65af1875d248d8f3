using System;

namespace FennoRa.Theming
{
	/// <summary>
	/// The exception that is thrown when a resource is invalid.
	/// </summary>
    public class InvalidResourceException : Exception
    {
		/// <summary>
		/// Gets the Uri of the resource.
		/// </summary>
		public Uri Uri { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidResourceException" /> class.
		/// </summary>
		public InvalidResourceException() : base () { }

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidResourceException" /> class with a given message.
		/// </summary>
		public InvalidResourceException(string message) : base (message) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidResourceException" /> class with a given message and exception.
		/// </summary>
		public InvalidResourceException(string message, Exception innerException) : base(message, innerException) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidResourceException" /> class with a given message and Uri.
		/// </summary>
		public InvalidResourceException(string message, Uri uri) : base(message) { Uri = uri; }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidResourceException" /> class with a given <paramref name="message" />, 
		/// <paramref name="uri" /> and <paramref name="innerException" />.
		/// </summary>
		public InvalidResourceException(string message, Uri uri, Exception innerException) : base(message, innerException) { Uri = uri; }
    }

    /// <summary>
    /// The exception that is thrown when a resource cannot be found.
    /// </summary>
	public class C1ResourceNotFoundException : Exception
    {
        /// <summary>
		/// Gets the Uri of the unexistent resource.
        /// </summary>
		public Uri Uri { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ResourceNotFoundException" /> class.
        /// </summary>
        public C1ResourceNotFoundException() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ResourceNotFoundException" /> class with a given message.
        /// </summary>
        public C1ResourceNotFoundException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ResourceNotFoundException" /> class with a given message and exception.
        /// </summary>
        public C1ResourceNotFoundException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ResourceNotFoundException" /> class with a given message and Uri.
        /// </summary>
        public C1ResourceNotFoundException(string message, Uri uri) : base(message) { Uri = uri; }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ResourceNotFoundException" /> class with a given <paramref name="message" />, 
        /// <paramref name="uri" /> and <paramref name="innerException" />.
        /// </summary>
        public C1ResourceNotFoundException(string message, Uri uri, Exception innerException) : base(message, innerException) { Uri = uri; }
    }
}
