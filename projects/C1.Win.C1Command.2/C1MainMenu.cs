using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
	/// <summary>
	/// A form's menu bar: one drop-down per link. The items are made from the links when the
	/// control is created, so the links and their commands can be set up in any order before.
	/// </summary>
	public class C1MainMenu : MenuStrip
	{
		private readonly C1CommandLinks _commandLinks = new C1CommandLinks();
		private C1CommandHolder _commandHolder;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public C1CommandLinks CommandLinks
		{
			get { return _commandLinks; }
		}

		/// <summary>
		/// The holder of the commands; its look is the menu's.
		/// </summary>
		[DefaultValue(null)]
		public C1CommandHolder CommandHolder
		{
			get { return _commandHolder; }
			set { _commandHolder = value; }
		}

		protected override void OnCreateControl()
		{
			Items.Clear();
			Items.AddRange(C1CommandLink.CreateItems(_commandLinks, null));
			if (_commandHolder != null && _commandHolder.LookAndFeel == LookAndFeelEnum.Office2003)
				RenderMode = ToolStripRenderMode.Professional;
			else
				RenderMode = ToolStripRenderMode.System;
			base.OnCreateControl();
		}
	}
}
