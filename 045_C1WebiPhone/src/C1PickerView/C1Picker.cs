using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.Drawing.Design;
using System.Globalization;

namespace C1.Web.iPhone.C1PickerView
{
    /// <summary>
    /// Represents C1Picker component which is used as set of buttons.
    /// </summary>
    [ToolboxItem(false)]
    public class C1Picker : IPhoneElement, C1ITypedOwner
    {
        #region Fields

        private C1PickerItemCollection _items;

        private C1PickerView _owner;
        /// <summary>
        /// Starts on the first item. The setter clamps only the lower bound, so an index past the
        /// last item is kept and SelectedItem then returns null.
        /// </summary>
        private int _selectedIndex = 0;
        private string _format = "";
        private string _name = "";
        private C1PickerType _pickerType = C1PickerType.DependsOnItems;
        private double _numberRangeStart = 1;
        private double _numberRangeEnd = 60;
        private double _numberRangeStep = 1;
        /// <summary>
        /// Holds the last Start_End_Step key the items were generated from. Empty means they were
        /// never generated, so the first NumberRange access always builds the list.
        /// </summary>
        private string _numberRangeKey = "";
        private int _index = -1;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Picker"/> class.
        /// </summary>
        public C1Picker()
            : base(HtmlTextWriterTag.Div)
        {
        }

        /// <summary>
        /// Initializes the <see cref="C1Picker"/> object.
        /// </summary>
        /// <param name="label">The label.</param>
        public C1Picker(string label)
            : base(HtmlTextWriterTag.Div)
        {
            Label = label;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the name of the picker.
        /// </summary>
        [C1Description("C1Picker.Name")]
        [DefaultValue("")]
        [Layout(LayoutType.Appearance)]
        [C1Category("Category.Appearance")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Gets or sets data value which will appear in picker.
        /// </summary>
        [Localizable(true)]
        [Layout(LayoutType.Appearance)]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Bindable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [C1Description("C1Picker.Label")]
        [C1Category("Category.Appearance")]
        public string Label
        {
            get
            {
                string value = (string)ViewState["Label"];
                if (value != null)
                {
                    return value;
                }

                return string.Empty;
            }
            set
            {
                ViewState["Label"] = value;
            }
        }


        /// <summary>
        /// Gets or sets selected index of picker.
        /// </summary>
        /// <remarks>
        /// If selected index is negative, selected index is set to 0.
        /// </remarks>
        [C1Description("C1Picker.SelectedIndex")]
        [DefaultValue(0)]
        [Json(true)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Layout(LayoutType.Appearance)]
        [C1Category("Category.Appearance")]
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                // Negative values become 0. There is no upper bound here because the item count
                // can change after the index is set.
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
        /// Get selected item of picker.
        /// </summary>
        [C1Description("C1Picker.SelectedItem")]
        public C1PickerItem SelectedItem
        {
            get
            {
                // The index is never negative (the setter clamps it and SetSelectedIndexByValue
                // uses a loop index), so only the upper bound needs checking.
                if (SelectedIndex < Items.Count)
                {
                    return Items[SelectedIndex];
                }

                return null;
            }
        }

        /// <summary>
        /// Gets item by index.
        /// </summary>
        /// <param name="index">Index of item.</param>
        /// <returns>Returns null if index is out of bounds.</returns>
        public C1PickerItem GetItemByIndex(int index)
        {
            if (index >= 0 && index < Items.Count)
            {
                return Items[index];
            }

            return null;
        }

        /// <summary>
        /// Selects item by specified value,
        /// </summary>
        /// <param name="valueToSelect">The value to select.</param>
        /// <returns>True sets successfully.</returns>
        public bool SetSelectedIndexByValue(string valueToSelect)
        {
            // Null or empty never matches. Otherwise the first item whose Text or Value equals the
            // argument wins.
            if (!string.IsNullOrEmpty(valueToSelect))
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    var item = Items[i];
                    if (item.Text == valueToSelect || item.Value == valueToSelect)
                    {
                        // Writes the field directly, so the index is always a valid position in
                        // the current Items.
                        this._selectedIndex = i;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds Items only for NumberRange pickers, and only when Start, End or Step changed
        /// since the last build. Repeated Items reads are then cheap.
        /// </summary>
        private void PrepareItems()
        {
            if (this.PickerType == C1PickerType.NumberRange)
            {
                // For example, the defaults give the key "1_60_1". Changing any one of the three
                // values produces a new key and forces regeneration.
                string key = NumberRangeStart + "_" + NumberRangeEnd + "_" + NumberRangeStep;
                if (key != _numberRangeKey)
                {
                    _numberRangeKey = key;

                    if (_items == null)
                    {
                        _items = new C1PickerItemCollection(this);
                    }

                    // Any items declared for this picker are discarded. In NumberRange mode the
                    // list comes only from the range.
                    _items.Clear();

                    List<double> value = ValuesList;
                    for (int i = 0; i < value.Count; i++)
                    {
                        double x = value[i];

                        // Invariant culture keeps the decimal point as "." (0.5 stays "0.5"), so
                        // Text and Value do not depend on the server culture.
                        string textValue = x.ToString(CultureInfo.InvariantCulture);
                        C1PickerItem item = new C1PickerItem(textValue, textValue);

                        _items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the range by repeated addition or subtraction of Step. The defaults give 1, 2,
        /// ..., 60 (60 values). Start 10, End 1, Step 3 gives 10, 7, 4, 1. Rounding builds up over
        /// many fractional steps and can drop the final End value. Start equal to End yields one
        /// value.
        /// </summary>
        private List<double> ValuesList
        {
            get
            {
                List<double> value = new List<double>();

                double start = NumberRangeStart;
                double end = NumberRangeEnd;
                double step = NumberRangeStep;

                // The loops end only because the setter keeps NumberRangeStep above zero.
                double i = start;
                if (start <= end)
                {
                    for (int k = 0; i <= end; k++)
                    {
                        value.Add(i);

                        i += step;
                    }
                }
                else
                {
                    for (int k = 0; i >= end; k++)
                    {
                        value.Add(i);

                        i -= step;
                    }
                }

                return value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hidden
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Unit Height
        {
            get
            {
                return base.Height;
            }

            set
            {
                base.Height = value;
            }
        }

        /// <summary>
        /// Gets or sets the C1PickerItem's width as a Unit. If not set, it is 58px.
        /// </summary>
        [C1Description("C1Picker.Width")]
        [DefaultValue(typeof(Unit), "58px")]
        [Layout(LayoutType.Sizes)]
        [C1Category("Category.Layout")]
        [Json(true, true, "")]
        public override Unit Width
        {
            get
            {
                if (base.Width.IsEmpty)
                {
                    // An unset width reports 58px, which matches DefaultValue.
                    return Unit.Pixel(58);
                }

                return base.Width;
            }

            set
            {
                // Only pixel units are accepted. Setting Unit.Empty throws, so the width cannot be
                // reset to the default through this setter.
                if (value.IsEmpty || value.Type != UnitType.Pixel)
                {
                    throw new ArgumentException("C1Picker Width property accepts only pixels");
                }

                base.Width = value;
            }
        }

        /// <summary>
        /// Gets items of navigation bar.
        /// </summary>
        [C1Description("C1Picker.Items")]
        [Layout(LayoutType.Appearance)]
        [C1Category("Category.Appearance")]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        [MergableProperty(false)]
        public virtual C1PickerItemCollection Items
        {
            get
            {
                // At design time the range is not generated here, so the designer sees and
                // persists the declared items. Render generates the range only for display.
                if (!IsDesignMode)
                {
                    PrepareItems();
                }

                if (_items == null)
                {
                    _items = new C1PickerItemCollection(this);
                }

                return _items;
            }
        }

        /// <summary>
        /// Gets or sets pickter type.
        /// </summary>
        /// <remarks>
        /// Picker items can be generated dynamically, depending on the PickerType.
        /// </remarks>
        [C1Description("C1Picker.PickerType")]
        [DefaultValue(C1PickerType.DependsOnItems)]
        [Json(true)]
        [Layout(LayoutType.Appearance)]
        [C1Category("Category.Appearance")]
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
        /// Gets or sets the initial value of the number range.
        /// </summary>
        /// <remarks>
        /// Number range picker will generate picker items based on the NumberRange* properties values.
        /// <seealso cref="NumberRangeEnd"/>
        /// <seealso cref="NumberRangeStep"/>
        /// </remarks>
        [C1Description("C1Picker.NumberRangeStart")]
        [DefaultValue(1)]
        [Json(true)]
        [Layout(LayoutType.Appearance)]
        [C1Category("Category.Appearance")]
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
        /// Gets or sets the last value of the number range.
        /// </summary>
        /// <remarks>
        /// Number range picker will generate picker items based on the NumberRange* properties values.
        /// <seealso cref="NumberRangeStart"/>
        /// <seealso cref="NumberRangeStep"/>
        /// </remarks>
        [C1Description("C1Picker.NumberRangeEnd")]
        [DefaultValue(60)]
        [Layout(LayoutType.Appearance)]
        [Json(true)]
        [C1Category("Category.Appearance")]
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
        /// Gets or sets number range step decimal value.
        /// </summary>
        /// <remarks>
        /// Number range picker will generate picker items based on the NumberRange* properties values.
        /// <seealso cref="NumberRangeStart"/>
        /// <seealso cref="NumberRangeEnd"/>
        /// </remarks>
        [C1Description("C1Picker.NumberRangeStep")]
        [C1Category("Category.Appearance")]
        [DefaultValue(1)]
        [Layout(LayoutType.Appearance)]
        [Json(true)]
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
                    // A zero or negative step would make ValuesList loop forever, so it is
                    // rejected before being stored.
                    if (value <= 0)
                    {
                        throw new ArgumentException("NumberRangeStep can not be less or equal to zero.");
                    }

                    _numberRangeStep = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the format string applied to the item texts.
        /// </summary>
        [C1Description("C1Picker.TextFormat")]
        [DefaultValue("")]
        [Layout(LayoutType.Appearance)]
        [C1Category("Category.Appearance")]
        public string TextFormat
        {
            get
            {
                return _format;
            }

            set
            {
                _format = value;
            }
        }

        /// <summary>
        /// Gets the owner picker element.
        /// </summary>
        public C1PickerView Owner
        {
            get
            {
                return _owner;
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Create child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Rebuilds the child controls from Items on each call so they follow the current,
            // possibly regenerated, list.
            base.CreateChildControls();

            Controls.Clear();

            C1PickerItemCollection items = Items;
            for (int i = 0; i < items.Count; i++)
            {
                Controls.Add(items[i]);
            }
        }

        /// <summary>
        /// Renders the picker element.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();

            C1PickerItem[] items = null;
            // At design time, keep a copy of the declared items, then generate the range so the
            // designer preview shows it. The copy is put back after rendering.
            if (this.IsDesignMode && this.PickerType == C1PickerType.NumberRange)
            {
                items = Items.ToArray();

                PrepareItems();
            }

            // CssClass is extended only for the duration of base.Render and then restored.
            // Otherwise the "C1Picker" and "C1Disabled" prefixes would pile up on every render.
            string originalClass = this.CssClass;
            string css = "C1Picker";
            if (!string.IsNullOrEmpty(originalClass))
            {
                css += " ";
                css += originalClass;
            }

            if (!this.Enabled)
            {
                css += " C1Disabled";
            }

            this.CssClass = css;

            writer.AddAttribute("name", Name);

            base.Render(writer);

            this.CssClass = originalClass;

            if (this.IsDesignMode)
            {
                if (this.PickerType == C1PickerType.NumberRange)
                {
                    // Restores the declared items so the number range is not persisted into the
                    // page markup.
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
        }

        /// <summary>
        /// Renders the contents inside the picker element.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter instance used to serialize the picker.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Picker-State");
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            // A hidden input carries the picker's JSON state for the client script. It needs
            // _owner, which is set when the picker is added to a C1PickerView collection.
            writer.AddAttribute(HtmlTextWriterAttribute.Value, JsonHelper.ObjectToString(this, this._owner));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1PickerContent");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            
            // render label:
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Label");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.Write(HttpUtility.HtmlEncode(this.Label));
            writer.RenderEndTag();

            // render picker items:
            C1PickerItemCollection items = Items;
            int selIndex = SelectedIndex;

            // Vertical offset that puts the selected item under the ruler. For example,
            // SelectedIndex 2, PickerItemHeight 40 and RulerPosition 90 give -80 + 90 = 10px. This
            // throws if the picker has no owner.
            int selected = -SelectedIndex * _owner.PickerItemHeight + _owner.RulerPosition;

            if (Common.IsWebKitTransformsSupported)
            {
                writer.AddStyleAttribute("-webkit-transform", "translate3d(0," + selected + "px,0)");
            }
            else
            {
                // obsolete browsers support:
                writer.AddStyleAttribute(HtmlTextWriterStyle.Top, selected + "px");
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1PickerData");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            for (int i = 0; i < items.Count; i++)
            {
                // Re-assigns owner and index on each render, so items added directly still get
                // TextFormat and their position.
                items[i].SetOwner(this, i);
                if (i == selIndex)
                {
                    // " C1Selected" is added only while this item renders and is removed right
                    // afterwards, so the selection styling is not kept in the item's CssClass.
                    items[i].CssClass = items[i].CssClass + " C1Selected";
                }

                items[i].RenderControl(writer);

                if (i == selIndex)
                {
                    items[i].CssClass = items[i].CssClass.Replace(" C1Selected", "");
                }
            }

            writer.RenderEndTag(); // C1PickerData
            writer.RenderEndTag(); // C1PickerContent
        }
        

        /// <summary>
        /// Sets internal information: which C1PickerView contains
        /// this instance and the index of this instance.
        /// </summary>
        /// <param name="owner">Owner C1Picker View.</param>
        /// <param name="index">Instance index.</param>
        internal void SetOwner(C1PickerView owner, int index)
        {
            // Called by C1PickerCollection.Insert. The index is the position requested at
            // insertion and is not updated when other pickers are later inserted or removed.
            _owner = owner;
            _index = index;
        }

        #endregion

        /// <summary>
        /// Gets the owner component.
        /// </summary>
        System.ComponentModel.IComponent C1ITypedOwner.GetOwner()
        {
            return Owner;
        }
    }
}
