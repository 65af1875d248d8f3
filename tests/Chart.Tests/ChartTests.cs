/*
 * Tests a chart control by building charts in code, rendering them to bitmaps and checking pixels,
 * axis ranges, coordinate mappings, saved and loaded state, hit testing and the design-time verbs.
 * Most tests start from NewChart, call GetImage, and then sample or count pixels in the pure
 * series colors, so a pixel that matches exactly can be attributed to one series. Every test that
 * maps data to screen coordinates renders with GetImage first. Test parallelization is turned off
 * for the assembly, so the tests run one at a time. CloseModalForms lets a test run code that
 * opens dialogs and get back which ones appeared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1Chart;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ChartTests
{
    /// <summary>
    /// Index s of this array is the color of series s in NewChart; Count compares exact ARGB
    /// values, so blended edge pixels of a line never count.
    /// </summary>
    static readonly Color[] Colors = { Color.Red, Color.Blue, Color.Lime };

    // a 400x300 chart whose first group draws three series of five points in pure colors
    static C1Chart NewChart(Chart2DTypeEnum type)
    {
        C1Chart chart = new C1Chart();
        chart.Size = new Size(400, 300);
        chart.Header.Text = "Sales";
        ChartGroup group = chart.ChartGroups[0];
        group.ChartType = type;
        ChartDataSeriesCollection list = group.ChartData.SeriesList;
        // Clearing first leaves the list holding only the three series added below, so series
        // index s and Colors[s] line up.
        list.Clear();
        for (int s = 0; s < 3; s++)
        {
            ChartDataSeries series = list.AddNewSeries();
            series.Label = "S" + s;
            series.X.CopyDataIn(new double[] { 1, 2, 3, 4, 5 });
            // With s = 0, 1, 2 this gives Y values 1,3,2,5,4 then 2,4,3,4,4 then 3,5,4,3,4; the
            // save test checks the last row after a round trip.
            series.Y.CopyDataIn(new double[] { 1 + s, 3 + s, 2 + s, 5 - s, 4 });
            series.LineStyle.Color = Colors[s];
            series.LineStyle.Thickness = 2;
            series.SymbolStyle.Color = Colors[s];
        }
        return chart;
    }

    static int Count(Bitmap bmp, Color c)
    {
        // Visits every pixel through GetPixel, which is 120,000 calls for a 400x300 chart image.
        int n = 0;
        for (int y = 0; y < bmp.Height; y++)
            for (int x = 0; x < bmp.Width; x++)
                if (bmp.GetPixel(x, y).ToArgb() == c.ToArgb())
                    n++;
        return n;
    }

    // closes the modal forms that open while the action runs and returns their types and captions
    static List<string> CloseModalForms(Action action)
    {
        // The Windows Forms timer ticks on the UI thread only while messages are pumped, which a
        // modal dialog's loop inside the action does; closing the modal form ends that loop so the
        // action can return. If no modal form opens, the list comes back empty.
        List<string> forms = new List<string>();
        using (Timer timer = new Timer { Interval = 200 })
        {
            timer.Tick += delegate
            {
                // ToArray takes a snapshot because closing a form removes it from OpenForms while
                // the loop runs.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f.Modal)
                    {
                        forms.Add(f.GetType().Name + ": " + f.Text);
                        f.Close();
                    }
                }
            };
            timer.Start();
            action();
        }
        return forms;
    }

    [Theory]
    [InlineData(Chart2DTypeEnum.XYPlot)]
    [InlineData(Chart2DTypeEnum.Bar)]
    [InlineData(Chart2DTypeEnum.Pie)]
    [InlineData(Chart2DTypeEnum.Area)]
    [InlineData(Chart2DTypeEnum.Polar)]
    [InlineData(Chart2DTypeEnum.Radar)]
    public void DrawsEachSeriesOfTheChartTypeIntoTheImage(Chart2DTypeEnum type)
    {
        // Each series must leave more than 20 pixels of its own color in the image.
        C1Chart chart = NewChart(type);
        using (Bitmap bmp = (Bitmap)chart.GetImage())
        {
            Assert.Equal(new Size(400, 300), bmp.Size);
            // the area chart covers the earlier series with the later ones where they are lower
            foreach (Color c in type == Chart2DTypeEnum.Area ? new[] { Color.Lime } : Colors)
                Assert.True(Count(bmp, c) > 20, type + " draws no " + c.Name);
        }

        // With no series left, not a single red pixel may remain, which also shows that nothing
        // else in the chart is drawn in pure red.
        chart.ChartGroups[0].ChartData.SeriesList.Clear();
        using (Bitmap empty = (Bitmap)chart.GetImage())
            Assert.Equal(0, Count(empty, Color.Red));
    }

    [Fact]
    public void RadarPointsTurnOnceByTheStartAngle()
    {
        C1Chart chart = NewChart(Chart2DTypeEnum.Radar);
        // one spoke for each of the five X values
        chart.ChartArea.AxisX.UnitMajor = 1;
        chart.ChartGroups[0].Radar.Start = 90;
        using (Bitmap bmp = (Bitmap)chart.GetImage())
        {
            for (int p = 1; p < 5; p++)
            {
                int x = 0, y = 0;
                // The arguments are series 0 and point p; the call fills x and y with the pixel of
                // that point and returns whether it lies on the chart.
                Assert.True(chart.ChartGroups[0].DataIndexToCoord(0, p, ref x, ref y));
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(x, y).ToArgb());
            }
        }
    }

    [Fact]
    public void PlacesPointsByTheAxesItScalesFromTheData()
    {
        C1Chart chart = NewChart(Chart2DTypeEnum.XYPlot);
        // Only the last point of series 0 changes, to 7.5, so the Y data now span 1 to 7.5;
        // rounding outward to the major unit 2 gives the asserted 0 and 8.
        chart.ChartGroups[0].ChartData.SeriesList[0].Y.CopyDataIn(new double[] { 1, 3, 2, 5, 7.5 });
        using (Bitmap bmp = (Bitmap)chart.GetImage())
        {
            // automatic ends on whole major units around the data: 1..5 by 1, 1..7.5 by 2
            Assert.Equal(1, chart.ChartArea.AxisX.Min);
            Assert.Equal(5, chart.ChartArea.AxisX.Max);
            Assert.Equal(0, chart.ChartArea.AxisY.Min);
            Assert.Equal(8, chart.ChartArea.AxisY.Max);
            Assert.Equal(2, chart.ChartArea.AxisY.UnitMajor);

            int x = 0, y = 0;
            // Point 1 of series 0 is (2, 3), which the reverse mapping below must give back.
            Assert.True(chart.ChartGroups[0].DataIndexToCoord(0, 1, ref x, ref y));
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(x, y).ToArgb());
            int x4 = 0, y4 = 0;
            chart.ChartGroups[0].DataIndexToCoord(0, 4, ref x4, ref y4);
            // Point 4 is (5, 7.5); screen Y grows downward, so the higher value has the smaller
            // pixel Y.
            Assert.True(x4 > x && y4 < y, "a larger X lies to the right and a larger Y higher up");

            double dx = 0, dy = 0;
            Assert.True(chart.ChartGroups[0].CoordToDataCoord(x, y, ref dx, ref dy));
            // Both values are compared after rounding to one decimal place, so a pixel of rounding
            // error still passes.
            Assert.Equal(2, dx, 1);
            Assert.Equal(3, dy, 1);
        }

        // a hole breaks the line: nothing red between the points beside it
        ChartDataSeries s = chart.ChartGroups[0].ChartData.SeriesList[0];
        // Without symbols only the line is red, and all the values around the hole are 4.5, so the
        // line runs level at y2.
        s.SymbolStyle.Shape = SymbolShapeEnum.None;
        s.Y.CopyDataIn(new double[] { 4.5, 4.5, chart.ChartGroups[0].ChartData.Hole, 4.5, 4.5 });
        using (Bitmap bmp = (Bitmap)chart.GetImage())
        {
            int x2 = 0, y2 = 0, x3 = 0, y3 = 0;
            chart.ChartGroups[0].DataIndexToCoord(0, 1, ref x2, ref y2);
            chart.ChartGroups[0].DataIndexToCoord(0, 3, ref x3, ref y3);
            // Ten pixels left of point 1 lies on the segment from point 0, which must be drawn;
            // the midpoint of points 1 and 3 lies at X = 3, where the hole is.
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(x2 - 10, y2).ToArgb());
            Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel((x2 + x3) / 2, y2).ToArgb());
        }
    }

    [Fact]
    public void StockChartsScaleTheValueAxisToTheLows()
    {
        foreach (Chart2DTypeEnum type in new[] { Chart2DTypeEnum.HiLoOpenClose, Chart2DTypeEnum.Candle })
        {
            C1Chart chart = NewChart(type);
            foreach (ChartDataSeries s in chart.ChartGroups[0].ChartData.SeriesList)
            {
                // high, low, open, close
                s.Y.CopyDataIn(new double[] { 10, 12, 11, 13, 12 });
                // The lowest low is 1, at point 2, while the highs reach 13; an axis scaled from
                // the Y values alone would start near 10.
                s.Y1.CopyDataIn(new double[] { 2, 3, 1, 4, 3 });
                s.Y2.CopyDataIn(new double[] { 5, 6, 5, 7, 6 });
                s.Y3.CopyDataIn(new double[] { 8, 9, 7, 10, 9 });
            }
            // The image is made only for the axis scaling it triggers; the bitmap itself is not
            // used.
            chart.GetImage();
            Assert.True(chart.ChartArea.AxisY.Min <= 1, type + " cuts off the lows at " + chart.ChartArea.AxisY.Min);
        }
    }

    [Fact]
    public void SavesTheChartAndLoadsItBack()
    {
        C1Chart chart = NewChart(Chart2DTypeEnum.Bar);
        // Setting Max is expected to turn AutoMax off, and the loaded copy must keep both.
        chart.ChartArea.AxisY.Max = 20;
        chart.Legend.Visible = true;
        chart.ChartArea.Style.BackColor = Color.LightYellow;
        string saved = chart.SaveChartToString();

        C1Chart copy = new C1Chart();
        copy.LoadChartFromString(saved);
        Assert.Equal(Chart2DTypeEnum.Bar, copy.ChartGroups[0].ChartType);
        Assert.Equal("Sales", copy.Header.Text);
        Assert.True(copy.Legend.Visible);
        Assert.Equal(20, copy.ChartArea.AxisY.Max);
        Assert.False(copy.ChartArea.AxisY.AutoMax);
        Assert.Equal(Color.LightYellow.ToArgb(), copy.ChartArea.Style.BackColor.ToArgb());
        ChartDataSeriesCollection list = copy.ChartGroups[0].ChartData.SeriesList;
        Assert.Equal(3, list.Count);
        Assert.Equal("S2", list[2].Label);
        Assert.Equal(Color.Lime.ToArgb(), list[2].LineStyle.Color.ToArgb());
        Assert.Equal(new double[] { 3, 5, 4, 3, 4 }, (double[])list[2].Y.CopyDataOut(typeof(double[])));

        // A GUID in the name keeps runs from sharing a file; the finally block deletes it even
        // when an assertion fails.
        string file = Path.Combine(Path.GetTempPath(), "chart-" + Guid.NewGuid() + ".chart2dxml");
        try
        {
            copy.ChartGroups[0].ChartType = Chart2DTypeEnum.Pie;
            copy.SaveChartToFile(file);
            // Loading into the existing chart must replace its Bar type with the Pie saved from
            // the copy.
            chart.LoadChartFromFile(file);
            Assert.Equal(Chart2DTypeEnum.Pie, chart.ChartGroups[0].ChartType);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void ATypeNamedInLoadedXmlIsTakenOnlyWhenItIsTheChartsOwnOrASimpleValue()
    {
        string xml = "<Pair><First type=\"System.Text.StringBuilder\"><Capacity>4</Capacity></First>"
            + "<Second type=\"C1.Win.C1ChartBase.Pair\"><First type=\"System.Double\">2.5</First></Second></Pair>";
        // StringBuilder is neither a chart type nor a simple value, so First stays null; the inner
        // Pair and its Double are accepted.
        C1.Win.C1ChartBase.Pair pair = (C1.Win.C1ChartBase.Pair)new C1.Win.C1ChartBase.Serializer().Deserialize(xml, typeof(C1.Win.C1ChartBase.Pair));
        Assert.Null(pair.First);
        Assert.Equal(2.5, ((C1.Win.C1ChartBase.Pair)pair.Second).First);
    }

    [Fact]
    public void TellsWhichPartOfTheChartAPointIsIn()
    {
        C1Chart chart = NewChart(Chart2DTypeEnum.XYPlot);
        chart.Legend.Visible = true;
        chart.Footer.Text = "Year";
        chart.Footer.Visible = true;
        chart.GetImage();

        Rectangle header = new Rectangle(chart.Header.Location, chart.Header.Size);
        Assert.Equal(ChartRegionEnum.Header, chart.ChartRegionFromCoord(header.X + header.Width / 2, header.Y + header.Height / 2));
        Rectangle footer = new Rectangle(chart.Footer.Location, chart.Footer.Size);
        Assert.Equal(ChartRegionEnum.Footer, chart.ChartRegionFromCoord(footer.X + footer.Width / 2, footer.Y + footer.Height / 2));
        Rectangle legend = new Rectangle(chart.Legend.Location, chart.Legend.Size);
        // The legend is probed two pixels inside its left edge rather than at its center.
        Assert.Equal(ChartRegionEnum.Legend, chart.ChartRegionFromCoord(legend.X + 2, legend.Y + legend.Height / 2));
        int g = -1, s = -1;
        // Gives the legend rectangle of group 0, series 1, which SeriesFromCoord must map back to
        // series 1.
        Rectangle entry = chart.Legend.RectFromSeries(0, 1);
        Assert.True(chart.Legend.SeriesFromCoord(entry.X + 2, entry.Y + 2, ref g, ref s));
        Assert.Equal(1, s);

        PlotArea plot = chart.ChartArea.PlotArea;
        Assert.Equal(ChartRegionEnum.PlotArea, chart.ChartRegionFromCoord(plot.Location.X + plot.Size.Width / 2, plot.Location.Y + plot.Size.Height / 2));
        Rectangle axisY = chart.ChartArea.AxisY.GetAxisRect();
        Assert.Equal(ChartRegionEnum.AxisY, chart.ChartRegionFromCoord(axisY.X + 2, axisY.Y + axisY.Height / 2));
        // (500, 500) lies outside the 400x300 chart.
        Assert.Equal(ChartRegionEnum.Nowhere, chart.ChartRegionFromCoord(500, 500));

        int series = -1, point = -1, distance = -1, x = 0, y = 0;
        chart.ChartGroups[0].DataIndexToCoord(2, 3, ref x, ref y);
        // Probing one pixel right of point 3 of series 2 must still find that point, at most one
        // pixel away.
        Assert.True(chart.ChartGroups[0].CoordToDataIndex(x + 1, y, CoordinateFocusEnum.XandYCoord, ref series, ref point, ref distance));
        Assert.Equal(3, point);
        Assert.True(distance <= 1);
    }

    [Fact]
    public void OpensTheDesignerAndItsWizardOnADesignSurface()
    {
        using (DesignSurface surface = new DesignSurface(typeof(UserControl)))
        {
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            C1Chart chart = null;
            // no licence here: the designer shows its about box
            List<string> boxes = CloseModalForms(() => chart = (C1Chart)host.CreateComponent(typeof(C1Chart)));
            Assert.Contains("MessageBoxForm: About C1Chart", boxes);

            IDesigner designer = host.GetDesigner(chart);
            Assert.Equal("C1.Win.C1Chart.Designer.ChartDesigner", designer.GetType().FullName);
            // Verb texts are trimmed before they are compared.
            string[] verbs = designer.Verbs.Cast<DesignerVerb>().Select(v => v.Text.Trim()).ToArray();
            Assert.Equal(new[] { "About C1Chart...", "Chart Wizard...", "Load Chart...", "Save Chart...", "Chart Properties..." }, verbs);

            DesignerVerb wizard = designer.Verbs.Cast<DesignerVerb>().First(v => v.Text.StartsWith("Chart Wizard"));
            // Closing the form from the timer acts as a cancel, which the chart type assertion
            // below relies on.
            Assert.Equal(new[] { "ChartWizardForm: Chart Wizard" }, CloseModalForms(() => wizard.Invoke()));
            DesignerVerb pages = designer.Verbs.Cast<DesignerVerb>().First(v => v.Text.StartsWith("Chart Properties"));
            Assert.Equal(new[] { "ChartWizardForm: Chart Properties" }, CloseModalForms(() => pages.Invoke()));
            // a cancelled wizard leaves the chart as it was
            Assert.Equal(Chart2DTypeEnum.XYPlot, chart.ChartGroups[0].ChartType);
        }
    }

    [Fact]
    public void SetsAPointWithAHoleXPastTheShorterXArray()
    {
        C1Chart chart = NewChart(Chart2DTypeEnum.XYPlot);
        ChartDataSeries s = chart.ChartGroups[0].ChartData.SeriesList[0];
        // X is cut to three values while Y keeps five.
        s.X.CopyDataIn(new double[] { 1, 2, 3 });
        // A NaN X sets only Y[4], changing 4 to 7 and leaving X three values long.
        s.PointData[4] = new PointF(float.NaN, 7);
        Assert.Equal(new double[] { 1, 3, 2, 5, 7 }, (double[])s.Y.CopyDataOut(typeof(double[])));
        Assert.Equal(new double[] { 1, 2, 3 }, (double[])s.X.CopyDataOut(typeof(double[])));
    }

    [Fact]
    public void RepaintsAgainAfterLoadingABrokenStringFailed()
    {
        C1Chart chart = NewChart(Chart2DTypeEnum.Bar);
        // Any exception type is accepted; what matters is that the chart still raises ChartChanged
        // afterwards.
        Assert.ThrowsAny<Exception>(() => chart.LoadChartFromString("<Chart2DPropBag><Header>"));
        int changes = 0;
        chart.ChartChanged += delegate { changes++; };
        chart.Header.Text = "Costs";
        Assert.True(changes > 0, "the chart no longer repaints");
    }

    [Fact]
    public void ADashedBorderLeavesGapsInItsLine()
    {
        C1Chart chart = NewChart(Chart2DTypeEnum.XYPlot);
        chart.Style.Border.BorderStyle = C1.Win.C1ChartBase.BorderStyleEnum.Dashed;
        chart.Style.Border.Color = Color.Magenta;
        using (Bitmap bmp = (Bitmap)chart.GetImage())
        {
            int top = 0;
            for (int x = 0; x < bmp.Width; x++)
                if (bmp.GetPixel(x, 0).ToArgb() == Color.Magenta.ToArgb())
                    top++;
            // On a 400-pixel-wide image the top row must hold between 200 and 380 magenta pixels:
            // mostly drawn, but with gaps.
            Assert.InRange(top, bmp.Width / 2, bmp.Width - 20);
        }
    }

    [Fact]
    public void SetsAValueInAY1ArrayThatWasNeverSet()
    {
        // NewChart never fills Y1, so writing index 2 must work on an array that was never set.
        C1Chart chart = NewChart(Chart2DTypeEnum.HiLo);
        ChartDataSeries s = chart.ChartGroups[0].ChartData.SeriesList[0];
        s.Y1[2] = 1.5;
        Assert.Equal(1.5, (double)s.Y1[2]);
    }
}
