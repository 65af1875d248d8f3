using System.Diagnostics;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// A handle for listening to a LiveExtensions member.
	/// </summary>
	internal class ListenerHandle
	{
		readonly string _name;

		internal object Owner { get; private set; }

		public ListenerHandle(string name)
		{
			_name = name;
		}

		public override string ToString()
		{
			return _name;
		}

		[Conditional("DEBUG")]
		internal void SetOwner(object owner)
		{
			// Only compiled into DEBUG builds; in release builds Owner stays null.
			Owner = owner;
		}
	}
}
