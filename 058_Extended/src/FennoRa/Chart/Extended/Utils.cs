using System;
using System.Windows.Browser;

namespace FennoRa.Chart.Extended
{
    class Utils
    {
        public static object CreatePETemplate(Type type)
        {
            object obj =  Activator.CreateInstance(type);
            return obj;
        }

        public static object EvalJS(string js)
        {
            var window = HtmlPage.Window;
            // Evaluates the text in the hosting page's script context, so it only works with an
            // HTML bridge to the page.
            object eval = window.Eval(js);
            return eval;
        }
    }
}
