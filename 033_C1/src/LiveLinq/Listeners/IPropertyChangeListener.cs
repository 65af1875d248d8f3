using System.ComponentModel;

namespace C1.LiveLinq.Listeners
{
	/// <summary>
	/// A listener that reports, through PropertyChanged with the item as sender, the property
	/// changes of the items it listens to.
	/// </summary>
	internal interface IPropertyChangeListener<in T> : IListener<T>, INotifyPropertyChanged
	{
	}
}
