using System;
using System.Linq;
using System.Windows.Resources;
using System.IO;
using System.Windows;
using System.Collections;

namespace FennoRa.Theming.Primitives
{
	internal static class MiscUtils
	{
		const string ClrNsDefPrefix = "clr-namespace:";
		const string ClrNsDefAssemblyPrefix = "assembly=";

		public static Stream GetApplicationResourceStream(Uri resUri)
		{
			#region null check
			if (resUri == null)
				return null;
			#endregion null check

			StreamResourceInfo s;
			// Any exception from the lookup is treated like a missing resource, so callers only
			// ever see a stream or null.
			try
			{
				s = Application.GetResourceStream(resUri);
			}
			catch
			{
				return null;
			}
			#region expected null return
			if (s == null)
			{
				return null;
			}
			#endregion expected null return
			return s.Stream;
		}

		#region XAML ReaderSettingsKeyType types
		#region use_reader_settings
		/// <summary>
		/// The type reference is returned unchanged.
		/// </summary>
		public static string UnwrapXType(string typeRef)
		{
			return typeRef;
		}
		#endregion use_reader_settings
		#endregion XAML 

		#region Theme combining
		/// <summary>
		/// Merge resource dictionaries.
		/// </summary>
		/// <remarks>
		/// This method enumerates the specified dictionaries and copies all
		/// resources to the target one. First it calls itself recursively to
		/// copy any merged dictionaries before it starts enumerating its own
		/// resources.
		/// 
		/// This algorithm has two advantages over copying the MergedDictionaries
		/// member. First, it provides a way of accessing individual resources in merged dictionaries
		/// by name and type, something which is not possible with the MergedDictionaries member.
		/// 
		/// Second, this allows users to merge an unlimited number of merged dictionaries into
		/// the ThemeResources resource dictionary (as opposed to MergedDictionaries which only
		/// supports one item).
		/// </remarks>
		public static void MergeAndFlatResourceDictionaries(ResourceDictionary targetRD, ResourceDictionary sourceRD)
		{
			#region null case hack
			if (sourceRD == null)
			{
				return;
			}
			#endregion null case hack
			#region copy merged resource dictionaries
			// copy resources that were merged to the source dictionary:
			foreach (var tr2 in sourceRD.MergedDictionaries)
				MergeAndFlatResourceDictionaries(targetRD, tr2);
			#endregion copy merged resource dictionaries
			#region copy source resources
			// Own entries are written after the merged ones, and the indexer replaces instead of
			// throwing, so on a duplicate key the outer dictionary wins. With "A"=1 in a merged
			// dictionary and "A"=2 in the source, the target ends with "A"=2.
			foreach (DictionaryEntry entry in sourceRD)
				targetRD[entry.Key] = entry.Value;
			#endregion copy source resources
		}
		/// <summary>
		/// Copies the source ResourceDictionary into the target ResourceDictionary.
		/// </summary>
		/// <remarks>The resources are added to the target, and each merged dictionary
		/// of the source is copied recursively into a new merged dictionary of the target.</remarks>
		public static void CopyResourceDictionary(ResourceDictionary targetRD, ResourceDictionary sourceRD)
		{
			#region null case hack
			if (sourceRD == null)
			{
				return;
			}
			#endregion null case hack
			#region copy source resources
			// Add throws when the target already holds the key, so the target should start without
			// the source's keys.
			foreach (DictionaryEntry entry in sourceRD)
				targetRD.Add(entry.Key, entry.Value);
			#endregion copy source resources
			#region merged resource dictionaries
			// copy resources that were merged to the source dictionary:
			foreach (var tr2 in sourceRD.MergedDictionaries)
			{
				// A new dictionary per merged dictionary keeps the source's nesting instead of
				// flattening it.
				ResourceDictionary rd = new ResourceDictionary();
				targetRD.MergedDictionaries.Add(rd);
				CopyResourceDictionary(rd, tr2);
			}
			#endregion merged resource dictionaries
		}
		#endregion Theme combining
		/// <summary>Parses a CLR namespace definition into its namespace and
		/// assembly components. This method also matches default CLR namespace
		/// definition prefixes that are missing the assembly portion of the
		/// definition.</summary>
		/// <param name="nsUri">CLR namespace definition string
		/// e.g. "clr-namespace:Test.Sample"
		/// or "clr-namespace:Test.Sample;assembly=MyAssembly"</param>
		/// <param name="clrNs">Output parameter that gets the parsed name
		/// of the CLR namespace</param>
		/// <param name="assembly">Output parameter that gets the parsed name
		/// of the assembly, or null if there is none</param>
		/// <returns>true if the prefix is a match, false if it is not</returns>
		public static bool ParseClrNsDef(string nsUri, out string clrNs, out string assembly)
		{
			clrNs = null;
			assembly = null;
			// On a false return both out values stay null.
			if (string.IsNullOrEmpty(nsUri))
				return false;
			// The prefix is matched anywhere in the string, not only at its start.
			int i = nsUri.IndexOf(ClrNsDefPrefix);
			if (i < 0)
				return false;

			int j = nsUri.IndexOf(';');

			int nsIndex = i + ClrNsDefPrefix.Length;
			// Without a ';' after the prefix, the namespace runs to the end. For
			// "clr-namespace:Test.Sample;assembly=MyAssembly", nsIndex is 14 and j is 25, giving
			// "Test.Sample".
			int nsLength = j < 0 || j < i ? nsUri.Length - nsIndex : j - nsIndex;
			clrNs = nsUri.Substring(nsIndex, nsLength);
			// No ';' means there is no assembly part, so assembly stays null.
			if (j < 0)
				return true;
			int assemblyIndex = nsUri.IndexOf(ClrNsDefAssemblyPrefix);
			if (assemblyIndex < 0)
				return true;
			int preLength = assemblyIndex + ClrNsDefAssemblyPrefix.Length;
			// In the example, preLength is 35 and j is 25, so the assembly is the rest of the
			// string: "MyAssembly".
			int assemblyLength = j < preLength ? nsUri.Length - preLength : j - preLength;
			assembly = nsUri.Substring(preLength, assemblyLength);
			return true;
		}


	}
}
