/*
 * Writes an object graph to XML by reflection and reads it back into objects. Serialization starts
 * at a Serialize overload, which opens the root element and hands the object to MapType. MapType
 * picks the fields and properties to write and passes each value to SerializeType, which writes it
 * as an attribute, a text element, a nested element (recursing into MapType) or a list of item
 * elements. Deserialize walks the reader in the same shape, matching attribute and element names
 * to fields and properties and creating objects only when a match is found. DeserializeType,
 * DeserializeArray and DeserializeText handle type overrides, collections and simple values, and
 * the NonPublic setting affects both directions.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;
using C1.Util;

namespace C1.Win.C1ChartBase
{
	public class Serializer
	{
		/// <summary>
		/// Called at the start of every SerializeType and every Deserialize call, so it fires once
		/// per value written or read.
		/// </summary>
		private IOnLongOpInProgressProvider _onLongOpInProgressProvider;

		public IOnLongOpInProgressProvider OnLongOpInProgressProvider
		{
			get { return _onLongOpInProgressProvider; }
			set { _onLongOpInProgressProvider = value; }
		}
		
		/// <summary>
		/// A null result makes SerializeType write nothing at all for the image member, neither
		/// attribute nor element.
		/// </summary>
		private string Encode(Image img)
		{
			if (img == null)
				return null;

			try 
			{
				MemoryStream stream = new MemoryStream();

				int size = (int)stream.Length;
				if (size == 0)
					return null;

				byte[] bytes = stream.GetBuffer();
				string str = Convert.ToBase64String(bytes, 0, size);
				stream.Close();

				return str;
			} 
			catch (Exception)
			{
			}

			return null;
		}

		private Image Decode(string str)
		{
			byte[] bytes = Convert.FromBase64String(str);
			MemoryStream stream = new MemoryStream();

			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
			stream.Seek(0, SeekOrigin.Begin);

			Image img = null;
			stream.Close();

			return img;
		}

		private System.Xml.Formatting _formatting;
		public System.Xml.Formatting Formatting
		{
			get
			{
				return _formatting;
			}
			set
			{
				_formatting = value;
			}
		}
		
		/// <summary>
		/// Copied onto the writer only by the Stream-based overloads; an XmlTextWriter passed in
		/// keeps its own settings.
		/// </summary>
		private int _indentation = 4;
		public int Indentation
		{
			get
			{
				return _indentation;
			}
			set
			{
				_indentation = value;
			}
		}
		
		/// <summary>
		/// When true, MapType also writes non-public properties that carry a
		/// DesignerSerializationVisibility attribute, and Deserialize also binds non-public
		/// properties by name.
		/// </summary>
		private bool _nonpublic;
		public bool NonPublic
		{
			get
			{
				return _nonpublic;
			}
			set
			{
				_nonpublic = value;
			}
		}
		
		#region serialize
			
		public void Serialize(Stream stream, object o, XmlSerializerNamespaces namespaces, out XmlTextWriter writer)
		{
			Serialize(stream, o, null, namespaces, out writer);
		}

		public void Serialize(Stream stream, object o, XmlSerializerNamespaces namespaces)
		{
			Serialize(stream, o, null, namespaces);
		}

		public void Serialize(XmlTextWriter writer, object o, XmlSerializerNamespaces namespaces)
		{
			Serialize(writer, o, null, namespaces);
		}

		public void Serialize(Stream stream, object o, MemberInfo mi, XmlSerializerNamespaces namespaces, out XmlTextWriter writer)
		{
			// A null encoding makes XmlTextWriter write UTF-8 with no encoding declaration.
			writer = new XmlTextWriter(stream, null);
			writer.Formatting = this.Formatting;
			writer.Indentation = this.Indentation;
			// An empty collection leaves the stream completely empty, without even an XML
			// declaration; the string overload then returns an empty string.
			if (o is ICollection && ((ICollection)o).Count < 1)
				return;
			writer.WriteStartDocument();
			Serialize(writer, o, mi, namespaces);
			writer.WriteEndDocument();
			writer.Flush();
		}

		public void Serialize(Stream stream, object o, MemberInfo mi, XmlSerializerNamespaces namespaces)
		{
			XmlTextWriter writer;
			Serialize(stream, o, mi, namespaces, out writer);
			writer.Close();
		}

		/// <summary>
		/// With a MemberInfo, that member's attributes decide visibility, default value,
		/// attribute-or-element form and the type attribute; without one, the root is always
		/// written as an element with no such checks. Either way the element is named after the
		/// object's runtime type.
		/// </summary>
		public void Serialize(XmlTextWriter writer, object o, MemberInfo mi, XmlSerializerNamespaces namespaces)
		{
			if(o == null) 
				return;
			
			if (mi != null)
			{
				Type type = o.GetType();
				object[] attr = mi.GetCustomAttributes(true);
				SerializeType(writer, o, type.Name, attr, null, namespaces);
			}
			else
			{
				writer.WriteStartElement(o.GetType().Name);
				writeNamespaces(writer, namespaces);
				MapType(writer, o);
				writer.WriteEndElement();
			}
		}
		
		public string Serialize(object o, MemberInfo mi, XmlSerializerNamespaces namespaces)
		{
			string res="";

			XmlTextWriter writer;
			MemoryStream stream = new MemoryStream();
			Serialize(stream, o, mi, namespaces, out writer);
			if(stream.Length>0)
			{
				// The stream is rewound because the writer left the position at the end of the
				// written XML.
				stream.Position=0;
				StreamReader reader = new StreamReader(stream);
				res=reader.ReadToEnd();
				reader.Close();
			}
			writer.Close();
			stream.Close();

			return res;
		}

		/// <summary>
		/// Each entry is written as an xmlns-prefixed attribute whose prefix is the entry's name
		/// with its first six characters removed.
		/// </summary>
		private void writeNamespaces(XmlTextWriter writer, XmlSerializerNamespaces namespaces)
		{
			if (namespaces != null)
			{
				XmlQualifiedName[] nss = namespaces.ToArray();
				for (int i = 0; i < nss.Length; i++)
					writer.WriteAttributeString("xmlns", nss[i].Name.Remove(0, 6), null, nss[i].Namespace);
			}
		}

		/// <summary>
		/// Only the first DesignerSerializationVisibility attribute counts; a member without one is
		/// treated as visible.
		/// </summary>
		private bool isVisible(object[] attributes)
		{
			bool visible = true;
			foreach (object attr in attributes)
			{
				if(attr.GetType().Equals(typeof(DesignerSerializationVisibilityAttribute)))
				{
					visible = !(((DesignerSerializationVisibilityAttribute)attr).Visibility == DesignerSerializationVisibility.Hidden);
					break;
				}
			}
			return visible;
		}

		/// <summary>
		/// Looks up a public parameterless ShouldSerialize&lt;Property&gt; method on the owner and
		/// uses its result. A missing method, or any failure while finding or invoking it, means
		/// the property is written.
		/// </summary>
		private bool checkShouldSerialize(object o, PropertyInfo pi)
		{
			try
			{
				Type type = o.GetType();
				Type[] argTypes = (Type[])Array.CreateInstance(typeof(Type), 0);
				MethodInfo meth = type.GetMethod("ShouldSerialize" + pi.Name, argTypes);
				if (meth != null)
					return (bool)meth.Invoke(o, null);
				else
					return true;
			}
			catch
			{
				return true;
			}
		}

		// for standalone serialization only
		private void MapType(XmlTextWriter writer, object o)
		{
			if(o == null) 
				return;
			
			Type type = o.GetType();
			// GetFields returns only public fields, both instance and static; the static ones are
			// skipped in both loops below.
			FieldInfo[] fields = type.GetFields();			
			PropertyInfo[] props = null;
			
			// if NonPublic is true, non-public properties without a DesignerSerializationVisibility
			// attribute are taken out
			// otherwise GetProperty is used to exclude the no publics
			if (!NonPublic)	
				props = type.GetProperties();

			if (NonPublic)
			{
				// do not modify - carefully tested
				BindingFlags bf = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
				PropertyInfo[] nonPublicMembers = type.GetProperties(bf);
				bf |= BindingFlags.Public;
				props = type.GetProperties(bf);

				if (nonPublicMembers.Length > 0)
				{
					int a = 0;
					int f = 0;
					int count = 0;
					for (; a < props.Length && f < nonPublicMembers.Length; a++)
					{
						if (props[a].Equals(nonPublicMembers[f]))
						{
							bool visible = (nonPublicMembers[f].GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), false).Length > 0);
							if (!visible)
							{
								props[a] = null;
								count++;
							}
							f++;
						}
					}
					
					if (count > 0)
					{
						// Compacts the list without the nulled entries and keeps their order; for
						// example, five properties with two removed give a new array of three.
						nonPublicMembers = (PropertyInfo[])props.Clone();
						props = (PropertyInfo[])Array.CreateInstance(typeof(PropertyInfo), nonPublicMembers.Length - count);

						int c = 0;
						for (int k = 0; k < nonPublicMembers.Length; k++)
						{
							if (nonPublicMembers[k] != null)
							{
								props[c] = nonPublicMembers[k];
								c++;
							}
						}
					}
				}
			}
			
			// Members marked as XML attributes go first, because attributes can only be written
			// while the owner's start tag is still open.
			foreach (FieldInfo fi in fields)
			{
				if (!fi.IsStatic)
				{
					if (fi.GetCustomAttributes(typeof(XmlAttributeAttribute), true).Length > 0)
					{
						object[] attr = fi.GetCustomAttributes(true);
						SerializeType(writer, fi.GetValue(o), fi.Name, attr, null);
					}
				}
			}

			foreach (PropertyInfo pi in props)
			{
				// An attribute member must be both readable and writable, or it could not be set
				// again on reading.
				if (!pi.CanRead || !pi.CanWrite)
					continue;
				if (pi.GetCustomAttributes(typeof(XmlAttributeAttribute), true).Length > 0)
				{
					object[] attr = pi.GetCustomAttributes(true);
					if (!isVisible(attr) || !checkShouldSerialize(o, pi))
						continue;
					SerializeType(writer, pi.GetValue(o, null), pi.Name, attr, null);
				}
			}

			// The owner's encoder is offered to element members only, and SerializeType drops it
			// again unless the member is marked TypeSerialization.Custom.
			IMemberTypeEncoder mte = null;
			if (o is IMemberTypeEncoder)
				mte = (IMemberTypeEncoder)o;

			foreach (FieldInfo fi in fields)
			{
				if (!fi.IsStatic)
				{
					if (fi.GetCustomAttributes(typeof(XmlAttributeAttribute), true).Length == 0)
					{
						object[] attr = fi.GetCustomAttributes(true);
						SerializeType(writer, fi.GetValue(o), fi.Name, attr, mte);
					}
				}
			}

			foreach (PropertyInfo pi in props)
			{
				if (!pi.CanRead)
					continue;
				// Read-only collection properties are still written, because Deserialize fills the
				// existing collection instance in place instead of assigning a new one.
				if (pi.CanWrite || (!pi.PropertyType.IsArray && 
					(C1.Util.CFTools.GetInterface(pi.PropertyType, "ICollection") != null)))
				{
					if (pi.GetCustomAttributes(typeof(XmlAttributeAttribute), true).Length == 0)
					{
						object[] attr = pi.GetCustomAttributes(true);
						if (!isVisible(attr) || !checkShouldSerialize(o, pi))
							continue;
						SerializeType(writer, pi.GetValue(o, null), pi.Name, attr, mte);
					}
				}
			}
		}
		
		/// <summary>
		/// The type attribute comes from the encoder first. Otherwise FullName or the
		/// assembly-qualified form is chosen by the setting, and with TypeSerialization.None no
		/// attribute is written.
		/// </summary>
		void SerializeTypeName(XmlTextWriter writer, object o, TypeSerialization tns, IMemberTypeEncoder mte)
		{
			string strType = null;
			if (mte != null)
				strType = mte.TypeToString(o);
			if (strType == null)
				if (tns == TypeSerialization.FullName)
					strType = o.GetType().FullName;
				else if (tns == TypeSerialization.AssemblyQualifiedName)
					strType = GetAssemblyQualifiedTypeName(o.GetType());
			if (strType != null)
				writer.WriteAttributeString("type", strType);
		}

		// for standalone serialization only
		private void SerializeType(XmlTextWriter writer, object o, string name, object[] attr, IMemberTypeEncoder mte)
		{
			SerializeType(writer, o, name, attr, mte, null);
		}

		// for standalone serialization only
		private void SerializeType(XmlTextWriter writer, object o, string name, object[] attr, IMemberTypeEncoder mte, XmlSerializerNamespaces namespaces)
		{
			if(o == null) 
				return;

			if (OnLongOpInProgressProvider != null)
				OnLongOpInProgressProvider.OnLongOpInProgress();

			bool bisAttribute = false;
			object defaultValue = null;
			string ns = null;
			
			DesignerSerializationVisibility vis = DesignerSerializationVisibility.Visible;
			TypeSerialization t = TypeSerialization.None;
			// if object does not have designer serialization visibility attr default to content for collections
			// this is to make sure certain names are written out, like in series collections
			if (o.GetType().IsArray || (C1.Util.CFTools.GetInterface(o.GetType(), "ICollection") != null))
				vis = DesignerSerializationVisibility.Content;

			// Only exact attribute types are recognised. When XmlAttribute and XmlElement both
			// appear, the one listed last decides the form and the namespace.
			foreach (object a in attr)
			{
				if(a.GetType().Equals(typeof(TypeSerializationAttribute)))
				{
					TypeSerializationAttribute tsa = (TypeSerializationAttribute)a;
					t = tsa.TypeSerialization;
				}
				else if(a.GetType().Equals(typeof(DesignerSerializationVisibilityAttribute)))
				{
					DesignerSerializationVisibilityAttribute dsva = (DesignerSerializationVisibilityAttribute)a;
					vis = dsva.Visibility;
				}
				else if(a.GetType().Equals(typeof(XmlAttributeAttribute)))
				{
					bisAttribute = true;
					XmlAttributeAttribute xaa = (XmlAttributeAttribute)a;
					ns = xaa.Namespace;
				}
				else if(a.GetType().Equals(typeof(XmlElementAttribute)))
				{
					bisAttribute = false;
					XmlElementAttribute xea = (XmlElementAttribute)a;
					ns = xea.Namespace;
				}
				else if(a.GetType().Equals(typeof(DefaultValueAttribute)))
				{
					DefaultValueAttribute dva = (DefaultValueAttribute)a;
					defaultValue = dva.Value;
				}
			}
			
			if (vis == DesignerSerializationVisibility.Hidden)
				return;
			
			// Values equal to their DefaultValue are left out, so reading keeps whatever the
			// constructor set.
			if (o.Equals(defaultValue))
				return;
			
			// An enum value is also left out when the default was given as an int of the same
			// numeric value.
			if (o.GetType().IsEnum && defaultValue != null && 
				defaultValue.GetType().Equals(typeof(int)) && (int)o == (int)defaultValue)
				return;

			if (vis == DesignerSerializationVisibility.Visible || (vis == DesignerSerializationVisibility.Content && !(o is ICollection)))
			{
				// A member's encoder is only used to name its type when the member asks for Custom
				// type serialization.
				if (t != TypeSerialization.Custom)
					mte = null;
				if (CFTools.IsSimpleType(o))
				{
					string val;
					if (o is Image)
						val = Encode((Image)o);
					else
						val = CFTools.ConvertToInvariantString(o);

					if (val != null)
					{
						// Attribute form returns before any namespace or type name is written, so
						// the type cannot be recovered from an attribute value.
						if(bisAttribute)
						{
							writer.WriteAttributeString(name, ns, val);
							return;
						}
						
						writer.WriteStartElement(name, ns);
						writeNamespaces(writer, namespaces);
						
						SerializeTypeName(writer, o, t, mte);
						
						writer.WriteString(val);
						writer.WriteEndElement();
						return;
					}
				}
				else
				{
					// A complex value becomes an element holding its own members, written by the
					// recursive MapType call.
					writer.WriteStartElement(name, ns);
					writeNamespaces(writer, namespaces);

					SerializeTypeName(writer, o, t, mte);

					MapType(writer, o);
					writer.WriteEndElement();
					return;
				}
			}
			else if (vis == DesignerSerializationVisibility.Content && ((ICollection)o).Count > 0)  
			{
				writer.WriteStartElement(name, ns);
				writeNamespaces(writer, namespaces);
				IMemberTypeEncoder encoder = null;
				// A collection that is itself an encoder names its items, unless the member asks
				// for FullName or AssemblyQualifiedName.
				if (t == TypeSerialization.None || t == TypeSerialization.Custom)
					if (o is IMemberTypeEncoder)
						encoder = (IMemberTypeEncoder)o;
				// Each item inherits only the collection's TypeSerialization setting, with no
				// visibility or default-value checks of its own.
				object[] attr2 = { new TypeSerializationAttribute(t) };
				foreach (object ob in (ICollection)o)
				{
					// The item's element name is either the encoder's string or the short type
					// name; DeserializeType can map it back through StringToType on the element
					// name.
					string typename;
					if (encoder != null)
						typename = encoder.TypeToString(ob);
					else
						typename = ob.GetType().Name;
					SerializeType(writer, ob, typename, attr2, null);
				}
				writer.WriteEndElement();
			}
		}
		#endregion

		#region deserialize
		// ********* DESERIALIZE **********
		
		public object Deserialize(Stream stream, Type type)
		{
			XmlTextReader xr = new XmlTextReader(stream);
			// A null resolver stops the reader from fetching external entities or DTDs, and
			// dropping whitespace means any Text node is real content.
			xr.XmlResolver = null;
			xr.WhitespaceHandling = WhitespaceHandling.None;
			// Positions the reader on the root element, which is where the recursive Deserialize
			// expects to start.
			xr.MoveToContent();
			object obj = Deserialize(xr, type);
			xr.Close();
			return obj;
		}
		
		public object Deserialize(XmlTextReader reader, Type type)
		{
			return Deserialize(reader, null, type, null);
		}
		
		/// <summary>
		/// Reads the element under the reader into an instance of the given type. It fills the
		/// passed object if there is one, otherwise it creates one the first time a member matches.
		/// It returns once the element's end tag has been consumed.
		/// </summary>
		public object Deserialize(XmlTextReader reader, object o, Type type, System.Type elementType /* normally from a collection type, not a type attribute */	)
		{
			
			if (type == null)	// can't deserialize unless the type is known
				return null;
			
			// allow cancelation of long operations
			if (OnLongOpInProgressProvider != null)
				OnLongOpInProgressProvider.OnLongOpInProgress();

			BindingFlags bf = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
			if (NonPublic)
				bf |= BindingFlags.NonPublic;
			
			// Array items are gathered in a list first because the final length is not known until
			// the end tag.
			if (type.IsArray)
			{
				ArrayList list = new ArrayList();
				DeserializeArray(reader, type.GetElementType(), list);
				return list.ToArray(type.GetElementType());
			}
		
			if (C1.Util.CFTools.GetInterface(type, "IList") != null)
			{	
				// An existing collection, such as a read-only property's current value, is filled
				// in place rather than replaced.
				if (o == null)
					o = System.Activator.CreateInstance(type);
				if (elementType == null)
				{
					IEnumerator enumerator = ((IEnumerable)o).GetEnumerator();
					// Without an explicit element type, the type of the enumerator's Current
					// property is used, falling back to object.
					PropertyInfo pi = enumerator.GetType().GetProperty("Current", bf);
					
					if (pi != null)
						/*
						 * This won't get back from runtime types to designer types since the statement
						 * between doesn't check against the attribute for typeserialization.Type.
						 */
						elementType = pi.PropertyType;
					else
						elementType = typeof(object);
				}
				DeserializeArray(reader, elementType, (IList)o);
				return o;
			}
			
			// simple elements (with no children) can be an attribute 
			if (reader.NodeType == XmlNodeType.Element)
			{
				while (reader.MoveToNextAttribute())
				{
					// Fields are looked up before properties, and only public fields are found,
					// whatever NonPublic says.
					FieldInfo fi = type.GetField(reader.LocalName);
					if (fi != null)
					{
						if (o == null)
							o = System.Activator.CreateInstance(type);
						fi.SetValue(o, DeserializeText(reader, fi.FieldType));
					}
					else
					{
						PropertyInfo pi = type.GetProperty(reader.LocalName, bf); 
						if (pi!= null && pi.CanWrite)
						{
							if (o == null)
								o = System.Activator.CreateInstance(type);
							pi.SetValue(o, DeserializeText(reader, pi.PropertyType), null);
						}
					}
				}
				// Returns from the attributes to the element so that IsEmptyElement and the
				// following Read work on the element itself.
				reader.MoveToElement();
			}

			if (reader.IsEmptyElement)
			{
				// An empty element with no matching attribute is read as a simple value; for a
				// string type it converts from an empty string.
				if (o == null)
					return DeserializeText(reader, type);
				return o;
			}

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						FieldInfo fi = type.GetField(reader.LocalName);

						if (fi != null)
						{
							if (o== null)
								o = System.Activator.CreateInstance(type);
							IMemberTypeEncoder mte = null;
							object [] attr = fi.GetCustomAttributes(typeof(TypeSerializationAttribute), true);
							if (attr.Length == 1 && ((TypeSerializationAttribute)attr[0]).TypeSerialization == TypeSerialization.Custom && o is IMemberTypeEncoder)
								mte = (IMemberTypeEncoder)o;
							// The declared member type may be replaced by the element's type
							// attribute or by the owner's encoder.
							Type newtype = DeserializeType(reader, fi.FieldType, mte);
							
							System.Type collectionElementType = null;
							// see if the collection specifies the element type
							object [] attr2 = fi.GetCustomAttributes(typeof(CollectionElementTypeAttribute), true);
							if (attr2.Length > 0)
								collectionElementType = ((CollectionElementTypeAttribute)attr2[0]).CollectionElementType;

							// The member's current value is passed in so that existing collections
							// and sub-objects are filled rather than rebuilt.
							object memberVal = Deserialize(reader, fi.GetValue(o), newtype, collectionElementType);
							if (memberVal != null)
								fi.SetValue(o, memberVal);
						}
						else
						{
							PropertyInfo pi = type.GetProperty(reader.LocalName, bf);
							if (pi != null)
							{
								if (o == null)
									o = System.Activator.CreateInstance(type);
								
								IMemberTypeEncoder mte = null;
								object [] attr = pi.GetCustomAttributes(typeof(TypeSerializationAttribute), true);
								if (attr.Length > 0 && ((TypeSerializationAttribute)attr[0]).TypeSerialization == TypeSerialization.Custom && o is IMemberTypeEncoder)
									mte = (IMemberTypeEncoder)o;
								Type newtype = DeserializeType(reader, pi.PropertyType, mte);
								
								System.Type collectionElementType = null;
								// see if the collection specifies the element type
								object [] attr2 = pi.GetCustomAttributes(typeof(CollectionElementTypeAttribute), true);
								if (attr2.Length > 0)
									collectionElementType = ((CollectionElementTypeAttribute)attr2[0]).CollectionElementType;

								object memberValue = Deserialize(reader, pi.GetValue(o, null), newtype, collectionElementType);
								// A null result or a read-only property leaves the member
								// unchanged; read-only collections have already been filled.
								if (pi.CanWrite && memberValue != null)
									pi.SetValue(o, memberValue, null);
							}
							else
							{
								// Skips an unknown element by counting depth; for <X><A>1</A></X>
								// the count goes 1, 2 on A, 1 on A's end and 0 on X's end, where
								// the loop stops.
								int count = 1;
								while (reader.Read())
								{
									switch (reader.NodeType)
									{
										case XmlNodeType.Element:
											count++;
											break;
										case XmlNodeType.EndElement:
											count--;
											break;
									}
									if (count == 0)
										break;
								}
							}
						}
						break;
					case XmlNodeType.Text: // seems to only get hit when dealing with arrays
						// Text content means the element holds a simple value; DeserializeText
						// converts it and moves on to this element's end tag.
						return DeserializeText(reader, type);
					case XmlNodeType.EndElement:
						return o;
					case XmlNodeType.Attribute:
						break;
				}
			}
			return o;
		}

		public object Deserialize(string xmlString, Type type)
		{
			object obj = null;
			// An empty string returns null without parsing. The StreamWriter writes UTF-8, which
			// the reader then detects.
			if (xmlString.Length > 0)
			{
				MemoryStream stream = new MemoryStream();
				StreamWriter sw = new StreamWriter(stream);
				sw.Write(xmlString);
				sw.Flush();
				stream.Position = 0;
				obj = Deserialize(stream, type);
				sw.Close();
				stream.Close();
			}
			return obj;
		}
		
		// assume target is simple or IMemberTypeEncoder
		// set target with attribute (fallback) or content or element
		public object DeserializeText(XmlTextReader reader, Type type)
		{
			object retVal = null;
			if (reader.IsEmptyElement == false && 
				(reader.NodeType != XmlNodeType.Text && reader.NodeType != XmlNodeType.Attribute))
				return null;

			if (type.Equals(typeof(Image)))
			{
				retVal = Decode(reader.Value);
			}
			else
			{
				try
				{
					if (C1.Util.CFTools.IsSimpleType(type))
					{
						string val = String.Empty;
						if (!reader.IsEmptyElement)
							val = reader.Value;
						retVal = C1.Util.CFTools.ConvertFromInvariantString(type, val);
					}
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			// move to element end for element content
			if (reader.NodeType == XmlNodeType.Text)
			{
				do 
				{
					if (!reader.Read())
						break;
				}
				while (reader.NodeType != XmlNodeType.EndElement);
			}
			return retVal;
		}

		/// <summary>
		/// Only the element's first attribute is checked for a type name; if nothing is found, the
		/// declared type is returned.
		/// </summary>
		private Type DeserializeType(XmlTextReader reader, Type type, IMemberTypeEncoder mte)
		{
			Type newType = null;
			if (reader.NodeType == XmlNodeType.Element)
			{
				reader.MoveToFirstAttribute();
				if (reader.LocalName == "type")
				{
					if (mte != null)
						newType = mte.StringToType(reader.Value);
					if (newType == null)
					{
						// A type named in the XML is kept only if it is assignable to the declared
						// type and is either in this assembly or a simple type.
						newType = Type.GetType(reader.Value); // type attr
						// only the chart's own types and the simple values written as text are taken
						if (newType != null && ((type != null && !type.IsAssignableFrom(newType))
							|| (newType.Assembly != typeof(Serializer).Assembly && !CFTools.IsSimpleType(newType))))
							newType = null;
					}
				}
				
				reader.MoveToElement();
				// Falls back to the element name itself, which matches how encoded collection
				// items are named when written.
				if (newType == null && mte != null)
					newType = mte.StringToType(reader.Name);
			}
			if (newType == null)
				return type;
			return newType;
		}
		
		/// <summary>
		/// Adds one value per child element and stops at the container's end tag; an empty element
		/// leaves the container unchanged.
		/// </summary>
		private void DeserializeArray(XmlTextReader reader, Type elementType, IList container)
		{
			if (reader.IsEmptyElement)
				return;
			if (reader.NodeType != XmlNodeType.Element)
				return;
			reader.MoveToElement();
			
			IMemberTypeEncoder encoder = null;
			// if target is IMemberTypeEncoder, give them first crack at type deserialization
			if (container is IMemberTypeEncoder)
				encoder = (IMemberTypeEncoder)container;

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						Type newType = DeserializeType(reader, elementType, encoder);
						// Each item is read with no existing instance, so a new object is created
						// for it.
						object val = Deserialize(reader, null, newType, null);
						// the array may be String, for example, when no element has contents in an array of Strings
						if (val == null)
							val = Activator.CreateInstance(newType);
						container.Add(val);
						break;
					case XmlNodeType.EndElement:
						return;
				}
			}
		}
		#endregion

		internal static string GetAssemblyQualifiedTypeName(Type type)
		{
			// Combines the full type name with the simple assembly name only, without version,
			// culture or key, so Type.GetType can resolve it by name.
			return type.FullName + "," + type.Assembly.GetName().Name;
		}
	}
}
