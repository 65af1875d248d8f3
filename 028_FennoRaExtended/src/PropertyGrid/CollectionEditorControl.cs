/*
 * Edits a copy of an IList in a window made of a list box, a property grid and six buttons.
 * _cachedList holds the working items, and _showList holds their labels at the same indexes. Add,
 * Remove, Up and Down change both lists and set _collectionChanged, and grid edits to wrapped
 * values set it too. Accept raises the cancellable ValueChanging, then refills ItemsSource in
 * place, unwrapping wrappers, raises ValueChanged and hides the host window. Event wiring happens
 * only after OnApplyTemplate has found every named part. Until then, _isLoaded stays false and
 * list changes are not pushed to the visual parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FennoRa.Extended.PropertyGrid
{
	[TemplatePart(Name = ItemsEditorElementName, Type = typeof(C1PropertyGrid))]
	[TemplatePart(Name = ItemsSelectorElementName, Type = typeof(ListBox))]
	[TemplatePart(Name = UpButtonElementName, Type = typeof(Button))]
	[TemplatePart(Name = DownButtonElementName, Type = typeof(Button))]
	[TemplatePart(Name = AddButtonElementName, Type = typeof(Button))]
	[TemplatePart(Name = RemoveButtonElementName, Type = typeof(Button))]
	[TemplatePart(Name = AcceptButtonElementName, Type = typeof(Button))]
	[TemplatePart(Name = CancelButtonElementName, Type = typeof(Button))]
	[StyleTypedProperty(Property = EditorStylePropertyName, StyleTargetType = typeof(C1PropertyGrid))]
	[StyleTypedProperty(Property = SelectorStylePropertyName, StyleTargetType = typeof(ListBox))]
	public partial class CollectionEditorControl : Control
	{
		/// <summary>
		/// These names must match the x:Name of the parts in the control template, or applying the
		/// template fails.
		/// </summary>
		internal const string ItemsEditorElementName = "ItemsEditor";
		internal const string ItemsSelectorElementName = "ItemsSelector";
		internal const string UpButtonElementName = "UpButton";
		internal const string DownButtonElementName = "DownButton";
		internal const string AddButtonElementName = "AddButton";
		internal const string RemoveButtonElementName = "RemoveButton";
		internal const string AcceptButtonElementName = "AcceptButton";
		internal const string CancelButtonElementName = "CancelButton";
		private const string EditorStylePropertyName = "EditorStyle";
		private const string SelectorStylePropertyName = "SelectorStyle";
		/// <summary>
		/// Raised after an accepted change has been written back into ItemsSource.
		/// </summary>
		public event EventHandler ValueChanged;
		/// <summary>
		/// Raised before the write-back, and setting Cancel in the handler keeps ItemsSource
		/// unchanged.
		/// </summary>
		public event EventHandler<CommitChangesEventsArgs> ValueChanging;
		/// <summary>
		/// These three are read only when the template is applied. The editor list is handed over
		/// by reference, and the attribute collections are copied item by item into the inner grid.
		/// </summary>
		public List<ITypeEditorControl> AvailableEditors { get; set; }
		public ObservableCollection<PropertyAttribute> PropertyAttributes { get; set; }
		public ObservableCollection<MethodAttribute> MethodAttributes { get; set; }
		/// <summary>
		/// Both lists are created once here and afterwards only cleared and refilled.
		/// </summary>
		private void SetCustomDefaultValues()
		{
			_cachedList = new ObservableCollection<object>();
			_showList = new ObservableCollection<ListBoxItem>();
		}
		/// <summary>
		/// Fills the lists and styles first, and hooks SelectionChanged before setting
		/// SelectedIndex to 0. That order lets the handler load the first item into the grid as
		/// soon as it is selected.
		/// </summary>
		private void OnAfterApplyTemplate()
		{

			this.OnItemsSourceChanged(this.ItemsSource);
			this.OnEditorStyleChanged(null);
			this.OnSelectorStyleChanged(null);

			_elementItemsSelector.SelectionChanged += _elementItemsSelector_SelectionChanged;

			if (this.ItemsSource != null && this.ItemsSource.Count > 0)
				_elementItemsSelector.SelectedIndex = 0;
			_elementRemoveButton.Click += _elementRemoveButton_Click;
			_elementUpButton.Click += _elementUpButton_Click;
			_elementDownButton.Click += _elementDownButton_Click;
			_elementAddButton.Click += _elementAddButton_Click;
			_elementAcceptButton.Click += _elementAcceptButton_Click;
			// Cancel only hides the window, so ItemsSource is left untouched.
			_elementCancelButton.Click += (s, e) => CloseWindow();

			_elementItemsEditor.AvailableEditors = this.AvailableEditors;
			_elementItemsEditor.MethodAttributes.Clear();
			foreach (MethodAttribute method in this.MethodAttributes)
				_elementItemsEditor.MethodAttributes.Add(method);

			_elementItemsEditor.PropertyAttributes.Clear();
			foreach (PropertyAttribute property in this.PropertyAttributes)
				_elementItemsEditor.PropertyAttributes.Add(property);

			_elementItemsEditor.ValueChanged += _elementItemsEditor_ValueChanged;
			this.DisableEditorParts();
		}
		#region [Event Handlers]
		/// <summary>
		/// Removes from _cachedList before _showList, both at the same SelectedIndex, then picks a
		/// neighbour. For [A,B,C], removing index 2 leaves Count 2, so index 1 is selected, while
		/// removing index 0 keeps index 0, now B. Removing the last item selects nothing.
		/// </summary>
		private void _elementRemoveButton_Click(object sender, RoutedEventArgs e)
		{
			if (_elementItemsSelector.SelectedIndex != -1)
			{
				int previousIndex = _elementItemsSelector.SelectedIndex;
				_cachedList.RemoveAt(_elementItemsSelector.SelectedIndex);
				_showList.RemoveAt(_elementItemsSelector.SelectedIndex);
				_collectionChanged = true;
				if (_cachedList != null && _cachedList.Count > 0)
				{
					previousIndex = _cachedList.Count > previousIndex ? previousIndex : previousIndex - 1;
					_elementItemsSelector.SelectedIndex = previousIndex;
				}
			}
		}

		/// <summary>
		/// MoveItem ignores an index that falls outside the list, so Up on the first item does
		/// nothing.
		/// </summary>
		private void _elementUpButton_Click(object sender, RoutedEventArgs e)
		{
			int index = this._elementItemsSelector.SelectedIndex;
			index--;
			this.MoveItem(index);
		}

		private void _elementDownButton_Click(object sender, RoutedEventArgs e)
		{
			int index = this._elementItemsSelector.SelectedIndex;
			index++;
			this.MoveItem(index);
		}

		/// <summary>
		/// The new item is labelled with its type name, and a ContentControl also gets that name as
		/// its Content so label and content agree. Selecting it shows it in the grid.
		/// </summary>
		private void _elementAddButton_Click(object sender, RoutedEventArgs e)
		{
			object obj = this.CreateDataItem();
			if (obj != null)
			{
				_cachedList.Add(obj);
				_showList.Add(new ListBoxItem() {Content = obj.GetType().Name});
				if (obj is ContentControl)
				{
					(obj as ContentControl).Content = obj.GetType().Name;
				}
				_elementItemsSelector.SelectedIndex = _cachedList.Count - 1;
				_collectionChanged = true;
			}
		}

		/// <summary>
		/// Does nothing to the data unless something changed, but always closes the window, even
		/// when a handler cancels. ItemsSource is cleared and refilled rather than replaced, so
		/// holders of that list instance see the new order and contents.
		/// </summary>
		private void _elementAcceptButton_Click(object sender, RoutedEventArgs e)
		{
			if (_collectionChanged)
			{
				bool updateList = true;
				if (this.ValueChanging != null)
				{
					var args = new CommitChangesEventsArgs
					{
						Cancel = false,
						OldList = this.ItemsSource,
						NewList = _cachedList
					};
					this.ValueChanging(this, args);
					updateList = !args.Cancel;
				}

				if (updateList)
				{
					this.ItemsSource.Clear();
					foreach (var v in _cachedList)
					{
						var property = v as PropertyWrapper;
						this.ItemsSource.Add(property != null ? property.Value : v);
					}

					if (this.ValueChanged != null)
					{
						this.ValueChanged(this, new EventArgs());
					}
				}
			}
			CloseWindow();
		}

		/// <summary>
		/// The selected index maps straight into _cachedList, which relies on both lists staying
		/// index-aligned.
		/// </summary>
		private void _elementItemsSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_isLoaded)
			{
				if (_elementItemsSelector.SelectedIndex != -1)
				{
					_elementItemsEditor.SelectedObject = _cachedList[this._elementItemsSelector.SelectedIndex];
				}
				else
				{
					_elementItemsEditor.SelectedObject = null;
				}
			}
		}

		/// <summary>
		/// Only wrapped values mark the collection changed, because their edits live in the wrapper
		/// until Accept. A change to Content on a ContentControl item is mirrored into its label.
		/// </summary>
		private void _elementItemsEditor_ValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (_elementItemsEditor.SelectedObject is PropertyWrapper)
			{
				_collectionChanged = true;
			}
			if (e.PropertyName == "Content")
			{
				int selectIndex = _elementItemsSelector.SelectedIndex;
				if (_cachedList[selectIndex] is ContentControl)
				{
					(_showList[selectIndex] as ListBoxItem).Content = (_cachedList[selectIndex] as ContentControl).Content;
				}
			}
		}
		#endregion

		public static readonly DependencyProperty ItemsEditorProperty = DependencyProperty.Register("ItemsEditor", typeof(C1PropertyGrid), typeof(CollectionEditorControl), null);
		public C1PropertyGrid ItemsEditor
		{
			get
			{
				return (C1PropertyGrid)GetValue(ItemsEditorProperty);
			}
			private set
			{
				SetValue(ItemsEditorProperty, value);
			}
		}

		public static readonly DependencyProperty ItemsSelectorProperty = DependencyProperty.Register("ItemsSelector", typeof(ListBox), typeof(CollectionEditorControl), null);
		public ListBox ItemsSelector
		{
			get
			{
				return (ListBox)GetValue(ItemsSelectorProperty);
			}
			private set
			{
				SetValue(ItemsSelectorProperty, value);
			}
		}
		/// <summary>
		/// Every change rebuilds the working lists through OnItemsSourceChanged.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IList), typeof(CollectionEditorControl), new PropertyMetadata(OnItemsSourcePropertyChanged));
		public IList ItemsSource
		{
			get
			{
				return (IList)GetValue(ItemsSourceProperty);
			}
			set
			{
				SetValue(ItemsSourceProperty, value);
			}
		}
		/// <summary>
		/// d is always a CollectionEditorControl, because the property is registered on that type.
		/// </summary>
		private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as CollectionEditorControl;
			IList oldValue = (IList)e.OldValue;
			control.OnItemsSourceChanged(oldValue);
		}

		public static readonly DependencyProperty EditorStyleProperty = DependencyProperty.Register("EditorStyle", typeof(Style), typeof(CollectionEditorControl), new PropertyMetadata(OnEditorStylePropertyChanged));
		public Style EditorStyle
		{
			get
			{
				return (Style)GetValue(EditorStyleProperty);
			}
			set
			{
				SetValue(EditorStyleProperty, value);
			}
		}
		private static void OnEditorStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as CollectionEditorControl;
			Style oldValue = (Style)e.OldValue;
			control.OnEditorStyleChanged(oldValue);
		}

		public static readonly DependencyProperty SelectorStyleProperty = DependencyProperty.Register("SelectorStyle", typeof(Style), typeof(CollectionEditorControl), new PropertyMetadata(OnSelectorStylePropertyChanged));
		public Style SelectorStyle
		{
			get
			{
				return (Style)GetValue(SelectorStyleProperty);
			}
			set
			{
				SetValue(SelectorStyleProperty, value);
			}
		}
		private static void OnSelectorStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as CollectionEditorControl;
			Style oldValue = (Style)e.OldValue;
			control.OnSelectorStyleChanged(oldValue);
		}
		public static readonly DependencyProperty CanUserAddItemsProperty = DependencyProperty.Register("CanUserAddItems", typeof(bool), typeof(CollectionEditorControl), new PropertyMetadata(true));
		public bool CanUserAddItems
		{
			get
			{
				return (bool)GetValue(CanUserAddItemsProperty);
			}
			set
			{
				SetValue(CanUserAddItemsProperty, value);
			}
		}

		public static readonly DependencyProperty CanUserRemoveItemsProperty = DependencyProperty.Register("CanUserRemoveItems", typeof(bool), typeof(CollectionEditorControl), new PropertyMetadata(true));
		public bool CanUserRemoveItems
		{
			get
			{
				return (bool)GetValue(CanUserRemoveItemsProperty);
			}
			set
			{
				SetValue(CanUserRemoveItemsProperty, value);
			}
		}

		public static readonly DependencyProperty CanUserSortItemsProperty = DependencyProperty.Register("CanUserSortItems", typeof(bool), typeof(CollectionEditorControl), new PropertyMetadata(true));
		public bool CanUserSortItems
		{
			get
			{
				return (bool)GetValue(CanUserSortItemsProperty);
			}
			set
			{
				SetValue(CanUserSortItemsProperty, value);
			}
		}

		public CollectionEditorControl()
		{
			// Sets the key for the default style lookup, and creates the lists here so ItemsSource
			// can be set before any template exists.
			this.DefaultStyleKey = typeof(CollectionEditorControl);
			this.SetCustomDefaultValues();
		}
		/// <summary>
		/// True only after every required template part has been found.
		/// </summary>
		internal bool _isLoaded;
		private IList _cachedList;
		/// <summary>
		/// Set by any edit and read by Accept to decide whether to write back.
		/// </summary>
		private bool _collectionChanged;
		private IList _showList;
		#region The generated template code, please DO NOT MODIFY IT.

		internal C1PropertyGrid _elementItemsEditor;
		internal ListBox _elementItemsSelector;
		internal Button _elementUpButton;
		internal Button _elementDownButton;
		internal Button _elementAddButton;
		internal Button _elementRemoveButton;
		internal Button _elementAcceptButton;
		internal Button _elementCancelButton;

		/// <summary>
		/// Builds the visual tree for the control when a new template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
            string errors = string.Empty;
			base.OnApplyTemplate();

			// Set before the part lookups and cleared again if any part is missing.
			_isLoaded = true;

			// Each required part that is missing or of the wrong type appends a message to errors.
			this._elementItemsEditor = this.GetTemplateChild<C1PropertyGrid>(ItemsEditorElementName, true, ref errors);
			this._elementItemsSelector = this.GetTemplateChild<ListBox>(ItemsSelectorElementName, true, ref errors);
			this._elementUpButton = this.GetTemplateChild<Button>(UpButtonElementName, true, ref errors);
			this._elementDownButton = this.GetTemplateChild<Button>(DownButtonElementName, true, ref errors);
			this._elementAddButton = this.GetTemplateChild<Button>(AddButtonElementName, true, ref errors);
			this._elementRemoveButton = this.GetTemplateChild<Button>(RemoveButtonElementName, true, ref errors);
			this._elementAcceptButton = this.GetTemplateChild<Button>(AcceptButtonElementName, true, ref errors);
			this._elementCancelButton = this.GetTemplateChild<Button>(CancelButtonElementName, true, ref errors);

			// With no template, or in design mode, a failed lookup leaves the control quietly
			// unloaded. At run time it throws with every collected message.
			if (!string.IsNullOrEmpty(errors))
			{
				_isLoaded = false;
				if (this.Template == null)
				{
					// we're being instantiated by blend
					return;
				}
				if (!PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to CollectionEditorControl.\nDetails: {0}", errors)
						);
				}
			}
			else
			{
				OnAfterApplyTemplate();
			}
		}

		/// <summary>
		/// Returns null when the element is missing or of another type, after recording that in
		/// errors.
		/// </summary>
		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			DependencyObject element = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, element, required, ref errors);
			return element as T;
		}
		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			// Looks the resource up by key in the root element's own Resources and checks it the
			// same way as a template part.
			object element = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, element, required, ref errors);
			return element as T;
		}
		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}

		#endregion
	}
}
