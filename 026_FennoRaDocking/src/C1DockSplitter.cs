/*
 * Provides the draggable bar between docked areas and turns a drag into new DockWidth and
 * DockHeight values. OnApplyTemplate hooks a drag helper to the Root part; DragStarted stores the
 * grab coordinate, and DragDelta measures the offset along Orientation. For a sliding tab control
 * the offset resizes that control directly. Otherwise the splitter's leaf limits the offset, Grow
 * enlarges the subtree on the winning side, and AdjustUp follows the Parent links to take the same
 * amount from the other side. Each resize of the layout tree ends in Adjust, which writes a leaf's
 * new length to its tab control.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;



namespace FennoRa.Docking
{
	[TemplatePart(Name = C1DockSplitter.RootElementName, Type = typeof(FrameworkElement))]
	[TemplateVisualState(Name = C1DockSplitter.StateVertical, GroupName = C1DockSplitter.GroupOrientationStates)]
	[TemplateVisualState(Name = C1DockSplitter.StateHorizontal, GroupName = C1DockSplitter.GroupOrientationStates)]
	public class C1DockSplitter
		: Control
	{
		#region Constructor

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			ChangeVisualStateOrientation(false);
		}

		public C1DockSplitter()
		{
			// This style key causes the control to use a generic control template
			// defined in the generic.xaml resource ("standard theme").
			this.DefaultStyleKey = typeof(C1DockSplitter);

			// Apply the orientation visual state once the control is loaded.
			this.Loaded += OnLoaded;


			this.SetCustomDefaultValues();
		}
		#endregion Constructors


		#region Template parts and other variables

		#region Constants

		internal const string RootElementName = "Root";

		#endregion Constants

		// Layout.
		#region Nodes

		internal LeafNode HorizontalNode;
		internal LeafNode VerticalNode;

		/// <summary>
		/// Subtrees on each side of the splitter, set by BuildTree only when the splitter lies on
		/// its tree's axis; the drag path that does not slide grows and shrinks them.
		/// </summary>
		internal Node Lo;
		internal Node Hi;
		#endregion Nodes

		// Get Drag Data
		private double grabPosition;

		/// <summary>
		/// When this refers to a sliding tab control, dragging resizes that control instead of
		/// walking the layout tree.
		/// </summary>
		internal C1DockTabControl TabControl;


		#region User defined control state flags
		// Load state.
		internal bool _isLoaded;

		#endregion User defined settings


		#region Template parts

		// Visual tree: VisualTreeProperty
		internal FrameworkElement _elementRoot;

		#endregion Template parts

		#endregion Template parts and other variables


		#region Control Setup

		// Initializes defaults that are used if not specified in the template.
		private void SetCustomDefaultValues()
		{
			this.IsTabStop = false;
		}

		// Initializes the Root part that used its elements.
		private void InitializeRootPart()
		{
			// Drags on the Root part, rather than on the whole control, raise the two handlers
			// below.
			C1DragHelper helper = new C1DragHelper(_elementRoot, C1DragHelperMode.Both, 1, true, false, false, false);
			helper.DragStarted += new EventHandler<C1DragStartedEventArgs>(this.DragStarted);
			helper.DragDelta += new EventHandler<C1DragDeltaEventArgs>(this.DragDelta);
		}

		#endregion Control Setup


		#region Event handlers

		private void DragStarted(object sender, C1DragStartedEventArgs e)
		{
			// Only the coordinate along Orientation is kept; the other coordinate is dropped.
			grabPosition = Isotropy.GetCoordinate(this.Orientation, e.GetPosition(this));
		}

		private void DragDelta(object sender, C1DragDeltaEventArgs e)
		{
			double delta = Isotropy.GetCoordinate(this.Orientation, e.GetPosition(this)) - grabPosition;

			if (TabControl != null && TabControl.DockMode == DockMode.Sliding)
			{
				// Left and Top grow with a positive offset, and Right and Bottom with a negative
				// one, never below zero: a Right control 200 wide dragged by +30 becomes 170.
				switch (TabControl.Dock)
				{
					case Dock.Left:
						TabControl.DockWidth = Math.Max(0, TabControl.ActualWidth + delta);
						break;
					case Dock.Top:
						TabControl.DockHeight = Math.Max(0, TabControl.ActualHeight + delta);
						break;
					case Dock.Right:
						TabControl.DockWidth = Math.Max(0, TabControl.ActualWidth - delta);
						break;
					case Dock.Bottom:
						TabControl.DockHeight = Math.Max(0, TabControl.ActualHeight - delta);
						break;
				}
			}
			else
			{
				// Dragging toward the high side lets the low subtree win, clamped by how much the
				// high side can give; dragging low does the reverse. A delta of 40 with
				// MaxGrowthHi 25 grows Lo by 25.
				LeafNode myNode = Isotropy.GetNode(Orientation, this);

				Heading winner, loser;
				Node winnerChild;
				if (delta < 0)
				{
					winner = Heading.Hi;
					loser = Heading.Lo;
					winnerChild = Hi;
					delta = Math.Min(-delta, myNode.MaxGrowthLo);
				}
				else
				{
					winner = Heading.Lo;
					loser = Heading.Hi;
					winnerChild = Lo;
					delta = Math.Min(delta, myNode.MaxGrowthHi);
				}

				// At a limit the clamped delta is zero, and no size is written.
				if (delta == 0) return;

				Grow(winnerChild, delta, winner);
				AdjustUp(winner, loser, winnerChild, delta);
			}
		}

		/// <summary>
		/// Climbs from the winning subtree to the root. In a SeqNode, a sibling on the losing side
		/// gives up to its length above its minimum, and the rest of the growth moves up a level; a
		/// sibling on the winning side is rewritten at its present size. In a ParNode, a sibling
		/// holding tab controls grows by the same amount, so both overlapping branches change
		/// together.
		/// </summary>
		private static void AdjustUp(Heading winner, Heading loser, Node winnerChild, double growth)
		{
			while (true)
			{
				ParentNode winnerParent = winnerChild.Parent;

				if (winnerParent == null)
				{
					return;
				}

				Node other = winnerParent.Lo;

				if (other == winnerChild) other = winnerParent.Hi;

				if (winnerParent is SeqNode)
				{
					if (other == Isotropy.GetChild(loser, winnerParent))
					{
						Node loserChild = other;
						// Growth of 50 against a sibling with 30 above its minimum takes 30 here
						// and carries 20 to the next level.
						double loss = Math.Min(growth, loserChild.ActualLength - loserChild.ActualSplitterLength);
						Shrink(loserChild, loss, winner);
						growth -= loss;
					}
					else
					{
						Grow(other, 0, winner);
					}
				}
				else if (other.TabControlCount > 0)
				{
					Grow(other, growth, winner);
				}

				winnerChild = winnerParent;
			}
		}

		/// <summary>
		/// Leaves without a tab control, such as splitter leaves, are skipped. The new length goes
		/// to DockHeight or DockWidth depending on which of the tab control's two leaves this is:
		/// 120 plus 15 gives 135.
		/// </summary>
		private static void Adjust(LeafNode node, double delta)
		{
			if (node.TabControl == null) return;

			double size = node.ActualLength + delta;

			if (node == node.TabControl.VerticalNode)
				node.TabControl.DockHeight = size;
			else if (node == node.TabControl.HorizontalNode)
				node.TabControl.DockWidth = size;
		}

		/// <summary>
		/// In a SeqNode, the child on the constant heading is written at its present size, and the
		/// other child takes the delta if it holds tab controls; otherwise the constant child takes
		/// it. In a ParNode, each child with tab controls takes the full delta.
		/// </summary>
		private static void Grow(Node node, double delta, Heading constant)
		{
			if (node is LeafNode)
			{
				Adjust((LeafNode)node, delta);
				return;
			}

			var branch = (ParentNode)node;

			if (branch is SeqNode)
			{
				var lo = Isotropy.GetChild(constant, branch);
				var hi = Isotropy.GetChild(Isotropy.GetOpposite(constant), branch);

				if (hi.TabControlCount > 0)
				{
					Grow(lo, 0, constant);
					Grow(hi, delta, constant);
				}
				else
				{
					Grow(lo, delta, constant);
				}
			}
			else
			{
				if (branch.Lo.TabControlCount > 0)
				{
					Grow(branch.Lo, delta, constant);
				}

				if (branch.Hi.TabControlCount > 0)
				{
					Grow(branch.Hi, delta, constant);
				}
			}
		}

		/// <summary>
		/// The child on the loser heading gives first: shrinking by 50 where that child has 30
		/// above its minimum takes 30 from it and 20 from the other child.
		/// </summary>
		private static void Shrink(Node node, double delta, Heading loser)
		{
			// This method is similar to Grow.
			if (node is LeafNode)
			{
				Adjust((LeafNode)node, -delta);
				return;
			}

			var branch = (ParentNode)node;

			if (branch is SeqNode)
			{
				var lo = Isotropy.GetChild(loser, branch);
				var hi = Isotropy.GetChild(Isotropy.GetOpposite(loser), branch);
				double loss = Math.Min(delta, lo.ActualLength - lo.ActualSplitterLength); // Calculate loss to maintain constraint min = 0.
				Shrink(lo, loss, loser);
				Shrink(hi, delta - loss, loser);
			}
			else
			{
				if (branch.Lo.TabControlCount > 0)
				{
					Shrink(branch.Lo, delta, loser);
				}

				if (branch.Hi.TabControlCount > 0)
				{
					Shrink(branch.Hi, delta, loser);
				}
			}
		}

		#endregion Event handlers

		#region Visual states

		/// <summary>
		/// Applies the Vertical/Horizontal visual state.
		/// </summary>
		protected void ChangeVisualStateOrientation(bool useTransitions)
		{
			if (Orientation == Orientation.Vertical)
				VisualStateHelper.GoToState(this, StateVertical, useTransitions);
			if (Orientation == Orientation.Horizontal)
				VisualStateHelper.GoToState(this, StateHorizontal, useTransitions);
		}

		#region Visual state names

		private const string GroupOrientationStates = "OrientationStates";
		private const string StateVertical = "Vertical";
		private const string StateHorizontal = "Horizontal";

		#endregion Visual state names

		#endregion Visual states

		#region Template parts

		// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate.
		//
		// Specific technical details pertaining to this implementation:
		// - Retrieves template parts from the applied template.
		// - For required parts, checks whether the correct type is being used.
		// - Signs up for part events.
		public override void OnApplyTemplate()
		{
			// Collects messages from the template part checks below; a non-empty result means the
			// template did not pass them.
			string errors = string.Empty;

			base.OnApplyTemplate();

			// Set before the checks and reset if any of them fail.
			this._isLoaded = true;

			// Process defined template parts.
			// Root element.
			_elementRoot = this.GetTemplateChild<FrameworkElement>(C1DockSplitter.RootElementName, true, ref errors);
			// The drag helper is hooked only when Root exists, so without it the splitter cannot
			// be dragged.
			if (_elementRoot != null)
			{
				this.InitializeRootPart();
			}

			// With errors, a missing template returns quietly, the call throws outside design
			// mode, and in design mode with a template it carries on without setting the
			// orientation state.
			if (!string.IsNullOrEmpty(errors))
			{
				this._isLoaded = false;

				// In designer, use no template.
				if (this.Template == null)
				{
					return;
				}
				else if (!PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1DockSplitter.\nDetails: {0}", errors));
				}
			}
			else
			{
				this.ChangeVisualStateOrientation(false);
			}
		}

		// Retrieves a named template part from the ControlTemplate applied to the control.
		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			// The cast yields null when the part is missing or has another type, so callers test
			// for null.
			DependencyObject child = this.GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
			return (child as T);
		}

		// Retrieves a resource from the ResourceDictionary.
		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			// Looks the name up in the given element's Resources; returns null when it is absent
			// or has another type.
			object resource = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
			return (resource as T);
		}

		// Retrieves a storyboard resource from a FrameworkElement's Resources.
		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}

		#endregion Template parts




		#region Dependency properties

		#region Orientation

		#region Changed handler

		// Check validity and apply the change.
		private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Uses transitions here, unlike the Loaded and template paths.
			var target = d as C1DockSplitter;
			target.ChangeVisualStateOrientation(true);
		}

		#endregion Changed handler

		/// <summary>
		/// Gets or sets whether all corresponding GoToState names use the
		/// vertical (default) or horizontal visual state.
		/// </summary>
		public Orientation Orientation
		{
			get
			{
				return (Orientation)GetValue(OrientationProperty);
			}
			set
			{
				SetValue(OrientationProperty, value);
			}
		}

		/// <summary>
		/// No default value is given, so the property starts at the enum's default until it is set;
		/// C1DockGroup sets it from its Dock.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register(
				"Orientation",
				typeof(Orientation),
				typeof(C1DockSplitter),
				new PropertyMetadata(OnOrientationPropertyChanged)
				);

		#endregion Orientation

		#endregion Dependency properties
	}
}
