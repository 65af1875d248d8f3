using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Data;
using C1.Util.Localization;
using C1.Win.C1ChartBase;
#if NET35
using C1.Win.C1ChartBase.Extended.Win.C1.Win.C1Chart;
#endif
using C1.Win.C1Chart.Designer;
namespace C1.Win.C1Chart
{
	/// <summary>
	///  This is the class that defines the collection of labels that belong to the chart.
	/// </summary>
	[Editor(typeof(LabelsCollection.C1CollectionEditor),typeof(UITypeEditor))]
	public class LabelsCollection : System.Collections.CollectionBase
	{
		private ChartLabels m_labels;
	
		/// <summary>
		/// Constructor for the LabelsCollection class.
		/// </summary>
		public LabelsCollection()
		{
		}

		/// <summary>
		/// Makes this LabelsCollection a copy of another labelscollection
		/// </summary>
		/// <param name="labs"></param>
		internal void fromOther(LabelsCollection labs)
		{
			foreach(Label lab in labs)
			{
				ChartLabel newLab = lab._label.createNewChartLabel(m_labels._chart,m_labels._defaultLabelStyle);
				newLab.fromOther(lab._label);
				Label l = new Label(newLab);
				Add(l);
			}
		}

		/// <summary>
		/// Constructor for the LabelsCollection class.
		/// </summary>
		public LabelsCollection(ChartLabels labels)
		{
			m_labels = labels;
		}

		internal void setLabels(ChartLabels labels)
		{
			m_labels = labels;
		}

		internal void NotifyChanges()
		{
			if(m_labels!=null)
				m_labels.NotifyChanges();
		
		}


		/// <summary>
		/// Gets the specified label from the collection by numeric index.
		/// </summary>
		[C1Description("Gets the specified label from the collection by numeric index")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Label this[int index]
		{
			get 
			{
				return (Label)InnerList[index]; 
			}
		}

		/// <summary>
		/// Gets the specified label from the collection by name.
		/// </summary>
		[C1Description("Gets the specified label from the collection by name")]
		public Label this [string name]
		{
			get 
			{
				for(int count = Count, i = 0; i < count; i++)
				{
					Label label = this[i];
					if(label.Name == name)
						return label;
				}
				return null;
			}
		}
		
		internal C1Chart _chart
		{
			get
			{
				if(m_labels == null)
					return null;
				return m_labels._chart; 
			}
		}

		internal void _initLabel(ChartLabel label)
		{
			if(_chart != null)
			{
				if(label._chart == null)
					label._chart = _chart;
			
				// Set the style
				if(label.Style == null)
				{ 
					baseChartStyle bcs = m_labels._defaultLabelStyle.createNewStyleFromName(null);
					label.StyleName = bcs.getStyleName();
					label.setStyle(bcs);
				}
			
				if (!label.IsValidName())
				{
					throw new ArgumentException(C1.Util.Localization.C1Localizer.GetString("Labels must have unique names."));
				}
				
				// Find a unique name.
				if(label.m_name == null || label.m_name.Length == 0)
				{
					int counter = 0;
					while(true)
					{
						string name = "Label" + counter.ToString();
						// Comparing hash codes speeds up the name duplication checks
						long hashCode = name.GetHashCode();
						bool unique = true;
						foreach(Label lab in this)
						{
							if(hashCode == lab.Name.GetHashCode())
							{
								unique = false;
								break;
							}
						}
						if(unique)
						{
							label.m_name = name;
							break;
						}
					
						++counter;
					}
				}
			
			}
		}

		/// <summary>
		/// Adds a new label to the end of the collection, and returns the newly added label.
		/// </summary>
		internal int Add(Label label)
		{
			_initLabel(label._label);
			return InnerList.Add(label);
		}

		/// <summary>
		/// Inserts a new label to the given location in the collection, and returns the newly added label.
		/// </summary>
		/// <param name="index">Location at which the new label is added.</param>
		/// <param name="label">Label that is inserted.</param>
		internal void Insert(int index, Label label)
		{
			_initLabel(label._label);
			InnerList.Insert(index, label);
		}

		/// <summary>
		/// Creates a new label and adds it to the end of the collection.
		/// </summary>
		/// <returns>Newly added label.</returns>
		public Label AddNewLabel()
		{
 			Label l = new Label(new ChartLabel());
			Add(l);
			return l;
		}

		/// <summary>
		/// Creates a new label and inserts it into the collection at the given location.
		/// </summary>
		/// <param name="index">Location at which the new label is added.</param>
		/// <returns>Newly added label.</returns>
		public Label InsertNewLabel(int index)
		{
			Label l = new Label(new ChartLabel());
			Insert(index, l);
			return l;
		}

		/// <summary>
		/// Removes the label from the collection.
		/// </summary>
		/// <param name="label">Label that is removed.</param>
		public void Remove (Label label)
		{
			this.List.Remove(label);
		}
		
		protected override void OnInsert(int index, object value)
		{
			this._initLabel(((Label)value)._label);
			base.OnInsert (index, value);
			NotifyChanges();
		}
		
		protected override void OnRemove (int index, object value)
		{
			Label l = (Label)value;
			l.Dispose();
		}

		protected override void OnRemoveComplete (int index, object value)
		{
			base.OnRemoveComplete (index, value);
			NotifyChanges();
		}
		
		protected override void OnClearComplete ()
		{
			base.OnClearComplete ();
			NotifyChanges();
		}
		
		/// <summary>
		/// This is a collection editor for the labels. This
		/// one is slightly different from the other ones since
		/// it can add a new label without a type using the 
		/// AddNewLabel on the Chart.
		/// </summary>
		public class C1CollectionEditor : C1.Win.C1Chart.Designer.C1CollectionEditor
		{
			protected C1Chart m_chart;
			private LabelsCollection m_lc;
		
			/// <summary>
			/// Constructor for the LabelCollectionEditor.
			/// </summary>
			/// <param name="type">Type to edit.</param>
			public C1CollectionEditor(Type type) : base(type) 
			{
			}
			
			protected override object CreateInstance(Type itemType)
			{
				if(itemType.Equals(typeof(Label)) && m_lc != null)
				{
					return m_lc.AddNewLabel();
				}
				
				return base.CreateInstance(itemType);
			}

			protected override void OnEditObjectChanged(object value)
			{
				if(value is LabelsCollection)
				{
					LabelsCollection lc = (LabelsCollection)value;
					lc.NotifyChanges();
				}
			}

			protected override void DestroyInstance(object inst)
			{
				base.DestroyInstance(inst);
				Label l = (Label)inst;
				l.NotifyChanges();
			}
			
			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				if(value is LabelsCollection)
				{
              	    m_lc = (LabelsCollection)value;
					m_chart = m_lc._chart;
					if(m_chart != null)
						m_savedChart = m_chart.SaveChartToString();
				}
				object val = base.EditValue(context, provider, value);
				m_lc = null;
				
				return val;
			}

			protected override void OnCancelButtonClick(object sender, EventArgs e)
			{
				if(m_chart != null && m_savedChart.Length > 0)
				{
					m_chart.LoadChartFromString(m_savedChart);
					m_savedChart = string.Empty;
				}
			}
		}
	}
}
