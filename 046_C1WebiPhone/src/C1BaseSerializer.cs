using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Xml;
using System.IO;
using System.ComponentModel.Design;

namespace C1.Web.iPhone
{
	/// <summary>
	/// Serializer for any serializable object.
	/// </summary>
	/// <typeparam name="TControl">The type of control which is serialized.</typeparam>
	/// <typeparam name="TItem">The type of the item in the items-collection.</typeparam>
	/// <typeparam name="TICollectionOwner">The type of collection owner.</typeparam>
	public class C1BaseSerializer<TControl, TItem, TICollectionOwner> : IC1Serializable
	{
		/// <summary>
		/// Static is included so static public properties are walked and written alongside instance
		/// ones.
		/// </summary>
		BindingFlags BINDING_FLAGS = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
		Type _controlType;
		/// <summary>
		/// Default layout categories for common style properties; consulted only when a property
		/// has no LayoutAttribute and is declared on the root control type.
		/// </summary>
		Hashtable _attributes = CreateDefaultAttributesHashtable();
		protected readonly object SerializableObject;

		string _COMPANY_NAME = "C1.Web.iPhone.4";
		string _URN = "urn:C1.Web.iPhone.4";
		/// <summary>
		/// Layouts written under the previous namespace URN are still accepted on load.
		/// </summary>
		string _OLD_URN = "urn:C1.Web.iPhone.3";
		string _OLD_NAMESPACE = "C1.Web.iPhone";
		/// <summary>
		/// Initialize a new instance of <see cref="C1BaseSerializer"/>
		/// </summary>
		/// <param name="serializableObject">An instance of control to be serialized 
		/// in XML or deserialized from XML file onto the specified instance.</param>
		public C1BaseSerializer(object serializableObject){SerializableObject = serializableObject;}
		IComponent OwnerComponent;
		#region Constructors
		/// <summary>
		/// Initialize a new instance of <see cref="C1BaseSerializer"/>
		/// </summary>
		/// <param name="serializableObject">The object controlling the OwnerComponent.</param>
		/// <param name="ownerComponent">The <see cref="IComponent"/> whose site provides 
		/// the design-time services.</param>
		public C1BaseSerializer(object serializableObject, IComponent ownerComponent)
			: this(serializableObject)
		{
			this.OwnerComponent = ownerComponent;
		}

		IComponentChangeService ComponentChangeService;

		/// <summary>
		/// Initialize a new instance of <see cref="C1BaseSerializer"/>
		/// </summary>
		/// <param name="componentChangeService">The service notified about property changes while loading.</param>
		/// <param name="serializableObject">The object controlling the OwnerComponent.</param>
		public C1BaseSerializer(IComponentChangeService componentChangeService, object serializableObject): this(serializableObject)
		{
			this.ComponentChangeService = componentChangeService;
		}
		#endregion

		#region Public members

		/// <summary>
		/// Gets the serializable object.
		/// </summary>
		public object Serializable
		{
			get { return SerializableObject; }
		}

		#region LoadLayout(filename)
		/// <summary>
		/// Populates the control with the serializable object serialized in 
		/// the specified file.
		/// </summary>
		/// <remarks>
		/// <para>This method initializes the property values of the serializable object 
		/// based on description XML layout file, created by <see cref="SaveLayout"/> method.</para>
		/// <para>Properties are read by reflection. A <see cref="LayoutAttribute"/> on a property 
		/// or on its type, or the default layout category of common style properties, 
		/// decides whether the property is loaded. Template properties are loaded at design time only.</para>
		/// </remarks>
		/// <param name="filename">The full path to the settings file to restore.</param>
		public void LoadLayout(string filename)
		{
			LoadLayout(filename, LayoutType.All);
		}
		#endregion

		#region LoadLayout(stream)
		/// <summary>
		/// Populates the control with the serializable object serialized 
		/// to the specified stream.
		/// </summary>
		/// <remarks>
		/// <para>This method initializes the property values of the serializable object 
		/// based on description XML layout file, created by <see cref="SaveLayout"/> method.</para>
		/// <para>Properties are read by reflection. A <see cref="LayoutAttribute"/> on a property 
		/// or on its type, or the default layout category of common style properties, 
		/// decides whether the property is loaded. Template properties are loaded at design time only.</para>
		/// </remarks>
		/// <param name="stream">The Stream that contains the serialized data.</param>
		public void LoadLayout(Stream stream)
		{
			LoadLayout(stream, LayoutType.All);
		}
		#endregion

		#region SaveLayout(filename)
		/// <summary>
		/// Saves the layout information created using <see cref="P:Serializable"/> 
		/// property to the specified file.
		/// </summary>
		/// <remarks>
		/// <para>This method creates XML file that describes property values 
		/// of the serializable object associated with serializer.</para>
		/// <para>Properties are written by reflection. <see cref="LayoutAttribute"/> and 
		/// <see cref="SerializeAllAttribute"/> decide which properties are saved. 
		/// Template properties are saved at design time only.</para>
		/// </remarks>
		/// <param name="filename">The full path to the file name 
		/// that is the destination for the serialized data.</param>
		public void SaveLayout(string filename)
		{
			if (filename != null && filename.Length > 0)
			{
				FileStream stream = null;
				try
				{
					stream = new FileStream(filename, FileMode.Create);
					SaveLayout(stream);
				}
				finally
				{
					if (stream != null)
						stream.Close();
				}
			}
		}
		#endregion

		#region SaveLayout(stream)
		/// <summary>
		/// Saves the layout information created using <see cref="Serializable"/> 
		/// property to the specified stream.
		/// </summary>
		/// <remarks>
		/// <para>This method creates XML file that describes property values 
		/// of the serializable object associated with serializer.</para>
		/// <para>Properties are written by reflection. <see cref="LayoutAttribute"/> and 
		/// <see cref="SerializeAllAttribute"/> decide which properties are saved. 
		/// Template properties are saved at design time only.</para>
		/// </remarks>
		/// <param name="stream">The Stream that is the destination for the serialized data.</param>
		public void SaveLayout(Stream stream)
		{
			if (SerializableObject != null)
			{
				XmlTextWriter writer = new XmlTextWriter(stream, null);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();

				// The root element name is the full type name; ValidateStartObject compares
				// against the same string on load, so changing it breaks reading existing files.
				writer.WriteStartElement(SerializableObject.GetType().ToString(), _URN);

				// Must be set before WriteObject so nested calls know the root type.
				_controlType = SerializableObject.GetType();
				WriteObject(writer, SerializableObject);

				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
			}
		}
		#endregion

		#region LoadLayout(string filename, LayoutType layoutTypes)
		/// <summary>
		/// Populates the control with the serializable object serialized in 
		/// the specified file for the specified layout category.
		/// </summary>
		/// <remarks>
		/// <para>This method initializes the property values of the serializable object 
		/// based on description XML layout file, created by <see cref="SaveLayout"/> method.</para>
		/// <para>Properties are read by reflection. A <see cref="LayoutAttribute"/> on a property 
		/// or on its type, or the default layout category of common style properties, 
		/// decides whether the property is loaded. Template properties are loaded at design time only.</para>
		/// </remarks>
		/// <param name="filename">The full path to the file name to restore.</param>
		/// <param name="layoutTypes">The <see cref="LayoutType"/> to load from file.</param>
		public void LoadLayout(string filename, LayoutType layoutTypes)
		{
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(filename);
				ReadObject(reader, SerializableObject, layoutTypes);
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}
		#endregion

		#region LoadLayout(Stream stream, LayoutType layoutTypes)
		/// <summary>
		/// Populates the control with the serializable object serialized 
		/// to the specified stream for the specified layout type.
		/// </summary>
		/// <remarks>
		/// <para>This method initializes the property values of the serializable object 
		/// based on description XML layout file, created by <see cref="SaveLayout"/> method.</para>
		/// <para>Properties are read by reflection. A <see cref="LayoutAttribute"/> on a property 
		/// or on its type, or the default layout category of common style properties, 
		/// decides whether the property is loaded. Template properties are loaded at design time only.</para>
		/// </remarks>
		/// <param name="stream">The Stream that contains the serialized data.</param>
		/// <param name="layoutTypes">The <see cref="LayoutType"/> to load from stream.</param>
		public void LoadLayout(Stream stream, LayoutType layoutTypes)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			ReadObject(reader, SerializableObject, layoutTypes);
		}
		#endregion

		#region OnAddItem(object collection, object item)
		/// <summary>
		/// Occurs when a collection tries to add an element.
		/// </summary>
		/// <remarks>
		/// <para>It is useful when layout elements should not be instantiated,
		/// or element need to be created by specific way.</para>
		/// </remarks>
		/// <remarks>
		/// If implementation is handling the adding item operation itself, it should return
		/// true. Thereby deserializer will not do it. Returning false will leave default
		/// deserializer item adding process.
		/// </remarks>
		/// <param name="collection">A collection which receive the item.</param>
		/// <param name="item">An items want to me added in the collection.</param>
		/// <returns>Gets whether the implementation is handling collection's item adding operation itself or not.</returns>
		protected virtual bool OnAddItem(object collection, object item)
		{
			return false;
		}
		/// <summary>
		/// Occurs when a collection tries to clear.
		/// </summary>
		/// <remarks>
		/// <para>It is useful when collection items should not be cleared,
		/// or clear process using specific way, 
		/// for example layout elements should to be saved.</para>
		/// </remarks>
		/// <remarks>
		/// If implementation is handling the clearing operation itself, it should return
		/// true. Thereby deserializer will not do it. Returning false will leave default
		/// deserializer item clearing process.
		/// </remarks>
		/// <param name="collection">A collection which should be cleared.</param>
		/// <returns>Gets whether the implementation is handling collection's clearing operation itself or not.</returns>
		protected virtual bool OnClearItems(object collection)
		{
			return false;
		}
		#endregion

		#endregion

		#region Private members

		#region private class DesignerPanel

		internal class DesignerPanel: Panel, INamingContainer{public DesignerPanel():base(){}}
		#endregion

		#region private CreateDefaultAttributesHashtable()
		private static Hashtable CreateDefaultAttributesHashtable()
		{
			Hashtable hashtable = new Hashtable();

			hashtable.Add("BorderStyle",    LayoutType.Appearance);
			hashtable.Add("BackColor",      LayoutType.Appearance);
			hashtable.Add("BackImageUrl",   LayoutType.Appearance);
			hashtable.Add("BorderColor",    LayoutType.Appearance);
			hashtable.Add("BorderWidth",    LayoutType.Appearance);
			hashtable.Add("Font",           LayoutType.Appearance);
			hashtable.Add("ForeColor",      LayoutType.Appearance);
			hashtable.Add("Height",         LayoutType.Sizes);
			hashtable.Add("Width",          LayoutType.Sizes);
			hashtable.Add("CssClass",		LayoutType.Appearance);
			hashtable.Add("Wrap",			LayoutType.Appearance);

			hashtable.Add("HorizontalAlign",LayoutType.Appearance);

			return hashtable;
		}
		#endregion

		#region private ReadObject(XmlTextReader reader, object targetObject, LayoutType layoutTypes)

		private void ReadObject(XmlTextReader reader, object targetObject, LayoutType layoutTypes)
		{
			// Null resolver stops the reader from fetching external entities or DTDs while loading
			// a layout.
			reader.XmlResolver = null;
			reader.WhitespaceHandling = WhitespaceHandling.None;

			// Skips the declaration and comments so the reader sits on the root element for
			// validation.
			reader.MoveToContent();

			ValidateStartObject(reader, targetObject);

			// Recorded so ShouldSerializeProperty applies the default attribute table only to
			// properties reflected from the root type.
			_controlType = targetObject.GetType();

			ReadSimple(reader, targetObject, targetObject.GetType(), layoutTypes);
		}

		#endregion

		#region private ShouldSerializeProperty(object owner, PropertyInfo property, LayoutType layoutTypes)
		private bool ShouldSerializeProperty(object owner, PropertyInfo property, LayoutType layoutTypes)
		{
			// Style and size properties on the control or item types are always written, whatever
			// their LayoutAttribute says.
			if ((owner is TControl) ||
				(owner is TItem))
			{
				switch (property.Name)
				{
					#region style, template, font, etc... all about appearance
					case "ScrollSettings":
					case "BackColor":
					case "BorderColor":
					case "BorderWidth":
					case "BorderStyle":
					case "Font":
					case "ForeColor":
					case "CssClass":
					case "SkinID":
						return ((layoutTypes == LayoutType.All) || (layoutTypes == LayoutType.Appearance));
					#endregion

					#region size, padding, margin, etc...all about sizes
					case "Height":
					case "Width":
						return ((layoutTypes == LayoutType.All) || (layoutTypes == LayoutType.Sizes));
					#endregion
				}
			}
			return false;
		}
		#endregion

		#region private void ValidateStartObject(XmlTextReader reader, object targetObject)
		/// <summary>
		/// Accepts either the current or the previous URN, compared case-insensitively; a missing
		/// namespace is rejected.
		/// </summary>
		private bool ValidateStartObject(XmlTextReader reader)
		{
			if (reader.NamespaceURI != null) // possible attributes
			{
				if (reader.NamespaceURI.Equals(_URN, StringComparison.InvariantCultureIgnoreCase) ||  //do we have wright namespace
					reader.NamespaceURI.Equals(_OLD_URN, StringComparison.InvariantCultureIgnoreCase)) //or maybe it's the old one but still is supported
				{
					return true;
				}
			}
			return false;
		}

		private void ValidateStartObject(XmlTextReader reader, object targetObject)
		{
			// The element name must match the target type under either its own namespace or the
			// old one, and the URN must also match, otherwise loading stops with an exception.
			if (reader.Name == targetObject.GetType().Namespace + "." + targetObject.GetType().Name ||
				reader.Name == _OLD_NAMESPACE + "." + targetObject.GetType().Name) // validate start element because need to be first
			{
				if (ValidateStartObject(reader)) // validate version also 
					return;
			}
			throw new Exception(string.Format("Xml file does not contain information for current {0} version.", targetObject.GetType().Name));
		}
		#endregion

		#region private bool TryGetAttributes(object[] attribs, out LayoutType attribType)
		private bool TryGetAttributes(object[] attribs, out LayoutType attribType)
		{
			attribType = LayoutType.None;
			if (attribs != null && attribs.Length > 0)
			{
				// Only the first attribute is looked at; a non-LayoutAttribute there counts as no
				// attribute.
				LayoutAttribute attrib = attribs[0] as LayoutAttribute;
				if (attrib != null)
				{
					attribType = attrib.LayoutType;
					return true;
				}
			}
			return false;
		}
		#endregion

		#region private bool CanSerialize(Type targetType)
		/// <summary>
		/// A type with no LayoutAttribute is always written; one marked LayoutType.None never is.
		/// </summary>
		private bool CanSerialize(Type targetType)
		{
			object[] attribs = targetType.GetCustomAttributes(typeof(LayoutAttribute), false);

			LayoutType layoutType;
			bool findAttribute = TryGetAttributes(attribs, out layoutType);
			if (findAttribute == false)
			{
				// All properties must serialize
				return true;
			}
			else
			{
				// We have the custom criterion
				return (!(layoutType == LayoutType.None));
			}
		}
		#endregion

		private bool TryGetDefaultAttribute(string attributeName, out LayoutType layoutType)
		{
			layoutType = LayoutType.None;
			if (_attributes != null && _attributes[attributeName] != null)
			{
				layoutType = (LayoutType)_attributes[attributeName];
				return true;
			}
			return false;
		}

		#region private bool ShouldSerializeProperty(object instance, PropertyInfo property)

		/// <summary>
		/// Save-time filter. Properties without a LayoutAttribute follow SerializeAllAttribute on
		/// the owner's type; with none, they are written for non-WebControl owners and skipped for
		/// WebControls.
		/// </summary>
		private bool ShouldSerializeProperty(object owner, PropertyInfo property)
		{
			bool skipOwnerProperty = ShouldSerializeProperty(owner, property, LayoutType.All);
			if (skipOwnerProperty)
				return true;

			object[] attribs = property.GetCustomAttributes(typeof(LayoutAttribute), false);

			LayoutType propertyLayoutType;
			bool findAttribute = TryGetAttributes(attribs, out propertyLayoutType); // try to find the attribute

			attribs = owner.GetType().GetCustomAttributes(typeof(SerializeAllAttribute), true);
			bool defaultSerializeAll = ((attribs.Length > 0) && (((SerializeAllAttribute)attribs[0]).Value == true))
					|| ((attribs.Length == 0) && !(owner is WebControl));

			// With an attribute, any value other than None means the property is written.
			bool onSerializeProperty = ((!findAttribute) ? defaultSerializeAll : (propertyLayoutType != LayoutType.None) ? true : skipOwnerProperty);
			return onSerializeProperty;
		}

		private PropertyInfo[] RetrieveProperties(object instance)
		{
			if (instance != null)
			{
				Type objectType = instance.GetType();
				return objectType.GetProperties(BINDING_FLAGS);
			}
			else return new PropertyInfo[] { };
		}
		#endregion

		#region private bool IsSimple(PropertyInfo property, object value)
		/// <summary>
		/// Value types, strings, collections and Type objects are not recursed into as nested
		/// objects.
		/// </summary>
		private bool IsSimple(PropertyInfo property, object value)
		{
			return ((property.PropertyType.IsPrimitive) ||
					(property.PropertyType.IsValueType) ||
					(value is ICollection) ||
					(value is string) ||
					(value.GetType() == Type.GetType("System.RuntimeType")));
		}
		#endregion

		#region private WriteCollectionItem(XmlTextWriter writer, object collection)
		private void WriteCollectionItem(XmlTextWriter writer, object collection)
		{
			// Each item becomes an element named by its encoded full type name, which the loaders
			// decode with Type.GetType.
			foreach (object item in (ICollection)collection)
			{
				Type itemType = item.GetType();
				if (CanSerialize(itemType))
				{
					TypeConverter converter = TypeDescriptor.GetConverter(itemType);
					writer.WriteStartElement(System.Xml.XmlConvert.EncodeName(itemType.FullName));
					// Serializable items with a string converter are written as text; others are
					// written property by property.
					if (itemType.IsSerializable && converter.CanConvertTo(typeof(string)))
					{
						writer.WriteString(converter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, item));
					}
					else
					{
						WriteObject(writer, item);
					}
					writer.WriteEndElement();
				}
			}
		}
		#endregion

		#region private WriteObject(XmlTextWriter writer, object targetObject)
		private void WriteObject(XmlTextWriter writer, object targetObject)
		{
			PropertyInfo[] targetProperties = RetrieveProperties(targetObject);
			foreach (PropertyInfo property in targetProperties)
			{
				// check serialized object whether will be use it
				if (ShouldSerializeProperty(targetObject, property))
				{
					if (CanSerialize(property.PropertyType) == false)
						continue;
					if (property.CanRead == false)
						continue;

					object value = property.GetValue(targetObject, null);

					if (value == null)
						continue;
					// A property returning its own owner would recurse forever; the rest of this
					// object's properties are then skipped as well.
					if (value.Equals(targetObject))
					{// it means infinity cycle
						return;
					}

					if (value is ITemplate)
					{
						// Templates are written only outside a live request, where the designer
						// host can persist them.
						if (HttpContext.Current == null)
						{
							writer.WriteStartElement(property.Name);
							string templateDesignerState = GetDesignerStateForTemplate((ITemplate)value);

							// The UTF-32 URL encoding must match the decode in ReadSimple.
							templateDesignerState = HttpUtility.UrlEncode(templateDesignerState, Encoding.UTF32);

							writer.WriteRaw(templateDesignerState);
							writer.WriteEndElement();
						}
					}
					else if (!IsSimple(property, value) && this.RetrieveProperties(value).Length > 0)
					{
						writer.WriteStartElement(property.Name);
						WriteObject(writer, value);
						writer.WriteEndElement();
					}
					else if (value is ICollection)
					{ // collection
						writer.WriteStartElement(property.Name);
						WriteCollectionItem(writer, value);
						writer.WriteEndElement();
					}
					else
					{// convertable element
						TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());
						// Read-only convertible values are skipped, because they could not be set
						// back on load.
						if (converter.CanConvertTo(typeof(string)) && property.CanWrite)
						{
							writer.WriteStartElement(property.Name);
							writer.WriteString(converter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, value));
							writer.WriteEndElement();
						}
					}
				}
			}
		}
		#endregion

		#region private object ReadSimple(XmlTextReader reader, object targetObject, Type valueType)
		/// <summary>
		/// Reads the element at the reader position into a value of valueType. targetObject is the
		/// existing value to fill, or null to create one. The method returns at the matching end
		/// element.
		/// </summary>
		private object ReadSimple(XmlTextReader reader, object targetObject, Type valueType, LayoutType layoutTypes)
		{
			if (valueType == null) return null;

			#region ITemplate
			if (valueType == typeof(ITemplate))
			{
				// Templates are parsed only at design time; inside a request this returns null and
				// the property keeps its value.
				if (HttpContext.Current != null) return null;

				IDesignerHost designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
				string templateContent = reader.ReadString();
				templateContent = HttpUtility.UrlDecode(templateContent, Encoding.UTF32);
				return ControlParser.ParseTemplate(designerHost, templateContent);
			}
			#endregion

			#region array and collections
			if (valueType.IsArray)
			{
				ArrayList items = new ArrayList();
				ReadCollectionItems(reader, items, layoutTypes);
				// Items are collected untyped and then copied into an array of the element type.
				return items.ToArray(valueType.GetElementType());
			}
			else if (valueType == typeof(ControlCollection))
			{
				if (targetObject == null) return null;

				IStateManager stateManager = targetObject as IStateManager;

				if (stateManager != null)
					stateManager.TrackViewState();

				// Controls are added into the existing collection; with no existing collection the
				// method returns null.
				ReadCollectionItems(reader, (ControlCollection)targetObject, layoutTypes);
				return targetObject;
			}
			else if (valueType.GetInterface("IList") != null)
			{
				// Lists are filled in place when present; otherwise a new one is made and must
				// have a parameterless constructor.
				if (targetObject == null)
					targetObject = Activator.CreateInstance(valueType);

				IStateManager stateManager = targetObject as IStateManager;

				if (stateManager != null)
					stateManager.TrackViewState();

				ReadCollectionItems(reader, (IList)targetObject, layoutTypes);
				return targetObject;
			}
			#endregion

			// Moves back from an attribute to its element so IsEmptyElement refers to the element.
			if (reader.NodeType == XmlNodeType.Element)
				reader.MoveToElement(); // necessary for items contained tag's attributes

			if (reader.IsEmptyElement)
				return ReadEmptyElement(reader, valueType);

			// Steps into the element, so the loop reads its children (or its text).
			reader.Read();
			while (true)
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:

						#region targetObject
						if (targetObject == null)
							targetObject = Activator.CreateInstance(valueType);
						#endregion

						#region property

						// Each child element name is matched to a public property of valueType;
						// unknown names are skipped together with their subtree.
						PropertyInfo property = valueType.GetProperty(reader.LocalName, BINDING_FLAGS);

						if (property != null && ShouldSerializeProperty(property, layoutTypes) && CanSerialize(property.PropertyType, layoutTypes))
						{
							try
							{
								object obj = property.GetValue(targetObject, null);
								object objValue = ReadSimple(reader, obj, property.PropertyType, layoutTypes);

								if (property.CanWrite && objValue != null)
								{
									// An equal result is not set again and raises no change
									// notifications, which also keeps in-place filled collections
									// from being reassigned.
									if (objValue.Equals(obj))
										break;

									// Changing/Changed wrap the set so the designer can record it
									// for undo and mark the document modified.
									object oldValue = null;
									if (this.ComponentChangeService != null)
									{
										oldValue = property.GetValue(targetObject, null);
										this.ComponentChangeService.OnComponentChanging(
											targetObject,
											TypeDescriptor.GetProperties(targetObject)[reader.LocalName]);
									}
									property.SetValue(targetObject, objValue, null);
									if (this.ComponentChangeService != null)
									{
										this.ComponentChangeService.OnComponentChanged(
											targetObject,
											TypeDescriptor.GetProperties(targetObject)[reader.LocalName],
											oldValue,
											objValue);
									}
								}
							}
							catch (Exception ex)
							{
								throw (new HttpException(":::" + ex.Message + "," + ex.StackTrace));
							}
						}
						else
						{
							// Skips the unwanted subtree by counting depth, treating empty
							// elements as self-closing, so the reader ends on its end element.
							if (reader.IsEmptyElement == false)
							{ // the new line handle
								int depth = 1;
								while ((depth > 0) && (reader.Read()))
								{
									switch (reader.NodeType)
									{
										case XmlNodeType.Element:
											if (!reader.IsEmptyElement)
												depth++;
											break;
										case XmlNodeType.EndElement:
											depth--;
											break;
									}
								}
							}
						}

						#endregion
						break;
					case XmlNodeType.Text:
						// Text content means a converter-backed value rather than nested
						// properties.
						return ReadEmptyElement(reader, valueType);
					case XmlNodeType.EndElement:
						return targetObject;
					case XmlNodeType.Attribute:
					default:
						break;
				}

				if (reader.Read() == false) break;
			}
			return targetObject;
		}

		#endregion

		#region private bool ShouldSerializeProperty(PropertyInfo property)

		/// <summary>
		/// Load-time filter. An explicit LayoutAttribute must share a bit with layoutTypes. Without
		/// one, root-control properties use the default table, and all other properties always
		/// load.
		/// </summary>
		private bool ShouldSerializeProperty(PropertyInfo property, LayoutType layoutTypes)
		{
			LayoutType appliedLayoutTypes;

			object[] attribs = property.GetCustomAttributes(typeof(LayoutAttribute), false);
			bool findAttribute = TryGetAttributes(attribs, out appliedLayoutTypes);

			if (findAttribute == false)
			{
				if (property.ReflectedType == _controlType)
				{
					findAttribute = TryGetDefaultAttribute(property.Name, out appliedLayoutTypes);
					if (findAttribute == false)
						return true;

					// For example, Height maps to Sizes, so it loads for Sizes or All but not for
					// Appearance.
					return (layoutTypes & appliedLayoutTypes) != 0 && appliedLayoutTypes != LayoutType.None;
				}
				return true;
			}
			// We have the custom criterion
			return (layoutTypes & appliedLayoutTypes) != 0 && appliedLayoutTypes != LayoutType.None;
		}
		#endregion

		#region private bool CanSerialize(Type targetType, LayoutType layoutTypes)
		private bool CanSerialize(Type targetType, LayoutType layoutTypes)
		{
			object[] attribs = targetType.GetCustomAttributes(typeof(LayoutAttribute), false);

			LayoutType propertyLayoutType;
			bool findAttribute = TryGetAttributes(attribs, out propertyLayoutType);
			if (findAttribute == false)
			{
				// All properties should be serialized
				return true;
			}
			// We have the custom criterion
			return (layoutTypes & propertyLayoutType) != 0 && (propertyLayoutType != LayoutType.None);
		}
		#endregion

		#region private ReadEmptyElement(XmlTextReader reader, Type valueType)
		private object ReadEmptyElement(XmlTextReader reader, Type valueType)
		{
			object returnObject = null;

			TypeConverter typeConverter = TypeDescriptor.GetConverter(valueType);
			if (typeConverter != null && typeConverter.CanConvertTo(typeof(string)))
			{
				// An empty element is converted from an empty string; a conversion failure yields
				// null, so the property is left unchanged.
				string textAttrib = reader.IsEmptyElement ? string.Empty : reader.Value;
				try
				{
					returnObject = typeConverter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, textAttrib);
				}
				catch { }
			}
			// Moves to the end element so the caller's loop continues after this value.
			if (reader.NodeType == XmlNodeType.Text)
			{
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement)) ;
			}
			return returnObject;
		}
		#endregion

		#region private void ReadCollectionItems(XmlTextReader reader, ControlCollection collection, LayoutType layoutTypes)
		private void ReadCollectionItems(XmlTextReader reader, ControlCollection collection, LayoutType layoutTypes)
		{
			// With LayoutType.None the collection is left as it is and nothing is read.
			if (layoutTypes == LayoutType.None) return;

			// The collection is cleared before reading unless an override takes over; an empty
			// element therefore leaves it empty.
			if (OnClearItems(collection) == false)
				collection.Clear();

			if (reader.IsEmptyElement || (reader.NodeType != XmlNodeType.Element)) return;
			reader.MoveToElement();  // necessary for items contained tag's attributes

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// An unresolved type name falls back to object, and the cast to Control
						// then throws.
						Type type = Type.GetType(System.Xml.XmlConvert.DecodeName(reader.LocalName));
						if (type == null)
							type = typeof(object);

						Control value = (Control)ReadSimple(reader, null, type, layoutTypes);

						if (OnAddItem(collection, value) == false)
							collection.Add(value);

						break;
					case XmlNodeType.EndElement:
						return;
				}
			}
		}
		#endregion

		#region private void ReadCollectionItems(XmlTextReader reader, IList collection, LayoutType layoutTypes)
		private void ReadCollectionItems(XmlTextReader reader, IList collection, LayoutType layoutTypes)
		{
			if (OnClearItems(collection) == false)
			{
				if (collection is C1ObservableItemCollection<TICollectionOwner, TItem>)
					((C1ObservableItemCollection<TICollectionOwner, TItem>)collection).Clear();
				else
					collection.Clear();
			}

			if (reader.IsEmptyElement || (reader.NodeType != XmlNodeType.Element)) return;
			reader.MoveToElement();  // necessary for items contained tag's attributes

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:

						// Item element names are resolved against the fixed assembly name appended
						// below.
						string attributeName = reader.LocalName.Replace(_URN, _OLD_NAMESPACE);
						Type type = Type.GetType(XmlConvert.DecodeName(
							attributeName) + "," + XmlConvert.DecodeName(_COMPANY_NAME));
						if (type == null)
							type = typeof(object);

						object value = ReadSimple(reader, null, type, layoutTypes);

						if (OnAddItem(collection, value) == false)
						{
							if (collection is C1ObservableItemCollection<TICollectionOwner, TItem>)
								((C1ObservableItemCollection<TICollectionOwner, TItem>)collection).Add((TItem)value);
							else
								collection.Add(value);
						}
						break;
					case XmlNodeType.EndElement:
						return;
				}
			}
		}
		#endregion

		#region Template support
		/// <summary>
		/// Renders the template into a throwaway naming container and persists its controls as
		/// markup through the designer host; with no host the result is empty.
		/// </summary>
		private string GetDesignerStateForTemplate(ITemplate template)
		{
			DesignerPanel templateContainer = new DesignerPanel();
			templateContainer.ID = "_itemplate";
			template.InstantiateIn(templateContainer);

			if (HttpContext.Current != null)
				// WebFormsDesigner scenario, parsing not supported yet!
				return "";

			// VS scenario
			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
			if (host != null)
			{
				StringBuilder html = new StringBuilder(1024);
				foreach (Control control in templateContainer.Controls)
				{
					html.Append(ControlPersister.PersistControl(control, host));
				}
				return html.ToString();
			}
			return "";
		}
		#endregion

		private object GetService(Type serviceType)
		{
			ISite site = null;
			if (OwnerComponent != null)
			{
				// Both branches cast to WebControl, so the owner or the serializable object must
				// be a WebControl.
				site = Common.GetSite((WebControl)OwnerComponent);
			}
			else
			{
				site = Common.GetSite((WebControl)SerializableObject);
			}

			if (site != null)
			{
				return site.GetService(serviceType);
			}
			return null;
		}

		#endregion
	}
}
