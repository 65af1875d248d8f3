using System;
using System.Text;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.IO;
using System.Text.RegularExpressions;

namespace C1.Web.iPhone
{
	// Contain members for IJsonSerializable interface.
	public class JsonSerializableHelper : IJsonSerializable
	{
		private WebControl _control;
		private IUrlResolutionService _urlResolutionService;

		public JsonSerializableHelper(WebControl control)
		{
			_control = control;
		}

		public JsonSerializableHelper(WebControl control, IUrlResolutionService urlResolutionService)
		{
			_control = control;
			_urlResolutionService = urlResolutionService;
		}

		public string DataFieldClientId
		{
			get
			{
				// Appends a fixed suffix to the control's ClientID, so a ClientID of Panel1 gives
				// Panel1__jsonserverstate.
				return _control.ClientID + "__jsonserverstate";
			}
		}

		public void RenderJsonDataField(HtmlTextWriter writer)
		{
			string jsonString = JsonHelper.ObjectToString(_control, _urlResolutionService);

			// The name gets an "_ffcache" suffix but the id does not, so the form value is posted
			// under the suffixed key that GetJsonData checks as its fallback.
			writer.AddAttribute(HtmlTextWriterAttribute.Name, DataFieldClientId + "_ffcache");
			writer.AddAttribute(HtmlTextWriterAttribute.Id, DataFieldClientId);
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
			writer.AddAttribute(HtmlTextWriterAttribute.Value, jsonString);
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
		}

		public Hashtable GetJsonData(System.Collections.Specialized.NameValueCollection postCollection)
		{
			// Uses a value posted under the bare key first, then one under the suffixed name. If
			// neither is present, it returns an empty Hashtable rather than null.
			if (string.IsNullOrEmpty(postCollection[DataFieldClientId]))
			{
				if (!string.IsNullOrEmpty(postCollection[this.DataFieldClientId + "_ffcache"]))
				{
					return JsonHelper.StringToObject(postCollection[this.DataFieldClientId + "_ffcache"]);
				}
				else
				{
					return new Hashtable();
				}
			}
			return JsonHelper.StringToObject(postCollection[DataFieldClientId]);
		}
	}

	public sealed class JsonHelper
	{
		private static MatchEvaluator _convertCharEvaluator;

		public static string ObjectToString(object obj, IUrlResolutionService urlResolutionService)
		{
			StringWriter sw = new StringWriter();
			JsonObjectSerializer serializer = new JsonObjectSerializer(sw, urlResolutionService);
			serializer.Serialize(obj);
			StringBuilder result = sw.GetStringBuilder();
			return result.ToString();
		}

		public static Hashtable StringToObject(string s)
		{
			// Empty or null text gives null. Null is also returned when the deserialized top-level
			// value is not a Hashtable.
			if(string.IsNullOrEmpty(s))
			{
				return null;
			}

			// Escapes are turned into characters before deserializing, so the deserializer sees
			// plain characters.
			s = FixUnicodeString(s);

			TextReader reader = new StringReader(s);
			JsonObjectDeserializer deserializer = new JsonObjectDeserializer(reader);
			object obj = deserializer.Deserialize();

			return obj as Hashtable;
		}

		internal static string FixUnicodeString(string s)
		{
			Regex regex = new Regex(@"\\[uU]([0-9A-F]{4})", RegexOptions.IgnoreCase);
			// The evaluator delegate is made once and kept in a static field, while the Regex is
			// rebuilt on every call.
			if (_convertCharEvaluator == null)
			{
				_convertCharEvaluator = new MatchEvaluator(ConvertCharEvaluator);
			}
			s = regex.Replace(s, _convertCharEvaluator);
			return s;
		}

		public JsonHelper()
		{
		}
		private static string ConvertCharEvaluator(Match match)
		{
			return ((char)int.Parse(match.Groups[1].Value, System.Globalization.NumberStyles.HexNumber)).ToString();
		}
	}
}
