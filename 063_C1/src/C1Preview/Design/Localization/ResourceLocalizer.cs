/*
 * Stores designer settings in two scopes, a global one per product and one per primary-screen
 * size, converting typed values to and from stored objects. All typed getters and setters go
 * through four abstract read and write methods, so subclasses decide where values live.
 * RegistryStore maps them to current-user registry keys named after the product, with the screen
 * size as a subkey for the per-screen scope. Form window state and bounds use the per-screen
 * scope, so each screen resolution keeps its own layout.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using C1.C1Preview.Localization;
using System.Drawing;
using System.Drawing.Design;
using C1.C1PreviewClient;

#endregion Using directives

namespace C1.C1Preview.Design.Localization
{
	#region PersistentStore

	internal abstract class PersistentStore
	{
		public PersistentStore(string category)
		{
			this.category = category;
		}

		#region Abstract members

		protected abstract object ReadValue(string name);
		protected abstract void WriteValue(string name, object value);
		protected abstract object ReadGlobalValue(string name);
		protected abstract void WriteGlobalValue(string name, object value);
		public abstract bool HasValue(string name);
		public abstract bool HasGlobalValue(string name);
		
		#endregion Abstract members

		#region Read/write operations

		public object GetGlobalEnum(string name, object defaultValue, Type enumType)
		{
			string memberName = ReadGlobalValue(name) as string;
			if (memberName != null)
			{
				// Enums are stored by member name; Enum.Parse throws if the stored text is not a
				// member name.
				return Enum.Parse(enumType, memberName);
			}
			return defaultValue;
		}

		public void SetGlobalEnum(string name, object value, Type enumType)
		{
			WriteGlobalValue(name, Enum.GetName(enumType, value));
		}
		
		public string GetGlobalString(string name, string defaultValue)
		{
			object val = ReadGlobalValue(name);
			if (val!=null)
			{
				// A missing value yields the default, while a stored value of another type makes
				// this cast throw.
				return (string)val;
			}
			return defaultValue;
		}

		public void SetGlobalString(string name, string value)
		{
			WriteGlobalValue(name, value as object);
		}

		public int GetGlobalInt(string name, int defaultValue)
		{
			object val = ReadGlobalValue(name);
			if (val!=null)
			{
				return (int)val;
			}
			return defaultValue;
		}

		public void SetGlobalInt(string name, int value)
		{
			WriteGlobalValue(name, value);
		}

		/// <summary>
		/// Lists are stored as a count under name_Count plus items under name_0, name_1 and so on;
		/// a list Recent with two items uses Recent_Count, Recent_0 and Recent_1. The list is
		/// cleared first, and items missing from the store are skipped.
		/// </summary>
		public void GetGlobalStringList(string name, IList values)
		{
			values.Clear();

			int count = GetGlobalInt(name + CountSuffix, 0);
			if (count == 0)
				return;

			for (int i = 0; i < count; i++)
			{
				string val = GetGlobalString(string.Format(ValueFormat, name, i), null);
				if (val != null)
				{
					values.Add(val);
				}
			}
		}

		/// <summary>
		/// Non-string items are neither written nor counted.
		/// </summary>
		public void SetGlobalStringList(string name, IList values)
		{
			int count = 0;
			for (int i = 0; i < values.Count; i++)
			{
				string str = values[i] as string;
				if (str != null)
				{
					SetGlobalString(string.Format(ValueFormat, name, i), str);
					count++;
				}
			}
			SetGlobalInt(name + CountSuffix, count);
		}

		public int GetInt(string name, int defaultValue)
		{
			object val = ReadValue(name);
			if (val != null)
			{
				return (int)val;
			}
			return defaultValue;
		}

		public void SetInt(string name, int value)
		{
			WriteValue(name, value);
		}

		public bool GetBool(string name, bool defaultValue)
		{
			object val = ReadValue(name);
			if (val != null)
			{
				// Booleans are stored as the integers 1 and 0, and any other stored integer reads
				// as false.
				return ((int)val) == 1;
			}
			return defaultValue;
		}

		public void SetBool(string name, bool value)
		{
			WriteValue(name, value ? 1 : 0);
		}

		public bool GetGlobalBool(string name, bool defaultValue)
		{
			object val = ReadGlobalValue(name);
			if (val != null)
			{
				return ((int)val) == 1;
			}
			return defaultValue;
		}

		public void SetGlobalBool(string name, bool value)
		{
			WriteGlobalValue(name, value ? 1 : 0);
		}

		public object GetEnum(string name, object defaultValue, Type enumType)
		{
			string memberName = ReadValue(name) as string;
			if (memberName != null)
			{
				return Enum.Parse(enumType, memberName);
			}
			return defaultValue;
		}

		public void SetEnum(string name, object value, Type enumType)
		{
			WriteValue(name, Enum.GetName(enumType, value));
		}

		public Rectangle GetRectangle(string name, Rectangle defaultValue)
		{
			// A missing value, or one that is not four comma-separated integers, returns the
			// default.
			string value = ReadValue(name) as string;
			if (value == null)
			{
				return defaultValue;
			}
			Rectangle result;
			if (!GeometryFormatter.TryParseRectangle(value, out result))
			{
				return defaultValue;
			}
			return result;
		}

		/// <summary>
		/// Writes through WriteValue, so the value is kept per screen size,
		/// where GetRectangle reads it.
		/// </summary>
		public void SetRectangle(string name, Rectangle value)
		{
			WriteValue(name, GeometryFormatter.FormatRectangle(value));
		}

		/// <summary>
		/// Bounds are saved only in the Normal state, because a maximized or minimized form's
		/// Bounds are not its restore size; the last normal bounds are kept instead.
		/// </summary>
		public void SaveFormState(Form form)
		{
			SetEnum("WindowState", form.WindowState, typeof(FormWindowState));
			if (form.WindowState == FormWindowState.Normal)
			{
				SetRectangle("Bounds", form.Bounds);
			}
		}

		public void RestoreFormState(Form form)
		{
			// Bounds are applied before the window state, so a form restored maximized still has
			// its saved normal bounds to return to.
			form.Bounds = GetRectangle("Bounds", form.Bounds);
			form.WindowState = (FormWindowState)GetEnum("WindowState", form.WindowState, typeof(FormWindowState));
		}

		/// <summary>
		/// The category passed to the constructor, used as the product segment of key paths.
		/// </summary>
		public string GetProductName()
		{
			return this.category;
		}

		public Size GetScreenSize()
		{
			// Only the primary screen counts; on a 1920 by 1080 screen GetScreenSizeText gives
			// 1920x1080, which names the per-screen scope.
			return Screen.PrimaryScreen.Bounds.Size;
		}

		public string GetScreenSizeText()
		{
			return string.Format("{0}x{1}", GetScreenSize().Width, GetScreenSize().Height);
		}

		#endregion Read/write operations

		#region Private

		private string category;
		private const string CountSuffix = "_Count";
		private const string ValueFormat = "{0}_{1}";

		/// <summary>
		/// Formats and parses geometry with a fixed dot decimal separator, so stored text does not
		/// depend on the user's culture; Rectangle(10, 20, 300, 200) becomes 10,20,300,200.
		/// </summary>
		private class GeometryFormatter
		{
			public static NumberFormatInfo InvariantFormat;
			
			static GeometryFormatter()
			{
				InvariantFormat = new NumberFormatInfo();
				InvariantFormat.NumberDecimalSeparator = ".";
				InvariantFormat.CurrencyDecimalSeparator = ".";
			}

			public static string FormatRectangle(Rectangle value)
			{
				return string.Format(InvariantFormat, "{0},{1},{2},{3}", value.X, value.Y, value.Width, value.Height);
			}

			public static bool TryParseRectangle(string value, out Rectangle result)
			{
				result = Rectangle.Empty;
				
				// Exactly four parts are required and each must parse as an Int32; otherwise
				// result stays Empty and false is returned.
				string[] nums = value.Split(',');
				if (nums.Length != 4)
				{
					return false;
				}

				int x;
				if (!Int32.TryParse(nums[0], NumberStyles.Any, InvariantFormat, out x))
				{
					return false;
				}
				
				int y;
				if (!Int32.TryParse(nums[1], NumberStyles.Any, InvariantFormat, out y))
				{
					return false;
				}
				
				int width;
				if (!Int32.TryParse(nums[2], NumberStyles.Any, InvariantFormat, out width))
				{
					return false;
				}
				
				int height;
				if (!Int32.TryParse(nums[3], NumberStyles.Any, InvariantFormat, out height))
				{
					return false;
				}

				result.X = x;
				result.Y = y;
				result.Width = width;
				result.Height = height;
				return true;
			}

			public static string FormatSize(Size value)
			{
				return string.Format(InvariantFormat, "{0},{1}", value.Width, value.Height);
			}

			public static bool TryParseSize(string value, out Size result)
			{
				result = Size.Empty;
				
				string[] nums = value.Split(',');
				if (nums.Length != 2)
				{
					return false;
				}

				int width;
				if (!Int32.TryParse(nums[0], NumberStyles.Any, InvariantFormat, out width))
				{
					return false;
				}
				
				int height;
				if (!Int32.TryParse(nums[1], NumberStyles.Any, InvariantFormat, out height))
				{
					return false;
				}

				result.Width = width;
				result.Height = height;
				return true;
			}
		}

		#endregion Private
	}

	#endregion PersistentStore
	
	#region RegistryStore

	internal class RegistryStore : PersistentStore
	{
		public RegistryStore(string category)
			: base(category)
		{
		}

		/// <summary>
		/// Opens the product key without creating it; a missing key or any registry exception
		/// returns null, so callers fall back to their defaults.
		/// </summary>
		protected override object ReadGlobalValue(string name)
		{
			try
			{
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format(@"Software\VelteNor\{0}", GetProductName()));
				if (key == null)
				{
					return null;
				}
				return key.GetValue(name, null);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// CreateSubKey creates the key path when needed; any exception is swallowed, so a failed
		/// write is silently lost.
		/// </summary>
		protected override void WriteGlobalValue(string name, object value)
		{
			try
			{
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(string.Format(@"Software\VelteNor\{0}", GetProductName()));
				if (key == null)
				{
					return;
				}
				key.SetValue(name, value);
			}
			catch
			{
			}
		}

		protected override object ReadValue(string name)
		{
			try
			{
				// The per-screen scope adds the screen size text as a subkey below the product
				// key.
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format(@"Software\VelteNor\{0}\{1}", GetProductName(), GetScreenSizeText()));
				if (key == null)
				{
					return null;
				}
				return key.GetValue(name, null);
			}
			catch
			{
				return null;
			}
		}

		protected override void WriteValue(string name, object value)
		{
			try
			{
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(string.Format(@"Software\VelteNor\{0}\{1}", GetProductName(), GetScreenSizeText()));
				if (key == null)
				{
					return;
				}
				key.SetValue(name, value);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Unlike the read and write methods, these checks do not catch registry exceptions; a
		/// missing key counts as no value.
		/// </summary>
		public override bool HasValue(string name)
		{
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format(@"Software\VelteNor\{0}\{1}", GetProductName(), GetScreenSizeText()));
			if (key == null)
			{
				return false;
			}
			return !(null == key.GetValue(name, null));
		}

		public override bool HasGlobalValue(string name)
		{
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format(@"Software\VelteNor\{0}", GetProductName()));
			if (key == null)
			{
				return false;
			}
			return !(null == key.GetValue(name, null));
		}
	}
	
	#endregion RegistryStore
}
