using System.Collections;

namespace C1.Util.Localization
{
	/// <summary>
	/// Localization string tables.
	/// </summary>
	internal class StringTables
	{
		/// <summary>
		/// Initializes translation tables for given locale argument.
		/// </summary>
		internal static void InitTables(Hashtable _htDesc, 
			Hashtable _htCat, 
			Hashtable _htGetStr, 
			Hashtable _htForms, 
			string localearg)
		{
			// Only a locale beginning with "ja" adds entries, and only to _htGetStr. The other
			// three tables are never touched here. Locales beginning with "en" and all other
			// locales return with every table left as passed in. A null locale fails at
			// StartsWith. Keys are the English messages exactly, so a lookup must match them
			// character for character. Hashtable.Add throws on a duplicate key, so calling this
			// twice with the same, already filled table throws. An existing key with the same text
			// also makes the call throw.
			string locale = localearg;
			// Check for English locale
			if (locale.StartsWith("en"))
				return;
	
			// Check for Japanese locale
			if (locale.StartsWith("ja"))
			{
				// "Alarm zones must have unique names."
				_htGetStr.Add("Alarm zones must have unique names.", "\u30a2\u30e9\u30fc\u30e0\u30be\u30fc\u30f3\u540d\u306f\u4e00\u610f\u3067\u306a\u3051\u308c\u3070\u306a\u308a\u307e\u305b\u3093\u3002");
	
				// "An array is required"
				_htGetStr.Add("An array is required", "\u914d\u5217\u304c\u5fc5\u8981\u3067\u3059");
	
				// "Array types are not valid in this case"
				_htGetStr.Add("Array types are not valid in this case", "\u914d\u5217\u306e\u5f62\u5f0f\u304c\u6b63\u3057\u304f\u3042\u308a\u307e\u305b\u3093");
	
				// "Double value < Single.NegativeInfinity"
				_htGetStr.Add("Double value < Single.NegativeInfinity", "\u500d\u7cbe\u5ea6\u5024 < Single.NegativeInfinity");
	
				// "Double value > Single.PositiveInfinity"
				_htGetStr.Add("Double value > Single.PositiveInfinity", "\u500d\u7cbe\u5ea6\u5024 > Single.PositiveInfinity");
	
				// "Groups must have unique names."
				_htGetStr.Add("Groups must have unique names.", "\u30b0\u30eb\u30fc\u30d7\u540d\u306f\u4e00\u610f\u3067\u306a\u3051\u308c\u3070\u306a\u308a\u307e\u305b\u3093\u3002");
	
				// "Infinite value encountered"
				_htGetStr.Add("Infinite value encountered", "\u7121\u9650\u5024\u304c\u898b\u3064\u304b\u308a\u307e\u3057\u305f");
	
				// "Invalid data array type"
				_htGetStr.Add("Invalid data array type", "\u30c7\u30fc\u30bf\u914d\u5217\u5f62\u5f0f\u304c\u7121\u52b9\u3067\u3059");
	
				// "Invalid data type"
				_htGetStr.Add("Invalid data type", "\u30c7\u30fc\u30bf\u5f62\u5f0f\u304c\u7121\u52b9\u3067\u3059");
	
				// "Largest DateTime value exceeded"
				_htGetStr.Add("Largest DateTime value exceeded", "DateTime \u306e\u6700\u5927\u5024\u3092\u8d85\u3048\u3066\u3044\u307e\u3059");
	
				// "Largest decimal value exceeded"
				_htGetStr.Add("Largest decimal value exceeded", "Decimal \u306e\u6700\u5927\u5024\u3092\u8d85\u3048\u3066\u3044\u307e\u3059");
	
				// "Largest Int32 value exceeded"
				_htGetStr.Add("Largest Int32 value exceeded", "Int32 \u306e\u6700\u5927\u5024\u3092\u8d85\u3048\u3066\u3044\u307e\u3059");
	
				// "Largest Int64 value exceeded"
				_htGetStr.Add("Largest Int64 value exceeded", "Int64 \u306e\u6700\u5927\u5024\u3092\u8d85\u3048\u3066\u3044\u307e\u3059");
	
				// "Pie slice does not exist"
				_htGetStr.Add("Pie slice does not exist", "\u5186\u306e\u30bb\u30b0\u30e1\u30f3\u30c8\u304c\u5b58\u5728\u3057\u307e\u305b\u3093");
	
				// "Point data does not return double"
				_htGetStr.Add("Point data does not return double", "\u30dd\u30a4\u30f3\u30c8\u30c7\u30fc\u30bf\u304c\u500d\u7cbe\u5ea6\u5024\u3092\u8fd4\u3057\u3066\u3044\u307e\u305b\u3093");
	
				// "PointF array required"
				_htGetStr.Add("PointF array required", "PointF \u914d\u5217\u304c\u5fc5\u8981\u3067\u3059");
	
				// "PointF or PointF array type required"
				_htGetStr.Add("PointF or PointF array type required", "PointF \u3084 PointF \u914d\u5217\u5f62\u5f0f\u304c\u5fc5\u8981\u3067\u3059");
	
				// "PointF required"
				_htGetStr.Add("PointF required", "PointF \u304c\u5fc5\u8981\u3067\u3059");
	
				// "Smallest DateTime value exceeded"
				_htGetStr.Add("Smallest DateTime value exceeded", "DateTime \u306e\u6700\u5c0f\u5024\u3092\u8d85\u3048\u3066\u3044\u307e\u3059");
	
				// "Smallest decimal value exceeded"
				_htGetStr.Add("Smallest decimal value exceeded", "Decimal \u306e\u6700\u5c0f\u5024\u3092\u8d85\u3048\u3066\u3044\u307e\u3059");
	
				// "Smallest Int32 value exceeded"
				_htGetStr.Add("Smallest Int32 value exceeded", "Int32 \u306e\u6700\u5c0f\u5024\u3092\u8d85\u3048\u3066\u3044\u307e\u3059");
	
				// "Smallest Int64 value exceeded"
				_htGetStr.Add("Smallest Int64 value exceeded", "Int64 \u306e\u6700\u5c0f\u5024\u3092\u8d85\u3048\u3066\u3044\u307e\u3059");
	
				// "Undefined value encountered"
				_htGetStr.Add("Undefined value encountered", "\u672a\u5b9a\u7fa9\u306e\u5024\u304c\u898b\u3064\u304b\u308a\u307e\u3057\u305f");
	
			}
		}
	}
}
