using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using C1.Web.iPhone;
using System.Linq;
using System.Globalization;

namespace C1.Web.iPhone.C1PickerView
{
	/// <summary>
	/// The <see cref="C1Picker"/> provides functionality for implementing drum-based 
	/// selection controls in C1PickerView control. 
	/// </summary>
	[ToolboxItem(false)]
	public partial class C1Picker : IPhoneElement, IProxy
	{
		private C1PickerItemCollection _items;
		private C1PickerView _owner;

		/// <summary>
		/// Never negative: the setter clamps values below zero to 0, but there is no upper bound,
		/// so it may point past the last item.
		/// </summary>
		private int _selectedIndex = 0;

		private C1PickerType _pickerType = C1PickerType.DependsOnItems;
		private double _numberRangeStart = 1;
		private double _numberRangeEnd = 60;
		private double _numberRangeStep = 1;
		/// <summary>
		/// Holds the "start_end_step" key of the range the items were last built from, so the items
		/// are regenerated only when one of the three values changes.
		/// </summary>
		private string _numberRangeKeyCache = "";
		private int _index;
		private string _textFormat = "";
		private string _name = "";

		/// <summary>
		/// Creates a new instance of the <see cref="C1Picker"/> class.
		/// </summary>
		public C1Picker()
			: base(HtmlTextWriterTag.Div)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="C1Picker"/> class and sets its label.
		/// </summary>
		/// <param name="label">Label of C1Picker.</param>
		public C1Picker(string label)
			: base(HtmlTextWriterTag.Div)
		{
			Label = label;
		}

		/// <summary>
		/// Gets or sets the hidden input name that's will be contain current picker selection.
		/// Note the value should be unique.
		/// </summary>
		[C1Description("C1Picker.Name")]
		[DefaultValue("")]
		[Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Gets or sets the label of this picker.
		/// </summary>
		[Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		[Localizable(true)]
		[Bindable(true)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		[C1Description("C1Picker.Label")]
		[DefaultValue("")]
		public string Label
		{
			get
			{
				string label = (string)ViewState["Label"];

				return (label == null) ? String.Empty : label;
			}
			set
			{
				ViewState["Label"] = value;
			}
		}
		
		/// <summary>
		/// Gets or sets selected item index.
		/// </summary>
		[C1Description("C1Picker.SelectedIndex")]
		[Json(true)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0)]
		[Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		public int SelectedIndex
		{
			get
			{
				return _selectedIndex;
			}
			set
			{
				// Negative values are clamped to 0 rather than rejected, so -3 selects the first
				// item.
				if (SelectedIndex != value)
				{
					if (value < 0)
					{
						value = 0;
					}
					_selectedIndex = value;
				}
			}
		}

		/// <summary>
		/// Gets selected item.
		/// </summary>
		[C1Description("C1Picker.SelectedItem")]
		public C1PickerItem SelectedItem
		{
			get
			{
				// An index beyond the item count yields null instead of throwing, since
				// SelectedIndex has no upper bound.
				if (SelectedIndex < Items.Count)
				{
					return Items[SelectedIndex];
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the <see cref="C1PickerItem"/> at the specified index.
		/// </summary>
		/// <param name="index">Item index</param>
		/// <returns><see cref="C1PickerItem"/> with specified index.</returns>
		public C1PickerItem GetItemByIndex(int index)
		{
			if (index >= 0 && index < this.Items.Count)
			{
				return this.Items[index];
			}
			return null;
		}

		/// <summary>
		/// Sets the selected index based on specified value.
		/// </summary>
		/// <param name="valueToSelect">The value of item.</param>
		/// <returns>True if the item is found or false is item is not found.</returns>
		public bool SetSelectedIndexByValue(string valueToSelect)
		{
			// Null or empty input never matches, even if an item has empty Text or Value.
			if (!string.IsNullOrEmpty(valueToSelect))
			{
				for (int i = 0; i < Items.Count; i++)
				{
					C1PickerItem item = Items[i];

					// Text is checked before Value within each item, and the first item matching
					// either wins.
					if (item.Text == valueToSelect || item.Value == valueToSelect)
					{
						// Writes the field directly, skipping the clamp in the SelectedIndex
						// setter; i is never negative anyway.
						_selectedIndex = i;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Replaces the whole item collection with generated items whenever PickerType is
		/// NumberRange and the range key has changed, discarding any items added by hand.
		/// </summary>
		private void InitNumberRange()
		{
			if (PickerType == C1PickerType.NumberRange)
			{
				// Built with the current culture's number format, so it only serves as a
				// change-detection key, never as a value.
				string numberRangeKey = 
					NumberRangeStart + "_" +
					NumberRangeEnd + "_" +
					NumberRangeStep;

				if (numberRangeKey != _numberRangeKeyCache)
				{
					_numberRangeKeyCache = numberRangeKey;

					if (_items == null)
					{
						_items = new C1PickerItemCollection(this);
					}

					_items.Clear();

					var list = CreateNumberRangeList();
					for (int i = 0; i < list.Count; i++)
					{
						double value = list[i];
						// Invariant culture keeps the decimal point fixed, so 0.5 is always "0.5"
						// whatever the page culture.
						var strimgValue = value.ToString(CultureInfo.InvariantCulture);

						var item = new C1PickerItem(strimgValue, strimgValue);

						_items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Walks from start toward end in either direction, both ends inclusive; for example start
		/// 1, end 60, step 1 gives 60 values, and start 10, end 0, step 2 gives 10, 8, 6, 4, 2, 0.
		/// </summary>
		private List<double> CreateNumberRangeList()
		{
			var result = new List<double>();

			var numberRangeStart = NumberRangeStart;
			var numberRangeEnd = NumberRangeEnd;
			var numberRangeStep = NumberRangeStep;

			// Start equal to end counts as forward and yields the single value start.
			var forwardCycle = numberRangeStart <= numberRangeEnd;

			var value = numberRangeStart;

			if (forwardCycle)
			{
				while (value <= numberRangeEnd)
				{
					result.Add(value);

					// Values accumulate by repeated addition, so with a fractional step such as
					// 0.1 floating-point drift can drop or shift the final value.
					value += numberRangeStep;
				}
			}
			else
			{
				while (value >= numberRangeEnd)
				{
					result.Add(value);

					value -= numberRangeStep;
				}

			}


			return result;
		}
	}

	public partial class C1Picker
	{
		/// <summary>
		/// <para>Indicates the <see cref="Height"/>. </para>
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Unit Height
		{
			get { return base.Height; }
			set { base.Height = value; }
		}

		/// <summary>
		/// Gets or sets the width of the <see cref="C1Picker"/>. The value defaults to 58px.
		/// Can be manually specified if needed but attempt to make it some valueble except 
		/// pixels will throw exception.
		/// </summary>
		[DefaultValue(typeof(Unit), "58px")]
		[C1Description("C1Picker.Width")]
		[Layout(LayoutType.Sizes)]
		[Json(true, true, "")]
		[Category("Category.Layout")]
		public override Unit Width
		{
			get
			{
				// An unset width reports 58px, matching the DefaultValue attribute.
				if (base.Width.IsEmpty)
				{
					return Unit.Pixel(58);
				}

				return base.Width;
			}
			set
			{
				// Throws ArgumentException for an empty or non-pixel width, so "50%" or "3em" is
				// rejected.
				if (value.IsEmpty || value.Type != UnitType.Pixel)
				{
					throw new ArgumentException("C1Picker Width property accepts only pixels");
				}
				base.Width = value;
			}
		}
	}

	public partial class C1Picker
	{
		/// <summary>
		/// An array of <see cref="C1PickerItem"/> to be displayed in the <see cref="C1Picker"/> control.
		/// </summary>
		[C1Description("C1Picker.Items")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[MergableProperty(false)]
		[Browsable(false)]
		[Layout(LayoutType.Appearance)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Category.Appearance")]
		public virtual C1PickerItemCollection Items
		{
			get
			{
				// At run time every read of Items may regenerate the number range; at design time
				// the stored items are kept so the designer serializes them, not generated values.
				if (!IsDesignMode)
				{
					InitNumberRange();
				}

				if (_items == null)
				{
					_items = new C1PickerItemCollection(this);
				}
				return _items;
			}
		}

		/// <summary>
		/// Determinates type of items in C1Picker.
		/// </summary>
		[C1Description("C1Picker.PickerType")]
		[Layout(LayoutType.Appearance)]
		[Json(true)]
		[DefaultValue(C1PickerType.DependsOnItems)]
		[Category("Category.Appearance")]
		public C1PickerType PickerType
		{
			get
			{
				return _pickerType;
			}
			set
			{
				if (PickerType != value)
				{
					_pickerType = value;
				}
			}
		}

		/// <summary>
		/// Determinates initial value of range items in C1Picker.
		/// </summary>
		[DefaultValue(1)]
		[Json(true)]
		[Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		[C1Description("C1Picker.NumberRangeStart")]
		public double NumberRangeStart
		{
			get
			{
				return _numberRangeStart;
			}
			set
			{
				if (NumberRangeStart != value)
				{
					_numberRangeStart = value;
				}
			}
		}

		/// <summary>
		/// Determinates final value of range items in C1Picker.
		/// </summary>
		[Layout(LayoutType.Appearance)]
		[Json(true)]
		[C1Description("C1Picker.NumberRangeEnd")]
		[Category("Category.Appearance")]
		[DefaultValue(60)]
		public double NumberRangeEnd
		{
			get
			{
				return _numberRangeEnd;
			}
			set
			{
				if (NumberRangeEnd != value)
				{
					_numberRangeEnd = value;
				}
			}
		}

		/// <summary>
		/// Determinates step of range items in C1Picker. 
		/// Can't be a negative value.
		/// </summary>
		[DefaultValue(1)]
		[Layout(LayoutType.Appearance)]
		[Category("Category.Appearance")]
		[Json(true)]
		[C1Description("C1Picker.NumberRangeStep")]
		public double NumberRangeStep
		{
			get
			{
				return _numberRangeStep;
			}
			set
			{
				if (NumberRangeStep != value)
				{
					// A zero or negative step is rejected because CreateNumberRangeList would loop
					// forever; the direction comes from comparing start with end, not from the
					// sign of the step.
					if (value <= 0)
					{
						throw new ArgumentException("NumberRangeStep can not be less or equal to zero.");
					}
					_numberRangeStep = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the text format of the picker. Follow the documentation on MSDN at: 
		/// https://msdn.microsoft.com/en-us/library/83bca2z1(v=vs.95).aspx
		/// https://msdn.microsoft.com/en-us/library/27c7s2t5(v=vs.95).aspx
		/// </summary>
		[DefaultValue("")]
		[C1Description("C1Picker.TextFormat")]
		[Layout(LayoutType.Appearance)]
		[Category("Category.Appearance")]
		public string TextFormat
		{
			get
			{
				return _textFormat;
			}
			set
			{
				_textFormat = value;
			}
		}

		public C1PickerView Owner
		{
			get { return _owner; }
		}
	}

    partial class C1Picker
    {
        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based
        /// implementation to create any child controls they contain in preparation for posting back
		/// or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
			base.CreateChildControls();

			// The base call may leave controls behind; clearing ensures the children are exactly
			// the current items, in order.
			Controls.Clear();

			C1PickerItemCollection items = Items;
			for (int i = 0; i < items.Count; i++)
            {
                Controls.Add(items[i]);
            }
        }

        /// <summary>
        /// Renders the <see cref="C1Picker"/> control to the specified <see cref="HtmlTextWriter"/>.
        /// </summary>
        /// <param name="writer"><see cref="HtmlTextWriter"/> that represents the output stream to render 
        /// HTML content on the client.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();

			C1PickerItem[] items = null;

			// At design time the range is generated only for this render: the stored items are
			// saved first and restored after rendering, so the designer never persists generated
			// items.
			if (IsDesignMode && PickerType == C1PickerType.NumberRange)
			{
				items = Items.ToArray();

				InitNumberRange();
			}

			string cssClass = CssClass;
			string pickerCssClass = "C1Picker";
			if (!string.IsNullOrEmpty(cssClass))
			{
				pickerCssClass += " " + cssClass;
			}
			if (!Enabled)
			{
				pickerCssClass += " C1Disabled";
			}
			// CssClass is temporarily widened with the "C1Picker" and disabled classes for the
			// base render, then restored, so the property value is never changed for view state or
			// the designer.
			CssClass = pickerCssClass;
			writer.AddAttribute("name", Name);

			base.Render(writer);

			CssClass = cssClass;

            if (IsDesignMode && PickerType == C1PickerType.NumberRange)
            {
				if (_items != null && items != null)
				{
					_items.Clear();

					for (int i = 0; i < items.Length; i++)
					{
						_items.Add(items[i]);
					}
				}
            }
        }

        /// <summary>
        /// Renders the contents of the <see cref="C1Picker"/> to the specified <see cref="HtmlTextWriter"/>.
        /// </summary>
        /// <param name="writer"><see cref="HtmlTextWriter"/> that represents the output stream to render 
        /// HTML content on the client.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Picker-State");
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
			// The picker's state travels to the client as JSON in a hidden input.
			writer.AddAttribute(HtmlTextWriterAttribute.Value, JsonHelper.ObjectToString(this, _owner));

            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1PickerContent");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

			//render Label
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Label");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			// The label is HTML-encoded because it is written as raw text.
			writer.Write(HttpUtility.HtmlEncode(Label));
			writer.RenderEndTag();

            //render items
            C1PickerItemCollection items = Items;
            int selectedIndex = SelectedIndex;

			// Shifts the data strip so the selected item lines up with the ruler; for example with
			// item height 40, ruler position 80 and selected index 3, position is -3*40+80 =
			// -40px. Requires _owner to be set, or this throws.
			int position = -selectedIndex * _owner.PickerItemHeight + _owner.RulerPosition;
            if (Common.IsWebKitTransformsSupported)
            {
                writer.AddStyleAttribute("-webkit-transform", string.Format("translate3d(0,{0}px,0)", position));
            }
            else
            {
				writer.AddStyleAttribute(HtmlTextWriterStyle.Top, position + "px");
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1PickerData");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < items.Count; i++)
            {
                // Refreshes each item's owner and index before rendering so TextFormat and image
                // URL resolution use this picker.
                items[i].SetOwner(this, i);
                if (i == selectedIndex)
                {
                    // " C1Selected" is added only for this render and removed right after, so it
                    // never persists in the item's CssClass.
                    items[i].CssClass = items[i].CssClass + " C1Selected";
                }
                items[i].RenderControl(writer);
                if (i == selectedIndex)
                {
                    items[i].CssClass = items[i].CssClass.Replace(" C1Selected", "");
                }
            }

            writer.RenderEndTag();

            writer.RenderEndTag();
        }

		/// <summary>
		/// Called by C1PickerCollection.Insert; the index is the requested position and is not
		/// refreshed when other pickers are inserted or removed.
		/// </summary>
		internal void SetOwner(C1PickerView owner, int index)
		{
			_owner = owner;
			_index = index;
		}

		IComponent IProxy.GetInnerComponent()
		{
			return Owner;
		}
	}
}
