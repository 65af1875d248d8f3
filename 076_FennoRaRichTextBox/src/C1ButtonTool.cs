/*
 * Base for toolbar buttons that act once on the rich text box's current selection. On a click with
 * a box attached, it opens a document history group around the change and optionally trims the
 * selection's runs, writing the range back to the box. It then hands the range to the subclass's
 * Do and returns focus to the box. CreateWindow wraps content in a titled window that is centered
 * on screen and returned as an IWindow that can be closed or shown modally.
 */
using System.Windows;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
	public abstract class C1ButtonTool : FennoRa.Toolbar.C1ToolbarButton
	{
		public C1ButtonTool()
		{
			C1RichTextTool.Initialize(this, RichTextBoxProperty);
			// Trimming is on by default; the column insert tools switch it off in their
			// constructors.
			TrimRuns = true;
		}

		protected override void OnClick()
		{		
			base.OnClick();
			if (this.RichTextBox != null)
			{
				using (new DocumentHistoryGroup(RichTextBox.DocumentHistory))
				{
					var range = this.RichTextBox.Selection;

					if (TrimRuns)
					{
						// split out of scope characters
						range.TrimRuns();
						// The trimmed range is assigned back before Do, so the box's selection
						// matches the range being edited.
						RichTextBox.Selection = range;
                    }
					Do(range);
					RichTextBox.Focus();
				}
			}
		}

        protected bool TrimRuns
		{
			get;
			set;
		}
		public C1RichTextBox RichTextBox
		{
			get
			{
				return (C1RichTextBox)GetValue(RichTextBoxProperty);
			}
			set
			{
				SetValue(RichTextBoxProperty, value);
			}
		}

        protected abstract void Do(C1TextRange range);

        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1ButtonTool));

        internal IWindow CreateWindow(object content, string title)
        {
            ToolWindow win = new ToolWindow()
            {
                Content = content,
                Header = title
            };
            
            win.CenterOnScreen();
			
            return win;
        }

		internal interface IWindow
        {
            void Close();
            void ShowModal();
        }
		private class ToolWindow : FennoRa.C1Window, IWindow
		{
			public ToolWindow()
			{
			}
			void IWindow.Close()
			{
                base.Close();
			}
			void IWindow.ShowModal()
			{
				base.ShowModal();
			}
		}
    }
}
