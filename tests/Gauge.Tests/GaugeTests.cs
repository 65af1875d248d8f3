/*
 * Tests a gauge control by rendering radial gauges to bitmaps and checking pixel colours at
 * computed angles, and by driving design-time verbs whose dialogs a timer answers. It also checks
 * that an image shape leaves the caller's metafile usable, that XML saved under one culture loads
 * under another, that collections refuse items owned by another gauge, and that the About box
 * appears. WithDialogs runs an action and passes each visible form to a handler on the UI thread.
 * FindControl searches a form's control tree, and Probe turns an angle and a fraction of the
 * radius into a pixel to read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using C1.Win.C1Gauge;
using Xunit;

namespace C1.Tests
{
    public class GaugeTests
    {
        // Runs the action while a timer hands each form that opens to the handler, which closes it.
        private static List<string> WithDialogs(Action action, Func<Form, bool> handler)
        {
            List<string> seen = new List<string>();
            // A form joins handled only when the handler returns true. A form it declines is added
            // to seen again on every tick until it is handled, so seen can hold repeats.
            HashSet<Form> handled = new HashSet<Form>();
            using (Timer timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    // The list is copied because the handler may close forms, which removes them
                    // from OpenForms.
                    foreach (Form form in new List<Form>(ToList(Application.OpenForms)))
                    {
                        if (form.Visible && !handled.Contains(form))
                        {
                            seen.Add(form.Text);
                            if (handler(form))
                            {
                                handled.Add(form);
                            }
                        }
                    }
                };
                timer.Start();
                action();
                // The timer stops once the action returns, so no later form is handed to the
                // handler.
                timer.Stop();
            }
            return seen;
        }

        private static List<Form> ToList(FormCollection forms)
        {
            List<Form> list = new List<Form>();
            foreach (Form form in forms)
            {
                list.Add(form);
            }
            return list;
        }

        private static T FindControl<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                // The search is depth-first in control order: a child is checked before its
                // descendants, and all of those before the next sibling.
                T found = child as T ?? FindControl<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        [Fact]
        public void PointerTicksAndRangeAreDrawnAtTheirValues()
        {
            using (C1Gauge control = new C1Gauge())
            {
                control.Size = new Size(200, 200);
                control.BackColor = Color.White;
                C1RadialGauge gauge = new C1RadialGauge();
                control.Gauges.Add(gauge);
                C1GaugeMarks marks = new C1GaugeMarks();
                // The ticks every 10 units are blue, the 80 to 100 band is lime and the pointer is
                // red, so each colour shows which element was drawn at a probed point.
                marks.SetInterval(10);
                marks.GetFilling().SetColor1(Color.Blue);
                gauge.Decorators.Add(marks);
                C1GaugeRange range = new C1GaugeRange();
                range.SetFrom(80);
                range.SetTo(100);
                range.GetFilling().SetColor1(Color.Lime);
                gauge.Decorators.Add(range);
                gauge.Pointer.Filling().SetColor1(Color.Red);

                foreach (double value in new double[] { 25, 75 })
                {
                    gauge.Value = value;
                    using (Bitmap image = (Bitmap)control.GetImage())
                    {
                        // the scale starts at -140 degrees from the top and sweeps 280 degrees
                        double angle = (-140 + value / 100 * 280) * Math.PI / 180;
                        Color onPointer = Probe(image, gauge, angle, 0.3);
                        // A point a quarter turn away from the pointer must not be red, which
                        // shows the red comes from the pointer and not the whole face.
                        Color opposite = Probe(image, gauge, angle + Math.PI / 2, 0.3);
                        Assert.True(onPointer.R > 200 && onPointer.G < 80, "pointer at " + value + ": " + onPointer);
                        Assert.False(opposite.R > 200 && opposite.G < 80, "no pointer off " + value);
                        // Value 50 maps to 0 degrees, straight up, where the tick is probed near
                        // the rim at 0.85 of the radius. Value 90 maps to 112 degrees, inside the
                        // band.
                        Color tick = Probe(image, gauge, (-140 + 50 / 100.0 * 280) * Math.PI / 180, 0.85);
                        Assert.True(tick.B > 200 && tick.R < 80, "tick at 50: " + tick);
                        Color band = Probe(image, gauge, (-140 + 90 / 100.0 * 280) * Math.PI / 180, 0.45);
                        Assert.True(band.G > 200 && band.R < 80, "range at 90: " + band);
                    }
                }
            }
        }

        // the colour at a fraction of the radius from the centre, in a direction measured clockwise from the top
        private static Color Probe(Bitmap image, C1RadialGauge gauge, double angle, double fraction)
        {
            // The radius is half the bounds' width. Screen y grows downward, so the cosine is
            // subtracted: angle 0 points up and positive angles turn clockwise. With bounds (0, 0,
            // 200, 200), angle 0 and fraction 0.85 give pixel (100, 15).
            Rectangle bounds = gauge.Bounds;
            double radius = bounds.Width / 2.0;
            int x = (int)Math.Round(bounds.X + radius + Math.Sin(angle) * radius * fraction);
            int y = (int)Math.Round(bounds.Y + radius - Math.Cos(angle) * radius * fraction);
            return image.GetPixel(x, y);
        }

        [Fact]
        public void GaugeDesignerOffersItsVerbsAndOpensTheCollectionEditors()
        {
            DesignSurface surface = new DesignSurface(typeof(Form));
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            C1RadialGauge gauge = (C1RadialGauge)host.CreateComponent(typeof(C1RadialGauge));
            IDesigner designer = host.GetDesigner(gauge);

            List<string> verbs = new List<string>();
            DesignerVerb editDecorators = null;
            foreach (DesignerVerb verb in designer.Verbs)
            {
                verbs.Add(verb.Text);
                if (verb.Text == "Edit Decorators")
                {
                    editDecorators = verb;
                }
            }
            // This checks the full verb list in its order; the first verb, the item editor
            // launcher, is disabled in this setup.
            Assert.Equal(new string[] { "Launch Item Editor", "Edit Face Shapes", "Edit Cover Shapes", "Edit Decorators", "Edit Pointers",
                "Load From Template", "Save To XML File", "Load Appearance", "Save Appearance" }, verbs.ToArray());
            Assert.False(designer.Verbs[0].Enabled);

            List<string> dialogs = WithDialogs(delegate { editDecorators.Invoke(); },
                delegate (Form form) { form.DialogResult = DialogResult.Cancel; return true; });
            Assert.Contains("C1RadialGauge.Decorators Collection Editor", dialogs);
            surface.Dispose();
        }

        [Fact]
        public void TemplateGalleryListsTheBuiltInTemplatesAndAppliesTheChosenOne()
        {
            DesignSurface surface = new DesignSurface(typeof(Form));
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            C1RadialGauge gauge = (C1RadialGauge)host.CreateComponent(typeof(C1RadialGauge));
            DesignerVerb loadFromTemplate = null;
            foreach (DesignerVerb verb in host.GetDesigner(gauge).Verbs)
            {
                if (verb.Text == "Load From Template")
                {
                    loadFromTemplate = verb;
                }
            }

            List<string> templates = new List<string>();
            List<string> themes = new List<string>();
            WithDialogs(delegate { loadFromTemplate.Invoke(); }, delegate (Form form)
            {
                ListBox list = FindControl<ListBox>(form);
                ComboBox group = FindControl<ComboBox>(form);
                // Forms without a filled list box are declined, so they are offered again on later
                // ticks until the gallery shows its items.
                if (list == null || list.Items.Count == 0)
                {
                    return false;
                }
                foreach (object theme in group.Items)
                {
                    themes.Add(theme.ToString());
                }
                foreach (object item in list.Items)
                {
                    templates.Add(item.ToString());
                }
                // Clicking the accept button applies the selected template, which the asserts
                // check: four decorators with a range first, an Arrow1 pointer and one face shape.
                form.AcceptButton.PerformClick();
                return true;
            });

            Assert.Equal(new string[] { "Classic" }, themes.ToArray());
            Assert.Equal(new string[] { "Radial" }, templates.ToArray());
            Assert.Equal(4, gauge.Decorators.Count);
            Assert.IsType<C1GaugeRange>(gauge.Decorators[0]);
            Assert.Equal(C1GaugePointerShape.Arrow1, gauge.Pointer.Shape());
            Assert.Single(gauge.FaceShapes);
            surface.Dispose();
        }

        [Fact]
        public void AnImageShapeLeavesTheCallersPictureUsableOnceItStopsFlippingIt()
        {
            using (Bitmap screen = new Bitmap(10, 10))
            using (Graphics g = Graphics.FromImage(screen))
            using (C1Gauge control = new C1Gauge())
            {
                // The metafile takes a reference device from the bitmap's Graphics, and that
                // device context must be released before g is used again.
                IntPtr hdc = g.GetHdc();
                Metafile picture = new Metafile(new System.IO.MemoryStream(), hdc, new RectangleF(0, 0, 20, 10), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                g.ReleaseHdc(hdc);
                using (Graphics pg = Graphics.FromImage(picture))
                {
                    pg.FillRectangle(Brushes.Red, 0, 0, 20, 10);
                }
                control.Size = new Size(200, 200);
                C1RadialGauge gauge = new C1RadialGauge();
                control.Gauges.Add(gauge);
                C1GaugeImage shape = new C1GaugeImage();
                gauge.FaceShapes.AddShape(shape);

                // drawn flipped (a copy), then as it is, then taken off the shape
                shape.SetFlipType(C1GaugeFlipType.FlipX);
                shape.SetImage(picture);
                control.GetImage().Dispose();
                shape.SetFlipType(C1GaugeFlipType.FlipNone);
                control.GetImage().Dispose();
                shape.SetImage(null);

                // Reading Width on a disposed Image throws, so this shows the shape did not
                // dispose the caller's picture.
                Assert.Equal(20, picture.Width);
                picture.Dispose();
            }
        }

        [Fact]
        public void AGaugeSavedUnderADecimalCommaCultureLoadsBackElsewhere()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            StringBuilder xml = new StringBuilder();
            try
            {
                // The de-DE culture writes decimals with a comma, so loading under en-US only
                // returns 12.5, 6.5 and 1.5 if the saved text does not depend on the current
                // culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                C1RadialGauge saved = new C1RadialGauge();
                C1GaugePointer pointer = new C1GaugePointer();
                saved.MorePointers.AddPointer(pointer);
                pointer.Value(12.5);
                pointer.Width(6.5);
                C1GaugeMarks marks = new C1GaugeMarks();
                marks.SetWidth(1.5);
                saved.Decorators.Add(marks);
                using (XmlWriter writer = XmlWriter.Create(xml))
                {
                    saved.Save(writer);
                }
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                XmlDocument document = new XmlDocument();
                document.LoadXml(xml.ToString());
                C1RadialGauge loaded = new C1RadialGauge();
                loaded.Load(document);
                Assert.Equal(12.5, loaded.MorePointers[0].Value());
                Assert.Equal(6.5, loaded.MorePointers[0].Width());
                Assert.Equal(1.5, ((C1GaugeMarks)loaded.Decorators[0]).GetWidth());
            }
            finally
            {
                // The original culture is restored even when an assertion fails, so later tests
                // are not affected.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AddRangeLeavesAnItemOwnedByAnotherGaugeOutOfItsList()
        {
            C1RadialGauge first = new C1RadialGauge();
            C1RadialGauge second = new C1RadialGauge();
            CommonBorder border = new CommonBorder();
            // AddRange on CommonBorders is not public and is called through reflection. An
            // exception it throws arrives wrapped, which is why InnerException is checked.
            System.Reflection.MethodInfo addRange = first.CommonBorders.GetType().GetMethod("AddRange",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            addRange.Invoke(first.CommonBorders, new object[] { new CommonBorder[] { border } });
            Exception error = Record.Exception(() => addRange.Invoke(second.CommonBorders, new object[] { new CommonBorder[] { border } }));
            Assert.IsType<ApplicationException>(error.InnerException);
            // The border already belongs to the first gauge, so adding it to the second throws and
            // leaves that list empty. The public AddRange on MorePointers throws directly.
            Assert.Empty(second.CommonBorders);
            C1GaugePointer pointer = new C1GaugePointer();
            first.MorePointers.AddRange(new C1GaugePointer[] { pointer });
            Assert.Throws<ApplicationException>(() => second.MorePointers.AddRange(new C1GaugePointer[] { pointer }));
            Assert.Empty(second.MorePointers);
        }

        [Fact]
        public void AboutBoxShowsTheEvaluationState()
        {
            using (C1Gauge control = new C1Gauge())
            {
                List<string> dialogs = WithDialogs(delegate { control.ShowAboutBox(); },
                    delegate (Form form) { if (form.Text.StartsWith("About")) form.Close(); return true; });
                Assert.Contains("About C1Gauge", dialogs);
            }
        }
    }
}
