using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
	/// <summary>
	/// Holds the commands of a form and the settings that its menus share.
	/// </summary>
	public class C1CommandHolder : Component, ISupportInitialize
	{
		private readonly C1Commands _commands = new C1Commands();
		private ImageList _imageList;
		private LookAndFeelEnum _lookAndFeel;
		private Control _owner;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public C1Commands Commands
		{
			get { return _commands; }
		}

		/// <summary>
		/// The images that the commands can show.
		/// </summary>
		[DefaultValue(null)]
		public ImageList ImageList
		{
			get { return _imageList; }
			set { _imageList = value; }
		}

		/// <summary>
		/// How the menus that use this holder are drawn.
		/// </summary>
		[DefaultValue(LookAndFeelEnum.Default)]
		public LookAndFeelEnum LookAndFeel
		{
			get { return _lookAndFeel; }
			set { _lookAndFeel = value; }
		}

		/// <summary>
		/// The form whose commands these are.
		/// </summary>
		[DefaultValue(null)]
		public Control Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}
	}

	/// <summary>
	/// The commands of a <see cref="C1CommandHolder"/>.
	/// </summary>
	public class C1Commands : CollectionBase
	{
		public C1Command this[int index]
		{
			get { return (C1Command)List[index]; }
		}

		public int Add(C1Command command)
		{
			return List.Add(command);
		}
	}
}
