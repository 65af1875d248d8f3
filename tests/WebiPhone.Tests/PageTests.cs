/*
 * Runs the example site in one SiteHost per test class and checks the HTML it serves. HostFixture
 * starts the host, and xUnit disposes it after the class's tests, so the host process is shared by
 * every test and stopped at the end. AssertPage and Scripts fetch a page and its resources for the
 * rendering tests. The postback tests post hidden form fields back through SiteHost.PostBack to
 * drive the server-side events of the controls.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace WebiPhone.Tests
{
	public class HostFixture : IDisposable
	{
		/// <summary>
		/// Starting the host blocks until the site process reports that it is serving, so a fixture
		/// that exists has a host that can take requests.
		/// </summary>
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
		// script the page registers, the page loads the framework and visual style sheets, and
		// every web resource that it names is served
		private string AssertPage(string page, params string[] markup)
		{
			// Each markup string is only a substring check against the raw HTML, so class lists
			// must match in the exact order and spacing they are rendered.
			string html = _host.Get(page);
			foreach (string m in markup)
			{
				Assert.Contains(m, html);
			}
			// Every quoted /WebResource.axd URL is requested. Request throws on an HTTP error
			// status, so a resource the site fails to serve fails the test. The leading slash is
			// trimmed because the host root already ends in one.
			foreach (Match m in Regex.Matches(html, "\"(/WebResource.axd[^\"]+)\""))
			{
				_host.Get(m.Groups[1].Value.TrimStart('/'));
			}
			string scripts = Scripts(html);
			// Captures the type name passed to each $create call. For example, $create(A.B.C,
			// makes the check below require 'A.B.C' with single quotes somewhere in the registered
			// scripts.
			MatchCollection creates = Regex.Matches(html, @"\$create\(([A-Za-z0-9.]+),");
			// Each page under test must create at least one client component. Otherwise the type
			// check below would pass with nothing to check.
			Assert.NotEmpty(creates);
			foreach (Match m in creates)
			{
				Assert.Contains("'" + m.Groups[1].Value + "'", scripts);
			}
			Assert.Contains("c1_iphone_framework_common_css", html);
			return html;
		}

		// the scripts that the page registers
		private string Scripts(string html)
		{
			StringBuilder scripts = new StringBuilder();
			// Only script tags written exactly as <script src="/ScriptResource.axd..."> are
			// fetched. Their bodies are concatenated, so a type can be defined in any of them.
			foreach (Match m in Regex.Matches(html, "<script src=\"(/ScriptResource.axd[^\"]+)\""))
			{
				scripts.Append(_host.Get(m.Groups[1].Value.TrimStart('/')));
			}
			return scripts.ToString();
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
			// Counts only elements whose class attribute is exactly C1WeekDay, which means one per
			// day of the week.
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
			// An empty __EVENTTARGET makes a plain postback of the same page. The alert must
			// appear on the first GET but not in this response.
			Assert.DoesNotContain("alert(", _host.PostBack("Buttons.aspx", html, "__EVENTTARGET", ""));
		}

		[Fact]
		public void PostBacksRaiseTheControlsEvents()
		{
			string buttons = _host.Get("Buttons.aspx");
			// The control's hidden state field takes JSON with an __events list. Each postback
			// reuses the first GET's HTML, so it starts from the original page state and not from
			// the previous response.
			string clicked = _host.PostBack("Buttons.aspx", buttons, "OkButton__jsonserverstate_ffcache", "{\"__events\": [\"Click\"]}");
			Assert.Contains("<span id=\"Result\">Clicked OK</span>", clicked);
			string switched = _host.PostBack("Buttons.aspx", buttons, "WifiSwitch__jsonserverstate_ffcache", "{\"Checked\": true, \"__events\": [\"CheckedChanged\"]}");
			Assert.Contains("<span id=\"Result\">Switched on</span>", switched);

			string views = _host.Get("Views.aspx");
			// The event name carries its argument after a colon. Here, SelectedIndexChanged:1 is
			// expected to make the page write Tab 1.
			string selected = _host.PostBack("Views.aspx", views, "Pages__jsonserverstate_ffcache", "{\"__events\": [\"SelectedIndexChanged:1\"]}");
			Assert.Contains("<span id=\"Result\">Tab 1</span>", selected);
		}

		[Fact]
		public void ListItemClickPostsBackAsTheServerReadsIt()
		{
			// the list's script sends item:<path>:Click for the item whose class holds C1Path_<path>,
			// with the whole state of the list, when the state says PostBackOnClick
			string lists = _host.Get("Lists.aspx");
			Assert.Contains("'item:' + path + ':Click'", Scripts(lists));
			// Reads the item path from the class of the button item. The path is what follows
			// C1Path_ up to the closing quote.
			string path = Regex.Match(lists, "C1ButtonItem C1Path_(\\S+)\"").Groups[1].Value;
			string state = WebUtility.HtmlDecode(SiteHost.Attribute(Regex.Match(lists, "<input name=\"Menu__jsonserverstate_ffcache\"[^>]*>").Value, "value"));
			Assert.Contains("\"PostBackOnClick\": true", state);
			// Substring(1) drops the state's opening brace, so __events is prepended into the same
			// JSON object. For example, {"A": 1} becomes {"__events": [...], "A": 1}.
			string clicked = _host.PostBack("Lists.aspx", lists, "Menu__jsonserverstate_ffcache", "{\"__events\": [\"item:" + path + ":Click\"], " + state.Substring(1));
			Assert.Contains("<span id=\"Result\">Item Save</span>", clicked);
		}

		[Fact]
		public void ItemPropertyPostedForAListGoesToThatItemOnly()
		{
			// item:<path>:<property> sets the property of the item at the path; a path that finds
			// no item changes nothing
			string lists = _host.Get("Lists.aspx");
			string state = WebUtility.HtmlDecode(SiteHost.Attribute(Regex.Match(lists, "<input name=\"Menu__jsonserverstate_ffcache\"[^>]*>").Value, "value"));
			// r_4 is expected to name an existing item, while r_99 should match none. The whole
			// response must then lack the text Other, showing the unmatched path changed nothing.
			string posted = _host.PostBack("Lists.aspx", lists, "Menu__jsonserverstate_ffcache", "{\"item:r_4:Text\": \"Full name\", \"item:r_99:Text\": \"Other\", " + state.Substring(1));
			Assert.Contains("<span class=\"C1TextNode\">Full name</span>", posted);
			Assert.DoesNotContain("Other", posted);
		}
	}
}
