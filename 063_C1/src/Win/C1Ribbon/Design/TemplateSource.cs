using System.Drawing;
using System.IO;
using System.Windows.Forms;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// What an <see cref="OfficeTemplateEditor"/> edits: a tooltip's HTML content and the images it
	/// refers to, and where the user picks new images.
	/// </summary>
	internal class TemplateSource
	{
		private readonly ToolTipContent _host;

		internal TemplateSource(ToolTipContent host)
		{
			_host = host;
		}

		internal ToolTipContent Host
		{
			get { return _host; }
		}

		/// <summary>
		/// Lets the user pick an image file and adds it to the content's images under the file's
		/// name; null when the user cancels.
		/// </summary>
		internal ImageEntry SelectImage()
		{
			System.Collections.ArrayList entries = ImageEntry.NewEntries(false);
			if (entries.Count == 0)
				return null;
			ImageEntry entry = (ImageEntry)entries[0];
			_host.Images.Add(entry);
			return entry;
		}
	}
}

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// A tooltip's content: HTML that may show images by key ("res://key"), and how the tip is drawn.
	/// </summary>
	internal class ToolTipContent
	{
		private readonly ImageCollection _images = new ImageCollection();
		private readonly ToolTipSettings _toolTip = new ToolTipSettings();

		public string ContentHtml { get; set; }

		public ImageCollection Images
		{
			get { return _images; }
		}

		public ToolTipSettings ToolTip
		{
			get { return _toolTip; }
		}
	}

	internal class ToolTipSettings
	{
		public bool Border { get; set; }

		public Color BorderColor { get; set; }
	}

	/// <summary>
	/// An image and the key that content refers to it by.
	/// </summary>
	internal class ImageEntry
	{
		public string Key { get; set; }

		public Image Image { get; set; }

		/// <summary>
		/// Lets the user pick image files and makes an entry of each, keyed by its file name; an
		/// empty list when the user cancels.
		/// </summary>
		public static System.Collections.ArrayList NewEntries(bool multiSelect)
		{
			System.Collections.ArrayList entries = new System.Collections.ArrayList();
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Multiselect = multiSelect;
				dlg.Filter = LocalizedStrings.GetString("Image Files(*.gif, *.jpg, *.jpeg, *.bmp, *.wmf, *.png)|*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png|All Files(*.*)|*.*");
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					foreach (string file in dlg.FileNames)
					{
						ImageEntry entry = new ImageEntry();
						entry.Key = Path.GetFileNameWithoutExtension(file);
						entry.Image = Image.FromFile(file);
						entries.Add(entry);
					}
				}
			}
			return entries;
		}
	}

	internal class ImageCollection : System.Collections.CollectionBase
	{
		public ImageEntry this[int index]
		{
			get { return (ImageEntry)List[index]; }
		}

		public int Add(ImageEntry entry)
		{
			return List.Add(entry);
		}

		/// <summary>
		/// Gets the index of the entry with a key, or -1.
		/// </summary>
		public int IndexOf(string key)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Key == key)
					return i;
			}
			return -1;
		}
	}
}
