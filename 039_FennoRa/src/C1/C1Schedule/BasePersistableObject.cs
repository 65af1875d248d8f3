using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using System.Xml;

namespace C1.C1Schedule
{
	/// <summary>
	/// The base class of every object kept in a schedule storage: an identifier, an index,
	/// the link to the bound data source item, edit sessions and change notification.
	/// </summary>
	public class BasePersistableObject : INotifyPropertyChanged
	{
		private Guid _id;
		private int _index = -1;
		private ItemsMapTableRow _sourceItemMap;
		private int _editLevel;
		private bool _dirty;

		/// <summary>
		/// Creates a new object with a new identifier.
		/// </summary>
		public BasePersistableObject()
		{
			_id = Guid.NewGuid();
		}

		/// <summary>
		/// Gets or sets the unique identifier of the object.
		/// </summary>
		public Guid Id
		{
			get { return _id; }
			set
			{
				if (_id != value)
				{
					_id = value;
					OnPropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// Gets or sets the integer key of the object (-1 when it has none).
		/// </summary>
		public int Index
		{
			get { return _index; }
			set
			{
				if (_index != value)
				{
					_index = value;
					OnPropertyChanged("Index");
				}
			}
		}

		internal void SetId(Guid id)
		{
			_id = id;
		}

		internal void SetIndex(int index)
		{
			_index = index;
		}

		internal ItemsMapTableRow BaseSourceItemMap
		{
			get { return _sourceItemMap; }
		}

		internal void SetBaseSourceItemMap(ItemsMapTableRow mapRow)
		{
			_sourceItemMap = mapRow;
		}

		#region edit sessions
		/// <summary>
		/// Gets a value indicating whether the object is being edited.
		/// </summary>
		public bool IsEdit
		{
			get { return _editLevel > 0; }
		}

		internal int EditLevel
		{
			get { return _editLevel; }
		}

		/// <summary>
		/// Gets a value indicating whether the object has changed since it was read or saved.
		/// </summary>
		public bool IsDirty
		{
			get { return _dirty; }
		}

		/// <summary>
		/// Starts an edit session; changes are reported once, when the outermost session ends.
		/// </summary>
		public virtual void BeginEdit()
		{
			if (_editLevel == 0)
				SaveState();
			_editLevel++;
		}

		/// <summary>
		/// Ends an edit session and reports the changes made in it.
		/// </summary>
		public virtual void EndEdit()
		{
			if (_editLevel == 0)
				return;
			_editLevel--;
			if (_editLevel == 0 && _dirty)
				OnChanged();
		}

		/// <summary>
		/// Ends all edit sessions and restores the state the object had when the first began.
		/// </summary>
		public virtual void CancelEdit()
		{
			if (_editLevel == 0)
				return;
			_editLevel = 0;
			RestoreState();
			_dirty = false;
		}

		/// <summary>
		/// Keeps the state that <see cref="CancelEdit"/> restores.
		/// </summary>
		internal virtual void SaveState()
		{
		}

		internal virtual void RestoreState()
		{
		}

		internal void SetDirty()
		{
			_dirty = true;
			if (_editLevel == 0)
				OnChanged();
		}

		/// <summary>
		/// Occurs when the object has changed (outside of an edit session, or when the session ends).
		/// </summary>
		public event EventHandler Changed;

		internal virtual void OnChanged()
		{
			_dirty = false;
			if (Changed != null)
				Changed(this, EventArgs.Empty);
			OnPropertyChanged("");
		}
		#endregion

		#region INotifyPropertyChanged
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises <see cref="PropertyChanged"/>; a named property also marks the object dirty.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (!string.IsNullOrEmpty(propertyName))
				_dirty = true;
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region xml
		/// <summary>
		/// Returns a string that can stand between the separators of an exported line.
		/// </summary>
		internal static string GetValidString(string value)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			return value.Replace(':', ' ').Replace('\r', ' ').Replace('\n', ' ');
		}

		internal virtual void ToXml(XmlWriter writer)
		{
			writer.WriteElementString("Id", _id.ToString());
			if (_index != -1)
				writer.WriteElementString("Index", _index.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Reads an element written by <see cref="ToXml"/>; returns false for an element it does not know.
		/// </summary>
		internal virtual bool ReadXmlElement(XmlReader reader)
		{
			switch (reader.Name)
			{
				case "Id":
					_id = new Guid(XmlExchanger.ReadStringValue(reader));
					return true;
				case "Index":
					_index = int.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
					return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the object from the subtree of its element.
		/// </summary>
		internal virtual void FromXml(XmlReader reader)
		{
			reader.Read();
			if (!reader.Read())
				return;
			while (reader.NodeType == XmlNodeType.Element)
			{
				string name = reader.Name;
				bool empty = reader.IsEmptyElement;
				if (!ReadXmlElement(reader))
					reader.Skip();
				else if (empty || (reader.NodeType == XmlNodeType.EndElement && reader.Name == name))
					reader.Read();
			}
		}
		#endregion
	}

	/// <summary>
	/// The base class of the named schedule objects: categories, contacts, labels, resources and statuses.
	/// </summary>
	public class BaseObject : BasePersistableObject
	{
		private string _text = string.Empty;
		private string _menuCaption = string.Empty;
		private Color _color = PlatformIndependenceHelper.GetColor(0);
		private C1Brush _brush;

		/// <summary>
		/// Creates an empty object.
		/// </summary>
		public BaseObject()
		{
		}

		/// <summary>
		/// Creates an object with the specified text, also used as its menu caption.
		/// </summary>
		public BaseObject(string text)
			: this(text, text)
		{
		}

		/// <summary>
		/// Creates an object with the specified text and menu caption.
		/// </summary>
		public BaseObject(string text, string menuCaption)
		{
			_text = text ?? string.Empty;
			_menuCaption = menuCaption ?? string.Empty;
		}

		/// <summary>
		/// Creates an object with the specified color, text and menu caption.
		/// </summary>
		public BaseObject(Color color, string text, string menuCaption)
			: this(text, menuCaption)
		{
			_color = color;
		}

		/// <summary>
		/// Gets or sets the text of the object.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set
			{
				if (_text != value)
				{
					_text = value ?? string.Empty;
					OnPropertyChanged("Text");
				}
			}
		}

		/// <summary>
		/// Gets or sets the caption of the object in menus.
		/// </summary>
		public string MenuCaption
		{
			get { return _menuCaption; }
			set
			{
				if (_menuCaption != value)
				{
					_menuCaption = value ?? string.Empty;
					OnPropertyChanged("MenuCaption");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the object.
		/// </summary>
		public Color Color
		{
			get { return _color; }
			set
			{
				if (_color != value)
				{
					_color = value;
					_brush = null;
					OnPropertyChanged("Color");
					OnPropertyChanged("Brush");
				}
			}
		}

		/// <summary>
		/// Gets or sets the brush of the object; by default a solid brush of <see cref="Color"/>.
		/// </summary>
		public C1Brush Brush
		{
			get { return _brush ?? (_brush = new C1Brush(_color)); }
			set
			{
				_brush = value;
				if (value != null)
					_color = value.BackColor;
				OnPropertyChanged("Brush");
			}
		}

		/// <summary>
		/// Returns the text of the object.
		/// </summary>
		public override string ToString()
		{
			return _text;
		}

		internal override void SaveState()
		{
			_saved = (BaseObject)MemberwiseClone();
		}

		internal override void RestoreState()
		{
			if (_saved != null)
			{
				_text = _saved._text;
				_menuCaption = _saved._menuCaption;
				_color = _saved._color;
				_brush = _saved._brush;
				_saved = null;
				OnPropertyChanged("");
			}
		}
		private BaseObject _saved;

		internal override void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement(GetType().Name);
			base.ToXml(writer);
			writer.WriteElementString("Text", _text);
			writer.WriteElementString("MenuCaption", _menuCaption);
			writer.WriteElementString("Color", C1Brush.GetARGBstring(_color));
			WriteXmlElements(writer);
			writer.WriteEndElement();
		}

		internal virtual void WriteXmlElements(XmlWriter writer)
		{
		}

		internal override bool ReadXmlElement(XmlReader reader)
		{
			switch (reader.Name)
			{
				case "Text":
					_text = XmlExchanger.ReadStringValue(reader);
					return true;
				case "MenuCaption":
					_menuCaption = XmlExchanger.ReadStringValue(reader);
					return true;
				case "Color":
					_color = PlatformIndependenceHelper.ParseARGBString(XmlExchanger.ReadStringValue(reader));
					_brush = null;
					return true;
			}
			return base.ReadXmlElement(reader);
		}
	}

	/// <summary>
	/// Provides data for the events of a <see cref="BaseCollection{T}"/>.
	/// </summary>
	public class BaseCollectionEventArgs<T> : EventArgs
	{
		private readonly T _item;

		/// <summary>
		/// Creates the event data for the specified item.
		/// </summary>
		public BaseCollectionEventArgs(T item)
		{
			_item = item;
		}

		/// <summary>
		/// Gets the item the event is about.
		/// </summary>
		public T Item
		{
			get { return _item; }
		}
	}

	/// <summary>
	/// A list of references to the objects of a <see cref="BaseCollection{T}"/>; each object stands in it once.
	/// </summary>
	public class BaseList<T> : C1ObservableCollection<T> where T : BasePersistableObject
	{
		private BaseCollection<T> _owner;

		internal BaseList(BaseCollection<T> owner)
		{
			_owner = owner;
		}

		internal BaseList(BaseList<T> list)
		{
			_owner = list._owner;
			foreach (T item in list)
				Items.Add(item);
		}

		/// <summary>
		/// Gets the collection that owns the referenced objects.
		/// </summary>
		internal BaseCollection<T> Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		/// <summary>
		/// Adds the items of the specified list that this list lacks.
		/// </summary>
		public void AddRange(System.Collections.Generic.IEnumerable<T> items)
		{
			foreach (T item in items)
				Add(item);
		}

		/// <summary>
		/// Inserts an item unless it already stands in the list.
		/// </summary>
		protected override void InsertItem(int index, T item)
		{
			if (item == null || Contains(item))
				return;
			base.InsertItem(index, item);
		}

		internal bool IsEqualTo(BaseList<T> other)
		{
			if (other == null || other.Count != Count)
				return false;
			foreach (T item in this)
			{
				if (!other.Contains(item))
					return false;
			}
			return true;
		}
	}
}
