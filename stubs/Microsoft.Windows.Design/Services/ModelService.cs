// Stand-in for the IDE designer framework (Microsoft.Windows.Design.Services): the service that tells
// features about changes of the editing model.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Windows.Design.Model;

namespace Microsoft.Windows.Design.Services
{
	/// <summary>Published by the host in the editing context; raises <see cref="ModelChanged"/> for every change of a model item.</summary>
	public class ModelService
	{
		public event EventHandler<ModelChangedEventArgs> ModelChanged;

		internal void OnModelChanged(ModelChangedEventArgs e)
		{
			if (ModelChanged != null)
				ModelChanged(this, e);
		}
	}

	/// <summary>The items added to and removed from the model and the properties changed.</summary>
	public class ModelChangedEventArgs : EventArgs
	{
		public ModelChangedEventArgs(IEnumerable<ModelItem> itemsAdded, IEnumerable<ModelItem> itemsRemoved, IEnumerable<ModelProperty> propertiesChanged)
		{
			ItemsAdded = itemsAdded.ToArray();
			ItemsRemoved = itemsRemoved.ToArray();
			PropertiesChanged = propertiesChanged.ToArray();
		}

		public IEnumerable<ModelItem> ItemsAdded { get; private set; }

		public IEnumerable<ModelItem> ItemsRemoved { get; private set; }

		public IEnumerable<ModelProperty> PropertiesChanged { get; private set; }
	}
}
