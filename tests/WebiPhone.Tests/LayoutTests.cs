/*
 * Round-trips a C1CoverFlow through SaveLayout and LoadLayout on a MemoryStream. It checks that a
 * full load restores both the cover width and the covers, and that loading only
 * LayoutType.Appearance restores the covers but leaves the cover width at its default.
 */
using System.IO;
using C1.Web.iPhone;
using C1.Web.iPhone.C1CoverFlow;
using Xunit;

namespace WebiPhone.Tests
{
	public class LayoutTests
	{
		[Fact]
		public void SaveLayoutAndLoadLayoutRoundTripACoverFlow()
		{
			C1CoverFlow saved = new C1CoverFlow { CoverWidth = 120 };
			saved.Covers.Add(new C1Cover { Text = "First" });
			saved.Covers.Add(new C1Cover { Text = "Second" });
			MemoryStream layout = new MemoryStream();
			saved.SaveLayout(layout);

			C1CoverFlow loaded = new C1CoverFlow();
			// SaveLayout leaves the stream at its end, so it is rewound before each load. Without
			// this, LoadLayout would read nothing.
			layout.Position = 0;
			loaded.LoadLayout(layout);
			Assert.Equal(120, loaded.CoverWidth);
			Assert.Equal(new[] { "First", "Second" }, new[] { loaded.Covers[0].Text, loaded.Covers[1].Text });

			// only the appearance: the covers, not the behaviour's cover width
			C1CoverFlow appearance = new C1CoverFlow();
			layout.Position = 0;
			appearance.LoadLayout(layout, LayoutType.Appearance);
			Assert.Equal(2, appearance.Covers.Count);
			// The expected value is a fresh control's default, so the test holds whatever that
			// default is, as long as it differs from 120.
			Assert.Equal(new C1CoverFlow().CoverWidth, appearance.CoverWidth);
		}
	}
}
