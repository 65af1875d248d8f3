/*
 * Makes a nested docking container whose items may only be C1DockGroup or C1DockTabControl; its
 * own C1DockControlPanel lays them out. Changes to Dock, DockMode or the item list each invalidate
 * the panels, so the layout trees are rebuilt.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;



namespace FennoRa.Docking
{
	public class C1DockGroup
		: ItemsControl
	{
		#region Constructors

		public C1DockGroup()
		{
			// The panel points back to this group, so its layout passes read this group's Items.
			this.Adapter = new DockAdapter<C1DockControlPanel>()
			{
				Control = this,
				Presenter = new C1DockControlPanel()
				{
					Control = this
				}
			};
		}

		#endregion

		internal DockAdapter<C1DockControlPanel> Adapter;

		public Dock Dock
		{
			get { return (Dock)GetValue(DockProperty); }
			set { SetValue(DockProperty, value); }
		}

		public static readonly DependencyProperty DockProperty =
			DependencyProperty.Register("Dock", typeof(Dock), typeof(C1DockGroup),
				new PropertyMetadata(
			delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
			{
				var self = (C1DockGroup) s;

				// The splitter's direction follows the orientation of Dock, so it drags along the
				// axis the group is docked on.
				self.Splitter.Orientation = self.Dock.GetOrientation();

				C1DockControl.InvalidatePanels(self);
			}));

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			// The whole list is checked after each change, and any other item type throws
			// ArgumentException.
			foreach (var item in this.Items)
			{
				if (!(item is C1DockGroup || item is C1DockTabControl))
					throw new ArgumentException("Invalid child");
			}

			if (e.OldItems != null)
			{
				foreach (var item in e.OldItems)
				{
					// A removed tab control's presenter loses its content.
					if (item is C1DockTabControl)
					{
						(item as C1DockTabControl).Adapter.Presenter.Content = null;
					}
				}
			}

			C1DockControl.InvalidatePanels(this);
		}

		public DockMode DockMode
		{
			get { return (DockMode)GetValue(DockModeProperty); }
			set { SetValue(DockModeProperty, value); }
		}

		public static readonly DependencyProperty DockModeProperty =
			DependencyProperty.Register("DockMode", typeof(DockMode), typeof(C1DockGroup),
				new PropertyMetadata(
				delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
			{
				var self = (C1DockGroup)s;
				// Invalidates only when a root dock control is found; a detached group just stores
				// the value.
				var parent = C1DockControl.GetRoot(self);
				if (parent != null)
					parent.InvalidatePanels();
			}));

		internal C1DockSplitter Splitter = new C1DockSplitter()
			{
				Orientation = Orientation.Horizontal
			};
	}
}
