using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using C1.Win.C1Gauge;

namespace GaugeExample
{
    // A form with a radial and a linear gauge, each loaded from a gallery template; the track bar
    // sets the value both gauges show.
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "Gauges";
            form.ClientSize = new Size(460, 330);

            C1Gauge radial = new C1Gauge();
            radial.Bounds = new Rectangle(10, 10, 280, 280);
            C1RadialGauge radialGauge = new C1RadialGauge();
            radial.Gauges.Add(radialGauge);
            radialGauge.Load(Template("Classic.Radial.xml"));

            C1Gauge linear = new C1Gauge();
            linear.Bounds = new Rectangle(310, 10, 130, 280);
            C1LinearGauge linearGauge = new C1LinearGauge();
            linear.Gauges.Add(linearGauge);
            linearGauge.Load(Template("Classic.Linear.xml"));

            TrackBar value = new TrackBar();
            value.Bounds = new Rectangle(10, 290, 430, 30);
            // Minimum stays at its default of 0, so the gauges move over 0 to 100.
            value.Maximum = 100;
            value.TickFrequency = 10;
            value.ValueChanged += delegate
            {
                radialGauge.Value = value.Value;
                linearGauge.Value = value.Value;
            };
            // This runs after the handler is attached. Moving from the default 0 to 65 raises
            // ValueChanged, so both gauges open at 65.
            value.Value = 65;

            form.Controls.AddRange(new Control[] { radial, linear, value });
            Application.Run(form);
        }

        /// <summary>
        /// Reads a gallery template embedded in the C1Gauge assembly. The name is appended to a
        /// fixed resource prefix. A name with no matching resource gives a null stream and Load
        /// fails.
        /// </summary>
        private static XmlDocument Template(string name)
        {
            XmlDocument document = new XmlDocument();
            Assembly gallery = typeof(C1Gauge).Assembly;
            document.Load(gallery.GetManifestResourceStream("C1.Win.C1Gauge.Design.Shared.Gauge.Net.Gauges." + name));
            return document;
        }
    }
}
