using System;
using System.Collections;
using System.Drawing.Text;
using C1.Util.Localization;
using System.Drawing.Design;
using System.ComponentModel;
using System.Data.Common;
using System.Windows.Forms;
using System.Windows.Forms.Design; 
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace C1.Win.C1Chart
{
	#region ValueLabel objects 
	/// <summary>
	/// Class used to hold data for a ValueLabel for the <see cref="Axis"/> 
	/// </summary>
	public class ValueLabel 
	{
        /// <summary>
        /// Upper bound shown by DateTimeValue. Larger stored values read back as this date.
        /// </summary>
        private static DateTime maxEditorDate = new DateTime(9998, 12, 31);

		double m_value;
		internal iNotifyChanges m_owner;
		string m_text = String.Empty;

		/// <summary>
		/// Default constructor. No initialization happens.
		/// </summary>
		public ValueLabel()
		{
		}

		internal ValueLabel( iNotifyChanges owner )
		{
			m_owner = owner;
		}

		/// <summary>
		/// Notify the Axis of a change to this ValueLabel
		/// </summary>
		public void NotifyChanges()
		{
			if( m_owner != null )
			{
				m_owner.NotifyChanges();
			}
		}


		internal void setOwner(iNotifyChanges owner)
		{
			m_owner = owner;
		}

		internal double doubleVal
		{
			get{ return m_value; }
		}

		internal bool isEqual(double testval)
		{
			// Infinite and NaN arguments never match, even a stored NaN.
			if( double.IsInfinity(testval) || double.IsNaN(testval) )
			{
				return false;
			}

			return m_value.Equals(testval);
		}
		/// <summary>
		/// Gets or sets the <see cref="String"/> text of this ValueLabel.
		/// </summary>
		[C1Description("Get or sets the text of this ValueLabel")]
		[C1Category("Label Text")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[System.Xml.Serialization.XmlAttribute]
		public string Text
		{
			get{ return m_text; }
			
			set{ m_text = value; NotifyChanges(); }
		}

		/// <summary>
		/// Gets or sets the <see cref="double"/> of this ValueLabel.
		/// </summary>
		[DefaultValue(0.0)]
		[System.Xml.Serialization.XmlAttribute]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public double Value
		{
			get{ return m_value; }
			
			set{ m_value = value; NotifyChanges(); }
		}

		/// <summary>
		/// Gets or sets the <see cref="double"/> of this ValueLabel by specifying a numeric value
		/// </summary>
		[C1Description("Get or sets the VALUE of this ValueLabel by specifying a numeric value")]
		[C1Category("Value Options")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[System.Xml.Serialization.XmlAttribute]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double NumericValue
		{
			get{ return m_value; }
			
			set{ m_value = value; NotifyChanges(); }
		}

		/// <summary>
		/// Gets or sets the <see cref="DateTime"/> of this ValueLabel by specifying a DateTime
		/// </summary>
		[C1Description("Get or sets the VALUE of this ValueLabel by specifying a DateTime")]
		[C1Category("Value Options")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime DateTimeValue
		{
			get
			{ 
				C1ChartDataConverter dc = new C1ChartDataConverter(m_value);
                // Clamps stored values at or beyond the bound, so the getter never returns a date
                // after it.
                if (dc.DateVal >= ValueLabel.maxEditorDate)
                    return ValueLabel.maxEditorDate;
                return dc.DateVal;
			}
			
			set
			{ 
				C1ChartDataConverter dc = new C1ChartDataConverter((object)value);
				m_value = dc.DoubleVal;
				NotifyChanges();
			}
		}

		/// <summary>
		/// Returns the string representation of this ValueLabel 
		/// </summary>
		/// <returns><see cref="String"/> The string representation of this ValueLabel</returns>
		public override string ToString()
		{
			string s = m_value.ToString();
			
			if( m_text != null && m_text.Length > 0 )
			{
				s += "," + m_text;
			}
			
			return s;
		}


		/// <summary>
		/// The copy has no owner. When it is added back to a collection, OnInsert gives it that
		/// collection's owner, so the copy raises no notifications before then.
		/// </summary>
		internal object Clone()
		{
			ValueLabel lbl = new ValueLabel();
			
			lbl.m_text = m_text;
			lbl.m_value = m_value;
			
			return lbl;
		}
	}
	#endregion
	
	#region ValueLabel collection
	/// <summary>
	/// Collection object that manages ValueLabel objects.
	/// </summary>
	[Editor(typeof(ValueLabelsCollection.Editor), typeof(UITypeEditor))]
	public class ValueLabelsCollection : CollectionBase
	{
		iNotifyChanges m_owner;
		string[] m_labs;

		/// <summary>
		/// Default constructor - no initialization happens.
		/// </summary>
		public ValueLabelsCollection()
		{}

		/// <summary>
		/// This constructor is for internal use only.
		/// </summary>
		public ValueLabelsCollection( iNotifyChanges owner )
		{
			m_owner = owner ;
		}

		/// <summary>
		/// Notify the owner of this List of changes. 
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void NotifyChanges()
		{
			if( m_owner != null )
			{
				m_owner.NotifyChanges();
			}
		}


		internal void fromOther( ValueLabelsCollection other )
		{
			if(other != null)
			{
				// Values are copied by number and text, so the new labels belong to this
				// collection's owner.
				foreach( ValueLabel v in other )
				{
					this.Add((object)v.doubleVal , v.Text );
				}
			}
		}

		internal double[] getSortedDataValues( double fmin, double fmax )
		{
			int i;
			int n = Count;
			// Sorts a copy of the values and texts as parallel arrays, then keeps only values
			// within [fmin, fmax], each distinct value once. The collection itself is not
			// reordered.
			double[] dblDat = (double[])Array.CreateInstance( typeof( double ), n );
			string[] strDat = (string[])Array.CreateInstance( typeof( string ), n );
            
			for( i = 0 ; i < n ; i ++ )
			{
				ValueLabel vl = this[i] ;
				dblDat[i] = vl.doubleVal ;
				strDat[i] = vl.Text ;
			}
         
			// The texts are reordered together with their values, so strDat[i] stays the label of
			// dblDat[i].
			Array.Sort<double, string>( dblDat, strDat );

			// n2 first counts the entries to drop: an out-of-range first entry, plus every later
			// entry that is out of range or equal to its predecessor. For example, values {3, 1,
			// 1, 5} with range [0, 4] sort to 1, 1, 3, 5; the second 1 and the 5 are dropped, so
			// n2 = 2.
			int n2 = 0;
			// An empty collection skips this counting and returns an empty array, and m_labs
			// becomes an empty array as well.
			if( dblDat.Length > 0 )
			{
				if( dblDat[0] < fmin || dblDat[0] > fmax )
				{
					n2 ++;
				}
			}
			for( i = 1 ; i < n ; i ++ )
			{
				if( dblDat[i] == dblDat[i - 1] || dblDat[i] < fmin || dblDat[i] > fmax )
				{
					n2 ++;
				}
			}
        
			// need to resize the offset and data arrays here...
			if( n2 > 0 )
			{
				// n2 now becomes the kept count. In the example 4 - 2 = 2, so the result is [1,
				// 3].
				n2 = n - n2 ;
				double[] newdat = (double[])Array.CreateInstance( typeof( double ), n2 );
				string[] newStrs = (string[])Array.CreateInstance( typeof( string ), n2 );
            
				int j = 0;
				// Skips the values below fmin. Since the array is sorted, j is then the first
				// candidate inside the range.
				for( ; j < n && dblDat[j] < fmin ; j ++) ;
				// No value lies in the range, so both the sorted strings and the result become
				// null.
				if( j >= n || dblDat[j] > fmax )
				{
					m_labs = null ;
					return null ;
				}
            
				newdat[0] = dblDat[j];
				newStrs[0] = strDat[j];
				n2 = 0 ;
				for( i = j + 1 ; i < n ; i ++ )
				{
					// Values above fmax are rejected here rather than ending the loop. Comparing
					// with the last kept value removes runs of equal values, so only the first of
					// each run is kept.
					if( dblDat[i] <= fmax && dblDat[i] != newdat[n2] )
					{
						n2 ++ ;
						newdat[ n2 ] = dblDat[i] ;
						newStrs[n2] = strDat[i] ;
					}
				}
            
				dblDat = newdat;
				strDat = newStrs ;
			}
			
			// m_labs is aligned index-for-index with the returned array. getStringValue relies on
			// that pairing until the next call.
			m_labs = strDat ;
			return dblDat;
		}
      
		internal string[] getSortedStrings()
		{
			return m_labs;
		}
      
		internal string getStringValue(int index)
		{
			// If there is no sorted result yet, or the last result was null, the index is read
			// against the collection's own order.
			if( m_labs == null )
			{
				if( index < 0 || index >= Count )
				{
					return "" ;
				}
            
				return this[index].Text ;
			}
         
			// A negative index is not checked on this path.
			if( index >= m_labs.Length )
			{
				return "" ;
			}
         
			return m_labs[index] ;
		}

		/// <summary>
		/// Gets the number of ValueLables in the collection
		/// </summary>
		[C1Description("Gets the number of ValueLabels in the collection")]
		public int Count
		{
			get
			{ 
				return List.Count ;
			}
		}
	  

		/// <summary>
		/// Adds a new ValueLabel to the end of this ValueLabelCollection
		/// </summary>
		/// <returns><see cref="C1.Win.C1Chart.ValueLabel"/> Reference to the new ValueLabel</returns>
		public ValueLabel AddNewLabel()
		{
			ValueLabel lbl = new ValueLabel( m_owner );
			List.Add(lbl);
			return lbl;
		}
	  

		/// <summary>
		/// Gets the specified ValueLabel 
		/// </summary>
		[C1Description("Gets the specified value label by index")]
		public ValueLabel this[int index]
		{
			get
			{ 
				return (ValueLabel)List[index] ; 
			}
		}

		/// <summary>
		/// Gets the specified ValueLabel with the matching double value 
		/// </summary>
		[C1Description("Gets the specified value label with the matching numeric value")]
		public ValueLabel this[double dval]
		{ 
			get
			{ 
				return GetValueLabel(dval, true);
			}
		}
		/// <summary>
		/// With first true this returns the earliest match in list order; otherwise it returns the
		/// last one. Infinite or NaN values, whether passed in or stored, never match, and the
		/// result is null.
		/// </summary>
		internal ValueLabel GetValueLabel( double dval, bool first )
		{
			if( double.IsInfinity(dval) || double.IsNaN(dval) )
			{
				return null;
			}

			int n = List.Count;
			ValueLabel retlbl = null;
			for( int i=0; i<n; i++ )
			{
				ValueLabel lbl = (ValueLabel)List[i];
				double val = lbl.doubleVal;
				if( double.IsInfinity(val) || double.IsNaN(val) )
				{
					continue;
				}

				if( val.Equals(dval) )
				{
					if( first )
					{
						return lbl;
					}
					retlbl = lbl;
				}
			}
		  
			return retlbl;
		}

		/// <summary>
		/// Gets the specified value label with the matching DateTime value
		/// </summary>
		[C1Description("Gets the specified value label with the matching DateTime value")]
		public ValueLabel this[System.DateTime dval]
		{ 
			// The date is converted to the same double encoding used for stored values, then
			// looked up as a number.
			get{ C1ChartDataConverter dc = new C1ChartDataConverter((object)dval); 
				return this[dc.DoubleVal];
			}
		}

		/// <summary>
		/// Gets the specified ValueLabel with the matching text.
		/// </summary>	    
		[C1Description("Gets the specified value label with the matching text")]
		public ValueLabel this[string text]
		{ 
			get
			{ 
				int n = List.Count;
				for( int i=0; i<n; i++ )
				{
					ValueLabel lbl = (ValueLabel)List[i];
					
					// Throws if a stored label's Text has been set to null.
					if( lbl.Text.Equals(text) )
					{
						return lbl;
					}
				}
			  
				return null;
			}
		}


		/// <summary>
		/// Add a ValueLabel to the collection
		/// </summary>
		/// <param name="label">ValueLabel The ValueLabel to add</param>
		/// <returns><see cref="int"/> The index where the item was added to the collection</returns>
		public int Add( ValueLabel label )
		{
			return List.Add( label ) ;
		}

		/// <summary>
		/// Add a ValueLabel to the collection
		/// </summary>
		/// <param name="val">object The value of the ValueLabel</param>
		/// <param name="text">string The text of the ValueLabel</param>
		/// <returns>int The index where the item was added to the collection</returns>
		public int Add( object val , string text )
		{
			ValueLabel lbl = new ValueLabel( m_owner );
			
			// A boxed double is stored as is. Any other value goes through C1ChartDataConverter.
			if( val is double )
			{
				lbl.Value = (double)val ;
			}
			else
			{
				C1ChartDataConverter dc = new C1ChartDataConverter(val);
				lbl.Value = dc.DoubleVal;
			}
			lbl.Text = text ;
			return List.Add(lbl);
		}
		
		/// <summary>
		/// A ValueLabel has been added to this collection
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			// Values that are not ValueLabel skip the base call and raise no notification.
			if( value is ValueLabel )
			{
				ValueLabel lbl = (ValueLabel)value;
				
				// Sets the owner only if the label has none, so a label that already belongs to
				// another owner keeps that owner.
				if( lbl.m_owner == null )
				{
					lbl.m_owner = m_owner;
				}
				
				base.OnInsert(index, value);
				NotifyChanges();
			}
		}

		/// <summary>
		/// A ValueLabel has been modified in this collection
		/// </summary>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if( newValue is ValueLabel )
			{
				ValueLabel lbl = (ValueLabel)newValue;
				// The replacement label reports to this collection's owner, and the replaced label
				// is detached so it stops notifying.
				lbl.m_owner = m_owner;
			}
			
			if( oldValue is ValueLabel )
			{
				ValueLabel lbl = (ValueLabel)oldValue;
				lbl.m_owner = null;
			}

			base.OnSet(index, oldValue, newValue);
			NotifyChanges();
		}

		/// <summary>
		/// This collection has been cleared of ValueLabels 
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			NotifyChanges();
		}
		
		/// <summary>
		/// One or more ValueLabel objects have been removed from this collection
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete( index, value );
			NotifyChanges();
		}
		
		/// <summary>
		/// Deep copies taken here let a later LoadLabels restore the exact values and texts,
		/// unaffected by edits made in between.
		/// </summary>
		internal ValueLabel[] SaveLabels()
		{
			int n = Count;
			ValueLabel[] savedLabels = new ValueLabel[n];
			for( int i=0; i<n; i++ )
			{
				savedLabels[i] = (ValueLabel)(this[i]).Clone();
			}

			return savedLabels;
		}

		internal void LoadLabels(ValueLabel[] lbls)
		{
			// Clear raises a notification through OnClearComplete, and each Add raises another.
			Clear();
			if( lbls != null )
			{
				for( int i=0,n=lbls.Length; i<n; i++ )
				{
					Add(lbls[i]);
				}
			}
		}

		/// <summary>
		/// Simple subclass of CollectionEditor to handle fixing the 
		/// re-entrancy problems that can happen when using the editor.
		/// </summary>
		public class Editor : C1.Win.C1Chart.Designer.C1CollectionEditor
		{
			ValueLabel[] m_lbls ;
			ValueLabelsCollection m_vlc ;
			/// <summary>
			/// Default constructor requires the Type of the collection
			/// </summary>
			public Editor(Type type) : base(type) 
			{
			}

			/// <summary>
			/// Method overloaded from base 
			/// </summary>
			protected override void DestroyInstance(object inst) 
			{
				// destroy all
				base.DestroyInstance(inst);
				// notify changes to the owner
				ValueLabel lbl = (ValueLabel)inst;
				lbl.NotifyChanges() ;
			}

			/// <summary>
			/// Method overloaded from base 
			/// </summary>
			protected override void OnEditObjectChanged(object value)
			{
				if( value is ValueLabelsCollection )
				{
					ValueLabelsCollection vlc = (ValueLabelsCollection)value;
					vlc.NotifyChanges();
				}
			}

			/// <summary>
			/// Overloaded EditValue method to store a copy of the ValueLabel collection
			/// so it can be restored on the ValueLabelsCollection if the user presses the
			/// Cancel button in the collection editor.
			/// </summary>
			public override object EditValue(ITypeDescriptorContext context, 
				IServiceProvider provider, object value)
			{
				if( value is ValueLabelsCollection )
				{
					// The snapshot is taken before the dialog opens, so Cancel can return the
					// collection to its state before editing.
					m_vlc = (ValueLabelsCollection)value ;
					m_lbls = m_vlc.SaveLabels();
				}
				return base.EditValue(context, provider, value);
			}

			/// <summary>	
			/// Overloaded method from base class to override the "Cancel" button event handler
			/// to restore the ValueLabel collection fro backup.
			/// </summary>
			protected override void OnCancelButtonClick(object sender, EventArgs e)
			{
				if( m_vlc != null && m_lbls != null )
				{
					m_vlc.LoadLabels( m_lbls );
					// Dropping the snapshot makes a second cancel within the same edit a no-op.
					m_lbls = null;
				}
			}

            /// <summary>
            /// Method overloaded from base.
            /// </summary>
            /// <param name="context">An ITypeDescriptorContext.</param>
            /// <returns>The UITypeEditorEditStyle supported by this editor.</returns>
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                // A collection shown for anything other than an Axis gets no editor button. A null
                // context or instance still gets the base style.
                if (context != null && context.Instance != null && (!(context.Instance is Axis)))
                    return UITypeEditorEditStyle.None;
                return base.GetEditStyle (context);
            }
		}
	}
	#endregion
}

namespace C1.Win.C1Chart.Designer
{
	#region C1CollectionEditor 
	// Simple subclass of CollectionEditor to handle fixing the 
	// re-entrancy problems that can happen when using the editor.
	/// <summary>
	/// Summary description for CollectionEditor.
	/// </summary>
	public class C1CollectionEditor : System.ComponentModel.Design.CollectionEditor
	{
		object m_value ;
		
		/// <summary>
		/// Store a reference to the parent list box owned by the collection editor.
		/// </summary>
		protected System.Windows.Forms.ListBox m_listbox;

		/// <summary>
		/// Saved chart state.
		/// </summary>
		protected string m_savedChart = String.Empty;

		/// <summary>
		/// Default c-tor requires the Type of the collection
		/// </summary>
		public C1CollectionEditor(System.Type type) : base(type) 
		{
		}
		
		/// <summary>
		/// Override this function to get a custom caption on the collection editor
		/// dlalog.
		/// </summary>
		protected virtual string getFormCaption()
		{
			return null ;
		}

		/// <summary>
		/// Override this method to respond to the collection editor with whatever logic
		/// is needed when the state of the underlying object being edited has changed.
		/// </summary>
		protected virtual void OnEditObjectChanged(object value)
		{
		}

		/// <summary>
		/// Method overloaded from base 
		/// </summary>
		protected override CollectionForm CreateCollectionForm() 
		{
			CollectionForm form = base.CreateCollectionForm();

			// get the property grid control and set HelpVisible property
			System.Windows.Forms.PropertyGrid propertyGrid = null;
			string caption = getFormCaption();
			if( caption != null )
			{
				form.Text = caption ;
			}
			// The controls are looked up by name inside the base form. If a name is not found,
			// that step is simply skipped.
			System.Windows.Forms.Control[] ctrls = form.Controls.Find("upButton", true);
			if( ctrls != null && ctrls.Length > 0 )
			{
				// hide the move item up button
				ctrls[0].Visible = false ;
			}
			ctrls = form.Controls.Find("downButton", true);
			if( ctrls != null && ctrls.Length > 0 )
			{
				// hide the move item down button
				ctrls[0].Visible = false ;
			}
			ctrls = form.Controls.Find("propertyBrowser", true);
			if( ctrls != null && ctrls.Length > 0 )
			{
				// show the help text control for the current property
				propertyGrid = (System.Windows.Forms.PropertyGrid)ctrls[0];
				propertyGrid.HelpVisible = true ;
			}
			// add an event handler for when the cancel button is clicked
			ctrls = form.Controls.Find("cancelButton", true);
			if( ctrls != null && ctrls.Length > 0 )
			{
				// Runs in addition to the dialog's own cancel handling, letting subclasses restore
				// the state saved before editing.
				ctrls[0].Click += new EventHandler(OnCancelButtonClick);
			}
			// get the parent list box
			ctrls = form.Controls.Find("listbox", true);
			if( ctrls != null && ctrls.Length > 0 )
			{
				m_listbox = (System.Windows.Forms.ListBox)ctrls[0] ;
			}
			return form;
		}

		/// <summary>
		/// we need to capture the instance that we are currently editing...
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, 
			IServiceProvider provider, object value)
		{
			// The edited instance is kept so that DestroyInstance can later pass it to
			// OnEditObjectChanged.
			m_value = value ;
			object ret = base.EditValue(context, provider, value);
			// Runs after the dialog closes, so the owner is notified once the editing is finished.
			OnEditObjectChanged(m_value) ;
			return ret ;
		}

		/// <summary>
		/// Method overloaded from base 
		/// </summary>
		protected override void DestroyInstance(object inst) 
		{
			// An ArgumentException from the base is ignored, so the owner is still notified after
			// a removal.
			try {
				// destroy all
				base.DestroyInstance(inst);
			}
			catch( ArgumentException ) {
			}
			// notify changes to the owner
			OnEditObjectChanged(m_value) ;
		}

		/// <summary>
		/// Override this method to get an handler for when the cancel button is
		/// clicked in the collection editor. 
		/// </summary>
		protected virtual void OnCancelButtonClick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Override this function to do something special when the "Up" button is pressed
		/// in the collection editor UI.
		/// </summary>
		protected virtual void DoUp()
		{
		}

		/// <summary>
		/// Override this function to do something special when the "Down" button is pressed
		/// in the collection editor UI.
		/// </summary>
		protected virtual void DoDown()
		{
		}

		void OnUpButtonClick (object sender, System.EventArgs e)
		{
			DoUp();
		}

		void OnDownButtonClick (object sender, System.EventArgs e)
		{
			DoDown();
		}
	}
	#endregion
}

namespace C1.Win.C1Chart
{
	#region AxisCompassTypeConverter
	/// <summary>
	/// Type converter class to control which options are offered in the list box when
	/// customizing a specific chart type offfered by this control.
	/// </summary>
	public class AxisCompassTypeConverter : EnumConverter
	{
		/// <summary>
		/// Creates a converter for the <see cref="CompassEnum"/> type.
		/// </summary>
		public AxisCompassTypeConverter() : base(typeof(CompassEnum))
		{
		}

		/// <summary>
		/// Overloaded from the TypeConverter base class.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			CompassEnum[] vals = new CompassEnum[4] { 
														  CompassEnum.North , 
														  CompassEnum.South , 
														  CompassEnum.East , 
														  CompassEnum.West };

			// Instances that are not an Axis, and non-Cartesian axes, are offered all four
			// positions.
			if( context.Instance is Axis )
			{
				Axis axis = (Axis)context.Instance;
				ChartAxis ch = axis.m_axis;
				if(ch._isCartesian)
				{
					// A vertical Cartesian axis may sit only East or West, and a horizontal one
					// only North or South.
					if( ch.isVertical )
					{
						vals = new CompassEnum[2] { CompassEnum.East , CompassEnum.West } ;
					}
					else
					{
						vals = new CompassEnum[2] { CompassEnum.North , CompassEnum.South } ;
					}
				}
			}

			return new TypeConverter.StandardValuesCollection( vals ); 
		}
	}
	#endregion
}
