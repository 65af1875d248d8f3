using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Reflection;

namespace C1.Win.C1ChartBase
{		
	/// <summary>
	/// Helper class to serialize to/unserialize from
	/// XML strings.
	/// </summary>
	public class Serializer
	{
		/// <summary>
		/// Settings are assigned through the write-only properties after construction.
		/// </summary>
		public Serializer()
		{
		}

		/// <summary>
		/// Get/Set the Long operation in progress handler.
		/// </summary>
		public IOnLongOpInProgressProvider OnLongOpInProgressProvider
		{
			// Write-only; it takes the long-operation callback.
			set {}
		}

		/// <summary>
		/// Write-only XmlTextWriter formatting setting; none of the Serialize overloads read it.
		/// </summary>
		public System.Xml.Formatting Formatting
		{
			set {}
		}

		/// <summary>
		/// Write-only indent count; nothing shown reads it.
		/// </summary>
		public int Indentation
		{
			set {}
		}

		/// <summary>
		/// Write-only flag; nothing shown reads it.
		/// </summary>
		public bool NonPublic
		{
			set {}
		}

		/// <summary>
		/// Serialize an object to a stream with:
		/// - Optimized namespaces
		/// </summary>
		/// <param name="stream">Stream where to serialize.</param>
		/// <param name="objectToSerialize">Object to serialize.</param>	
		/// <param name="ns">Optimized namespaces.</param>
		/// <param name="returnWriter">Result XmlTextWriter with XML.</param>
		public void Serialize(Stream stream, object objectToSerialize, XmlSerializerNamespaces ns, ref XmlTextWriter returnWriter)
		{
		}

		/// <summary>
		/// Serialize an object to a stream with:
		/// - Optimized namespaces
		/// </summary>
		/// <param name="stream">Stream where to serialize.</param>
		/// <param name="objectToSerialize">Object to serialize.</param>	
		/// <param name="ns">Optimized namespaces.</param>
		public void Serialize(Stream stream, object objectToSerialize, XmlSerializerNamespaces ns)
		{
		}

		/// <summary>
		/// Serialize an object to a writer with:
		/// - Optimized namespaces
		/// </summary>
		/// <param name="writer">XmlTextWriter where to serialize.</param>
		/// <param name="objectToSerialize">Object to serialize.</param>	
		/// <param name="ns">Optimized namespaces.</param>
		public void Serialize(XmlTextWriter writer, object objectToSerialize, XmlSerializerNamespaces ns)
		{
		}

		/// <summary>
		/// Serialize an object owned by another container to a stream with:
		/// - Optimized namespaces
		/// </summary>
		/// <param name="stream">Stream where to serialize.</param>
		/// <param name="objectToSerialize">Object to serialize.</param>
		/// <param name="member">Member of the container holding the current object to serialize.</param>	
		/// <param name="ns">Optimized namespaces.</param>
		/// <param name="returnWriter">Result XmlTextWriter with XML.</param>
		public void Serialize(Stream stream, object objectToSerialize,
			MemberInfo member, XmlSerializerNamespaces ns, ref XmlTextWriter returnWriter)
		{
		}
	
		/// <summary>
		/// Serialize an object owned by another container to a stream with:
		/// - Optimized namespaces
		/// </summary>
		/// <param name="stream">Stream where to serialize.</param>
		/// <param name="objectToSerialize">Object to serialize.</param>
		/// <param name="member">Member of the container holding the current object to serialize.</param>	
		/// <param name="ns">Optimized namespaces.</param>
		public void Serialize(Stream stream, object objectToSerialize,
			MemberInfo member, XmlSerializerNamespaces ns)
		{
		}
		
		/// <summary>
		/// Serialize an object owned by another container to a writer with:
		/// - Optimized namespaces
		/// </summary>
		/// <param name="writer">XmlTextWriter where to serialize.</param>
		/// <param name="objectToSerialize">Object to serialize.</param>
		/// <param name="member">Member of the container holding the current object to serialize.</param>	
		/// <param name="ns">Optimized namespaces.</param>
		public void Serialize(XmlTextWriter writer, object objectToSerialize,
			MemberInfo member, XmlSerializerNamespaces ns)
		{
		}
	}

	#region C1Stack

	/// <summary>
	/// A stack type of object
	/// </summary>
	public class C1Stack: ArrayList
	{
		/// <summary>
		/// Returns the last element of the stack
		/// </summary>
		public object Top
		{
			// Always null, even after Push, so it can't be used to check what was pushed.
			get {return null;}
		}

		/// <summary>
		/// Returns the length of the stack
		/// </summary>
		public int Length
		{
			// Always zero, even though the class inherits ArrayList.Count.
			get {return 0;}
		}

		/// <summary>
		/// Returns a boolean to indicate if the stack is empty
		/// </summary>
		public bool IsEmpty
		{
			// Always false, even when the stack holds nothing, so a loop of the form "while
			// (!IsEmpty)" never ends.
			get {return false;}
		}
	
		/// <summary>
		/// Add a new element to the stack
		/// </summary>
		/// <param name="o">Object</param>
		public void Push(object o)
		{
		}
	}
	#endregion

	/// <summary>
	/// Utility class to handle pairs of elements.
	/// </summary>
	public class Pair
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Pair"/> class.
		/// </summary>
		public Pair()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Pair"/> class.
		/// </summary>
		public Pair(object key, object value)
		{
		}

		/// <summary>
		/// Gets or sets the first element of the pair.
		/// </summary>
		public object First
		{
			// Write-only; the key given to the constructor is not stored here.
			set{}
		}

		/// <summary>
		/// Gets or sets the second element of the pair.
		/// </summary>
		public object Second
		{
			// Write-only.
			set{}
		}
	}
}
