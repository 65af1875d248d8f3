// Test helper: starts ElveRa's main form as its Main does, runs one job through the program's
// menus, task links and windows, answers the dialogs that open, and prints what the grid and the
// windows show. Usage: ElveRaJobs.exe list|check|update|restore|readme|licx <folder>
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using LorvoVik;

/// <summary>
/// Each process runs one job to the end and exits with 0. The timer handler and Main share the main
/// form and the pending licx folder through static fields.
/// </summary>
static class ElveRaJobs
{
    static frmMain _main;
    /// <summary>
    /// Set by the licx job before the stripper opens. Answer uses it once and clears it, so later
    /// ticks wait for the search to end instead of starting it again.
    /// </summary>
    static string _licxFolder;

    /// <summary>
    /// Reads a non-public instance field of the object's runtime type by name. An unknown name
    /// makes GetField return null, and the call throws.
    /// </summary>
    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// Depth-first search through drop-down menus for the first item with exactly this text; items
    /// that are not menu items are skipped; null when none matches.
    /// </summary>
    static ToolStripMenuItem MenuItem(ToolStripItemCollection items, string text)
    {
        foreach (ToolStripItem item in items)
        {
            ToolStripMenuItem menu = item as ToolStripMenuItem;
            if (menu == null)
                continue;
            if (menu.Text == text)
                return menu;
            ToolStripMenuItem found = MenuItem(menu.DropDownItems, text);
            if (found != null)
                return found;
        }
        return null;
    }

    static void Menu(string text)
    {
        MenuItem(Field<MenuStrip>(_main, "mnuMain").Items, text).PerformClick();
    }

    /// <summary>
    /// Depth-first search of the control tree for the first button with this text, or null.
    /// </summary>
    static Button Button(Control parent, string text)
    {
        foreach (Control c in parent.Controls)
        {
            if (c is Button && c.Text == text)
                return (Button)c;
            Button found = Button(c, text);
            if (found != null)
                return found;
        }
        return null;
    }

    // answers each dialog that is open: the licx stripper searches its folder and closes when
    // done, message boxes and the license notice are accepted
    static void Answer(object sender, EventArgs e)
    {
        // A WinForms timer keeps ticking inside the message loop a modal dialog runs, so this
        // handler can answer dialogs that block the job's own call. The open forms are copied
        // first because closing one changes Application.OpenForms during the loop.
        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
        {
            if (f is frmLicxStripper)
            {
                Button start = Field<Button>(f, "_btnStart");
                Button close = Field<Button>(f, "_btnClose");
                // On the first tick the search path is filled in and the search started. The
                // details are printed once Close is enabled again, taken as the search being done.
                if (_licxFolder != null)
                {
                    Field<ComboBox>(f, "_cbxSearchPath").Text = _licxFolder;
                    _licxFolder = null;
                    start.PerformClick();
                }
                else if (close.Enabled)
                {
                    Console.WriteLine("licx=" + Field<TextBox>(f, "_txtDetails").Text.Replace("\r\n", "|"));
                    close.PerformClick();
                }
            }
            else if (f.Modal)
            {
                // Prefers Yes, then Ok, then OK; a dialog with none of these is simply closed.
                Button answer = Button(f, "Yes") ?? Button(f, "Ok") ?? Button(f, "OK");
                // Only the labels placed directly on the form are printed, joined by spaces after
                // the title.
                Console.WriteLine("dialog=" + f.Text + "|" + string.Join(" ", f.Controls.Cast<Control>().Where(c => c is Label).Select(c => c.Text)));
                if (answer != null)
                    answer.PerformClick();
                else
                    f.Close();
            }
        }
    }

    static void PrintGrid()
    {
        C1FlexGrid grid = Field<C1FlexGrid>(_main, "fgList");
        // Row 0 is the header, so data rows start at 1.
        for (int row = 1; row < grid.Rows.Count; row++)
        {
            Console.WriteLine("row={0}|{1}|{2}|{3}", grid[row, "name"], grid[row, "fileVer"], grid[row, "updateVer"], grid[row, "update"]);
        }
    }

    static int Row(string name)
    {
        C1FlexGrid grid = Field<C1FlexGrid>(_main, "fgList");
        for (int row = 1; row < grid.Rows.Count; row++)
        {
            if ((string)grid[row, "name"] == name)
                return row;
        }
        throw new ArgumentException("No row " + name);
    }

    [STAThread]
    static int Main(string[] args)
    {
        // Started before the main form exists so that dialogs from any step are answered. It ticks
        // only while messages are pumped, in DoEvents or a modal loop.
        Timer timer = new Timer { Interval = 200 };
        timer.Tick += Answer;
        timer.Start();
        _main = new frmMain();
        _main.Show();
        // Lets the form process its pending startup messages before the grid is read.
        Application.DoEvents();
        C1FlexGrid grid = Field<C1FlexGrid>(_main, "fgList");
        // "list" has no case: its output is just the grid as it shows after start.
        switch (args[0])
        {
            case "check":
                Menu("Check for Updates");
                break;
            case "update":
                Menu("Check for Updates");
                // a space on the Update cell ticks it, as a key press does
                grid.StartEditing(Row("GridLite for WinForms"), grid.Cols["update"].Index, ' ');
                Menu("Update Components");
                break;
            case "restore":
                Menu("Restore");
                // Looked up among the forms owned by the main form by its Name.
                Form restore = _main.OwnedForms.First(f => f.Name == "restore");
                C1FlexGrid backups = Field<C1FlexGrid>(restore, "fgRest");
                for (int row = 1; row < backups.Rows.Count; row++)
                    Console.WriteLine("backup={0}|{1}", backups[row, "name"], backups[row, "ver"]);
                backups.Row = 1;
                Field<Button>(restore, "cmdRestore").PerformClick();
                Field<Button>(restore, "cmdClose").PerformClick();
                break;
            case "readme":
                Menu("Check for Updates");
                int r = Row("GridLite for WinForms");
                // The grid's mouse-down handler is invoked through reflection with a left click
                // two pixels inside the cell at column 8, rather than by simulated input.
                System.Drawing.Rectangle cell = grid.GetCellRect(r, 8, false);
                typeof(frmMain).GetMethod("fgList_MouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_main,
                    new object[] { grid, new MouseEventArgs(MouseButtons.Left, 1, cell.X + 2, cell.Y + 2, 0) });
                Form readme = _main.OwnedForms.First(f => f is frmReadme);
                // Line breaks in the readme text become "|" so it prints on one line.
                Console.WriteLine("readme=" + readme.Text + "|" + Field<RichTextBox>(readme, "rtReadme").Text.Replace("\n", "|"));
                readme.Close();
                break;
            case "licx":
                _licxFolder = args[1];
                Menu("Update license");
                break;
        }
        PrintGrid();
        _main.Close();
        timer.Stop();
        return 0;
    }
}
