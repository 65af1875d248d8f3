using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Reflection.Emit;
using System.Xml.Serialization;
using C1.Web.iPhone.C1Button;

namespace C1.Web.iPhone.C1Button
{
	/// <summary>
	/// C1ButtonSettings specifies an ASP.NET control with properties and methods 
	/// that define how the control is built.
	/// </summary>
	/// <remarks>A <see cref="C1Button"/> is an UI element in the forms 
	/// that receives input from the user and is used to specify a single choice between buttons.
	/// <para>Users will often expect buttons to perform in standard ways based on their use.</para>
	/// <para>Use the C1Button control to render markup and client script to 
	/// populate a submit button with <see cref="ButtonType"/>.</para></remarks>
	public class C1ButtonSettings : IJsonEmptiable
	{
		#region ** fields
		private C1ButtonType _buttonType = C1ButtonType.Standard;
		private string _text = string.Empty;
		private string _navigateUrl = string.Empty;
		#endregion

		#region ** Ctor
		/// <summary>
		/// Creates a new instance of the <see cref="C1ButtonSettings"/> class.
		/// </summary>
		public C1ButtonSettings()
		{
		}
		#endregion

		#region ** Properties
		/// <summary>
		/// The type of the <see cref="C1Button"/> to render.
		/// </summary>
		public C1ButtonType ButtonType
		{
			get
			{
				return _buttonType;
			}
			set
			{
				_buttonType = value;
			}
		}

		/// <summary>
		/// The text displayed on <see cref="C1Button"/>.
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}

		/// <summary>
		/// The URL to link to when the <see cref="C1Button"/> is clicked.
		/// </summary>
		[UrlProperty]
		[DefaultValue("")]
		[C1Description("C1ButtonSettings.NavigateUrl")]
		public virtual string NavigateUrl
		{
			get
			{
				return _navigateUrl;
			}
			set
			{
				_navigateUrl = value;
			}
		}
		#endregion

		#region IJsonEmptiable

		/// <summary>
		/// Gets a value indicating whether the settings hold only default values.
		/// </summary>
		public bool IsEmpty
		{
			// NavigateUrl is part of this check, so settings that hold only a URL do not count
			// as empty. A null Text also makes this false, because it does not equal string.Empty.
			get { return this.Text == string.Empty && ButtonType == C1ButtonType.Standard && string.IsNullOrEmpty(NavigateUrl); }
		}
		#endregion
	}
}
