using System;

namespace C1.Web.iPhone
{
    /// <summary>
    /// Client side event handler arguments.
    /// </summary>
    public class ClientSideHandlerArgsAttribute : System.Attribute
    {
        /// <summary>
        /// Holds the parameter names the designer offers for the client handler, such as "cover".
        /// </summary>
        string _args = null;

        /// <summary>
        /// Initializes a new instance of the ClientSideHandlerArgsAttribute.
        /// </summary>
        /// <param name="args"></param>
        public ClientSideHandlerArgsAttribute(string args)
        {
            _args = args;
        }

        /// <summary>
        /// Gets arguments including into the client side event handler arguments.
        /// </summary>
        public string Arguments
        {
            get
            {
                return _args;
            }
        }
    }

	/// <summary>
	/// Represents C1 JSON attribute.
	/// </summary>
	public class JsonAttribute : Attribute
	{
		private bool _serializableToJSon = false;
		private bool _skipIfEmpty = false;
		/// <summary>
		/// Stores the value that counts as empty when IsSkipIfEmpty is set. Example: FlowAngle uses
		/// 70, so the default is left out of the JSON.
		/// </summary>
		private object _emptyValue = null;

		#region ** Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="JsonAttribute"/> class using
		/// specified serialization and empty value parameters.
		/// </summary>
		/// <param name="isSerializableToJson">Indicates whether the property is JSON serializable.</param>
		/// <param name="skipIfEmpty">Indicates whether to skip serialization if value is empty.</param>
		/// <param name="emptyValue">Empty value.</param>
		public JsonAttribute(bool isSerializableToJson, bool skipIfEmpty, object emptyValue)
		{
			_serializableToJSon = isSerializableToJson;
			_skipIfEmpty = skipIfEmpty;
			_emptyValue = emptyValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="JsonAttribute"/> class using
		/// specified serialization parameters.
		/// </summary>
		/// <param name="isSerializableToJson">Indicates whether the property is JSON serializable.</param>
		public JsonAttribute(bool isSerializableToJson)
			: this(isSerializableToJson, false, null)
		{
		}

		#endregion

		#region ** public properties

		/// <summary>
		/// Indicates whether property is JSON serializable.
		/// </summary>
		public bool IsSerializableToJson
		{
			get { return _serializableToJSon; }
		}

		/// <summary>
		/// Indicates whether need to skip serialization if it contains empty value.
		/// </summary>
		public bool IsSkipIfEmpty
		{
			get { return _skipIfEmpty; }
		}

		/// <summary>
		/// Gets empty property value.
		/// </summary>
		public object EmptyValue
		{
			get { return _emptyValue; }
		}

		#endregion
	}
}
