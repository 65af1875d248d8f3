using System;
using System.Collections.Generic;
using System.Windows.Input;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	/// <summary>
	/// Helper methods that assist with the translation of platform specific codes in to controlled 
	/// platform independent keyboard codes.
	/// </summary>
	public static class KeyboardUtil
	{
		/// <summary>
		/// Set through the internal setters; each getter reports a modifier as pressed if either
		/// the platform reports it or the matching flag is set.
		/// </summary>
		private static bool _shift;
		private static bool _ctrl;
		private static bool _alt;

		/// <summary>
		/// Indicates if the shift key is pressed.
		/// </summary>
		public static bool Shift
		{
			get
			{
				return (Keyboard.Modifiers & ModifierKeys.Shift) > 0 || _shift;
			}
			internal set
			{
				_shift = value;
			}
		}

		/// <summary>
		/// Indicates if the Ctrl key is pressed.
		/// </summary>
		public static bool Ctrl
		{
			get
			{
				return (Keyboard.Modifiers & ModifierKeys.Control) > 0 || _ctrl;
			}
			internal set
			{
				_ctrl = value;
			}
		}

		/// <summary>
		/// Indicates if the Alt key is pressed.
		/// </summary>
		public static bool Alt
		{
			get
			{
				return (Keyboard.Modifiers & ModifierKeys.Alt) > 0 || _alt;
			}
			internal set 
			{ 
				_alt = value;
			}
		}

		/// <summary>
		/// Unlike Ctrl, this reads only the platform modifiers, ignores the internal flags, and
		/// also counts the Windows key.
		/// </summary>
		internal static bool Command
		{
			get
			{
				return (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Windows)) > 0;
			}
		}

		internal static string GetKeyString(KeyEventArgs e)
		{
			return GetKeyString(new C1KeyEventArgs(e));
		}

		private static Dictionary<int, char> _charMap;

		internal static string GetKeyString(C1KeyEventArgs e)
		{
			// While Ctrl is held no character is produced, so shortcuts never type text.
			if (Ctrl)
				return null;

			// Lookup key is the Key hash times 256 plus the platform code, negated when Shift is
			// up; e.g. a hash of 10 and code 5 gives 2565, or -2565 without Shift.
			var ky = (e.Key.GetHashCode() * 256) + e.PlatformKeyCode;
			if (!Shift)
				ky *= -1;
			char r;
			var map = GetCharacterMap();
			if (map.TryGetValue(ky, out r))
				return new String(r, 1);

			return null;
		}

		private static Dictionary<int, char> GetCharacterMap()
		{
			// Built on first use and reused; the sign of each key separates unshifted from shifted
			// characters.
			if (_charMap == null)
			{
				_charMap = new Dictionary<int, char>()
					{
						//blank
						{-2336, ' '},
						//0-9
						{-5168, '0'},
						{-5425, '1'},
						{-5682, '2'},
						{-5939, '3'},
						{-6196, '4'},
						{-6453, '5'},
						{-6710, '6'},
						{-6967, '7'},
						{-7224, '8'},
						{-7481, '9'},
						//a-z
						{-7745, 'a'},
						{-8002, 'b'},
						{-8259, 'c'},
						{-8516, 'd'},
						{-8773, 'e'},
						{-9030, 'f'},
						{-9287, 'g'},
						{-9544, 'h'},
						{-9801, 'i'},
						{-10058, 'j'},
						{-10315, 'k'},
						{-10572, 'l'},
						{-10829, 'm'},
						{-11086, 'n'},
						{-11343, 'o'},
						{-11600, 'p'},
						{-11857, 'q'},
						{-12114, 'r'},
						{-12371, 's'},
						{-12628, 't'},
						{-12885, 'u'},
						{-13142, 'v'},
						{-13399, 'w'},
						{-13656, 'x'},
						{-13913, 'y'},
						{-14170, 'z'},
						//symbols
						{-65466, ';'},
						{-65467, '='},
						{-65468, ','},
						{-65469, '-'},
						{-65470, '.'},
						{-65471, '/'},
						{-65472, '`'},
						{-65499, '['},
						{-65500, '\\'},
						{-65501, ']'},
						{-65502, '\''},
						/*continue with shift*/
						//blank
						{2336, ' '},
						//0-9
						{5168, ')'},
						{5425, '!'},
						{5682, '@'},
						{5939, '#'},
						{6196, '$'},
						{6453, '%'},
						{6710, '^'},
						{6967, '&'},
						{7224, '*'},
						{7481, '('},
						//A-Z
						{7745, 'A'},
						{8002, 'B'},
						{8259, 'C'},
						{8516, 'D'},
						{8773, 'E'},
						{9030, 'F'},
						{9287, 'G'},
						{9544, 'H'},
						{9801, 'I'},
						{10058, 'J'},
						{10315, 'K'},
						{10572, 'L'},
						{10829, 'M'},
						{11086, 'N'},
						{11343, 'O'},
						{11600, 'P'},
						{11857, 'Q'},
						{12114, 'R'},
						{12371, 'S'},
						{12628, 'T'},
						{12885, 'U'},
						{13142, 'V'},
						{13399, 'W'},
						{13656, 'X'},
						{13913, 'Y'},
						{14170, 'Z'},
						//symbols
						{65466, ':'},
						{65467, '+'},
						{65468, '<'},
						{65469, '_'},
						{65470, '>'},
						{65471, '?'},
						{65472, '~'},
						{65499, '{'},
						{65500, '|'},
						{65501, '}'},
						{65502, '"'},
						/* Numpad keys */
						//Numpad 0-9
						{-17504, '0'},
						{-17761, '1'},
						{-18018, '2'},
						{-18275, '3'},
						{-18532, '4'},
						{-18789, '5'},
						{-19046, '6'},
						{-19303, '7'},
						{-19560, '8'},
						{-19817, '9'},
						//Numpad { +, -, /, * }
						{-20331, '+'},
						{-20589, '-'},
						{-21103, '/'},
						{-20074, '*'},
						//Numpad period
						{-20846, '.'}
					};
			}
			return _charMap;
		}

		/// <summary>
		/// Reverses the encoding in GetKeyString: the absolute value shifted right by 8 gives the
		/// Key, the low 8 bits give the platform code. A character stored under several keys
		/// returns whichever entry the enumeration reaches first.
		/// </summary>
		internal static C1KeyEventArgs GetKeyArgs(char c)
		{
			foreach (var map in GetCharacterMap())
			{
				if (map.Value == c)
				{
					return new C1KeyEventArgs()
					{
						Key = (Key)(Math.Abs(map.Key) >> 8),
						PlatformKeyCode = Math.Abs(map.Key) & 0xFF
					};
				}
			}
			// Unknown characters yield empty arguments rather than null.
			return new C1KeyEventArgs();
            
		}
	}
}
