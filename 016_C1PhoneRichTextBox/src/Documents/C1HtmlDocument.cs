#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    using System;

    public class C1HtmlDocument
    {
        private C1HtmlElement _root;
        /// <summary>
        /// Setting Root takes ownership of the new tree and detaches the old one. Assigning null
        /// throws after the old root has already been detached.
        /// </summary>
        public C1HtmlElement Root
        {
            get 
            { 
                return _root; 
            }
            set
            {
                if (_root != null)
                {
                    _root.Document = null;
                }
                _root = value;
                _root.Document = this;
            }
        }

        public Uri BaseUri { get; set; }

        public override string ToString()
        {
            return Root.ToString();
        }
    }
}
