// Stand-in for the plug-in's Dispatcher.BeginInvoke(Action), which WPF's Dispatcher lacks (it takes a
// Delegate, so a lambda does not convert): an extension method that queues the action at normal
// priority.
namespace System.Windows.Threading
{
	public static class DispatcherExtensions
	{
		public static DispatcherOperation BeginInvoke(this Dispatcher dispatcher, Action action)
		{
			return dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
		}
	}
}
