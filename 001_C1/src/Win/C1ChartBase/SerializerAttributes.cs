using System;
using System.Collections;

namespace C1.Win.C1ChartBase
{		
	/// <summary>
	/// Class that allow to get a string representation of the specified
	/// type and convert back this string representation to the type.
	/// </summary>
	public class MemberTypeEncoderHelper : IMemberTypeEncoder
	{
		// one row per member type: the Type and the string that stands for it
		private object[,] m_table;

		/// <summary>
		/// Takes a table whose rows pair a Type with its string representation.
		/// </summary>
		public MemberTypeEncoderHelper(object [,] table)
		{
			m_table = table;
		}

		public string TypeToString(object obj)
		{
			for (int i = 0; obj != null && i < m_table.GetLength(0); i++)
				if ((Type)m_table[i, 0] == obj.GetType())
					return (string)m_table[i, 1];
			return null;
		}

		public Type StringToType(string str)
		{
			for (int i = 0; i < m_table.GetLength(0); i++)
				if ((string)m_table[i, 1] == str)
					return (Type)m_table[i, 0];
			return null;
		}
	}
	
	#region Custom Attributes
	/// <summary>
	/// Custom attribute to define the string serialisation
	/// of an object.
	/// </summary>
	public class TypeSerializationAttribute: Attribute
	{
		private TypeSerialization m_typeSerialization;

		public TypeSerializationAttribute(TypeSerialization typeSerialization)
		{
			m_typeSerialization = typeSerialization;
		}

		/// <summary>
		/// Serialization type.
		/// </summary>
		public TypeSerialization TypeSerialization
		{
			get {return m_typeSerialization;}
		}
	}

	/// <summary>
	/// Custom attribute to define the element type
	/// in a list of object
	/// </summary>
	public class CollectionElementTypeAttribute: Attribute
	{
		private Type m_elementType;

		public CollectionElementTypeAttribute(Type elementType)
		{
			m_elementType = elementType;
		}

		/// <summary>
		/// Type of the list element.
		/// </summary>
		public Type CollectionElementType
		{
			get {return m_elementType;}
		}
	}

	#endregion

}
