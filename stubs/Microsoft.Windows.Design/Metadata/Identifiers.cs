// Stand-in for the IDE designer framework (Microsoft.Windows.Design.Metadata): names of types and
// properties, by CLR type or by XAML namespace and name.
using System;
using System.Linq;
using System.Windows.Markup;

namespace Microsoft.Windows.Design.Metadata
{
	/// <summary>Names a type by its full name, or by XAML namespace and name.</summary>
	public struct TypeIdentifier : IEquatable<TypeIdentifier>
	{
		private readonly string _xmlNamespace;
		private readonly string _name;

		public TypeIdentifier(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			_xmlNamespace = null;
			_name = name;
		}

		public TypeIdentifier(string xmlNamespace, string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			_xmlNamespace = xmlNamespace;
			_name = name;
		}

		public string Name { get { return _name; } }

		public string XmlNamespace { get { return _xmlNamespace; } }

		public bool IsEmpty { get { return _name == null; } }

		/// <summary>Finds the type among the loaded assemblies; null when none holds it.</summary>
		internal Type Resolve()
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (_xmlNamespace == null)
				{
					Type t = asm.GetType(_name, false);
					if (t != null) return t;
					continue;
				}
				foreach (XmlnsDefinitionAttribute def in asm.GetCustomAttributes(typeof(XmlnsDefinitionAttribute), false))
				{
					if (def.XmlNamespace != _xmlNamespace) continue;
					Type t = asm.GetType(def.ClrNamespace + "." + _name, false);
					if (t != null) return t;
				}
			}
			return null;
		}

		public bool Equals(TypeIdentifier other)
		{
			return _name == other._name && _xmlNamespace == other._xmlNamespace;
		}

		public override bool Equals(object obj)
		{
			return obj is TypeIdentifier && Equals((TypeIdentifier)obj);
		}

		public override int GetHashCode()
		{
			return (_name ?? string.Empty).GetHashCode() ^ (_xmlNamespace ?? string.Empty).GetHashCode();
		}

		public override string ToString()
		{
			return _xmlNamespace == null ? _name : "{" + _xmlNamespace + "}" + _name;
		}
	}

	/// <summary>Names a property by the type that declares it and its name; attached properties included.</summary>
	public struct PropertyIdentifier : IEquatable<PropertyIdentifier>
	{
		private readonly Type _declaringType;
		private readonly TypeIdentifier _declaringTypeId;
		private readonly string _name;

		public PropertyIdentifier(Type declaringType, string name)
		{
			if (declaringType == null) throw new ArgumentNullException("declaringType");
			if (name == null) throw new ArgumentNullException("name");
			_declaringType = declaringType;
			_declaringTypeId = new TypeIdentifier(declaringType.FullName);
			_name = name;
		}

		public PropertyIdentifier(TypeIdentifier declaringTypeId, string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			_declaringType = null;
			_declaringTypeId = declaringTypeId;
			_name = name;
		}

		/// <summary>The declaring type; for an identifier made from a type name, the loaded type of that name.</summary>
		public Type DeclaringType
		{
			get { return _declaringType ?? (_declaringTypeId.IsEmpty ? null : _declaringTypeId.Resolve()); }
		}

		public TypeIdentifier DeclaringTypeIdentifier { get { return _declaringTypeId; } }

		public string Name { get { return _name; } }

		public bool IsEmpty { get { return _name == null; } }

		public bool Equals(PropertyIdentifier other)
		{
			return _name == other._name && _declaringTypeId.Equals(other._declaringTypeId);
		}

		public override bool Equals(object obj)
		{
			return obj is PropertyIdentifier && Equals((PropertyIdentifier)obj);
		}

		public override int GetHashCode()
		{
			return (_name ?? string.Empty).GetHashCode() ^ _declaringTypeId.GetHashCode();
		}

		public override string ToString()
		{
			return _declaringTypeId + "." + _name;
		}
	}
}
