/*
 * Serializes values to JSON text on a wrapped writer, tracking nested arrays and objects on a
 * stack of scopes whose element counts decide where ", " separators go. Callers open a container
 * with StartArray or StartObject, write entries (in objects a WriteName before each value), and
 * close it with EndObject, which pops whichever kind of scope is on top. WriteValue(object)
 * dispatches on the runtime type, recursing into dictionaries, collections and, for any other
 * object, the properties marked with JsonAttribute. Output passes through a LookaheadTextWriter
 * created with stripIndent true, so line breaks come out as carriage returns with no leading
 * spaces.
 */
namespace C1.Web.iPhone {
	using System;
	using System.IO;
	using System.Globalization;
	using System.Collections;
	using System.ComponentModel;
	using System.Reflection;
	using System.Text;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Drawing;

	internal sealed class JsonWriter {
		/// <summary>
		/// The innermost open container is on top; the stack is empty when writing at top level.
		/// </summary>
		private System.Collections.Generic.Stack<JsonScope> scopes;
		private LookaheadTextWriter writer;
		/// <summary>
		/// May be null, in which case URL-typed properties are written unchanged.
		/// </summary>
		private IUrlResolutionService urlResolutionSvc;

		public JsonWriter(TextWriter writer, IUrlResolutionService urlResolutionSvc) {
			this.writer = new LookaheadTextWriter(writer, true);
			this.scopes = new System.Collections.Generic.Stack<JsonScope>();
			this.urlResolutionSvc = urlResolutionSvc;
		}

		/// <summary>
		/// Closes arrays as well as objects: the closing bracket is chosen from the popped scope's
		/// type.
		/// </summary>
		public void EndObject() {
			if (this.scopes.Count == 0) {
				throw new InvalidOperationException("No active scope to end.");
			}
			this.writer.WriteLine();
			// Indent drops after the line break but before the bracket is written, so the deferred
			// indentation of that line uses the outer level.
			this.writer.Indent--;
			JsonScope scopeRoot = this.scopes.Pop();
			if (scopeRoot.Type == JsonType.Array) {
				this.writer.Write("]");
			}
			else {
				this.writer.Write("}");
			}
		}

		/// <summary>
		/// This method escapes control characters using its two character
		/// escape sequences where possible (like "\r") and falls back on 4-digit
		/// hex values (like "\u201b") where no short form exists.
		/// </summary>
		/// <param name="text">The text to escape.</param>
		/// <returns>The escape result.</returns>
		private static string EscapeStringAlt(string text) {
			// null is empty
			if (String.IsNullOrEmpty(text)) {
				return String.Empty;
			}

			// result stays null until the first character that needs escaping; index marks where
			// the pending run of plain characters starts and nextIndex holds its length.
			StringBuilder result = null;
			int index = 0;
			int nextIndex = 0;
			// Example "a\tb": 'a' makes the run length 1; at the tab, "a" is flushed, index
			// becomes 2 and "\\t" is appended; the trailing "b" is flushed after the loop, giving
			// a\tb with a literal backslash.
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];

				//     C R I T I C A L   P O R T I O N 
				if (
					c == '\r' ||
					c == '\t' ||
					c == '"' ||
					c == '\'' ||
					c == '\\' ||
					c == '\r' ||
					(c < ' ' || c > 127)) {
					// Capacity is the input length plus room for one escape sequence; the builder
					// grows beyond that as needed.
					if (result == null) {
						result = new StringBuilder(text.Length + 6);
					}
					// copy chars from the original text to the string up to
					// the current index
					if (nextIndex > 0) {
						// Flush the run of plain characters seen since the previous escape before
						// this character's own output is appended.
						result.Append(text, index, nextIndex);
					}
					index = i + 1;
					nextIndex = 0;
				}

				switch (c) {
					case '\'':
						result.Append("'");
						break;
					case '\\':
						result.Append("\\\\");
						break;
					case '\t':
						result.Append("\\t");
						break;
					case '\n':
						result.Append("\\n");
						break;
					case '\r':
						result.Append("\\r");
						break;
					case '"':
						result.Append("\\\"");
						break;
					default:
						if (c < ' ' || c > 127) {
							result.AppendFormat(CultureInfo.InvariantCulture, "\\u{0:x4}", (int) c);
						}
						else {
							nextIndex++;
						}
						break;
				}
			}

			// if no chars escaped
			if (result == null) {
				// Nothing needed escaping, so the input instance itself is returned with no copy
				// made.
				return text;
			}

			// Copy any elements plus the current element to the string buffer
			if (nextIndex > 0) {
				// Append the run of plain characters that follows the last escaped character.
				result.Append(text, index, nextIndex);
			}

			return result.ToString();
		}

		//     E N D   O F   C R I T I C A L   P O R T I O N

		public void StartArray() {
			StartContainerScope(JsonType.Array);
		}

		public void StartObject() {
			StartContainerScope(JsonType.Object);
		}

		/// <summary>
		/// Inside an array, a comma precedes the new container unless it is the first element; the
		/// parent's count is bumped in either kind of scope, which in an object comes on top of the
		/// bump WriteName made, keeping the count nonzero.
		/// </summary>
		private void StartContainerScope(JsonType type) {
			if (this.scopes.Count != 0) {
				JsonScope prevScope = this.scopes.Peek();
				if (prevScope.Type == JsonType.Array && prevScope.ElementCount != 0) {
					this.writer.Write(", ");
				}
				prevScope.ElementCount++;
			}
			JsonScope currentScope = new JsonScope(type);
			this.scopes.Push(currentScope);
			if (type == JsonType.Array) {
				this.writer.Write("[");
			}
			else {
				this.writer.Write("{");
			}
			// Raising Indent before the line break means the container's contents start on a new,
			// deeper line.
			this.writer.Indent++;
			this.writer.WriteLine();
		}

		/// <param name="name">the literal (unquoted) value that will be written, e.g. "1234", "false"</param>
		private void WriteValue(string name, bool requireStringEscape) {
			// Only arrays get separators here; in objects WriteName has already written the comma.
			// The text is written verbatim, so callers escape it first, and requireStringEscape
			// only decides whether quotes surround it.
			if (this.scopes.Count != 0) {
				JsonScope currentScope = this.scopes.Peek();
				if (currentScope.Type == JsonType.Array) {
					if (currentScope.ElementCount != 0) {
						this.writer.Write(", ");
					}
					currentScope.ElementCount++;
				}
			}
			if (requireStringEscape) {
				this.writer.Write('"');
			}
			this.writer.Write(name);
			if (requireStringEscape) {
				this.writer.Write('"');
			}
		}

		/// <remarks>Use only within an object scope.</remarks>
		public void WriteName(string name) {
			// Null and empty names are both rejected; a name that passes is written without any
			// escaping.
			if (String.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			if (this.scopes.Count == 0) {
				throw new InvalidOperationException("No active scope to write into.");
			}
			if (this.scopes.Peek().Type != JsonType.Object) {
				throw new InvalidOperationException("Names can only be written into Object scopes.");
			}
			JsonScope currentScope = this.scopes.Peek();
			if (currentScope.Type == JsonType.Object) {
				// A comma precedes every name except the first in this object.
				if (currentScope.ElementCount != 0) {
					this.writer.Write(", ");
				}
				currentScope.ElementCount++;
			}
			this.writer.Write("\"");
			this.writer.Write(name);
			this.writer.Write("\"");
			this.writer.Write(": ");
		}

		public void WriteBool(bool value) {
			this.WriteValue(value ? "true" : "false", false);
		}

		public void WriteCollection(ICollection value) {
			// Null and empty collections both become [] and open no scope.
			if (value == null || value.Count == 0) {
				this.WriteValue("[]", false);
				return;
			}
			this.StartArray();
			foreach (object obj in value) {
				// Items reporting IsEmpty are left out, so the array can be shorter than the
				// collection, or even empty.
				IJsonEmptiable emptiable = obj as IJsonEmptiable;
				if (emptiable == null || !emptiable.IsEmpty) {
					this.WriteValue(obj);
				}
			}
			this.EndObject();
		}

		public void WriteDictionary(IDictionary value) {
			if (value == null || value.Count == 0) {
				this.WriteValue("{}", false);
				return;
			}
			this.StartObject();
			foreach (DictionaryEntry entry in value) {
				// Every key must be a non-empty string; any other key throws after the opening
				// brace and earlier entries have already been written.
				string key = entry.Key as string;
				if (String.IsNullOrEmpty(key)) {
					throw new ArgumentException("Key of unsupported type contained in Hashtable.");
				}

				// An entry whose value is an IJsonEmptiable reporting IsEmpty is omitted, name
				// included.
				IJsonEmptiable emptiable = entry.Value as IJsonEmptiable;
				if (emptiable == null || !emptiable.IsEmpty) {
					WriteName(key);
					WriteValue(entry.Value);
				}
			}
			this.EndObject();
		}

		public void WriteDateTime(DateTime value) {
			// e.g. "2007-10-26T18:37:02:845Z"

			string jsonValue;
			// Components are written as they stand with no time-zone conversion before the Z, and
			// a colon separates seconds from milliseconds.
			jsonValue = PadInt(value.Year, 4) + "-" + PadInt(value.Month, 2) + "-" + PadInt(value.Day, 2) +
				"T" + PadInt(value.Hour, 2) + ":" + PadInt(value.Minute, 2) + ":" + PadInt(value.Second, 2) + ":" + PadInt(value.Millisecond, 3) +
				"Z";

			this.WriteValue(jsonValue, true);
		}

		/// <summary>Extend a decimal number to a fixed number of digits with leading 0s</summary>
		private string PadInt(int num, int digits) {
			// num.ToString() follows the current culture; padding only prepends zeros, so
			// PadInt(7, 3) gives "007" and a value already long enough is returned unchanged.
			string rValue = num.ToString();
			while (rValue.Length < digits) {
				rValue = "0" + rValue;
			}
			return rValue;
		}

		public void WriteInt(int value) {
			this.WriteValue(value.ToString(CultureInfo.InvariantCulture), false);
		}

		public void WriteInt(Enum value) {
			// Unboxes to the numeric value, so enums are written as numbers rather than names.
			int enumValue = (int) (object) value;
			this.WriteValue(enumValue.ToString(CultureInfo.InvariantCulture), false);
		}

		public void WriteValue(object obj) {
			if (obj == null) {
				this.WriteValue("null", false);
				return;
			}

			// Order matters: IDictionary is tested before ICollection because every IDictionary is
			// also an ICollection.
			if (obj is bool) {
				this.WriteBool((bool) obj);
			}
			else if (obj is int) {
				this.WriteInt((int) obj);
			}
			else if (obj is float) {
				this.WriteFloat((float) obj);
			}
			else if (obj is double) {
				this.WriteDouble((double) obj);
			}
			else if (obj is DateTime) {
				this.WriteDateTime((DateTime) obj);
			}
			else if (obj is string) {
				this.WriteString((string) obj);
			}
			else if (obj is char) {
				this.WriteChar((char) obj);
			}
			else if (obj is Unit) {
				// An empty Unit is written as an empty string instead of its ToString form.
				this.WriteString(((Unit) obj).IsEmpty ? "" : ((Unit) obj).ToString());
			}
			else if (obj is IDictionary) {
				this.WriteDictionary((IDictionary) obj);
			}
			else if (obj is ICollection) {
				this.WriteCollection((ICollection) obj);
			}
			else if (obj is Enum) {
				this.WriteInt((Enum) obj);
			}
			else if (obj is Color) {
				this.WriteColor((Color) obj);
			}

			else {
				// Serialize anything else
				this.StartObject();

				// Fallback: writes an object of name/value pairs from TypeDescriptor, keeping only
				// properties whose JsonAttribute reports IsSerializableToJson.
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(obj);
				JsonAttribute jsonAttr;
				object value;
				IJsonEmptiable emptiableStep;
				EditorAttribute editAttr;
				UrlPropertyAttribute urlAttr;
				foreach (PropertyDescriptor pd in properties) {
					jsonAttr = (JsonAttribute) pd.Attributes[typeof(JsonAttribute)];
					if (jsonAttr == null || !jsonAttr.IsSerializableToJson) {
						continue;
					}

					value = pd.GetValue(obj);

					// anticipate the possibility of a custom property type as an IJsonEmptiable
					emptiableStep = value as IJsonEmptiable;

					// With IsSkipIfEmpty, a property is omitted when null, equal to the
					// attribute's EmptyValue as judged by IsValueEmpty, or an IJsonEmptiable
					// reporting IsEmpty.
					if (jsonAttr.IsSkipIfEmpty &&
						(value == null || IsValueEmpty(value, jsonAttr.EmptyValue) ||
						(emptiableStep != null && emptiableStep.IsEmpty))) {
						continue;
					}

					// resolve url properties against the rendering url
					if (urlResolutionSvc != null && value != null) {
						editAttr = (EditorAttribute) pd.Attributes[typeof(EditorAttribute)];
						urlAttr = (UrlPropertyAttribute) pd.Attributes[typeof(UrlPropertyAttribute)];
						// A property counts as a URL when its editor type name contains
						// ImageUrlEditor or it carries UrlPropertyAttribute; its string form is
						// then replaced by the service's client URL.
						if ((editAttr != null && editAttr.EditorTypeName.IndexOf("ImageUrlEditor") != -1) ||
							urlAttr != null) {
							value = urlResolutionSvc.ResolveClientUrl(value.ToString());
						}
					}

					WriteName(pd.Name);
					// Nested objects and collections go through the same rules recursively.
					WriteValue(value);
				}
				EndObject();
			}
		}

		/// <summary>Compares a property value against the empty value declared for it.</summary>
		private bool IsValueEmpty(object value, object emptyValue) {
			// Each branch compares only when both sides have the expected types; other
			// combinations fall through to the final comparison.
			if (value is bool && emptyValue is bool) {
				return ((bool) value == (bool) emptyValue);
			}
			else if (value is int && emptyValue is int) {
				return ((int) value == (int) emptyValue);
			}
			else if (value is float && emptyValue is float) {
				return ((float) value == (float) emptyValue);
			}
			else if (value is DateTime && emptyValue is DateTime) {
				return ((DateTime) value == (DateTime) emptyValue);
			}
			else if (value is string && emptyValue is string) {
				return ((string) value == (string) emptyValue);
			}
			else if (value is Enum && emptyValue is Enum) {
				int enumValue = (int) value;
				int emptyEnumValue = (int) emptyValue;
				return enumValue == emptyEnumValue;
			}
			else if (value is Color) {
				// The empty value may be a Color or a string converted with
				// C1WebColorConverter.ToColor; with neither, the color counts as empty only when
				// Color.IsEmpty is true.
				if (emptyValue is Color) {
					return ((Color) value).Equals((Color) emptyValue);
				}

				string cmpColor = emptyValue as string;
				if (cmpColor != null) {
					Color other = C1WebColorConverter.ToColor(cmpColor);
					return ((Color) value).Equals(other);
				}

				return ((Color) value).IsEmpty;
			}
			else if (value is Unit && emptyValue is string) {
				string cmpUnit = (string) emptyValue;
				// An empty string matches an empty Unit directly; otherwise the string is parsed
				// as a Unit and compared with the value.
				if (cmpUnit == "") {
					if (((Unit) value).IsEmpty) {
						return true;
					}
				}

				Unit other = Unit.Parse((string) emptyValue);
				return other.Equals((Unit) value);
			}
			else {
				// Both operands are object here, so this compares references, not values.
				return value == emptyValue;
			}
		}

		public void WriteFloat(float value) {
			this.WriteValue(value.ToString(CultureInfo.InvariantCulture), false);
		}

		public void WriteDouble(double value) {
			this.WriteValue(value.ToString(CultureInfo.InvariantCulture), false);
		}

		public void WriteChar(char value) {
			// a char is serialized like a string, but quotes are always written
			this.WriteValue(EscapeStringAlt(value.ToString()), true);
		}

		public void WriteString(string value) {
			// A null string becomes the bare literal null rather than quoted text.
			if (value == null) {
				this.WriteValue("null", false);
				return;
			}

			// quotes are always written
			this.WriteValue(EscapeStringAlt(value), true);
		}

		public void WriteColor(Color value) {
			// Colors are written as the quoted string produced by
			// C1WebColorConverter.ToStringHexColor.
			this.WriteValue(EscapeStringAlt(C1WebColorConverter.ToStringHexColor(value)), true);
		}

		private sealed class JsonScope {
			/// <summary>
			/// Only compared against zero to decide whether a separator comes first, so its exact
			/// size carries no meaning.
			/// </summary>
			private int elementCount;
			private JsonType type;

			public JsonScope(JsonType type) {
				this.type = type;
			}

			public int ElementCount {
				get {
					return this.elementCount;
				}
				set {
					this.elementCount = value;
				}
			}

			public JsonType Type {
				get {
					return this.type;
				}
			}
		}

		private enum JsonType {
			Array = 0,
			Object = 1,
		}
	}
}
