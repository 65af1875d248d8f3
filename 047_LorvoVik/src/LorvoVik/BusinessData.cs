/*
 * Defines the filters that decide which products are shown, a platform selector they can wrap, and
 * a label type for licenses. Three filters (all, updateable, installed) are process-wide
 * singletons. When serialized, each records only a helper type, so deserializing gives back the
 * existing instance. ProductFilterPlatform wraps a PlatformFilter and hands matching to it. Each
 * filter overrides the same ProductFilterBase members: a display name, a menu name, a hash, a
 * Match predicate and IsMatchAll. PlatformFilter compares by platform and version and formats
 * itself through a table of format strings.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using C1.C1Zip;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace LorvoVik
{
	[Serializable]
	public class ProductFilterAll : ProductFilterBase, ISerializable
	{
		private ProductFilterAll()
		{
		}
		public static readonly ProductFilterAll Singleton = new ProductFilterAll();

		/// <summary>
		/// Stores no fields and swaps the serialized type for SerializationHelper, so no state of
		/// this object is written.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.SetType(typeof(SerializationHelper));
		}

		[Serializable]
		internal sealed class SerializationHelper : IObjectReference
		{
			/// <summary>
			/// Called during deserialization because the helper implements IObjectReference, so
			/// callers receive Singleton rather than a new copy, and reference comparisons still
			/// hold.
			/// </summary>
			public object GetRealObject(StreamingContext context)
			{
				return ProductFilterAll.Singleton;
			}
		}

		protected override string GetFilterName()
		{
			return Strings.Filters.ProdAll;
		}

		public override string GetMenuName()
		{
			return string.Empty;
		}

		/// <summary>
		/// Each singleton filter returns its own constant (0, -1, -2), and none of them is 17, the
		/// value ProductFilterPlatform starts from.
		/// </summary>
		protected override int GetHash()
		{
			return 0;
		}

		public override bool Match(Product p)
		{
			return true;
		}

		public override bool IsMatchAll
		{
			get
			{
				return true;
			}
		}
	}

	[Serializable]
	public class ProductFilterPlatform : ProductFilterBase
	{
		public PlatformFilter PlatformFilter
		{
			get;
			set;
		}

		/// <summary>
		/// A null filter and PlatformFilter.All are both treated as "all products", so they share
		/// the ProdAll name, an empty menu name and hash 17.
		/// </summary>
		protected override string GetFilterName()
		{
			if(PlatformFilter != null && !PlatformFilter.IsAll)
				return string.Format(Strings.Filters.ProdPlatformFmt, PlatformFilter);

			return Strings.Filters.ProdAll;
		}

		public override string GetMenuName()
		{
			if(PlatformFilter != null && !PlatformFilter.IsAll)
				return PlatformFilter.ToString();

			return string.Empty;
		}

		protected override int GetHash()
		{
			var h = 17;
			if(PlatformFilter != null && !PlatformFilter.IsAll)
				h = h * 31 + PlatformFilter.GetHashCode();
			return h;
		}

		public override bool Match(Product p)
		{
			// PlatformFilter.Match itself accepts everything when Platform is Undefined, so IsAll
			// filters also match every product.
			return PlatformFilter == null || PlatformFilter.Match(p);
		}

		public override bool IsMatchAll
		{
			get
			{
				return PlatformFilter == null || PlatformFilter.IsAll;
			}
		}
	}

	[Serializable]
	public class ProductFilterUpdateable : ProductFilterBase, ISerializable
	{
		private ProductFilterUpdateable()
		{
		}
		public static readonly ProductFilterUpdateable Singleton = new ProductFilterUpdateable();

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.SetType(typeof(SerializationHelper));
		}

		[Serializable]
		internal sealed class SerializationHelper : IObjectReference
		{
			public object GetRealObject(StreamingContext context)
			{
				return ProductFilterUpdateable.Singleton;
			}
		}

		protected override string GetFilterName()
		{
			return Strings.Filters.ProdUpdatesAvailable;
		}

		public override string GetMenuName()
		{
			return string.Empty;
		}

		protected override int GetHash()
		{
			return -1;
		}

		public override bool Match(Product p)
		{
			// A product qualifies only when installed and either a newer build is known or its
			// available build has not been checked yet; an installed, checked product with nothing
			// new is excluded.
			return p.Installed && (p.IsNewAvailable || !p.AvailableBuildChecked);
		}

		public override bool IsMatchAll
		{
			get
			{
				return false;
			}
		}
	}

	[Serializable]
	public class ProductFilterInstalled : ProductFilterBase, ISerializable
	{
		private ProductFilterInstalled()
		{
		}
		public static readonly ProductFilterInstalled Singleton = new ProductFilterInstalled();

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.SetType(typeof(SerializationHelper));
		}

		[Serializable]
		internal sealed class SerializationHelper : IObjectReference
		{
			public object GetRealObject(StreamingContext context)
			{
				return ProductFilterInstalled.Singleton;
			}
		}

		protected override string GetFilterName()
		{
			return Strings.Filters.InstalledProducts;
		}

		public override string GetMenuName()
		{
			return string.Empty;
		}

		protected override int GetHash()
		{
			return -2;
		}

		public override bool Match(Product p)
		{
			return p.Installed;
		}

		public override bool IsMatchAll
		{
			get
			{
				return false;
			}
		}
	}

	[Serializable]
	public class PlatformFilter
	{
		public override bool Equals(object obj)
		{
			var o = obj as PlatformFilter;
			// A null argument or an object of another type falls through to object.Equals, which
			// compares references and so yields false.
			if(o == null)
				return base.Equals(obj);

			return Platform == o.Platform && PlatformVersion == o.PlatformVersion;
		}

		public override int GetHashCode()
		{
			// Combines both fields with the usual 17/31 scheme, matching Equals: equal platform
			// and version give equal hashes.
			var h = 17;
			h = h * 31 + Platform.GetHashCode();
			h = h * 31 + PlatformVersion.GetHashCode();
			return h;
		}

		public bool IsAll
		{
			get
			{
				// Only the platform decides "all"; PlatformVersion is ignored here, so (Undefined,
				// 5) also counts as all.
				return Platform == PlatformEnum.Undefined;
			}
		}


		[XmlAttribute("Platform")]
		public PlatformEnum Platform
		{
			get;
			set;
		}

		[XmlAttribute("PlatformVersion")]
		public int PlatformVersion
		{
			get;
			set;
		}

		/// <summary>
		/// Undefined with version -1 is the "all platforms" state that PlatformFilter.All uses.
		/// </summary>
		public PlatformFilter()
		{
			Platform = PlatformEnum.Undefined;
			PlatformVersion = -1;
		}

		public PlatformFilter(PlatformEnum platform, int platformVersion)
		{
			Platform = platform;
			PlatformVersion = platformVersion;
		}

		public bool Match(Product p)
		{
			if(Platform == PlatformEnum.Undefined)
				return true;

			// Both platform and version must be equal, so a filter for version 4 rejects a version
			// 5 product of the same platform.
			return p.Platform == Platform && p.PlatformVersion == PlatformVersion;
		}

		private static readonly Dictionary<PlatformEnum, string> s_platformFormats = new Dictionary<PlatformEnum, string>()
		{
			{PlatformEnum.Undefined, Strings.Filters.PlatAll},
			{PlatformEnum.DotNet, Strings.Filters.PlatDotNetFmt},
			{PlatformEnum.Silverlight, Strings.Filters.PlatSilverlightFmt},
			{PlatformEnum.WindowsPhone, Strings.Filters.PlatWindowsPhoneFmt},
		};

		public static readonly PlatformFilter All = new PlatformFilter();
		/// <summary>
		/// The format is looked up by Platform, so a PlatformEnum value missing from
		/// s_platformFormats throws KeyNotFoundException; the version fills any {0} placeholder.
		/// </summary>
		public override string ToString()
		{
			return string.Format(s_platformFormats[Platform], PlatformVersion);
		}
	}

	public class LicenseInfo
	{
		int _year;
		int _version;

		public LicenseInfo(int year, int version)
		{
			_year = year;
			_version = version;
		}

		/// <summary>
		/// A single shared instance with year -1 that ToString renders as the not-licensed text.
		/// </summary>
		private static LicenseInfo s_NotLicensed = new LicenseInfo(-1, -1);
		public static LicenseInfo NotLicensed
		{
			get { return s_NotLicensed; }
		}

		public override string ToString()
		{
			// Any negative year is read as unlicensed; for the others, the letter depends on the
			// year range, e.g. (2005, 3) gives "2005.Q3", (2007, 2) gives "2007.T2" and (2010, 1)
			// gives "2010.V1".
			if(_year < 0)
				return Strings.NotLicensed;

			if(_year <= 2005)
				return string.Format("{0}.Q{1}", _year, _version);
			if(_year <= 2008)
				return string.Format("{0}.T{1}", _year, _version);
			return string.Format("{0}.V{1}", _year, _version);
		}

		public int Year
		{
			get { return _year; }
		}
		public int Version
		{
			get { return _version; }
		}
	}
}
