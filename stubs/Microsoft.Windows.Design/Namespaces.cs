// Stand-in for the IDE designer framework: the design parts import these namespaces, which hold no
// type that they use; each needs one type to exist.
namespace Microsoft.Windows.Design.Context
{
	/// <summary>Marks the namespace.</summary>
	public static class NamespaceDoc
	{
	}
}

namespace Microsoft.Windows.Design.Editing
{
	/// <summary>Marks the namespace.</summary>
	public static class NamespaceDoc
	{
	}
}

namespace Microsoft.Windows.Design.Policies
{
	/// <summary>Marks the namespace.</summary>
	public static class NamespaceDoc
	{
	}
}

namespace System.Windows.Controls.Design
{
	/// <summary>Marks the namespace (the older designer framework's, imported by part 087).</summary>
	public static class NamespaceDoc
	{
	}
}

namespace System.Windows.Design.PropertyEditing
{
	/// <summary>Marks the namespace (the older designer framework's, imported by part 087).</summary>
	public static class NamespaceDoc
	{
	}
}
