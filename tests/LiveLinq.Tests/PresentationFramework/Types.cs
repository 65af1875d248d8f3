// Test helper, not a stand-in: Mono has no WPF. The client data source is a Control, and a view
// source's collection view keeps an empty ListCollectionView from when its class loads; these types
// of the same names, in an assembly of the same name copied beside the tests, let Mono load them.
// Nothing else of them runs.
namespace System.Windows.Controls
{
    public class Control : DependencyObject { }
}

namespace System.Windows.Data
{
    public class ListCollectionView
    {
        public ListCollectionView(Collections.IList list) { }
    }
}
