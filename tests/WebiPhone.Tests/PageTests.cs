using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace WebiPhone.Tests
{
	public class HostFixture : IDisposable
	{
		public readonly SiteHost Host = new SiteHost();

		public void Dispose()
		{
			Host.Dispose();
		}
	}

	/// <summary>
	/// Requests the example site's pages from its running host and reads the HTML.
	/// </summary>
	public class PageTests : IClassFixture<HostFixture>
	{
		private readonly SiteHost _host;

		public PageTests(HostFixture fixture)
		{
			_host = fixture.Host;
		}

		// the markup holds each class, every client type that the page creates is defined by a
		// script the page registers, and the page loads the framework and visual style sheets
		private string AssertPage(string page, params string[] markup)
		{
			string html = _host.Get(page);
			foreach (string m in markup)
			{
				Assert.Contains(m, html);
			}
			StringBuilder scripts = new StringBuilder();
			foreach (Match m in Regex.Matches(html, "<script src=\"(/ScriptResource.axd[^\"]+)\""))
			{
				scripts.Append(_host.Get(m.Groups[1].Value.TrimStart('/')));
			}
			MatchCollection creates = Regex.Matches(html, @"\$create\(([A-Za-z0-9.]+),");
			Assert.NotEmpty(creates);
			foreach (Match m in creates)
			{
				Assert.Contains("'" + m.Groups[1].Value + "'", scripts.ToString());
			}
			Assert.Contains("c1_iphone_framework_common_css", html);
			return html;
		}

		[Fact]
		public void ButtonsPageRendersButtonsSegmentsSwitchAndSlider()
		{
			AssertPage("Buttons.aspx", "C1Button_IPhone C1StandardButton", "C1Button_IPhone C1BackButton",
				"C1SegmentedButton C1First C1Selected", "C1SwitchButton C1SwitchButton_IPhone", "C1Slider_IPhone-C1Horizontal", "C1Button.IPhone.R");
		}

		[Fact]
		public void CalendarPageRendersTheMonth()
		{
			string html = AssertPage("Calendar.aspx", "C1Calendar C1Calendar_IPhone", "C1MonthView", "C1PreviousButton", "C1NextButton");
			Assert.Equal(7, Regex.Matches(html, "class=\"C1WeekDay\"").Count);
			Assert.Contains("March", html);
		}

		[Fact]
		public void ViewsPageRendersViewPortMultiViewTabBarAndScroller()
		{
			AssertPage("Views.aspx", "C1ViewPort ", "C1MultiView", "C1View C1Page", "C1TabBarItem C1First C1Selected",
				"C1ViewScroller C1ViewScroller_IPhone", "C1ScrollerItem");
		}

		[Fact]
		public void ListsPageRendersItemKindsBoundItemsAndPicker()
		{
			AssertPage("Lists.aspx", "C1HeaderItem", "C1LinkItem", "C1ButtonItem", "C1SwitchItem", "C1TextItem", "C1InputItem",
				"C1OptionItem", "C1GroupItem", ">Oslo<", ">Bergen<", "C1PickerView_IPhone", ">Green<");
		}

		[Fact]
		public void MediaPageRendersCoverFlowLaunchPadAndDialog()
		{
			AssertPage("Media.aspx", "C1CoverFlow C1CoverFlow_IPhone", "First cover", "C1LaunchPadItem", "Maps", "C1Dialog ", "Are you sure?");
		}

		[Fact]
		public void UnlicensedControlsAlertOnFirstRequestOnly()
		{
			string html = _host.Get("Buttons.aspx");
			Assert.Contains("alert(\"This page uses an evaluation version", html);
			Assert.DoesNotContain("alert(", _host.PostBack("Buttons.aspx", html, "__EVENTTARGET", ""));
		}

		[Fact]
		public void PostBacksRaiseTheControlsEvents()
		{
			string buttons = _host.Get("Buttons.aspx");
			string clicked = _host.PostBack("Buttons.aspx", buttons, "OkButton__jsonserverstate_ffcache", "{\"__events\": [\"Click\"]}");
			Assert.Contains("<span id=\"Result\">Clicked OK</span>", clicked);
			string switched = _host.PostBack("Buttons.aspx", buttons, "WifiSwitch__jsonserverstate_ffcache", "{\"Checked\": true, \"__events\": [\"CheckedChanged\"]}");
			Assert.Contains("<span id=\"Result\">Switched on</span>", switched);

			string views = _host.Get("Views.aspx");
			string selected = _host.PostBack("Views.aspx", views, "Pages__jsonserverstate_ffcache", "{\"__events\": [\"SelectedIndexChanged:1\"]}");
			Assert.Contains("<span id=\"Result\">Tab 1</span>", selected);
		}
	}
}
