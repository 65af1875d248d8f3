using System.IO;
using C1.Web.iPhone;
using C1.Web.iPhone.C1Slider;
using C1.Web.iPhone.Design;
using Xunit;

namespace WebiPhone.Tests
{
	public class LayoutAndDesignerTests
	{
		[Fact]
		public void SaveLayoutAndLoadLayoutRoundTripASlider()
		{
			C1Slider saved = new C1Slider { MaximumValue = 80, Value = 40, Step = 5 };
			MemoryStream layout = new MemoryStream();
			saved.SaveLayout(layout);

			C1Slider loaded = new C1Slider();
			layout.Position = 0;
			loaded.LoadLayout(layout);
			Assert.Equal(80, loaded.MaximumValue);
			Assert.Equal(40, loaded.Value);
			Assert.Equal(5, loaded.Step);

			C1Slider none = new C1Slider();
			layout.Position = 0;
			none.LoadLayout(layout, LayoutType.None);
			Assert.Equal(new C1Slider().Value, none.Value);
		}

		[Fact]
		public void ADesignerRendersTheControlsDesignTimeHtml()
		{
			C1ButtonDesigner designer = new C1ButtonDesigner();
			designer.Initialize(new C1.Web.iPhone.C1Button.C1Button("Design") { ID = "DesignButton" });
			string html = designer.GetDesignTimeHtml();
			Assert.Contains("C1Button", html);
			Assert.Contains("Design", html);
		}
	}
}
