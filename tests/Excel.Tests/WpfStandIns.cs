// Test helper, a stand-in for WPF's PresentationCore/PresentationFramework, which Mono lacks: only
// the members the Excel book's sources use, so that its plain logic runs under Mono.
namespace System.Windows.Media.Imaging
{
    public class WriteableBitmap
    {
    }
}

namespace System.Windows
{
    public static class SystemColors
    {
        public static Media.Color WindowColor { get { return Media.Color.FromArgb(255, 255, 255, 255); } }
        public static Media.Color WindowFrameColor { get { return Media.Color.FromArgb(255, 100, 100, 100); } }
        public static Media.Color WindowTextColor { get { return Media.Color.FromArgb(255, 0, 0, 0); } }
        public static Media.Color InfoColor { get { return Media.Color.FromArgb(255, 255, 255, 225); } }
        public static Media.Color MenuColor { get { return Media.Color.FromArgb(255, 240, 240, 240); } }
    }
}

// namespaces the sources name in using lines
namespace System.Windows.Controls { }
namespace System.Windows.Documents { }
namespace System.Windows.Ink { }
namespace System.Windows.Media.Animation { }
namespace System.Windows.Resources { }
