namespace FennoRa.PdfViewer.Resources
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute, System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    public class FennoRa_PdfViewer : FennoRa.Resources.Common<FennoRa_PdfViewer>
    {

        private static System.Globalization.CultureInfo resourceCulture;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static new System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string Copy
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("Copy", resourceCulture);
            }
        }

        public static string FindNextTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("FindNextTooltip", resourceCulture);
            }
        }

        public static string FindPreviousTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("FindPreviousTooltip", resourceCulture);
            }
        }

        public static string FindResults
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("FindResults", resourceCulture);
            }
        }

        public static string FindWatermark
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("FindWatermark", resourceCulture);
            }
        }

        public static string FirstPageTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("FirstPageTooltip", resourceCulture);
            }
        }

        public static string FitWidthTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("FitWidthTooltip", resourceCulture);
            }
        }

        public static string LastPageTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("LastPageTooltip", resourceCulture);
            }
        }

        public static string NextPageTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("NextPageTooltip", resourceCulture);
            }
        }

        public static string OnePageTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("OnePageTooltip", resourceCulture);
            }
        }

        public static string OpenTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("OpenTooltip", resourceCulture);
            }
        }

        public static string PageLabel
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("PageLabel", resourceCulture);
            }
        }

        public static string PreviousPageTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("PreviousPageTooltip", resourceCulture);
            }
        }

        public static string PrintTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("PrintTooltip", resourceCulture);
            }
        }

        public static string SaveTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("SaveTooltip", resourceCulture);
            }
        }

        public static string TwoPagesTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("TwoPagesTooltip", resourceCulture);
            }
        }

        public static string ViewMode_FitWidth
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("ViewMode_FitWidth", resourceCulture);
            }
        }

        public static string ViewMode_Fitted
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("ViewMode_Fitted", resourceCulture);
            }
        }

        public static string ViewMode_Normal
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("ViewMode_Normal", resourceCulture);
            }
        }

        public static string ViewMode_OnePage
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("ViewMode_OnePage", resourceCulture);
            }
        }

        public static string ViewMode_TwoPages
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("ViewMode_TwoPages", resourceCulture);
            }
        }

        public static string ZoomInTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("ZoomInTooltip", resourceCulture);
            }
        }

        public static string ZoomOutTooltip
        {
            get
            {
                return FennoRa.Resources.Common<FennoRa_PdfViewer>.ResourceManager.GetString("ZoomOutTooltip", resourceCulture);
            }
        }
    }
}
