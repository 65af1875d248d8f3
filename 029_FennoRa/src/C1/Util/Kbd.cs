/*
 * Gathers WPF keyboard queries and a fixed set of Key values in one internal static class, so
 * callers check modifiers and compare key codes in a single place. Both methods read
 * Keyboard.Modifiers at the moment of the call, not the state saved with an earlier event.
 */
namespace C1.Util
{
    using System;
    using System.Windows.Input;

    // keyboard helper methods/constants
    // would prefer not to use this stuff, but there does not seem to be a consistent
    // way of handling arrows/enter/escape/tabs/etc.
    internal static class Kbd
    {
        public static bool IsShiftPressed()
        {
            // This is a bitwise test, so it is still true when Shift is held together with Ctrl or
            // Alt.
            return (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
        }
        public static bool IsControlPressed()
        {
            // The Windows key counts as Control here, so Windows+C answers true just as Ctrl+C
            // does.
            return (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Windows)) != 0;
        }
        public const Key F2 = Key.F2;
        public const Key Escape = Key.Escape;
        public const Key Space = Key.Space;
        public const Key Enter = Key.Enter;
        public const Key Tab = Key.Tab;
        public const Key Up = Key.Up;
        public const Key Down = Key.Down;
        public const Key Left = Key.Left;
        public const Key Right = Key.Right;
        public const Key Home = Key.Home;
        public const Key End = Key.End;
        public const Key PageUp = Key.PageUp;
        public const Key PageDown = Key.PageDown;
        public const Key Insert = Key.Insert;
        public const Key Delete = Key.Delete;
        public const Key Back = Key.Back;
        public const Key Add = Key.Add;
        public const Key Subtract = Key.Subtract;
        public const Key Multiply = Key.Multiply;
        public const Key Divide = Key.Divide;
        public const Key Decimal = Key.Decimal;
        public const Key A = Key.A;
        public const Key C = Key.C;
        public const Key X = Key.X;
        public const Key V = Key.V;
        public const Key Z = Key.Z;
        /// <summary>
        /// D0 and D9 are the top-row digit keys. The keypad digits are the separate NumPad0 and
        /// NumPad9 values below.
        /// </summary>
        public const Key Number0 = Key.D0;
        public const Key Number9 = Key.D9;
        public const Key NumPad0 = Key.NumPad0;
        public const Key NumPad9 = Key.NumPad9;
    }
}
