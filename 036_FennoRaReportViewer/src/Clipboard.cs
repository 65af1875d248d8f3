using System.Windows.Browser;

namespace FennoRa.ReportViewer
{
    /// <summary>
    /// The web page's clipboard, reached through the HTML bridge: it takes HTML, so a copied report
    /// fragment keeps its formatting where it is pasted. Without the bridge the viewer copies plain
    /// text through the plug-in's clipboard instead.
    /// </summary>
    internal static class Clipboard
    {
        private const string ElementId = "C1ReportViewerClipboard";

        /// <summary>
        /// Gets whether the page's clipboard can be reached (the HTML bridge is on).
        /// </summary>
        public static bool IsEnabled
        {
            get { return HtmlPage.IsEnabled; }
        }

        /// <summary>
        /// Copies HTML to the page's clipboard: the page selects a hidden element holding the HTML
        /// and runs its copy command on it.
        /// </summary>
        public static void SetData(string html)
        {
            var body = HtmlPage.Document.Body;
            var element = HtmlPage.Document.CreateElement("div");
            element.SetProperty("id", ElementId);
            element.SetProperty("innerHTML", html);
            element.SetStyleAttribute("position", "absolute");
            element.SetStyleAttribute("left", "-10000px");
            body.AppendChild(element);
            HtmlPage.Window.Eval("(function(){var e=document.getElementById('" + ElementId + "');var r=document.createRange();" +
                "r.selectNodeContents(e);var s=window.getSelection();s.removeAllRanges();s.addRange(r);document.execCommand('copy');s.removeAllRanges();})()");
            body.RemoveChild(element);
        }
    }
}
