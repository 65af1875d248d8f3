// Test helper, a stand-in for WPF's PresentationCore, which Mono lacks: the colour type that the
// PDF writer's core draws with, so that it runs under Mono.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }
}
