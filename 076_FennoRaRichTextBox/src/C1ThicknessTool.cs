using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Represents a tool that can display and set a Thickness value
    /// on a <see cref="C1RichTextBox"/>.
    /// </summary>
	public abstract class C1ThicknessTool : FennoRa.Toolbar.C1ToolbarDropDown, IUpdateableTool
	{
		
		private Proxy _proxy;
		private bool _ignore;

		protected abstract void SetValue(Documents.C1TextRange range, Thickness value);

		protected abstract Thickness GetValue(Documents.C1TextRange range);

        /// <summary>
        /// Creates a new instance of <see cref="C1ThicknessTool"/>.
        /// </summary>
		public C1ThicknessTool()
		{
			// Links RichTextBoxProperty to this tool.
			C1RichTextTool.Initialize(this, RichTextBoxProperty);
			_proxy = new Proxy(this);
		}

        /// <summary>
        /// Gets or sets the <see cref="C1RichTextBox"/> that the
        /// call is related to.
        /// </summary>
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

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			Content = _proxy;
		}

		/// <summary>
		/// Writes the proxy's thickness to each edit range of the selection as one undo step. It is
		/// skipped while Update is loading a value from the selection. Exceptions thrown while
		/// applying are swallowed.
		/// </summary>
		private void OnThicknessChanged()
		{
			if (this.RichTextBox == null)
				return;
			if(_ignore)
				return;

			using (new Documents.DocumentHistoryGroup(RichTextBox.DocumentHistory))
			{
				try
				{
					var t = (Thickness)_proxy.GetValue(Proxy.ThicknessProperty);
					var range = this.RichTextBox.Selection;
					foreach (var r in range.EditRanges)
					{
						SetValue(r, t);
					}
				}
				catch { }
			}
		}

        /// <summary>
        /// Sets the value of the control to the value of a particular <see cref="FennoRa.RichTextBox.Documents.C1TextRange"/>.
        /// </summary>
		public void Update()
		{
			// Setting the proxy value raises OnThicknessChanged, so _ignore stops a selection
			// refresh from being written back to the document. RichTextBox must not be null here.
			_ignore = true;
			var t = this.RichTextBox.Selection;
			_proxy.SetValue(Proxy.ThicknessProperty, this.GetValue(t));
			_ignore = false;
		}

		public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1ThicknessTool));



		/// <summary>
		/// Proxy object that allows the control to be easily bound to <see cref="Thickness"/> values.
		/// </summary>
        public class Proxy : DependencyObject
		{
			private C1ThicknessTool _tool;
            internal Proxy(C1ThicknessTool tool)
			{
				_tool = tool;
			}

            internal static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
                        "Thickness", typeof(Thickness), typeof(Proxy),
                        new PropertyMetadata(default(Thickness), new PropertyChangedCallback(OnThicknessChanged))
                        );

            /// <summary>
            /// Runs on every change to the proxy's thickness, whether made by the user or by
            /// Update.
            /// </summary>
            private static void OnThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
			{
				var p = (Proxy)d;
				var tool = p._tool;
				tool.OnThicknessChanged();
			}
		}

	}
}
