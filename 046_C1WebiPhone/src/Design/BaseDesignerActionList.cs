using C1.Web.iPhone;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;

namespace C1.Web.iPhone.Design
{
	/// <summary>
	/// Base class for smart tags.
	/// </summary>
	public class BaseDesignerActionList : DesignerActionList
	{
	    #region data

		ControlDesigner _designer;
		#endregion

		#region ** ctor

		/// <summary>
		/// initializes a new instance of the action list
		/// </summary>
		/// <param name="designer">control designer</param>
		public BaseDesignerActionList(ControlDesigner designer)
			: base(designer.Component)
		{
			_designer = designer;
		}
		#endregion

		#region ** protected
		/// <summary>
		/// 获取设计器实例
		/// </summary>
		protected ControlDesigner Designer { get { return _designer; } }

		#region ** 属性相关

		/// <summary>
		/// 获取属性值
		/// </summary>
		/// <param name="propname">属性名</param>
		/// <returns></returns>
		protected object GetValue(string propname)
		{
			// Throws when no property of that name exists, because the descriptor is used without
			// a null check.
			return GetProperty(_designer.Component, propname).GetValue(_designer.Component);
		}

		/// <summary>
		/// 根据属性名返回属性描述
		/// </summary>
		/// <param name="obj">属性所属对象</param>
		/// <param name="propname">属性名</param>
		/// <returns>类型为方法属性指定的属性的属性描述</returns>
		protected PropertyDescriptor GetProperty(object obj, string propname)
		{
			return TypeDescriptor.GetProperties(obj)[propname];
		}

		/// <summary>
		/// 根据属性名设置属性值
		/// </summary>
		/// <param name="propname">属性名</param>
		/// <param name="val">属性值</param>
		protected virtual void SetProperty(string propname, object val)
		{
			SetProperty(_designer.Component, propname, val);

		}

		/// <summary>
		/// 设置对象的属性值
		/// </summary>
		/// <param name="obj">对象</param>
		/// <param name="propname">属性名</param>
		/// <param name="val">属性值</param>
		protected void SetProperty(object obj, string propname, object val)
		{
			// Goes through the descriptor so the change raises designer change notifications; an
			// unknown name throws.
			GetProperty(obj, propname).SetValue(obj, val);
		}
		#endregion

		#region About
		/// <summary>
		/// 弹出关于对话框
		/// </summary>
		protected virtual void About()
		{
			C1.Util.Licensing.ProviderInfo.ShowAboutBox(_designer.Component);
		}
		#endregion

		#endregion

		#region ** public

		/// <summary>
		/// Gets a collection that contains <see cref="DesignerActionItem" /> objects.
		/// </summary>
		/// <returns>A <see cref="DesignerActionItemCollection" /> that contains <see cref="DesignerActionItem" /> objects.</returns>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			AddBaseSortedActionItems(items);
			return items;
		}

		/// <summary>
		/// return the base items list. This enables derived smart tag classes to
		/// call this from their <see cref="DesignerActionList.GetSortedActionItems" /> override and then 
		/// add additional items. 
		/// </summary>
		/// <param name="items">Sorted list of COntrol's action items. If this inputcontains items on entry, new
		/// action items will be added to the current items.</param>
		protected void AddBaseSortedActionItems(DesignerActionItemCollection items)
		{
			// Adds the About entry, which calls the About method by name through reflection.
			items.Add(new DesignerActionMethodItem(this,
				"About",
				C1Localizer.GetString("C1ThemeableControl.SmartTag.About"),
				"About"));
		}
		#endregion
	}
}
