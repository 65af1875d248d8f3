/*
 * Lets a BaseDataView edit the EntityCollection it shows. New rows come from the view's item
 * factory and are added to the collection, deletes remove the entity from the collection, and
 * clearing is refused.
 */
using System;
using System.Linq;
using System.ServiceModel.DomainServices.Client;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Relation;
using static C1.LiveLinq.LiveViews.ViewImpl;

namespace FennoRa.Data.RiaServices
{
	class EntityCollectionUpdater<T> : BaseDataView<T>.SourceUpdater where T : Entity
	{
		private EntityCollection<T> _collection;
		private EntitySet _entitySet;

		public EntityCollectionUpdater(BaseDataView<T> owner, EntityCollection<T> collection, EntitySet entitySet)
			: base(owner)
		{
			_collection = collection;
			_entitySet = entitySet;
		}

		public override bool CanAddNew
		{
			get { return _owner.ItemFactory.CanCreate; }
		}

		public override void AddNew(ItemAddingOutput output)
		{
			var ent = _owner.ItemFactory.Create();
			_collection.Add(ent);
			// Cancelling the new row removes the entity through the EntitySet passed to the
			// constructor.
			output.Cancel = () => _entitySet.Remove(ent);
		}

		public override bool CanDelete
		{
			get { return true; }
		}

		public override void Delete(ViewRow row)
		{
			var ent = (T)row.Value;
			// If the row's entity is not in the collection, the delete does nothing.
			if(_collection.OfType<T>().Contains(ent))
				_collection.Remove(ent);
		}

		public override bool CanClear 
		{ 
			get { return false; }
		}
	}
}
