using System.Text;
using System.Text.RegularExpressions;

namespace FennoRa.Theming.Primitives
{
	internal class PackUri
	{
		/// <summary>
		/// The assembly section counts only when followed by ";component" and a slash, e.g.
		/// "/MyLib;component/Themes/A.xaml" gives AssemblyName "MyLib" and Path "/Themes/A.xaml";
		/// the path cannot contain ';'.
		/// </summary>
		private static readonly Regex _rx = new Regex(@"^\s*(?<prefix>pack:[\\/][\\/]application:,,,)?([\\/]?(?<assembly>.+?)(;(?<asmVer>.+?))?(;(?<asmKey>.+?))?;component(?=[\\/]))?(?<path>[^;]+?)\s*$", RegexOptions.IgnoreCase);

		public bool HasSchemaAuthorityPrefix 
		{
			get;
			set;
		}
		public string AssemblyName 
		{
			get;
			set;
		}

		public string AssemblyVersion
		{
			get;
			set;
		}

		public string AssemblyKey
		{
			get;
			set;
		}

		public string Path 
		{
			get;
			set;
		}

		public bool IsValid
		{
			get;
			set;
		}

		public PackUri(string uri)
		{
			Parse(uri);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (HasSchemaAuthorityPrefix)
				sb.Append("pack://application:,,,");
			if (!string.IsNullOrEmpty(AssemblyName))
			{
				sb.Append('/');
				sb.Append(AssemblyName);
				AddAsmPart(sb, AssemblyVersion);
				AddAsmPart(sb, AssemblyKey);
				AddAsmPart(sb, "component");
			}
			sb.Append(Path);
			return sb.ToString();
		}

		private void Parse(string uri)
		{
			IsValid = true;
            // Null or empty input counts as valid, with all parts left null.
            if (string.IsNullOrEmpty(uri))
                return;
			Match m = _rx.Match(uri);
			if (m.Success)
			{
				HasSchemaAuthorityPrefix = !string.IsNullOrEmpty(m.Groups["prefix"].Value);
				AssemblyName = m.Groups["assembly"].Value;
				AssemblyVersion = m.Groups["asmVer"].Value;
				AssemblyKey = m.Groups["asmKey"].Value;
				Path = m.Groups["path"].Value;
			}
			// A failed match leaves every part unset and marks the URI invalid.
			IsValid = m.Success;
		}

		private void AddAsmPart(StringBuilder sb, string part)
		{
			if (!string.IsNullOrEmpty(part))
			{
				sb.Append(';');
				sb.Append(part);
			}
		}
	}
}
