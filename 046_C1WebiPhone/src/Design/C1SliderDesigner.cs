/*
 * Provides design-time support for C1Slider: it can be resized and is previewed through a preview
 * control. Unlike the other designers, ActionLists builds a new collection on every read: the base
 * lists plus a new C1SliderDesignerActionList. The nested list exposes Value, MinimumValue,
 * MaximumValue and three button visibility flags. It reads and writes each of them through
 * TypeDescriptor on the component, and it also offers a read-only VisualStyle through
 * IC1ThemeSupport.
 */
namespace C1.Web.iPhone.Design
{
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.ComponentModel.Design;
	using System.Collections.Generic;
	using C1.Web.iPhone;
	using C1.Web.iPhone.Design.UITypeEditors;

	/// <summary>C1SliderDesigner class is the designer for C1Slider control.</summary>
	[
	SupportsPreviewControl(true)
	]
	public class C1SliderDesigner : ControlDesigner
	{
		#region Overridden ControlDesigner members

        // Allow changing component size in designer.
        public override bool AllowResize
        {
            get
            {
                return true;
            }
        }

        // Use preview control
        protected override bool UsePreviewControl
        {
            get
            {
                return true;
            }
        }

		/// <summary>Gets designer <see cref="DesignerActionListCollection"/>.</summary>
		public override DesignerActionListCollection ActionLists 
		{
			get 
			{
				// Nothing is cached here, so each read creates a new action list, and that list's
				// item cache lasts only as long as the instance.
				DesignerActionListCollection actionLists = new DesignerActionListCollection();
				actionLists.AddRange(base.ActionLists);
				actionLists.Add(new C1SliderDesignerActionList(this, this.Component));
				return actionLists;
			}
		}

		#endregion Overridden ControlDesigner members

		internal class C1SliderDesignerActionList : BaseDesignerActionList
		{
			private DesignerActionItemCollection _actions;
			private ControlDesigner _designer;
			/// <summary>
			/// This is the component the designer passed in as this.Component. Every property
			/// accessor below reads and writes through it.
			/// </summary>
			private IComponent _component;

			/// <summary>Constructor of C1SliderDesignerActionList.</summary>
			/// <param name="designer">Designer.</param>
			/// <param name="component">Component.</param>
			public C1SliderDesignerActionList(ControlDesigner designer, IComponent component) : base(designer)
			{
				_designer = designer;
				_component = component;
			}

			/// <summary>Returns a collection of DesignerActionItem objects to create in the Designer Action list.</summary>
			/// <returns>DesignerActionItemCollection.</returns>
			public override DesignerActionItemCollection GetSortedActionItems() 
			{
				// The items are built once per instance in a fixed order: Value, MinimumValue,
				// MaximumValue, then the three Show flags, all under "Appearance". The base items
				// come last.
				if (_actions == null) 
				{
					_actions = new DesignerActionItemCollection();

					_actions.Add(new DesignerActionPropertyItem("Value", LocalizationHelper.GetString2("C1Slider.SmartTag.Value"), 
						"Appearance", LocalizationHelper.GetString2("C1Slider.SmartTag.ValueDesc")));

					_actions.Add(new DesignerActionPropertyItem("MinimumValue", LocalizationHelper.GetString2("C1Slider.SmartTag.MinimumValue"), 
						"Appearance", LocalizationHelper.GetString2("C1Slider.SmartTag.MinimumValueDesc")));

					_actions.Add(new DesignerActionPropertyItem("MaximumValue", LocalizationHelper.GetString2("C1Slider.SmartTag.MaximumValue"), 
						"Appearance", LocalizationHelper.GetString2("C1Slider.SmartTag.MaximumValueDesc")));

					_actions.Add(new DesignerActionPropertyItem("ShowDecrementButton", LocalizationHelper.GetString2("C1Slider.SmartTag.ShowDecrementButton"), 
						"Appearance", LocalizationHelper.GetString2("C1Slider.SmartTag.ShowDecrementButtonDesc")));

					_actions.Add(new DesignerActionPropertyItem("ShowIncrementButton", LocalizationHelper.GetString2("C1Slider.SmartTag.ShowIncrementButton"), 
						"Appearance", LocalizationHelper.GetString2("C1Slider.SmartTag.ShowIncrementButtonDesc")));

					_actions.Add(new DesignerActionPropertyItem("ShowThumbButton", LocalizationHelper.GetString2("C1Slider.SmartTag.ShowThumbButton"), 
						"Appearance", LocalizationHelper.GetString2("C1Slider.SmartTag.ShowThumbButtonDesc")));

					AddBaseSortedActionItems(_actions);
				}

				return _actions;
			}

			// Properties

			/// <summary>Value</summary>
			public int Value
			{
				// Going through the component's PropertyDescriptor, rather than setting the
				// property directly, lets a sited component raise change notifications for undo
				// and serialization. The (int) cast requires the component's property to be an
				// int.
				get	{ return (int)TypeDescriptor.GetProperties(_component)["Value"].GetValue(_component);				}
				set	{ TypeDescriptor.GetProperties(_component)["Value"].SetValue(_component, value);					}
			}

			/// <summary>MaximumValue</summary>
			public int MaximumValue
			{
				get	{ return (int)TypeDescriptor.GetProperties(_component)["MaximumValue"].GetValue(_component);		}
				set { TypeDescriptor.GetProperties(_component)["MaximumValue"].SetValue(_component, value);				}
			}

			/// <summary>MinimumValue</summary>
			public int MinimumValue
			{
				get	{ return (int)TypeDescriptor.GetProperties(_component)["MinimumValue"].GetValue(_component);		}
				set { TypeDescriptor.GetProperties(_component)["MinimumValue"].SetValue(_component, value);				}
			}

			/// <summary>ShowDecrementButton</summary>
			public bool ShowDecrementButton
			{
				// The (bool) cast requires the component's ShowDecrementButton property to be a
				// bool.
				get	{ return (bool)TypeDescriptor.GetProperties(_component)["ShowDecrementButton"].GetValue(_component);}
				set { TypeDescriptor.GetProperties(_component)["ShowDecrementButton"].SetValue(_component, value);		}
			}

			/// <summary>ShowIncrementButton</summary>
			public bool ShowIncrementButton
			{
				get	{ return (bool)TypeDescriptor.GetProperties(_component)["ShowIncrementButton"].GetValue(_component);}
				set { TypeDescriptor.GetProperties(_component)["ShowIncrementButton"].SetValue(_component, value);		}
			}

			/// <summary>ShowThumbButton</summary>
			public bool ShowThumbButton
			{
				get	{ return (bool)TypeDescriptor.GetProperties(_component)["ShowThumbButton"].GetValue(_component);	}
				set { TypeDescriptor.GetProperties(_component)["ShowThumbButton"].SetValue(_component, value);			}
			}

			/// <summary>Gets or sets the name of the visual mode.</summary>
			/// <value>The visual mode.</value>
			[
			Editor(typeof(C1VisualStyleUITypeEditor), typeof(UITypeEditor))
			]
			public virtual string VisualStyle
			{
				// There is only a getter, and the cast throws if the component does not implement
				// IC1ThemeSupport. The Editor attribute supplies C1VisualStyleUITypeEditor for
				// choosing a value.
				get { return ((IC1ThemeSupport)Component).VisualStyle; }
			}
		}
	}
}
