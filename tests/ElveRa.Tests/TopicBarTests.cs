/*
 * Tests which links of a topic bar raise LinkClick. Pages and links are laid out on a shown form,
 * and left-button releases are fed to the bar's protected OnMouseUp at each link's position. Click
 * reads the link's non-public Bounds, so it can only hit a link after form.Show has laid the bar
 * out. The LinkClick handler collects each raised link's Tag, and the asserts compare that
 * sequence.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1TopicBar;
using Xunit;

public class TopicBarTests
{
    // a left-button release at the middle of the link, as the bar receives it
    static void Click(C1TopicBar bar, C1TopicLink link)
    {
        Rectangle bounds = (Rectangle)typeof(C1TopicLink).GetProperty("Bounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(link);
        // X + 2 lands just inside the link's left edge and Height / 2 at its vertical middle;
        // AutoScrollPosition.Y, which WinForms reports as zero or negative, shifts the point by
        // the bar's scroll offset.
        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 2, bounds.Y + bounds.Height / 2 + bar.AutoScrollPosition.Y, 0);
        typeof(C1TopicBar).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { e });
    }

    [Fact]
    public void LinksOfExpandedPagesRaiseLinkClickWhenEnabledCommands()
    {
        using (Form form = new Form())
        {
            C1TopicBar bar = new C1TopicBar { Dock = DockStyle.Fill };
            form.Controls.Add(bar);
            C1TopicPage first = new C1TopicPage("Tasks");
            C1TopicPage second = new C1TopicPage("Details");
            bar.Pages.Add(first);
            bar.Pages.Add(second);
            // The fourth argument ends up as the Tag that the LinkClick handler collects.
            C1TopicLink open = new C1TopicLink("Open", "", -1, "open");
            C1TopicLink save = new C1TopicLink("Save", "", -1, "save") { Enabled = false };
            C1TopicLink text = new C1TopicLink { Text = "Plain text", IsCommand = false };
            C1TopicLink hidden = new C1TopicLink { Text = "Hidden", Visible = false };
            C1TopicLink next = new C1TopicLink("Next", "", -1, "next");
            first.Links.Add(open);
            first.Links.Add(save);
            first.Links.Add(hidden);
            first.Links.Add(text);
            second.Links.Add(next);
            form.Show();
            List<object> clicked = new List<object>();
            bar.LinkClick += (s, e) => clicked.Add(e.Link.Tag);

            Click(bar, open);
            Click(bar, save);
            Click(bar, text);
            Click(bar, next);
            // Only open and next fire: save is disabled and text is not a command, while next on
            // the second page counts.
            Assert.Equal(new object[] { "open", "next" }, clicked);

            // a hidden link takes no room, and a collapsed page's links are not clickable
            Assert.Equal(0, ((Rectangle)typeof(C1TopicLink).GetProperty("Bounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hidden)).Height);
            // Clicking open again after its page collapses must add nothing, so the count stays at
            // 2.
            first.Collapse();
            Click(bar, open);
            Assert.Equal(2, clicked.Count);
        }
    }

    [Fact]
    public void PagesAndLinksPutInPlaceThroughTheIndexersOrStyledBeforeJoiningTakePart()
    {
        using (Form form = new Form())
        {
            C1TopicBar bar = new C1TopicBar { Dock = DockStyle.Fill };
            form.Controls.Add(bar);
            bar.Pages.Add(new C1TopicPage("Old"));
            // a page still outside a bar takes its look without a bar to refresh
            C1TopicPage page = new C1TopicPage("Tasks") { WrapText = false, SpecialStyle = true };
            // Replacing a page or link through the indexers, rather than Add, must wire it into
            // the bar just the same, as the later click shows.
            bar.Pages[0] = page;
            page.Links.Add(new C1TopicLink("Old", "", -1, "old"));
            C1TopicLink open = new C1TopicLink("Open", "", -1, "open");
            page.Links[0] = open;
            form.Show();
            List<object> clicked = new List<object>();
            bar.LinkClick += (s, e) => clicked.Add(e.Link.Tag);

            Click(bar, open);
            Assert.Equal(new object[] { "open" }, clicked);
        }
    }
}
