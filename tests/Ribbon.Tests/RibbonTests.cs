/*
 * Drives C1Ribbon inside a real WinForms form. ClickableRibbon forwards a point to OnMouseDown so
 * a test can click. Modal.Close runs code while a timer closes any modal form that code opens, so
 * building a ribbon is not blocked by a dialog. Each test builds tabs, groups and items in code,
 * shows the form and pumps messages with Application.DoEvents. It then reads element positions
 * with GetElementBounds and clicks or hit-tests their centers. The assembly attribute makes the
 * tests run one at a time, since they share Application.OpenForms and the thread's message loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.C1Ribbon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace C1.Tests
{
	// a ribbon whose mouse clicks a test can make
	public class ClickableRibbon : C1Ribbon
	{
		public void Click(Point p)
		{
			// Only a mouse-down is sent, with one click and no wheel delta. The tests expect this
			// alone to select a tab and to raise an item's Click.
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
		}
	}

	public static class Modal
	{
		// runs an action and closes the modal forms (message boxes, dialogs) it opens, returning
		// their types and captions; inspect sees each form before it is closed
		public static List<string> Close(Action action, Action<Form> inspect = null)
		{
			List<string> forms = new List<string>();
			// A WinForms Timer ticks through the thread's message loop, so ticks arrive only while
			// action pumps messages, for example inside a modal dialog's own loop. Disposing the
			// timer when action returns stops further ticks.
			using (Timer timer = new Timer { Interval = 200 })
			{
				timer.Tick += delegate
				{
					// ToArray snapshots OpenForms first, because closing a form removes it from
					// that collection while the loop is running.
					foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
					{
						// Only modal forms are recorded and closed. A form opened with Show, like
						// the tests' host form, is left open.
						if (f.Modal)
						{
							forms.Add(f.GetType().Name + ": " + f.Text);
							if (inspect != null)
								inspect(f);
							f.Close();
						}
					}
				};
				timer.Start();
				action();
			}
			return forms;
		}
	}

	public class RibbonTests
	{
		[Fact]
		public void RibbonBuiltInCodeLaysOutItsTabsGroupsAndItemsAndSwitchesTabsOnClick()
		{
			ClickableRibbon ribbon = null;
			// The returned list of closed forms is ignored; the wrapper only keeps a dialog raised
			// while the ribbon is constructed from blocking the test.
			Modal.Close(() => ribbon = new ClickableRibbon());

			RibbonTab home = new RibbonTab { Text = "Home" };
			RibbonTab insert = new RibbonTab { Text = "Insert" };
			ribbon.Tabs.Add(home);
			ribbon.Tabs.Add(insert);
			RibbonGroup clipboard = new RibbonGroup { Text = "Clipboard" };
			home.Groups.Add(clipboard);
			RibbonButton paste = new RibbonButton { Text = "Paste", LargeImage = new Bitmap(32, 32) };
			RibbonButton cut = new RibbonButton { Text = "Cut" };
			clipboard.Items.Add(paste);
			clipboard.Items.Add(cut);
			RibbonGroup font = new RibbonGroup { Text = "Font" };
			home.Groups.Add(font);
			RibbonTextBox size = new RibbonTextBox { Label = "Size:", Text = "11" };
			font.Items.Add(size);
			ribbon.Qat.Items.Add(paste);

			using (Form form = new Form { ClientSize = new Size(600, 300) })
			{
				form.Controls.Add(ribbon);
				form.Show();
				// DoEvents processes the pending messages so the ribbon has laid out before any
				// bounds are read.
				Application.DoEvents();

				// the first tab is shown; its groups sit side by side, a large item beside a column
				// of small ones, and each element is found under its own bounds
				Assert.Same(home, ribbon.SelectedTab);
				Rectangle g1 = ribbon.GetElementBounds(clipboard.GetViewElement());
				Rectangle g2 = ribbon.GetElementBounds(font.GetViewElement());
				// The Font group starts at or after the Clipboard group's right edge and has the
				// same top, so the two sit in one row.
				Assert.True(g1.Right <= g2.Left && g1.Top == g2.Top && g1.Width > 0);
				Rectangle rPaste = ribbon.GetElementBounds(paste.GetViewElement());
				Rectangle rCut = ribbon.GetElementBounds(cut.GetViewElement());
				Assert.True(g1.Contains(rPaste) && g1.Contains(rCut) && rPaste.Right <= rCut.Left);
				// HitTest can return an inner part of an item; HitItem climbs up to the element
				// that handles hits, which must be the Cut button's own element.
				Assert.Same(cut.GetViewElement(), HitItem(ribbon, Center(rCut)));
				Assert.True(size.GetViewElement().GetLabelBounds(ribbon).Right <= size.GetViewElement().GetTextBounds(ribbon).Left);

				// the Quick Access Toolbar shows an entry that stands for the item
				Assert.Equal(0, ribbon.Qat.Items.IndexOf(paste));
				// IndexOf reports paste at index 0, yet the object stored there is a different
				// one: the toolbar keeps its own entry for the item.
				Assert.NotSame(paste, ribbon.Qat.Items[0]);
				Rectangle rEntry = ribbon.GetElementBounds(ribbon.Qat.Items[0].GetViewElement());
				// The toolbar entry has a width and lies entirely above the tab headers.
				Assert.True(rEntry.Width > 0 && rEntry.Bottom <= ribbon.GetElementBounds(home.GetViewElement()).Top);

				// a click on the other tab's header selects it and shows its (empty) page
				ribbon.Click(Center(ribbon.GetElementBounds(insert.GetViewElement())));
				Assert.Same(insert, ribbon.SelectedTab);
				ribbon.HitTest(Point.Empty);
				// Once Insert is selected, the Home tab's group element has no parent in the view
				// tree.
				Assert.Null(clipboard.GetViewElement().GetParent());

				using (Bitmap bmp = new Bitmap(ribbon.Width, ribbon.Height))
				{
					// Paints the ribbon once with the Insert tab showing; the test only needs this
					// to finish without an exception.
					ribbon.DrawToBitmap(bmp, ribbon.ClientRectangle);
				}
			}
		}

		[Fact]
		public void ATemplateSavedFromARibbonLoadsTheSameTabsGroupsAndItemsAndOtherXmlIsRefused()
		{
			ClickableRibbon ribbon = null, copy = null;
			// Both ribbons are built under Modal.Close for the same reason as in the first test.
			Modal.Close(() => { ribbon = new ClickableRibbon(); copy = new ClickableRibbon(); });
			RibbonTab tab = new RibbonTab { Text = "Home", ToolTip = "Start" };
			ribbon.Tabs.Add(tab);
			RibbonGroup group = new RibbonGroup { Text = "Find" };
			tab.Groups.Add(group);
			group.Items.Add(new RibbonTextBox { Label = "Find:", Text = "word" });
			RibbonToolBar bar = new RibbonToolBar();
			group.Items.Add(bar);
			bar.Items.Add(new RibbonToggleButton { Text = "Aa", Visible = false, Pressed = true });
			Bitmap red = new Bitmap(16, 16);
			red.SetPixel(3, 4, Color.Red);
			group.Items.Add(new RibbonButton { Text = "Paint", SmallImage = red });
			group.Items.Add(new RibbonTrackBar { Minimum = 10, Maximum = 400, Value = 100 });
			// GetTempFileName creates an empty file, and the finally block deletes it even when an
			// assert fails.
			string file = System.IO.Path.GetTempFileName();
			try
			{
				ribbon.Save(file);
				// The "Old" tab added before Load is gone afterwards, because Assert.Single finds
				// only "Home". Loading replaces the ribbon's tabs instead of adding to them.
				copy.Tabs.Add(new RibbonTab { Text = "Old" });
				Assert.True(copy.Load(file));
				RibbonTab t = Assert.Single(copy.Tabs.Cast<RibbonTab>());
				Assert.Equal("Home", t.Text);
				Assert.Equal("Start", t.ToolTip);
				RibbonGroup g = Assert.Single(t.Groups.Cast<RibbonGroup>());
				Assert.Equal("Find", g.Text);
				RibbonTextBox box = Assert.IsType<RibbonTextBox>(g.Items[0]);
				Assert.Equal("Find:|word", box.Label + "|" + box.Text);
				// The toggle button comes back as the only item of the toolbar at index 1, with
				// Visible false and Pressed true kept.
				RibbonToggleButton toggle = Assert.IsType<RibbonToggleButton>(Assert.Single(Assert.IsType<RibbonToolBar>(g.Items[1]).Items.Cast<RibbonItem>()));
				Assert.Equal("Aa", toggle.Text);
				Assert.False(toggle.Visible);
				Assert.True(toggle.Pressed);
				Bitmap image = Assert.IsType<Bitmap>(Assert.IsType<RibbonButton>(g.Items[2]).SmallImage);
				// The one red pixel at (3, 4) shows that the image data itself was saved, not only
				// the fact that an image was there.
				Assert.Equal(Color.Red.ToArgb(), image.GetPixel(3, 4).ToArgb());
				RibbonTrackBar track = Assert.IsType<RibbonTrackBar>(g.Items[3]);
				Assert.Equal("10 400 100", track.Minimum + " " + track.Maximum + " " + track.Value);

				System.IO.File.WriteAllText(file, "<statusbar />");
				// XML with another root and a file that is not XML both make Load return false.
				// The check at the end shows the tab loaded earlier is still the only one.
				Assert.False(copy.Load(file));
				System.IO.File.WriteAllText(file, "not xml");
				Assert.False(copy.Load(file));
				Assert.Single(copy.Tabs.Cast<RibbonTab>());
			}
			finally
			{
				System.IO.File.Delete(file);
			}
		}

		[Fact]
		public void AClickOnAnItemRaisesItsClickAndFlipsAToggleButtonOrCheckBox()
		{
			ClickableRibbon ribbon = null;
			Modal.Close(() => ribbon = new ClickableRibbon());
			RibbonTab tab = new RibbonTab { Text = "Home" };
			ribbon.Tabs.Add(tab);
			RibbonGroup group = new RibbonGroup { Text = "Font" };
			tab.Groups.Add(group);
			RibbonButton paste = new RibbonButton { Text = "Paste" };
			RibbonToolBar bar = new RibbonToolBar();
			RibbonToggleButton bold = new RibbonToggleButton { Text = "B" };
			RibbonCheckBox wrap = new RibbonCheckBox { Text = "Wrap" };
			group.Items.Add(paste);
			group.Items.Add(bar);
			bar.Items.Add(bold);
			group.Items.Add(wrap);
			ribbon.Qat.Items.Add(paste);
			List<string> clicks = new List<string>();
			// One handler records each sender's Text, so the list shows both which items raised
			// Click and in what order.
			foreach (RibbonItem item in new RibbonItem[] { paste, bold, wrap })
				item.Click += (sender, e) => clicks.Add(((RibbonItem)sender).Text);

			using (Form form = new Form { ClientSize = new Size(600, 300) })
			{
				form.Controls.Add(ribbon);
				form.Show();
				Application.DoEvents();

				ribbon.Click(Center(ribbon.GetElementBounds(paste.GetViewElement())));
				ribbon.Click(Center(ribbon.GetElementBounds(bold.GetViewElement())));
				ribbon.Click(Center(ribbon.GetElementBounds(wrap.GetViewElement())));
				Assert.Equal(new[] { "Paste", "B", "Wrap" }, clicks);
				Assert.True(bold.Pressed);
				Assert.True(wrap.Checked);

				// a second click releases the toggle button; the toolbar entry clicks the item it stands for
				ribbon.Click(Center(ribbon.GetElementBounds(bold.GetViewElement())));
				Assert.False(bold.Pressed);
				// Clicking the toolbar entry raises Click on paste itself, with paste as the
				// sender, so "Paste" is added again.
				ribbon.Click(Center(ribbon.GetElementBounds(ribbon.Qat.Items[0].GetViewElement())));
				Assert.Equal(new[] { "Paste", "B", "Wrap", "B", "Paste" }, clicks);
			}
		}

		private static Point Center(Rectangle r)
		{
			// Integer division rounds down: a rectangle at (10, 20) sized 31 by 11 gives (25, 25).
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		private static ViewElement HitItem(XView view, Point p)
		{
			ViewElement e = view.HitTest(p);
			// Walks up GetParent until it reaches an IHitElement, and returns null if no element
			// on the way is one.
			while (e != null && !(e is IHitElement))
				e = e.GetParent();
			return e;
		}
	}
}
