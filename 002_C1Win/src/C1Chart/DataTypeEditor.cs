/*
 * Provides a designer drop-down that sets a property to one of six types, listed by their short
 * names. The chosen name is turned back into a Type by adding a "System." prefix and looking it
 * up. A ChartDataArray for the PointData column gets no editor.
 */
using System;
using System.Drawing.Design;

namespace C1.Win.C1Chart
{
	public class DataTypeEditor : C1.Win.C1Chart.Designer.BaseEnumEditor
	{
		private string[] getStrTypeList() {
			string[] strs = (string[])Array.CreateInstance(typeof(string), typelist.Length);
			for (int i=0; i<typelist.Length; ++i) {
				strs[i] = typelist[i].Name;
			}
			return strs;
		}

		protected override string stringFromObject(object o)
		{
			Type t = (Type)o;
			return t.Name;
		}

		/// <summary>
		/// Names from typelist, such as "Double", become "System.Double". When Type.GetType returns
		/// null, the base editor keeps the previous value.
		/// </summary>
		protected override object objectFromString(string s)
		{
			if (!s.StartsWith("System.")) {
				s = "System." +  s;
			}
			return Type.GetType(s);
		}

		/// <summary>
		/// The order of this list sets the order of the drop-down entries.
		/// </summary>
		internal static System.Type[] typelist = new System.Type[]{	typeof(float),
																	typeof(double), 
																	typeof(System.DateTime),
																	typeof(int),
																	typeof(long),
																	typeof(decimal)
																	};
		public DataTypeEditor() : base()
		{
		}

		protected override string[] GetStrings(System.ComponentModel.ITypeDescriptorContext context)
		{
			return getStrTypeList();
		}


		#region System.Drawing.Design.UITypeEditor implemented methods

		/// <summary>
		/// The PointData column gets no editing style; every other non-null instance gets the
		/// drop-down.
		/// </summary>
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
			{
				if (context.Instance is ChartDataArray) {
					ChartDataArray cda = (ChartDataArray)context.Instance;

					if (cda.m_arrayIndex == ChartPointData._arrayIndexEnum.PointData) 
                    { 
						return UITypeEditorEditStyle.None;
					}
				}
				return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
			}
			return base.GetEditStyle(context);
		}
		#endregion
	}
}
