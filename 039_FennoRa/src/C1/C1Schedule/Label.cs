using System;
using System.Windows.Media;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents label that can be applied to an appointment.
	/// </summary>
	public class Label : BaseObject
	{
		#region ctors
		/// <summary>
		/// Creates new instance of the <see cref="Label"/> class.
		/// </summary>
		/// <param name="key">The index of the new label.</param>
		public Label(int key)
			: this()
		{
			// The parameterless constructor runs first; the key is applied after it.
			this.SetIndex(key);
		}
		/// <summary>
		/// Creates new instance of the <see cref="Label"/> class.
		/// </summary>
		/// <param name="key">The index of the new label.</param>
		public Label(Guid key)
			: this()
		{
			this.SetId(key);
		}
		/// <summary>
		/// Creates new instance of the <see cref="Label"/> class.
		/// </summary>
		public Label()
		{
		}
		/// <summary>
		/// Creates new instance of the <see cref="Label"/> class.
		/// </summary>
		/// <param name="text">Label text.</param>
		public Label(string text): base(text)
		{
		}
		/// <summary>
		/// Creates new instance of the <see cref="Label"/> class.
		/// </summary>
		/// <param name="text">Label text.</param>
		/// <param name="menuCaption">Menu caption text.</param>
		public Label(string text, string menuCaption)
			: base(text, menuCaption)
		{
		}
		/// <summary>
		/// Creates new instance of the <see cref="Label"/> class.
		/// </summary>
		/// <param name="color">Label color.</param>
		/// <param name="text">Label text.</param>
		/// <param name="menuCaption">Menu caption text.</param>
		public Label(Color color, string text, string menuCaption)
			: base(color, text, menuCaption)
		{
		}
		#endregion

		#region implementation
		/// <summary>
		/// Predefined labels are created with fixed ids so that RefreshDefaults can find them
		/// again.
		/// </summary>
		internal Label(Guid id, Color color, string text, string menuCaption)
			: base(color, text, menuCaption)
		{
			this.SetId(id);
		}
		/// <summary>
		/// The same text serves as both the label text and the menu caption.
		/// </summary>
		internal Label(Guid id, Color color, string text)
			: base(color, text, text)
		{
			this.SetId(id);
		}
		#endregion
	}
}
