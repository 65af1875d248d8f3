// A topic bar with three pages of links beside a text box: clicking a link writes its text into
// the box, clicking a page title collapses or expands the page.
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1TopicBar;

static class Program
{
    // a 16x16 bullet: a filled circle of the given color
    static Bitmap Bullet(Color color)
    {
        Bitmap bmp = new Bitmap(16, 16);
        using (Graphics g = Graphics.FromImage(bmp))
        using (Brush brush = new SolidBrush(color))
        {
            g.FillEllipse(brush, 3, 3, 10, 10);
        }
        return bmp;
    }

    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Form form = new Form { Text = "C1TopicBar example", ClientSize = new Size(560, 420) };
        TextBox log = new TextBox { Multiline = true, Dock = DockStyle.Fill, ReadOnly = true };
        ImageList bullets = new ImageList { ImageSize = new Size(16, 16) };
        bullets.Images.Add(Bullet(Color.SteelBlue));
        bullets.Images.Add(Bullet(Color.SeaGreen));

        C1TopicBar bar = new C1TopicBar { Dock = DockStyle.Left, Width = 220 };
        // a page takes links once it is in a bar
        C1TopicPage tasks = new C1TopicPage("File Tasks", "Things to do with files", -1, bullets);
        C1TopicPage places = new C1TopicPage("Other Places", "", -1, bullets);
        C1TopicPage details = new C1TopicPage("Details", "", -1, bullets, true);
        bar.Pages.Add(tasks);
        bar.Pages.Add(places);
        bar.Pages.Add(details);
        tasks.SpecialStyle = true;
        tasks.Links.Add(new C1TopicLink("Open a file", "Opens a file", 0, "open"));
        tasks.Links.Add(new C1TopicLink("Save the file", "Saves the file", 0, "save"));
        tasks.Links.Add(new C1TopicLink("Print", "Prints the file", 1, "print") { Enabled = false });
        places.Links.Add(new C1TopicLink("My Documents", "", 1, "docs"));
        places.Links.Add(new C1TopicLink("Network", "", 1, "net"));
        details.Links.Add(new C1TopicLink { Text = "A page that starts collapsed, with a line of plain text.", IsCommand = false });
        bar.LinkClick += (s, e) => log.AppendText(e.Page.Text + ": " + e.Link.Text + " (" + e.Link.Tag + ")\r\n");
        bar.PageExpanded += (s, e) => log.AppendText(e.Page.Text + " expanded\r\n");
        bar.PageCollapsed += (s, e) => log.AppendText(e.Page.Text + " collapsed\r\n");

        form.Controls.Add(log);
        form.Controls.Add(bar);
        Application.Run(form);
    }
}
