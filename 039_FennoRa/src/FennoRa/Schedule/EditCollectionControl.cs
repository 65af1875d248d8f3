/*
 * Lets the user pick one item from a source list into a target list, in one of two modes chosen by
 * ShowButton. In button mode a button hands the lists, item type, parent appointment and title to
 * the scheduler's select-from-list dialog command. In combo mode a combo box lists the source
 * items after a leading "none" entry. Its selection is written back into the target list, which
 * then holds at most one item. Setting either list rebuilds the combo items and restores the
 * selection from the target's first item.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using FennoRa.Schedule.Resources;

namespace FennoRa.Schedule
{
	public partial class EditCollectionControl : UserControl
	{

		#region Private variables

		private static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
			"ButtonText", typeof(string), typeof(EditCollectionControl), null);

		private static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register(
			"LabelText", typeof(string), typeof(EditCollectionControl), null);

		private static readonly DependencyProperty TextProperty = DependencyProperty.Register(
			"Text", typeof(string), typeof(EditCollectionControl), null);

		private bool _showButton = true;
		private IList _sourceCollection;
		private IList _targetCollection;
		private Type _itemType;
		private object _parentAppointment;
		private string _windowTitle;
		private C1Scheduler _scheduler;

		#endregion

		#region Constructor

		public EditCollectionControl()
		{
			InitializeComponent();
			// Bindings in the control's own markup resolve against its properties, such as
			// ButtonText, LabelText and Text.
			this.DataContext = this;
		}
		#endregion

		#region Public properties

		public string ButtonText
		{
			get
			{
				return (string)GetValue(ButtonTextProperty);
			}
			set
			{
				SetValue(ButtonTextProperty, value);
			}
		}

		public string LabelText
		{
			get
			{
				return (string)GetValue(LabelTextProperty);
			}
			set
			{
				SetValue(LabelTextProperty, value);
			}
		}

		public string Text
		{
			get
			{
				return (string)GetValue(TextProperty);
			}
			set
			{
				SetValue(TextProperty, value);
			}
		}

		/// <summary>
		/// Visibility is recomputed only when this setter runs; the field starts true.
		/// </summary>
		public bool ShowButton
		{
			get
			{
				return _showButton;
			}
			set
			{
				_showButton = value;
				// set visibility of controls.
				UpdateControls();
			}
		}

		public IList SourceCollection
		{
			get
			{
				return _sourceCollection;
			}
			set
			{
				_sourceCollection = value;
				UpdateSourceCollection();
			}
		}
		public IList TargetCollection
		{
			get
			{
				return _targetCollection;
			}
			set
			{
				_targetCollection = value;
				UpdateSourceCollection();
			}
		}

		public Type ItemType
		{
			get
			{
				return _itemType;
			}
			set
			{
				_itemType = value;
			}
		}

		public object ParentAppointment
		{
			get
			{
				return _parentAppointment;
			}
			set
			{
				_parentAppointment = value;
			}
		}

		public string WindowTitle
		{
			get
			{
				return _windowTitle;
			}
			set
			{
				_windowTitle = value;
			}
		}

		public C1Scheduler Scheduler
		{
			get
			{
				return _scheduler;
			}
			set
			{
				_scheduler = value;
			}
		}
		#endregion

		#region Event handling

		private void btn_Click(object sender, RoutedEventArgs e)
		{
			if (_scheduler != null)
			{
				// create parameter.
				object[] parameter = new object[] { SourceCollection, TargetCollection, ItemType, ParentAppointment, WindowTitle };
				// The array is positional: source, target, item type, parent appointment, title.
				// Nothing happens until Scheduler is set.
				C1Scheduler.SelectFromListDialogCommand.Execute(parameter, _scheduler);
			}
		}

		private void combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// bind to the target collection if control is visible.
			if (combo.Visibility == Visibility.Visible && _targetCollection != null && combo.SelectedIndex >= 0)
			{
				// if selected index has not been changed.
				if (_targetCollection.Count > 0 && combo.SelectedItem == _targetCollection[0])
				{
					// The selection set by UpdateSourceCollection arrives here too; this early
					// return keeps a rebuild from rewriting the target list.
					return;
				}

				// clear the item in target collection so that it will not affect insertion of new items.
				_targetCollection.Clear();

				// Index 0 is the "none" entry, so choosing it leaves the target empty. For
				// example, with source [A, B] the combo shows [None, A, B], and picking index 2
				// leaves the target as [B].
				if (combo.SelectedIndex != 0)
				{
					_targetCollection.Add(combo.SelectedItem);
				}
			}
		}
		#endregion

		private void UpdateSourceCollection()
		{
			// create the new collection from _sourcCollection with "none" at the first
			// index.
			if (_sourceCollection != null)
			{
				ObservableCollection<object> col = new ObservableCollection<object>();
				col.Insert(0, C1_Schedule_Labels.None);
				foreach (object o in _sourceCollection)
				{
					col.Add(o);
				}
				// The combo gets a fresh collection, so later changes to the source list do not
				// show until SourceCollection or TargetCollection is set again.
				combo.ItemsSource = col;

				if (_targetCollection != null && _targetCollection.Count > 0)
				{
					combo.SelectedItem = _targetCollection[0];
				}
				else
				{
					combo.SelectedIndex = 0;
				}
			}
		}

		private void UpdateControls()
		{
			if (_showButton == true)
			{
				// The two pairs swap visibility. The combo's selection handler writes to the
				// target only while the combo is visible.
				btn.Visibility = text.Visibility = Visibility.Visible;
				txt.Visibility = combo.Visibility = Visibility.Collapsed;
			}
			else
			{
				btn.Visibility = text.Visibility = Visibility.Collapsed;
				txt.Visibility = combo.Visibility = Visibility.Visible;
			}
		}
	}
}
