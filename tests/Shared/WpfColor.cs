// Test helper, a stand-in for WPF's colour type, which Mono lacks; shared by the tests that run
// WPF sources' plain logic under Mono.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
        public static bool operator ==(Color x, Color y)
        {
            return x.A == y.A && x.R == y.R && x.G == y.G && x.B == y.B;
        }
        public static bool operator !=(Color x, Color y)
        {
            return !(x == y);
        }
        public override bool Equals(object obj)
        {
            return obj is Color && this == (Color)obj;
        }
        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }
    }
}
