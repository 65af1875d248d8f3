/*
 * Builds a WinForms chart from two groups. The regions are drawn in the first group, and a target
 * series goes in the second group only while the first group stays a bar chart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Chart;

// A window with a chart of monthly sales: bars for two regions on the first group, and a
// line for the target on the second group. Pass "pie", "area", "polar" or "radar" to draw
// the regions as that chart type instead.
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        Form form = new Form { Text = "C1Chart example", ClientSize = new Size(640, 420) };
        C1Chart chart = new C1Chart { Dock = DockStyle.Fill };
        chart.Style.BackColor = Color.White;
        chart.Header.Text = "Sales by month";
        chart.Footer.Text = "Month";
        chart.Footer.Visible = true;
        chart.Legend.Visible = true;
        chart.Legend.Text = "Regions";

        ChartGroup sales = chart.ChartGroups[0];
        sales.ChartType = Chart2DTypeEnum.Bar;
        if (args.Length > 0)
            sales.ChartType = (Chart2DTypeEnum)Enum.Parse(typeof(Chart2DTypeEnum), args[0], true);
        double[] months = { 1, 2, 3, 4, 5, 6 };
        AddSeries(sales, "North", Color.SteelBlue, months, new double[] { 12, 15, 11, 18, 21, 19 });
        AddSeries(sales, "South", Color.IndianRed, months, new double[] { 8, 10, 14, 13, 16, 20 });

        // The target line and its right-hand axis are added only over bars. With both Y axes fixed
        // at 0 to 25, a target value lines up with a bar of the same height.
        if (sales.ChartType == Chart2DTypeEnum.Bar)
        {
            ChartGroup target = chart.ChartGroups[1];
            target.ChartType = Chart2DTypeEnum.XYPlot;
            ChartDataSeries t = AddSeries(target, "Target", Color.DarkGreen, months, new double[] { 10, 12, 14, 16, 18, 20 });
            t.SymbolStyle.Shape = SymbolShapeEnum.Diamond;
            chart.ChartArea.AxisY2.Visible = true;
            chart.ChartArea.AxisY2.Min = 0;
            chart.ChartArea.AxisY2.Max = 25;
            chart.ChartArea.AxisY.Min = 0;
            chart.ChartArea.AxisY.Max = 25;
            chart.ChartArea.AxisY.Text = "Units";
            chart.ChartArea.AxisY.GridMajor.Visible = true;
        }

        form.Controls.Add(chart);
        Application.Run(form);
    }

    static ChartDataSeries AddSeries(ChartGroup group, string label, Color color, double[] x, double[] y)
    {
        // Line and symbol share one color so that each series looks the same in both. The series
        // is returned so the caller can style it further, as is done for the target.
        ChartDataSeries s = group.ChartData.SeriesList.AddNewSeries();
        s.Label = label;
        s.LineStyle.Color = color;
        s.LineStyle.Thickness = 2;
        s.SymbolStyle.Color = color;
        s.X.CopyDataIn(x);
        s.Y.CopyDataIn(y);
        return s;
    }
}
