using System.Web;
using System.Web.UI;

namespace C1.Web.iPhone
{
    /// <summary>
    /// Represents current user agent information, like Browser and Browser's version
    /// </summary>
    public sealed class BrowserInfo
    {
        private bool __isIE;
        private bool __isFF; //firefox
        private bool __isSafari;
        private int __majorVersion;
        private string __browserType;
        /// <summary>
        /// Set once when the object is created: with no current HTTP context, as at design time, no
        /// request can be read.
        /// </summary>
        internal bool __offline = HttpContext.Current == null;

        internal BrowserInfo(Control control)
        {
            if (!__offline)
            {
                __browserType = control.Page.Request.Browser.Browser;
                __majorVersion = control.Page.Request.Browser.MajorVersion;
            }
            else
            {
                // Without a request, the browser is assumed to be IE 6, so IsIE is true and
                // MajorVersion is 6.
                __browserType = "IE";
                __majorVersion = 6;
            }
            // The checks compare exact browser strings, so any other value leaves all three flags
            // false and keeps only the major version.
            if (__browserType == "IE")
            {
                __isIE = true;
                return;
            }
            else if (__browserType == "Firefox")
            {
                __isFF = true; return;
            }
            else if (__browserType == "AppleMAC-Safari")
            {
                __isSafari = true;
            }
        }

        /// <summary>
        /// A value indicating whether client is Internet Explorer
        /// </summary>
        public bool IsIE
        {
            get
            {
                return __isIE;
            }
        }

        /// <summary>
        /// A value indicating whether client is Mozilla Firefox
        /// </summary>
        public bool IsFF
        {
            get
            {
                return __isFF;
            }
        }

        /// <summary>
        /// A value indicating whether cient is Apple Safari
        /// </summary>
        public bool IsSafari
        {
            get
            {
                return __isSafari;
            }
        }

        /// <summary>
        /// Representing major(e.g. value of Major.Minor) version of client.
        /// </summary>
        public int MajorVersion
        {
            get
            {
                return __majorVersion;
            }
        }
    }
}
