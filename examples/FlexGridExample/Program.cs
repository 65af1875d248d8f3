using System;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

// Shows a grid of sales sorted by region, with a subtotal node per region that collapses
// and expands like a tree.
static class Program
{
    [STAThread]
    static void Main()
    {
        string[] regions = { "North", "South", "East" };
        string[] products = { "Apples", "Pears", "Plums" };

        C1FlexGrid grid = new C1FlexGrid();
        grid.Dock = DockStyle.Fill;
        grid.VisualStyle = VisualStyle.Office2010Silver;
        grid.Cols.Count = 4;
        grid.Rows.Count = 1;
        grid[0, 1] = "Region";
        grid[0, 2] = "Product";
        grid[0, 3] = "Sales";
        grid.Cols[3].DataType = typeof(int);
        for (int i = 0; i < 9; i++)
        {
            Row row = grid.Rows.Add();
            // i % 3 cycles the regions and i / 3 picks the product, so the nine rows cover each
            // region and product pair once.
            row[1] = regions[i % 3];
            row[2] = products[i / 3];
            // The % binds tighter than +, so this is 100 + (37 * i % 250). For example, i = 8
            // gives 100 + 46 = 146.
            row[3] = 100 + 37 * i % 250;
        }
        // Sorting by region keeps each region's rows together, so Subtotal can give each region
        // one node.
        grid.Sort(SortFlags.Ascending, 1);
        grid.Tree.Column = 1;
        grid.Subtotal(AggregateEnum.Sum, 0, 1, 3, "Total {0}");
        // Row 1 is the first row below the header.
        grid.Rows[1].Node.Collapsed = true;

        Form form = new Form();
        form.Text = "Grid example";
        form.Width = 420;
        form.Height = 340;
        form.Controls.Add(grid);
        Application.Run(form);
    }
}
