/*
 * Holds display metadata for one member of an inspected object: member name, display name,
 * category, visibility, a free tag and the selected object.
 */
using System;

namespace FennoRa.Extended
{
	public class MemberAttribute
	{
		public object Tag
		{
			get;
			set;
		}

		public string DisplayName
		{
			get;
			set;
		}

		public bool Browsable
		{
			get;
			set;
		}

		public object SelectedObject
		{
			get;
			internal set;
		}

		string _memberName;
		public string MemberName
		{
			get { return _memberName; }
			set
			{
				_memberName = value;
				// Only an empty display name is filled, so a DisplayName set earlier is kept; e.g.
				// empty DisplayName plus MemberName "Width" gives "Width".
				if (String.IsNullOrEmpty(DisplayName))
				{
					DisplayName = value;
				}
			}
		}

		public string Category
		{
			get;
			set;
		}

		internal virtual void Merge(MemberAttribute attribute)
		{
			if (attribute != null)
			{
				// DisplayName is copied before MemberName, so an empty source display name is
				// refilled from the member name; SelectedObject is not copied.
				DisplayName = attribute.DisplayName;
				MemberName = attribute.MemberName;
				Browsable = attribute.Browsable;
				Category = attribute.Category;
				Tag = attribute.Tag;
			}
		}
	}
}
