/*
 * Defines appointment categories and their collection, which fills itself with twenty built-in
 * categories, each with a fixed Guid, an index from 0 to 19 and text from localized resources.
 * LoadDefaults builds the default list with GetDefaults, where GetDefault reuses any category
 * already present with the same Guid, then replaces the collection's contents with that list.
 * RefreshDefaults rewrites the text of the built-in categories still present, for example after
 * the resource language changes. CategoryList holds references to categories owned by a
 * CategoryCollection rather than its own data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using FennoRa.Schedule.Resources;

namespace C1.C1Schedule
{
	/// <summary>
	/// Use the <see cref="Category"/> class to represent a logical category (or group) for appointments.
	/// </summary>
	public class Category : BaseObject
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Category"/> class with a numeric key.
		/// </summary>
		/// <param name="key">An <see cref="int"/> value to initialize the <see cref="BaseObject.Key"/> property.</param>
		public Category(int key) : this()
		{
			// The numeric key is stored as the index.
			this.SetIndex(key);
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="Category"/> class with a unique key.
		/// </summary>
		/// <param name="key">A <see cref="Guid"/> value to initialize the <see cref="BaseObject.Key"/> property.</param>
		public Category(Guid key) : this()
		{
			this.SetId(key);
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Category"/> class.
		/// </summary>
		public Category()
		{
		}
        ///<summary>Initializes a new instance of the <see cref="Category"/> class.</summary>
        ///<param name="text">Category text.</param>
        public Category(string text)
            : base(text)
        {
        }
        /// <summary>
        /// Used for the built-in categories so each gets the same Guid and index on every load.
        /// </summary>
        internal Category(Guid id, int index, string text)
            : base(text)
        {
            SetId(id);
            SetIndex(index);
        }

    }

	/// <summary>
	/// Represents a collection of <see cref="Category"/> objects.
	/// </summary>
	public class CategoryCollection : BaseCollection<Category>
	{
		/// <summary>
		/// Set only when the owner passed in is a CategoryStorage, otherwise null.
		/// </summary>
		CategoryStorage storage;

		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryCollection"/> class.
		/// </summary>
		public CategoryCollection() : this(null)
		{
		}
		/// <summary>
		/// The owner is kept only in storage while the base collection receives null; defaults load
		/// immediately, so every new collection starts with the twenty built-in categories.
		/// </summary>
		internal CategoryCollection(object owner) : base(null)
		{
			storage = owner as CategoryStorage;
            LoadDefaults();
        }

        /// <summary>
        /// Clear collection and add default categories
        /// </summary>
        public void LoadDefaults()
        {
            // The defaults are built before Clear so GetDefault can still find existing instances
            // by Guid and reuse them; clearing first would replace them with new objects.
            var lst = GetDefaults();
            Clear();
            // Any category not among the defaults is dropped here.
            AddRange(lst.ToArray());
        }


        /// <summary>
        /// Get default categories
        /// </summary>
        public List<Category> GetDefaults()
		{
			CultureInfo loc;
			if(storage != null)
				loc = storage.ScheduleStorage.Info.CultureInfo;
			else
				loc = CalendarInfo.Culture;
			// Each entry passes through GetDefault, so once the collection is loaded a further
			// call returns the collection's own instances with Index and Text reset, not new ones.
			return new List<Category> {
				GetDefault(new Category(new Guid("{F958FC94-4592-416d-8D7A-02D58D729E96}"),  0, C1_Schedule_Categories.Business)),
				GetDefault(new Category(new Guid("{DF734D68-F1FE-4702-8ED6-FC97F5449F39}"),  1, C1_Schedule_Categories.Competition)),
				GetDefault(new Category(new Guid("{B5E3EB3C-3DA3-429d-B7D7-0134F0F623C0}"),  2, C1_Schedule_Categories.Favorites)),
				GetDefault(new Category(new Guid("{9DBE4448-5A10-446a-9AA4-90FCCFC9ED66}"),  3, C1_Schedule_Categories.Gifts)),
				GetDefault(new Category(new Guid("{095B80E4-FDB3-44ad-83FF-1B1F0892B1F3}"),  4, C1_Schedule_Categories.Goals)),
				GetDefault(new Category(new Guid("{9EC4A041-AD4A-47ea-A9E6-86945E14EB15}"),  5, C1_Schedule_Categories.Holiday)),
				GetDefault(new Category(new Guid("{AF9B1B04-BF73-46f7-9E64-CA956FF7D8CC}"),  6, C1_Schedule_Categories.HolidayCards)),
				GetDefault(new Category(new Guid("{F687E97A-9570-4b35-821A-011FD6CC69CF}"),  7, C1_Schedule_Categories.HotContacts)),
				GetDefault(new Category(new Guid("{DFC83FD4-052A-4a56-8532-5C1958F20962}"),  8, C1_Schedule_Categories.Ideas)),
				GetDefault(new Category(new Guid("{780A68B2-D156-48b9-AD8A-429BF1DEE602}"),  9, C1_Schedule_Categories.International)),
				GetDefault(new Category(new Guid("{0996DC5E-D62F-42af-83FE-7C73177CEDAA}"), 10, C1_Schedule_Categories.KeyCustomer)),
				GetDefault(new Category(new Guid("{2F669DEC-4CA9-45cb-AC0E-7CD9A90658E3}"), 11, C1_Schedule_Categories.Miscellanneous)),
				GetDefault(new Category(new Guid("{2A638FEC-2C50-40db-92AE-B6DD365094EC}"), 12, C1_Schedule_Categories.Personal)),
				GetDefault(new Category(new Guid("{F1217A0B-43AD-4f44-B11A-637673E71E9D}"), 13, C1_Schedule_Categories.PhoneCalls)),
				GetDefault(new Category(new Guid("{5274D772-1EBC-43ba-B249-2AA02FE9ADCE}"), 14, C1_Schedule_Categories.Status)),
				GetDefault(new Category(new Guid("{79B8A685-EA58-4cd8-AC51-5D87674E004F}"), 15, C1_Schedule_Categories.Strategies)),
				GetDefault(new Category(new Guid("{113A6732-1002-4b45-9944-D80252096F38}"), 16, C1_Schedule_Categories.Suppliers)),
				GetDefault(new Category(new Guid("{BA2E9460-8F47-45df-BA0A-D3CE9FA20967}"), 17, C1_Schedule_Categories.Time)),
				GetDefault(new Category(new Guid("{87A9BF82-2024-4c40-8AEA-D9B7E11AF6B5}"), 18, C1_Schedule_Categories.VIP)),
				GetDefault(new Category(new Guid("{D5032327-1388-4552-A072-25C67218E938}"), 19, C1_Schedule_Categories.Waiting))
			};
		}

        /// <summary>
        /// Only Text and MenuCaption are rewritten from resources; built-in categories no longer in
        /// the collection are skipped and other categories are left alone.
        /// </summary>
        internal void RefreshDefaults()
		{
			CultureInfo loc;
			if(storage != null)
				loc = storage.ScheduleStorage.Info.CultureInfo;
			else
				loc = CalendarInfo.Culture;

			// Each lookup uses the same fixed Guid as GetDefaults; a null result means that
			// category was removed, and it is then skipped.
			Category cat = this[new Guid("{F958FC94-4592-416d-8D7A-02D58D729E96}")];
			if(cat != null)
			{
				// Text and MenuCaption receive the same resource string, so a caption customized
				// earlier is overwritten.
				cat.Text = C1_Schedule_Categories.Business;
				cat.MenuCaption = C1_Schedule_Categories.Business;
			}
			cat = this[new Guid("{DF734D68-F1FE-4702-8ED6-FC97F5449F39}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Competition;
				cat.MenuCaption = C1_Schedule_Categories.Competition;
			}
			cat = this[new Guid("{B5E3EB3C-3DA3-429d-B7D7-0134F0F623C0}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Favorites;
				cat.MenuCaption = C1_Schedule_Categories.Favorites;
			}
			cat = this[new Guid("{9DBE4448-5A10-446a-9AA4-90FCCFC9ED66}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Gifts;
				cat.MenuCaption = C1_Schedule_Categories.Gifts;
			}
			cat = this[new Guid("{095B80E4-FDB3-44ad-83FF-1B1F0892B1F3}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Goals;
				cat.MenuCaption = C1_Schedule_Categories.Goals;
			}
			cat = this[new Guid("{9EC4A041-AD4A-47ea-A9E6-86945E14EB15}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Holiday;
				cat.MenuCaption = C1_Schedule_Categories.Holiday;
			}
			cat = this[new Guid("{AF9B1B04-BF73-46f7-9E64-CA956FF7D8CC}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.HolidayCards;
				cat.MenuCaption = C1_Schedule_Categories.HolidayCards;
			}
			cat = this[new Guid("{F687E97A-9570-4b35-821A-011FD6CC69CF}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.HotContacts;
				cat.MenuCaption = C1_Schedule_Categories.HotContacts;
			}
			cat = this[new Guid("{DFC83FD4-052A-4a56-8532-5C1958F20962}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Ideas;
				cat.MenuCaption = C1_Schedule_Categories.Ideas;
			}
			cat = this[new Guid("{780A68B2-D156-48b9-AD8A-429BF1DEE602}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.International;
				cat.MenuCaption = C1_Schedule_Categories.International;
			}
			cat = this[new Guid("{0996DC5E-D62F-42af-83FE-7C73177CEDAA}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.KeyCustomer;
				cat.MenuCaption = C1_Schedule_Categories.KeyCustomer;
			}
			cat = this[new Guid("{2F669DEC-4CA9-45cb-AC0E-7CD9A90658E3}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Miscellanneous;
				cat.MenuCaption = C1_Schedule_Categories.Miscellanneous;
			}
			cat = this[new Guid("{2A638FEC-2C50-40db-92AE-B6DD365094EC}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Personal;
				cat.MenuCaption = C1_Schedule_Categories.Personal;
			}
			cat = this[new Guid("{F1217A0B-43AD-4f44-B11A-637673E71E9D}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.PhoneCalls;
				cat.MenuCaption = C1_Schedule_Categories.PhoneCalls;
			}
			cat = this[new Guid("{5274D772-1EBC-43ba-B249-2AA02FE9ADCE}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Status;
				cat.MenuCaption = C1_Schedule_Categories.Status;
			}
			cat = this[new Guid("{79B8A685-EA58-4cd8-AC51-5D87674E004F}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Strategies;
				cat.MenuCaption = C1_Schedule_Categories.Strategies;
			}
			cat = this[new Guid("{113A6732-1002-4b45-9944-D80252096F38}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Suppliers;
				cat.MenuCaption = C1_Schedule_Categories.Suppliers;
			}
			cat = this[new Guid("{BA2E9460-8F47-45df-BA0A-D3CE9FA20967}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Time;
				cat.MenuCaption = C1_Schedule_Categories.Time;
			}
			cat = this[new Guid("{87A9BF82-2024-4c40-8AEA-D9B7E11AF6B5}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.VIP;
				cat.MenuCaption = C1_Schedule_Categories.VIP;
			}
			cat = this[new Guid("{D5032327-1388-4552-A072-25C67218E938}")];
			if(cat != null)
			{
				cat.Text = C1_Schedule_Categories.Waiting;
				cat.MenuCaption = C1_Schedule_Categories.Waiting;
			}
		}

		/// <summary>
		/// When a category with the same Id exists, its Index and Text are overwritten and it is
		/// returned in place of the new one, keeping its other properties such as MenuCaption.
		/// </summary>
		private Category GetDefault(Category cat)
		{
			if(this.Contains(cat.Id))
			{
				Category _cat = this[cat.Id];
				_cat.Index = cat.Index;
				_cat.Text = cat.Text;
				return _cat;
			}
			return cat;
		}
	}
	/// <summary>
	/// A collection of references to <see cref="Category"/> objects.
	/// </summary>
	/// <remarks>
	/// This collection does not contain any data but only references to <see cref="Category"/> objects included in a specified list.
	/// </remarks>
	public class CategoryList : BaseList<Category>
	{
		/// <summary>
		/// Entries are references into the owning collection.
		/// </summary>
		internal CategoryList(CategoryCollection owner) : base(owner)
		{
		}
		internal CategoryList(CategoryList list) : base(list)
		{
		}
		/// <summary>
		/// Hides the base Owner to return it typed; the cast fails unless the owner is a
		/// CategoryCollection or null.
		/// </summary>
		internal new CategoryCollection Owner
		{
			get
			{
				return (CategoryCollection)base.Owner;
			}
		}
	}
}
