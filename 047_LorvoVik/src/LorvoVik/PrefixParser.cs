/*
 * Splits a product prefix into a base name, a platform and a platform version. A single regex
 * recognizes two shapes. A prefix with an underscore is read as name, underscore, platform letters
 * and digits; the letters must be "sl" or "wp". Any other prefix is read as name followed by
 * digits and counts as .NET. Bad input raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LorvoVik
{
	public static class PrefixParser
	{
		public static PlatformEnum ParsePrefix(string prefix, out int platformVersion, out string prefixSansSuffix)
		{
			if(string.IsNullOrEmpty(prefix))
				throw new ArgumentException("Product prefix not specified.");
			// Lowercasing comes before matching, so prefixSansSuffix is returned in lower case and
			// the platform keys can be lowercase only.
			prefix = prefix.ToLowerInvariant();

			var m = s_parser.Match(prefix);
			if(!m.Success)
				throw new ArgumentException("Product prefix '" + prefix + "' is invalid.");

			PlatformEnum retVal = PlatformEnum.Undefined;
			// The conditional group chose the old branch exactly when oldProd captured text, e.g.
			// "abc2" gives "abc", version 2, DotNet.
			if(!string.IsNullOrEmpty(m.Groups["oldProd"].Value))
			{ // .NET
				platformVersion = int.Parse(m.Groups["oldV"].Value);
				prefixSansSuffix = m.Groups["oldProd"].Value;
				retVal = PlatformEnum.DotNet;
			}
			else
			{ // Silverlight, WP
				// New branch, e.g. "a_b_wp7": the greedy name takes "a_b", the platform is "wp"
				// and the version is 7; a digit run too large for int makes int.Parse throw
				// OverflowException.
				platformVersion = int.Parse(m.Groups["newV"].Value);
				prefixSansSuffix = m.Groups["newProd"].Value;

				var plat = m.Groups["newPlat"].Value;
				if(string.IsNullOrEmpty(plat) || !s_platforms.ContainsKey(plat))
					throw new ArgumentException("Invalid platform code.");
				retVal = s_platforms[plat];
			}

			return retVal;
		}

		static Regex s_parser = new Regex(@"^(?(.+_)((?'newProd'.+)_(?'newPlat'[a-z]+)(?'newV'\d+))|((?'oldProd'.+)(?'oldV'\d+)))$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
		static Dictionary<string, PlatformEnum> s_platforms = new Dictionary<string, PlatformEnum>() { { "sl", PlatformEnum.Silverlight }, { "wp", PlatformEnum.WindowsPhone } };
		class PlatId
		{
			public PlatId(string suffix, PlatformEnum platform, int version)
			{
				Suffix = suffix;
				Platform = platform;
				Version = version;
			}

			public string Suffix
			{
				get;
				private set;
			}
			public PlatformEnum Platform
			{
				get;
				private set;
			}
			public int Version
			{
				get;
				private set;
			}
		}


	}
}
