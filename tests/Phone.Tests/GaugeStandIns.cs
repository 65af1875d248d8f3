// Test helper, a stand-in for the few WPF types that the phone gauge's DecoratorUtils.cs names
// (Mono has no WPF), so that its plain logic runs under Mono.
using System.Collections.Generic;

namespace System.Windows
{
    public class FrameworkElement
    {
        public Media.Transform RenderTransform { get; set; }
    }

    public class DataTemplate
    {
        public object LoadContent()
        {
            throw new NotSupportedException();
        }
    }
}

namespace System.Windows.Media
{
    public class Transform
    {
    }

    public class ScaleTransform : Transform
    {
    }

    public class TransformGroup : Transform
    {
        public List<Transform> Children { get; } = new List<Transform>();
    }
}
