// The designer's toolbar images, glyphs and cursors. No file of the part holds the pictures, so each
// image is a blank placeholder of the size the designer draws it at; the cursors are system ones.
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// Every image member builds a new Bitmap on each call or read, so two reads give different
	/// objects and each caller owns, and may dispose, the image it gets. Only the two cursor
	/// properties hand out objects shared through the Cursors class.
	/// </summary>
	internal static class RibbonCursors
	{
		/// <summary>
		/// Makes a square bitmap of the given side. The Bitmap constructor with a width and height
		/// uses 32-bit ARGB pixels that start at zero, so the image is fully transparent and
		/// drawing it leaves the background as it was.
		/// </summary>
		private static Image Blank(int size)
		{
			return new Bitmap(size, size);
		}

		/// <summary>
		/// Cursors.SizeAll returns the same cached system cursor on every read.
		/// </summary>
		internal static Cursor DragCursor { get { return Cursors.SizeAll; } }
		/// <summary>
		/// Likewise the system's hand cursor, the same object on each read.
		/// </summary>
		internal static Cursor SelectCursor { get { return Cursors.Hand; } }

		/// <summary>
		/// The members from here to TrackbarP are parameterless methods, each returning a 16-pixel
		/// square; callers write them as calls, such as Button(), unlike the properties from
		/// AddButton on.
		/// </summary>
		internal static Image AddLauncherP() { return Blank(16); }
		internal static Image AddQatMenuP() { return Blank(16); }
		internal static Image AddQatP() { return Blank(16); }
		internal static Image Button() { return Blank(16); }
		internal static Image ButtonP() { return Blank(16); }
		internal static Image CheckBox() { return Blank(16); }
		internal static Image CheckboxP() { return Blank(16); }
		/// <summary>
		/// ColorPicker and ColorpickP, like the other name pairs here, return images of the same
		/// size with equal pixels.
		/// </summary>
		internal static Image ColorPicker() { return Blank(16); }
		internal static Image ColorpickP() { return Blank(16); }
		internal static Image ComboBox() { return Blank(16); }
		internal static Image ComboboxP() { return Blank(16); }
		internal static Image ControlhostP() { return Blank(16); }
		internal static Image DatePicker() { return Blank(16); }
		internal static Image DatepickP() { return Blank(16); }
		internal static Image DropDownButton() { return Blank(16); }
		internal static Image Font() { return Blank(16); }
		internal static Image GalleryItem() { return Blank(16); }
		internal static Image GalleryP() { return Blank(16); }
		/// <summary>
		/// No member keeps state, because the class has no fields: the same call always returns an
		/// equal blank image.
		/// </summary>
		internal static Image GetActionsImage() { return Blank(16); }
		internal static Image GetAddTabImage() { return Blank(16); }
		internal static Image GetAddToHotItemsImage() { return Blank(16); }
		internal static Image GetAddToQatImage() { return Blank(16); }
		internal static Image GetButtonImage() { return Blank(16); }
		internal static Image GetChangeImageImage() { return Blank(16); }
		internal static Image GetCheckBoxImage() { return Blank(16); }
		internal static Image GetColorPickerImage() { return Blank(16); }
		internal static Image GetComboBoxImage() { return Blank(16); }
		internal static Image GetControlHostImage() { return Blank(16); }
		internal static Image GetCopyImage() { return Blank(16); }
		internal static Image GetCutImage() { return Blank(16); }
		internal static Image GetDatePickerImage() { return Blank(16); }
		internal static Image GetDeleteImage() { return Blank(16); }
		internal static Image GetGalleryImage() { return Blank(16); }
		internal static Image GetItemVisibilityImage() { return Blank(16); }
		internal static Image GetLabelImage() { return Blank(16); }
		internal static Image GetLoadXmlImage() { return Blank(16); }
		internal static Image GetLocalizeImage() { return Blank(16); }
		internal static Image GetMenuImage() { return Blank(16); }
		internal static Image GetMiscSettingsImage() { return Blank(16); }
		internal static Image GetNumericBoxImage() { return Blank(16); }
		internal static Image GetPasteImage() { return Blank(16); }
		internal static Image GetProgressBarImage() { return Blank(16); }
		internal static Image GetRemoveFromHotItemsImage() { return Blank(16); }
		internal static Image GetRemoveFromQatImage() { return Blank(16); }
		internal static Image GetSaveRibbonImage() { return Blank(16); }
		internal static Image GetSeparatorImage() { return Blank(16); }
		internal static Image GetSettingsImage() { return Blank(16); }
		internal static Image GetSplitButtonImage() { return Blank(16); }
		internal static Image GetStyleChangeImage() { return Blank(16); }
		internal static Image GetTextBoxImage() { return Blank(16); }
		internal static Image GetTextSettingsImage() { return Blank(16); }
		internal static Image GetTimePickerImage() { return Blank(16); }
		internal static Image GetToggleButtonImage() { return Blank(16); }
		internal static Image GetTrackBarImage() { return Blank(16); }
		/// <summary>
		/// Because an Image holds GDI+ resources until it is disposed or finalized, a caller that
		/// asks for one on every paint creates a new bitmap each time.
		/// </summary>
		internal static Image ItemContainer() { return Blank(16); }
		internal static Image Label() { return Blank(16); }
		internal static Image LabelP() { return Blank(16); }
		internal static Image ListBoxItem() { return Blank(16); }
		internal static Image MenuP() { return Blank(16); }
		internal static Image Misc() { return Blank(16); }
		internal static Image NumericBox() { return Blank(16); }
		internal static Image NumericboxP() { return Blank(16); }
		internal static Image Picture() { return Blank(16); }
		internal static Image ProgressBar() { return Blank(16); }
		internal static Image ProgressbarP() { return Blank(16); }
		internal static Image QatItems() { return Blank(16); }
		internal static Image RemoveLauncherP() { return Blank(16); }
		internal static Image RemoveQatMenuP() { return Blank(16); }
		internal static Image RemoveQatP() { return Blank(16); }
		internal static Image Separator() { return Blank(16); }
		internal static Image SeparatorP() { return Blank(16); }
		internal static Image SplitButton() { return Blank(16); }
		internal static Image SplitbuttonP() { return Blank(16); }
		internal static Image TextBox() { return Blank(16); }
		internal static Image TextboxP() { return Blank(16); }
		internal static Image TimePicker() { return Blank(16); }
		internal static Image TimepickP() { return Blank(16); }
		internal static Image ToggleButton() { return Blank(16); }
		internal static Image ToggleGroup() { return Blank(16); }
		internal static Image TogglebuttonP() { return Blank(16); }
		internal static Image ToolbarP() { return Blank(16); }
		internal static Image TrackBar() { return Blank(16); }
		internal static Image TrackbarP() { return Blank(16); }
		/// <summary>
		/// The properties from here on read like fields, yet each read runs Blank again and returns
		/// a new bitmap; most are 16 pixels square, and four are 15.
		/// </summary>
		internal static Image AddButton { get { return Blank(16); } }
		internal static Image AddCheckBox { get { return Blank(16); } }
		internal static Image AddColorPick { get { return Blank(16); } }
		internal static Image AddComboBox { get { return Blank(16); } }
		internal static Image AddDatePicker { get { return Blank(16); } }
		internal static Image AddGallery { get { return Blank(16); } }
		internal static Image AddLabel { get { return Blank(16); } }
		internal static Image AddMenu { get { return Blank(16); } }
		internal static Image AddNumberBox { get { return Blank(16); } }
		internal static Image AddProgressBar { get { return Blank(16); } }
		internal static Image AddSeparator { get { return Blank(16); } }
		internal static Image AddSplit { get { return Blank(16); } }
		internal static Image AddTextBox { get { return Blank(16); } }
		internal static Image AddTimeBox { get { return Blank(16); } }
		internal static Image AddToMenu { get { return Blank(16); } }
		/// <summary>
		/// AddToQAT returns a new 16-pixel square like AddToMenu above; the two can't be told apart
		/// by content.
		/// </summary>
		internal static Image AddToQAT { get { return Blank(16); } }
		internal static Image AddToggle { get { return Blank(16); } }
		internal static Image AddTrackbar { get { return Blank(16); } }
		/// <summary>
		/// 15 pixels square, one pixel smaller than the 16-pixel members, so code that places it
		/// from its Size gets 15 × 15.
		/// </summary>
		internal static Image DropIndicatorImage { get { return Blank(15); } }
		/// <summary>
		/// The Glyph properties, down to GlyphTrackBar, are 16-pixel squares like the Add ones
		/// above.
		/// </summary>
		internal static Image GlyphButton { get { return Blank(16); } }
		internal static Image GlyphButtonEllipse { get { return Blank(16); } }
		internal static Image GlyphCheckBox { get { return Blank(16); } }
		internal static Image GlyphColorPicker { get { return Blank(16); } }
		internal static Image GlyphComboBox { get { return Blank(16); } }
		internal static Image GlyphDatePicker { get { return Blank(16); } }
		internal static Image GlyphDropDown { get { return Blank(16); } }
		internal static Image GlyphGallery { get { return Blank(16); } }
		internal static Image GlyphItemContainer { get { return Blank(16); } }
		internal static Image GlyphLabel { get { return Blank(16); } }
		internal static Image GlyphListItem { get { return Blank(16); } }
		internal static Image GlyphNumericBox { get { return Blank(16); } }
		internal static Image GlyphProgressBar { get { return Blank(16); } }
		internal static Image GlyphSeparator { get { return Blank(16); } }
		internal static Image GlyphSplitButton { get { return Blank(16); } }
		internal static Image GlyphTextBox { get { return Blank(16); } }
		internal static Image GlyphTimePicker { get { return Blank(16); } }
		internal static Image GlyphToggleButton { get { return Blank(16); } }
		internal static Image GlyphToggleGroup { get { return Blank(16); } }
		internal static Image GlyphTrackBar { get { return Blank(16); } }
		/// <summary>
		/// ImageAdd, MiscSettings and NewGroup keep the same 16-pixel size.
		/// </summary>
		internal static Image ImageAdd { get { return Blank(16); } }
		internal static Image MiscSettings { get { return Blank(16); } }
		internal static Image NewGroup { get { return Blank(16); } }
		/// <summary>
		/// PaneChosen is one of the 15-pixel members, along with DropIndicatorImage, QatTextBox and
		/// SelectionGlyph.
		/// </summary>
		internal static Image PaneChosen { get { return Blank(15); } }
		/// <summary>
		/// A 15-pixel square, so its Width and Height are one less than GlyphTextBox's 16.
		/// </summary>
		internal static Image QatTextBox { get { return Blank(15); } }
		internal static Image RemoveFromMenu { get { return Blank(16); } }
		internal static Image RemoveFromQAT { get { return Blank(16); } }
		/// <summary>
		/// Also 15 pixels square; since it is transparent, drawing it over a selected item changes
		/// nothing on screen.
		/// </summary>
		internal static Image SelectionGlyph { get { return Blank(15); } }
		/// <summary>
		/// The last of the 16-pixel properties; like every image member here, its pixels match the
		/// others of its size, so only its name sets it apart.
		/// </summary>
		internal static Image TextBrush { get { return Blank(16); } }
	}
}
