/*
 * Creates instances by type and evaluates JavaScript strings in the hosting browser window through
 * HtmlPage.Window.Eval.
 */
using System;
using System.Windows.Browser;

namespace FennoRa.Chart.Extended
{
    class Utils
    {
        public static object CreatePETemplate(Type type)
        {
            return Activator.CreateInstance(type);
        }

        public static object EvalJS(string js)
        {
            var window = HtmlPage.Window;
            return window.Eval(js);
        }
    }
}
