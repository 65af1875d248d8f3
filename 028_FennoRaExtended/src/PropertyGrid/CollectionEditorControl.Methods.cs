/*
 * Templated control code and the small wrapper types it needs. The lists this control edits are
 * rebuilt from ItemsSource into two index-aligned lists: a working copy, where each string or
 * value-type item is boxed in a PropertyWrapper, and a list of ListBoxItem labels. MoveItem and
 * CreateDataItem serve the button handlers, and DisableEditorParts turns editing off for read-only
 * collections. PropertyWrapper<T> holds a value behind a typed property the inner grid can edit,
 * and keeps the untyped Value in step for writing back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Extended.PropertyGrid
{
	public partial class CollectionEditorControl
	{
		#region [property change handler methods]
		/// <summary>
		/// Rebuilds both lists from scratch, so edits not yet accepted are dropped, and oldItems is
		/// not read. The labels reach the selector only once the template has loaded.
		/// </summary>
		private void OnItemsSourceChanged(IList oldItems)
		{
			_cachedList.Clear();
			_showList.Clear();
			this.DisableEditorParts();
			if (this.ItemsSource != null)
			{
				foreach (var v in this.ItemsSource)
				{
					// Strings and value types are wrapped so the grid has a property to edit. Null
					// and reference items go in as they are, so grid edits to them change the
					// original objects at once.
					if ((v != null) && ((v.GetType().IsValueType || (v.GetType() == typeof(string)))))
					{
						_cachedList.Add(PropertyWrapperFactory.GetWrapper(v));
					}
					else
					{
						_cachedList.Add(v);
					}
					ContentControl cc = v as ContentControl;
					// A null item is shown with an empty label.
					_showList.Add(new ListBoxItem() { Content = (cc == null) ? ((v == null) ? string.Empty : v.GetType().Name) : cc.Content });
				}
			}

			if (this._isLoaded)
			{
				this._elementItemsSelector.ItemsSource = _showList;
			}
		}
		private void OnEditorStyleChanged(Style oldValue)
		{
			if (_isLoaded && this._elementItemsEditor != null)
			{
				this._elementItemsEditor.Style = this.EditorStyle;
			}
		}
		private void OnSelectorStyleChanged(Style oldValue)
		{
			if (_isLoaded && this._elementItemsSelector != null)
			{
				this._elementItemsSelector.Style = this.SelectorStyle;
			}
		}
		#endregion
		#region [helper methods]
		/// <summary>
		/// Acts only once the template is loaded and a list is set. A read-only collection disables
		/// the buttons and the grid. Otherwise only Add is touched: it is enabled when
		/// CreateDataItem can build an item, so each call constructs a throwaway item.
		/// </summary>
		private void DisableEditorParts()
		{
			if (_isLoaded && this.ItemsSource != null)
			{
				bool isEnable = !GenericTypeHelper.IsReadOnlyCollection(this.ItemsSource);
				if (!isEnable)
				{
					_elementRemoveButton.IsEnabled = isEnable;
					_elementUpButton.IsEnabled = isEnable;
					_elementDownButton.IsEnabled = isEnable;
					_elementAddButton.IsEnabled = isEnable;
					_elementItemsEditor.IsEnabled = isEnable;
				}
				else
				{
					_elementAddButton.IsEnabled = (this.CreateDataItem() != null);
				}
			}
		}
		private void CloseWindow()
		{
			C1Window window = this.Parent as C1Window;
			if (window != null)
			{
				window.Hide();
			}
		}
		/// <summary>
		/// Moves the selected item to newIndex in both lists and keeps it selected. With [A,B,C]
		/// and C selected, Up gives newIndex 1 and yields [A,C,B], while Down gives 3, which equals
		/// Count and is ignored.
		/// </summary>
		private void MoveItem(int newIndex)
		{
			if (newIndex >= 0 && newIndex < _cachedList.Count)
			{
				int oldIndex = this._elementItemsSelector.SelectedIndex;
				object val = _cachedList[oldIndex];
				_cachedList.RemoveAt(oldIndex);
				_cachedList.Insert(newIndex, val);
				_showList.RemoveAt(oldIndex);
				// The label is rebuilt from ToString, so a moved wrapped value shows its type's
				// full name.
				_showList.Insert(newIndex, new ListBoxItem() { Content = (val == null) ? string.Empty : val.ToString() });
				this._elementItemsSelector.SelectedIndex = newIndex;
				_collectionChanged = true;
			}
		}
		/// <summary>
		/// Builds a new element from the list's element type. Strings and value types get a zero or
		/// empty wrapper, and anything else comes from a public parameterless constructor. It
		/// returns null when there is no element type, when the value type has no default wrapper
		/// (an enum, for example), or when no such constructor exists.
		/// </summary>
		private object CreateDataItem()
		{
			var type = GenericTypeHelper.GetEnumerableGenericType(this.ItemsSource);

			if (type == null)
			{
				return null;
			}

			if ((type == typeof(string)) || type.IsValueType)
			{
				return PropertyWrapperFactory.GetDefaultWrapper(type);
			}

			var ci = type.GetConstructor(Type.EmptyTypes);
			if (ci == null)
			{
				return null;
			}

			return ci.Invoke(null);
		}
		#endregion
		#region [public methods]
		public void ReloadItems()
		{
			OnItemsSourceChanged(null);
			if (_isLoaded)
			{
				if (_cachedList.Count > 0)
				{
					_elementItemsSelector.SelectedIndex = 0;
				}
			}
		}
		#endregion
	}
	#region [PropertyWrapper Class]
	internal static class PropertyWrapperFactory
	{
		/// <summary>
		/// Needs a non-null value. The exact runtime type picks T, so a boxed int becomes
		/// PropertyWrapper&lt;int&gt; and the constructor's unboxing cast matches.
		/// </summary>
		public static object GetWrapper(object value)
		{
			var type = value.GetType();
			if (type == typeof(string)) return new PropertyWrapper<string>(value);
			if (type == typeof(bool)) return new PropertyWrapper<bool>(value);
			if (type == typeof(byte)) return new PropertyWrapper<byte>(value);
			if (type == typeof(char)) return new PropertyWrapper<char>(value);
			if (type == typeof(decimal)) return new PropertyWrapper<decimal>(value);
			if (type == typeof(double)) return new PropertyWrapper<double>(value);
			if (type == typeof(float)) return new PropertyWrapper<float>(value);
			if (type == typeof(int)) return new PropertyWrapper<int>(value);
			if (type == typeof(long)) return new PropertyWrapper<long>(value);
			if (type == typeof(sbyte)) return new PropertyWrapper<sbyte>(value);
			if (type == typeof(short)) return new PropertyWrapper<short>(value);
			if (type == typeof(uint)) return new PropertyWrapper<uint>(value);
			if (type == typeof(ulong)) return new PropertyWrapper<ulong>(value);
			if (type == typeof(ushort)) return new PropertyWrapper<ushort>(value);
			// Any other value type, such as an enum or a struct, gets a wrapper of its own type.
			return Activator.CreateInstance(typeof(PropertyWrapper<>).MakeGenericType(type), value);
		}
		public static object GetDefaultWrapper(Type type)
		{
			if (type == typeof(string)) return GetWrapper(string.Empty);
			if (type == typeof(bool)) return GetWrapper(false);
			if (type == typeof(byte)) return GetWrapper((byte)0);
			if (type == typeof(char)) return GetWrapper('\0');
			if (type == typeof(decimal)) return GetWrapper(new decimal(0));
			if (type == typeof(double)) return GetWrapper(new double());
			if (type == typeof(float)) return GetWrapper(new float());
			if (type == typeof(int)) return GetWrapper(new int());
			if (type == typeof(long)) return GetWrapper(new long());
			if (type == typeof(sbyte)) return GetWrapper(new sbyte());
			if (type == typeof(short)) return GetWrapper(new short());
			if (type == typeof(uint)) return GetWrapper(new uint());
			if (type == typeof(ulong)) return GetWrapper(new ulong());
			if (type == typeof(ushort)) return GetWrapper(new ushort());
			// Types outside the list above, enums included, get no default.
			return null;
		}
	}
	/// <summary>
	/// Value is hidden from browsing and TypedValue is shown under the name Value, so a grid that
	/// honours these attributes shows one field.
	/// </summary>
	public class PropertyWrapper
	{
		[Browsable(false)]
		public object Value { get; set; }
	}

	public class PropertyWrapper<T> : PropertyWrapper
	{
		private T _typedVale;
		[Display(Name = "Value")]
		public T TypedValue
		{
			get
			{
				return _typedVale;
			}
			set
			{
				// Keeping Value in step matters because Accept writes Value, not TypedValue, back
				// into the source list.
				_typedVale = value;
				this.Value = value;
			}
		}
		public PropertyWrapper(object value)
		{
			this.TypedValue = (T)value;
			this.Value = this.TypedValue;
		}

		public override string ToString()
		{
			// Gives the held value's full type name, such as System.Int32, not the value.
			return TypedValue.GetType().ToString();
		}
	}
	#endregion
}
