/*
 * Pairs a modifier-key combination with a key as one value, so two shortcuts built from the same
 * modifier and key compare equal.
 */
using System.Windows.Input;
namespace C1.Phone.RichTextBox
{
    internal struct Shortcut
    {
        public ModifierKeys Modifier;
        public Key Key;
        public Shortcut(ModifierKeys modifier, Key key)
        {
            Modifier = modifier;
            Key = key;
        }
        public override int GetHashCode()
        {
            return (int)Modifier & ((int)Key << 2);
        }
        public override bool Equals(object obj)
        {
            // Unboxing null throws NullReferenceException rather than the caught
            // InvalidCastException, so null is rejected first.
            if (obj == null)
                return false;
            try
            {
                Shortcut s = (Shortcut)obj;
                return this == s;
            }
            catch (System.InvalidCastException)
            { }
            // Reached when obj is some other type and the cast throws.
            return false;    
        }
        public static bool operator ==(Shortcut s1, Shortcut s2)
        {
            return s1.Modifier == s2.Modifier && s1.Key == s2.Key;
        }
        public static bool operator !=(Shortcut s1, Shortcut s2)
        {
            return !(s1 == s2);
        }
    }
}
