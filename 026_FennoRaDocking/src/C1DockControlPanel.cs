/*
 * Lays out docked tab controls and splitters by turning a dock control's items into two binary
 * layout trees, one per orientation, and solving each tree from the root down. BuildTree reads
 * items in order and pairs each item, with its own splitter leaf, against the tree of the items
 * after it. Its Dock decides whether the item goes on the low or the high side. Pairs along the
 * tree's axis become SeqNode, where lengths add, and pairs across it become ParNode, where the
 * larger length wins. Constructors compute desired sizes bottom up, and WalkDown then hands out
 * actual lengths, offsets and growth limits top down. Both layout passes rebuild the trees first,
 * then size children from the leaves that BuildTree registers through Isotropy.SetNode and the
 * panel later reads back as HorizontalNode and VerticalNode.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;



namespace FennoRa.Docking
{
	/// <summary>
	/// Ties a docking control to its window and to the element shown as that window's content;
	/// subclasses decide which element that is.
	/// </summary>
	internal abstract class DockAdapter
	{
		public ItemsControl Control; // the actual C1DockControl or C1DockGroup
		public IWindow Window;
		public abstract FrameworkElement WindowContent
		{
			get;
		}
	}

	/// <summary>
	/// Uses a typed presenter as the window content, so C1DockGroup can keep its C1DockControlPanel
	/// strongly typed.
	/// </summary>
	internal class DockAdapter<TPresenter>
		: DockAdapter
		where TPresenter : FrameworkElement
	{
		public TPresenter Presenter; // presenter for the items
		public override FrameworkElement WindowContent
		{
			get { return Presenter; }
		}
	}

	public class C1DockControlPanel : Panel
	{
		/// <summary>
		/// Items of this control are the source of both layout trees; while it is null, both layout
		/// passes return an empty size.
		/// </summary>
		internal ItemsControl Control;

		// Build a binary tree from an AST
		internal static Node BuildTree(IEnumerable enumerable, Orientation orientation)
		{
			return BuildTree(enumerable.GetEnumerator(), orientation);
		}

		/// <summary>
		/// Consumes one element per call and recurses for the rest, so n items yield a
		/// right-leaning chain that ends in the empty leaf returned when MoveNext fails. Nested
		/// C1DockGroup items recurse into their own Items with the same orientation.
		/// </summary>
		internal static Node BuildTree(IEnumerator enumerator, Orientation orientation)
		{
			if (!enumerator.MoveNext())
			{
				// An empty leaf has zero count and zero length, so the SeqNode and ParNode above
				// it treat it as taking no space.
				return new LeafNode
				{
					IsFill = false,
					TabControlCount = 0,
					DesiredSplitterLength = 0F,
					DesiredLength = 0F
				};
			}

			object element = enumerator.Current;

			{
				C1DockGroup dockGroup;
				C1DockSplitter splitter;
				Dock dock;
				Node node;

				if (element is C1DockGroup)
				{
					dockGroup = (C1DockGroup)element;
					splitter = dockGroup.Splitter;
					dock = dockGroup.Dock;

					// Get the child node.
					switch (dockGroup.DockMode)
					{
						// A docked group contributes its whole subtree; any other mode leaves an
						// empty leaf, so the group takes no room in this layout.
						case DockMode.Docked:
							node = BuildTree(dockGroup.Items, orientation);
							break;
						default:
							node = new LeafNode
							{
								IsFill = false,
								TabControlCount = 0,
								DesiredSplitterLength = 0F,
								DesiredLength = 0F
							};
							break;
					}
				}
				else if (element is C1DockTabControl)
				{
					var dockLeaf = (C1DockTabControl)element;
					splitter = dockLeaf.Splitter;
					dock = dockLeaf.Dock;

					// Get the child node.
					LeafNode leaf;

					switch (dockLeaf.DockMode)
					{
						case DockMode.Docked:
							// DesiredLength is never below the minimum: DockMinLength 50 with
							// DockLength 30 gives 50. DesiredSplitterLength holds that minimum,
							// which WalkDown hands out before any extra space.
							leaf = new LeafNode
							{
								TabControl = dockLeaf,
								IsFill = Isotropy.GetFill(orientation, dockLeaf),
								TabControlCount = 1,
								DesiredSplitterLength = Isotropy.GetDockMinLength(orientation, dockLeaf),
								DesiredLength = Math.Max(Isotropy.GetDockMinLength(orientation, dockLeaf), Isotropy.GetDockLength(orientation, dockLeaf))
							};
							break;
						// A tab control that is not docked, for example a sliding one, still gets
						// a registered leaf, but it is empty, so it takes no space.
						default:
							leaf = new LeafNode
							{
								IsFill = false,
								TabControlCount = 0,
								DesiredSplitterLength = 0F,
								DesiredLength = 0F
							};
							break;
					}

					node = leaf;
					// Registers the leaf on the tab control for this orientation; the panel's
					// passes read it back after both trees are built.
					Isotropy.SetNode(orientation, dockLeaf, leaf);
				}
				else
				{
					// Any other element ends the chain here with an empty leaf; items after it are
					// not visited.
					return new LeafNode
					{
						IsFill = false,
						TabControlCount = 0,
						DesiredSplitterLength = 0F,
						DesiredLength = 0F
					};
				}

				// Get the other child node.
				Node other = BuildTree(enumerator, orientation);

				// left: d == Heading.Lo ? node : other

				// right: d == Heading.Lo ? other : node
				Node lhs;
				Node rhs;

				// A Lo heading places this item's node on the low side of the rest of the items;
				// any other heading places it on the high side.
				if (Isotropy.GetHeading(dock) == Heading.Lo)
				{
					lhs = node;
					rhs = other;
				}
				else
				{
					lhs = other;
					rhs = node;
				}

				// Get the splitter node.
				LeafNode splitterNode = new LeafNode
				{
					IsFill = false,
					TabControlCount = 0
				};

				// The splitter takes room only when it splits along this axis and both sides hold
				// at least one docked tab control. Otherwise its leaf has zero length, so it
				// neither reserves space nor adds to DesiredLength.
				if (dock.GetOrientation() == orientation && lhs.TabControlCount > 0 && rhs.TabControlCount > 0)
				{
					// Measured with unbounded space, so its desired size is its natural size and
					// does not depend on the panel.
					splitter.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

					splitterNode.DesiredSplitterLength = splitterNode.DesiredLength = Isotropy.GetLength(orientation, splitter.DesiredSize);
				}
				else
				{
					splitterNode.DesiredSplitterLength = splitterNode.DesiredLength = 0F;
				}

				// The splitter gets its leaf registered too, and ArrangeOverride uses that leaf to
				// place it.
				Isotropy.SetNode(orientation, splitter, splitterNode);

				// Return the appropriate branch node.
				if (dock.GetOrientation() == orientation)
				{
					// Lo and Hi are kept only for the axis the splitter moves along; the drag code
					// grows and shrinks these subtrees.
					splitter.Lo = lhs;
					splitter.Hi = rhs;
					// A docked tab control's splitter takes mouse input only when both sides hold
					// a tab control; groups and non-docked items leave it hit-testable.
					if (element is C1DockTabControl && (element as C1DockTabControl).DockMode == DockMode.Docked)
					{
						splitter.IsHitTestVisible = splitter.Lo.TabControlCount > 0 && splitter.Hi.TabControlCount != 0;
					}
					else
					{
						splitter.IsHitTestVisible = true;
					}
					// Along the axis, the item, the splitter and the rest are laid end to end;
					// across it, ParNode overlaps them and each spans the full length.
					return new SeqNode(lhs, new SeqNode(splitterNode, rhs));
				}

				return new ParNode(lhs, new ParNode(splitterNode, rhs));
			}
		}

		// Render the end-nodes and their connections as a whole.
		protected override Size MeasureOverride(Size availableSize)
		{
			if (Control == null)
			{
				return default(Size);
			}

			// Generate an AST from the children.
			Node horizontalRoot, verticalRoot;

			horizontalRoot = BuildTree(Control.Items, Orientation.Horizontal);
			verticalRoot = BuildTree(Control.Items, Orientation.Vertical);

			// Measure the tree.
			var width = availableSize.Width; // viewable weight
			var height = availableSize.Height; // viewable height

			// An unbounded axis falls back to the tree's desired length, so the panel sizes to its
			// content: items wanting 150, 5 and 300 give a width of 455.
			if (double.IsPositiveInfinity(width))
			{
				width = horizontalRoot.DesiredLength;
			}

			if (double.IsPositiveInfinity(height))
			{
				height = verticalRoot.DesiredLength;
			}

			// Fills ActualLength and MarginLo on every node, including the leaves registered on
			// the tab controls that are measured below.
			Node.WalkDown(horizontalRoot, width);
			Node.WalkDown(verticalRoot, height);

			// Render the nodes.
			foreach (UIElement child in Children)
			{
				// Only tab control presenters are measured here, because splitters were already
				// measured while the tree was built. Every ContentPresenter child is expected to
				// hold a C1DockTabControl.
				if (child is ContentPresenter)
				{
					var contentPresenter = (ContentPresenter)child;
					var dockLeaf = (C1DockTabControl)contentPresenter.Content;

					contentPresenter.Measure(new Size(dockLeaf.HorizontalNode.ActualLength, dockLeaf.VerticalNode.ActualLength));
				}
			}

			// Return desired size.
			return new Size(horizontalRoot.ActualLength, verticalRoot.ActualLength);
		}

		// Render the end-nodes and their connections individually.
		protected override Size ArrangeOverride(Size finalSize)
		{
			if (Control == null)
			{
				return default(Size);
			}

			// Generate an AST from the children.
			Node horizontalRoot, verticalRoot;

			// Built again and walked with finalSize, so leaf lengths and offsets match the final
			// size rather than the size used in measure.
			horizontalRoot = BuildTree(Control.Items, Orientation.Horizontal);
			verticalRoot = BuildTree(Control.Items, Orientation.Vertical);

			// Measure the tree.
			Node.WalkDown(horizontalRoot, finalSize.Width);
			Node.WalkDown(verticalRoot, finalSize.Height);

			// Render the nodes.
			foreach (UIElement child in Children)
			{
				if (child is C1DockSplitter)
				{
					var splitter = (C1DockSplitter)child;
					// MarginLo in each tree gives the left and top offsets, and ActualLength gives
					// the width and height.
					var rect = new Rect(splitter.HorizontalNode.MarginLo, splitter.VerticalNode.MarginLo, splitter.HorizontalNode.ActualLength, splitter.VerticalNode.ActualLength);

					splitter.Arrange(rect);
				}
				else if (child is ContentPresenter)
				{
					var contentPresenter = (ContentPresenter)child;
					var dockLeaf = (C1DockTabControl)contentPresenter.Content;
					var rect = new Rect(dockLeaf.HorizontalNode.MarginLo, dockLeaf.VerticalNode.MarginLo, dockLeaf.HorizontalNode.ActualLength, dockLeaf.VerticalNode.ActualLength);

					contentPresenter.Arrange(rect);
				}
			}

			// Return desired size.
			return finalSize;
		}
	}

	/// <summary>
	/// Wraps a struct value with implicit conversions both ways, so fields of this type are
	/// assigned and read as the plain value.
	/// </summary>
	internal struct Value<T> where T : struct
	{
		// backing store
		private T _value;

		public static implicit operator Value<T>(T value)
		{
			Value<T> obj;
			obj._value = value;

			return obj;
		}

		public static implicit operator T(Value<T> value)
		{
			return value._value;
		}
	}

	/// <summary>
	/// Wraps a double in the same way; both conversions pass the value through unchanged.
	/// </summary>
	internal struct PositiveDoubleValue
	{
		// backing store
		private Value<double> _value;

		public static implicit operator PositiveDoubleValue(double value)
		{
			PositiveDoubleValue obj;
			obj._value = value;

			return obj;
		}

		public static implicit operator double(PositiveDoubleValue value)
		{
			return value._value;
		}
	}

	// Represents a node in the layout model.
	internal abstract class Node
	{
		// Output properties.
		// Level 1 (from parent to child)
		public ParentNode Parent;

		// Level 2
		public PositiveDoubleValue ActualSplitterLength;
		/// <summary>
		/// ActualSplitterLength is the part of ActualLength handed out as minimum lengths first;
		/// the parent sets both in WalkDown.
		/// </summary>
		public PositiveDoubleValue ActualLength;

		// Level 3
		public PositiveDoubleValue MarginLo;
		/// <summary>
		/// How far this node's low and high edges can move before the neighbours on that side reach
		/// their minimum lengths; the splitter's drag code clamps its offsets with these.
		/// </summary>
		public PositiveDoubleValue MaxGrowthLo;
		public PositiveDoubleValue MaxGrowthHi;

		// Input properties (from child to parent)
		public Value<bool> IsFill;
		/// <summary>
		/// Input properties are set only by constructors and initializers, bottom up, before any
		/// WalkDown runs.
		/// </summary>
		public Value<uint> TabControlCount;
		public PositiveDoubleValue DesiredSplitterLength;
		public PositiveDoubleValue DesiredLength;

		internal virtual void WalkDown()
		{
		}

		/// <summary>
		/// The root takes all the available size, and its minimum is capped at that size so the
		/// minimum never exceeds the root's own length.
		/// </summary>
		public static void WalkDown(Node root, double availableSize)
		{
			root.ActualSplitterLength = Math.Min(root.DesiredSplitterLength, availableSize);
			root.ActualLength = availableSize;
			root.MarginLo = 0;
			root.MaxGrowthLo = 0;
			root.MaxGrowthHi = 0;

			root.WalkDown();
		}
	}

	// Represents a branch node in a layout tree.
	internal abstract class ParentNode
		: Node
	{
		// The children of the parent.
		public Node Lo { get; private set; }

		public Node Hi { get; private set; }

		/// <summary>
		/// Sets Parent on both children; AdjustUp follows these links to climb from a splitter's
		/// side to the root.
		/// </summary>
		public ParentNode(Node lo, Node hi)
		{
			this.Lo = lo;
			this.Hi = hi;
			lo.Parent = this;
			hi.Parent = this;
		}

		internal override void WalkDown()
		{
			Lo.WalkDown();
			Hi.WalkDown();
		}
	}

	// Represents a sequence node in a layout tree.
	internal class SeqNode
		: ParentNode
	{
		/// <summary>
		/// Along the axis, desired lengths and minimums add and counts sum: children wanting 100
		/// and 200 make 300.
		/// </summary>
		public SeqNode(Node lo, Node hi)
			: base(lo, hi)
		{
			this.IsFill = lo.IsFill || hi.IsFill;
			this.TabControlCount = lo.TabControlCount + hi.TabControlCount;
			this.DesiredSplitterLength = lo.DesiredSplitterLength + hi.DesiredSplitterLength;
			this.DesiredLength = lo.DesiredLength + hi.DesiredLength;
		}

		// Partition a length.
		private static void Partition(uint parentCount, uint loCount, double parentDesiredLength,
							   double loDesiredLength, double parentActualLength,
							   out double loActualLength, out double hiActualLength)
		{
			// Compute lower length as a proportional part of the parent lengths.
			double parentLength;
			double loLength;

			// With no tab controls the length is halved; with tab controls but no desired length,
			// it is split by tab control count; otherwise it is split by desired length.
			if (parentCount == 0U)
			{
				parentLength = 2.0F;
				loLength = 1.0F;
			}
			else if (parentDesiredLength == 0F)
			{
				parentLength = parentCount;
				loLength = loCount;
			}
			else
			{
				parentLength = parentDesiredLength;
				loLength = loDesiredLength;
			}

			// With 301 units, where the parent wants 300 and lo wants 100: floor(301*100/300) =
			// 100 goes to lo and 201 to hi. Flooring keeps lo on whole units, and hi absorbs the
			// fraction.
			loActualLength = parentActualLength * loLength / parentLength;
			loActualLength = Math.Floor(loActualLength);

			// Give the remainder to the upper length.
			hiActualLength = parentActualLength - loActualLength; // = parent - u = l + r
		}

		internal override void WalkDown()
		{
			// Compute lengths.
			Lo.ActualSplitterLength = Math.Min(ActualSplitterLength, Lo.DesiredSplitterLength);
			// Lo gets its minimum first and hi the rest: 20 available with lo wanting 15 gives 15
			// and 5.
			Hi.ActualSplitterLength = ActualSplitterLength - Lo.ActualSplitterLength; // so that lo + hi == ActualSplitterLength

			// When both sides fill or neither does, Partition shares the space beyond the
			// minimums, and each side's minimum is then added back.
			if (Lo.IsFill == Hi.IsFill)
			{
				double fill = ActualLength - ActualSplitterLength;
				double loActualWithoutSplitterLength;
				double hiActualWithoutSplitterLength;
				double parentDesiredWithoutSplitterLength = DesiredLength - DesiredSplitterLength;
				double loDesiredWithoutSplitterLength = Lo.DesiredLength - Lo.DesiredSplitterLength;

				Partition(TabControlCount, Lo.TabControlCount, parentDesiredWithoutSplitterLength, loDesiredWithoutSplitterLength, fill, out loActualWithoutSplitterLength, out hiActualWithoutSplitterLength);

				Lo.ActualLength = Lo.ActualSplitterLength + loActualWithoutSplitterLength;
				Hi.ActualLength = Hi.ActualSplitterLength + hiActualWithoutSplitterLength;
			}
			else if (Hi.IsFill)
			{
				// Only hi fills here. Lo keeps its desired length and hi takes the rest, so 500
				// with lo wanting 150 gives 150 and 350. When the space is at most lo's desired
				// length plus hi's minimum, hi drops to its minimum and lo takes what remains.
				if (ActualLength <= Lo.DesiredLength + Hi.DesiredSplitterLength)
				{
					Hi.ActualLength = Hi.ActualSplitterLength;
					Lo.ActualLength = ActualLength - Hi.ActualLength;
				}
				else
				{
					Lo.ActualLength = Lo.DesiredLength;
					Hi.ActualLength = ActualLength - Lo.ActualLength;
				}
			}
			else
			{
				// Mirrors the case above, with lo filling.
				if (ActualLength <= Hi.DesiredLength + Lo.DesiredSplitterLength)
				{
					Lo.ActualLength = Lo.ActualSplitterLength;
					Hi.ActualLength = ActualLength - Lo.ActualLength;
				}
				else
				{
					Hi.ActualLength = Hi.DesiredLength;
					Lo.ActualLength = ActualLength - Hi.ActualLength;
				}
			}

			// Compute offsets.
			Lo.MarginLo = MarginLo; // left offset ...
			// Hi starts right after Lo, so siblings never overlap.
			Hi.MarginLo = MarginLo + Lo.ActualLength; // ... right margin

			// Compute growth limits.
			Lo.MaxGrowthLo = MaxGrowthLo;
			// Lo can grow into Hi by all of Hi's length above its minimum, plus whatever the
			// parent's high side allows; Hi's low limit mirrors this.
			Lo.MaxGrowthHi = Hi.ActualLength - Hi.ActualSplitterLength + MaxGrowthHi;
			Hi.MaxGrowthHi = MaxGrowthHi;
			Hi.MaxGrowthLo = Lo.ActualLength - Lo.ActualSplitterLength + MaxGrowthLo;

			base.WalkDown();
		}
	}

	// Represents a parallel node in a layout tree.
	internal class ParNode : ParentNode
	{
		public ParNode(Node lo, Node hi)
			: base(lo, hi)
		{
			this.IsFill = lo.IsFill || hi.IsFill;
			// Across the axis each child spans the full length, so requirements take the larger of
			// the two instead of the sum.
			this.TabControlCount = Math.Max(lo.TabControlCount, hi.TabControlCount);
			this.DesiredSplitterLength = Math.Max(lo.DesiredSplitterLength, hi.DesiredSplitterLength);
			this.DesiredLength = Math.Max(lo.DesiredLength, hi.DesiredLength);
		}

		// Compute child dimensions.
		internal override void WalkDown()
		{
			// Compute lengths.
			Lo.ActualSplitterLength = Math.Min(Lo.DesiredSplitterLength, ActualSplitterLength);
			Hi.ActualSplitterLength = Math.Min(Hi.DesiredSplitterLength, ActualSplitterLength);

			Lo.ActualLength = ActualLength; // ... parent height
			Hi.ActualLength = ActualLength; // ... parent height

			// Compute offsets.
			Lo.MarginLo = MarginLo; // left offset ...
			Hi.MarginLo = MarginLo; // ... right margin

			// Compute growth limits.
			Lo.MaxGrowthLo = MaxGrowthLo;
			Lo.MaxGrowthHi = MaxGrowthHi;
			Hi.MaxGrowthLo = MaxGrowthLo;
			Hi.MaxGrowthHi = MaxGrowthHi;

			base.WalkDown();
		}
	}

	// Represents a leaf node in a layout tree.
	internal class LeafNode
		: Node
	{
		/// <summary>
		/// Null for splitter leaves and for empty leaves; Adjust skips leaves that have no tab
		/// control.
		/// </summary>
		public C1DockTabControl TabControl;
	}
}
