using System.ComponentModel;
using C1.Util.Localization;

namespace C1.C1Flash
{
	/// <summary>
	/// A slide show: the size, in pixels, that its pages report.
	/// </summary>
	public class C1FlashSlide : Component
	{
		private int _width = 550;
		private int _height = 400;

		/// <summary>
		/// Gets or sets the width of the slide.
		/// </summary>
		[DefaultValue(550), C1Description("Gets or sets the width of the slide."), C1Category("Size")]
		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}

		/// <summary>
		/// Gets or sets the height of the slide.
		/// </summary>
		[DefaultValue(400), C1Description("Gets or sets the height of the slide."), C1Category("Size")]
		public int Height
		{
			get { return _height; }
			set { _height = value; }
		}
	}
}
