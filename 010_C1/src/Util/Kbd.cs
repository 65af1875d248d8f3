using System.Windows.Input;

namespace C1.Util
{
    /// <summary>
    /// Useful utilities related to the keyboard.
    /// </summary>
    internal static class Kbd
    {
        /// <summary>
        /// Aliases for Silverlight Key values.
        /// </summary>
        public const Key F2 = Key.F2;

        public const Key Escape = Key.Escape;
        public const Key Space  = Key.Space;

        public const Key Enter  = Key.Enter;
        public const Key Tab    = Key.Tab;

        public const Key Up     = Key.Up;
        public const Key Down   = Key.Down;
        public const Key Left   = Key.Left;
        public const Key Right  = Key.Right;
        public const Key Home   = Key.Home;
        public const Key End    = Key.End;
        public const Key PageUp = Key.PageUp;
        public const Key PageDown = Key.PageDown;

        public const Key Insert = Key.Insert;
        public const Key Delete = Key.Delete;
        public const Key Back   = Key.Back;

        public const Key Add      = Key.Add;
        public const Key Subtract = Key.Subtract;
        public const Key Multiply = Key.Multiply;
        public const Key Divide   = Key.Divide;
        public const Key Decimal  = Key.Decimal;

        public const Key A = Key.A;
        public const Key C = Key.C;
        public const Key X = Key.X;
        public const Key V = Key.V;
        public const Key Z = Key.Z;

        /// <summary>
        /// Number0 and Number9 bound the top-row digit range; the Key values in between are assumed
        /// contiguous.
        /// </summary>
        public const Key Number0 = Key.D0;
        public const Key Number9 = Key.D9;

        /// <summary>
        /// NumPad0 and NumPad9 likewise bound the keypad digit range.
        /// </summary>
        public const Key NumPad0 = Key.NumPad0;
        public const Key NumPad9 = Key.NumPad9;

        /// <summary>
        /// Determines whether the shift key is pressed.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [shift key pressed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsShiftPressed()
        {
            // Reads the current modifier state at call time, not the state when a past event was
            // raised.
            return (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
        }

        /// <summary>
        /// Determines whether the ctrl key is pressed.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [ctrl key pressed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsControlPressed()
        {
            return (Keyboard.Modifiers & ModifierKeys.Control) != 0;
        }
    }
}
