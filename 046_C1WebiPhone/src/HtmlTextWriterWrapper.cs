/*
 * Renders HTML either through the wrapped HtmlTextWriter or, when Common.IsBlackBerryMode is true,
 * by writing markup strings itself. In that manual mode, attribute and style calls add to two
 * pending strings, RenderBeginTag writes the opening tag with them and clears them, and a list of
 * open tag names lets RenderEndTag close the newest one. Callers must add attributes and styles
 * before the matching RenderBeginTag and pair each begin with one end.
 */
using System.Web.UI;
using System.Collections.Generic;
using System.Web;
using System.Text.RegularExpressions;

namespace C1.Web.iPhone
{
	public class HtmlTextWriterWrapper
	{
		internal HtmlTextWriterWrapper(HtmlTextWriter writer)
		{
			this.writer = writer;
            // The mode is fixed here, and every later call picks its path from this flag.
            this.useWriter = !Common.IsBlackBerryMode;
		}

		internal void AddAttribute(HtmlTextWriterAttribute key, string value)
		{
			if(this.useWriter)
				this.writer.AddAttribute(key, value);
			else
                AttributesString += " " + key + "=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"";
		}

		internal void RenderBeginTag(HtmlTextWriterTag tag)
		{
			if (this.useWriter)
				this.writer.RenderBeginTag(tag);
			else
			{
				string tagString = tag.ToString();
				//Add tag to the stack for match-up
				this.tags.Add(tagString);
                // When no styles were added, the style attribute is left out entirely.
                writer.Write("<" + tagString + AttributesString + (StyleString == "" ? "" : " style=\"" + StyleString + "\"") + ">");
                // Clearing the pending text keeps these attributes from carrying over to the next
                // tag.
                AttributesString = "";
                StyleString = "";
			}
		}

        internal void AddStyleAttribute(HtmlTextWriterStyle style, string value)
        {
            if (this.useWriter)
                this.writer.AddStyleAttribute(style, value);
            else
                StyleString += Regex.Replace(style.ToString(), "(?<!^)([A-Z])", "-$1").ToLowerInvariant() + ":" + value + ";";
        }

		internal void RenderEndTag()
		{
			if (this.useWriter)
				this.writer.RenderEndTag();
			else
			{
				//closing the last open tag
				this.writer.Write("</" + this.tags[this.tags.Count - 1] + ">");
				this.tags.RemoveAt(this.tags.Count - 1);
			}
		}

		public void Write(string value)
		{
			this.writer.Write(value);
		}

        public void AddStyleAttribute(string style, string value)
        {
            if (this.useWriter)
                this.writer.AddStyleAttribute(style, value);
            else
                StyleString += style + ":" + value + ";";
        }

		public readonly HtmlTextWriter writer;
		private List<string> tags = new List<string>();
		private bool useWriter = true;
		private string AttributesString = "";
		private string StyleString = "";
	}
}
