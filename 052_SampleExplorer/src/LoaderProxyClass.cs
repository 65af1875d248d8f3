/*
 * Reads metadata from assembly files inside a separate application domain, so the inspected
 * assemblies are loaded there and not into the caller's domain. AssemblyByProxy creates that
 * domain and an AssemblyInfoFetch instance in it, then forwards queries through the cross-domain
 * proxy; only three of the queries are forwarded. AssemblyInfoFetch loads each file once per full
 * path and caches it. It answers with strings or lists of string arrays, so no Assembly object
 * crosses the boundary. Disposing the proxy unloads the domain, and with it every assembly loaded
 * there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SampleExplorer
{
    /// <summary>
    /// This class runs in the remote app domain
    /// </summary> 
    public class AssemblyInfoFetch : MarshalByRefObject
    {
        /// <summary>
        /// Cache from an upper-cased full file path to its loaded Assembly. It lives as long as the
        /// remote domain does.
        /// </summary>
        private Hashtable _asmList = new Hashtable();

        public AssemblyInfoFetch()
        {
        }

        /// <summary>
        /// Returning null gives the remoting object no lease, so the proxy held by AssemblyByProxy
        /// does not expire while the domain is alive.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Returns null for a null or empty path, a missing file, or a file LoadFile rejects. A
        /// failed load is not cached, so it is retried on the next call.
        /// </summary>
        private Assembly Load(string assemblyPath)
        {
            Assembly asm = null;

            if (assemblyPath != null && assemblyPath.Length > 0)
            {
                FileInfo fi = new FileInfo(assemblyPath);
                if (fi.Exists)
                {
                    // Upper-casing the key makes "c:\a.dll" and "C:\A.DLL" share one cache entry,
                    // so a file is not loaded twice under different casing.
                    string path = fi.FullName.ToUpperInvariant();
                    if (_asmList.ContainsKey(path))
                    {
                        asm = _asmList[path] as Assembly;
                    }
                    else
                    {
                        try
                        {
                            asm = Assembly.LoadFile(fi.FullName);
                            _asmList.Add(path, asm);
                        }
                        catch
                        {
                            // LoadFile() may fail due to mixed mode assembly being loaded
                        }
                    }
                }
            }

            return asm;
        }

		/// <summary>
		/// Get referenced assemblies' names, separated by semicolon
		/// </summary> 
        public string GetAssemblyReferenceNames(string assemblyPath, string filter, bool fullNames)
		{
			// Returns null when the assembly can't be loaded, has no references, all references
			// are filtered out, or reading them throws. Otherwise it returns the names joined by
			// ';'.
			string nameList = null;
			Assembly asm = Load(assemblyPath);

			if (asm != null)
			{
				try
				{
					AssemblyName[] refAsms = asm.GetReferencedAssemblies();
					if (refAsms != null && refAsms.Length > 0)
					{
                        int uselessCount = 0;

                        if (filter != null && filter.Length > 0)
                        {
                            // Filter entries are '|'-separated prefixes matched
                            // case-insensitively. For example, "System|Microsoft" keeps
                            // System.Core but drops mscorlib. A null or empty filter keeps every
                            // reference.
                            string[] filterList = filter.Split('|');
                            for (int i = 0; i < refAsms.Length; i++)
                            {
                                bool match = false;
                                foreach (string fs in filterList)
                                {
                                    if (refAsms[i].Name.StartsWith(fs, StringComparison.OrdinalIgnoreCase))
                                    {
                                        match = true;
                                        break;
                                    }
                                }
                                if (!match)
                                {
                                    // Non-matching entries are nulled in place in the array
                                    // returned by GetReferencedAssemblies. The join loop below
                                    // skips them, and uselessCount records how many were dropped.
                                    refAsms[i] = null;
                                    uselessCount++;
                                }
                            }
                        }

                        // When every reference was dropped, uselessCount equals the length, and
                        // nameList stays null instead of becoming an empty string.
                        if (uselessCount < refAsms.Length)
						{
							StringBuilder sb = new StringBuilder();
							for (int i = 0; i < refAsms.Length; i++)
							{
								if (refAsms[i] != null)
								{
									if (sb.Length > 0)
									{
										sb.Append(';');
									}
									// fullNames picks the display name with version, culture and
									// key token, or just the simple name.
									sb.Append(fullNames ? refAsms[i].FullName : refAsms[i].Name);
								}
							}
							if (sb.Length > 0)
							{
								nameList = sb.ToString();
							}
						}
					}
				}
				catch
				{
					nameList = null;
				}
			}

			return nameList;
		}

        /// <summary>
        /// Get the version string of the specified assembly, should be 4 numbers separated by '.'
        /// </summary>
        public string GetVersionString(string assemblyPath)
        {
            string version = null;
            Assembly asm = Load(assemblyPath);

            if (asm != null)
            {
                // Get the version number and parse the version string using SepartionChars
                version = asm.FullName.Split(",=".ToCharArray())[2];
            }

            return version;
        }


        /// <summary>
        /// Like the product, description and configuration getters below, this reads the first
        /// attribute of that type declared on the assembly itself. It returns null when the file
        /// can't be loaded or has no such attribute.
        /// </summary>
        public string GetAssemblyTitle(string assemblyPath)
        {
            string title = null;

            Assembly asm = Load(assemblyPath);
            if (asm != null)
            {
                // The 'as' cast plus null checks make a failed cast or an empty result yield null
                // and not throw.
                AssemblyTitleAttribute[] titles = asm.GetCustomAttributes(typeof(AssemblyTitleAttribute), false) as AssemblyTitleAttribute[];
                if (titles != null && titles.Length > 0 && titles[0] != null)
                {
                    title = titles[0].Title;
                }
            }

            return title;
        }

        public string GetAssemblyProduct(string assemblyPath)
        {
            string product = null;

            Assembly asm = Load(assemblyPath);
            if (asm != null)
            {
                AssemblyProductAttribute[] products = asm.GetCustomAttributes(typeof(AssemblyProductAttribute), false) as AssemblyProductAttribute[];
                if (products != null && products.Length > 0 && products[0] != null)
                {
                    product = products[0].Product;
                }
            }

            return product;
        }

        public string GetAssemblyDescription(string assemblyPath)
        {
            string description = null;

            Assembly asm = Load(assemblyPath);
            if (asm != null)
            {
                AssemblyDescriptionAttribute[] descriptions = asm.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false) as AssemblyDescriptionAttribute[];
                if (descriptions != null && descriptions.Length > 0 && descriptions[0] != null)
                {
                    description = descriptions[0].Description;
                }
            }

            return description;
        }

        public string GetAssemblyConfiguration(string assemblyPath)
        {
            string configuration = null;

            Assembly asm = Load(assemblyPath);
            if (asm != null)
            {
                AssemblyConfigurationAttribute[] configs = asm.GetCustomAttributes(typeof(AssemblyConfigurationAttribute), false) as AssemblyConfigurationAttribute[];
                if (configs != null && configs.Length > 0 && configs[0] != null)
                {
                    configuration = configs[0].Configuration;
                }
            }

            return configuration;
        }

        /// <summary>
        /// Returns one string array per assembly-level attribute: the attribute type's full name,
        /// then each positional argument's value, then "Member=value" for each named argument. For
        /// example, [AssemblyTitle("Demo")] gives {"System.Reflection.AssemblyTitleAttribute",
        /// "Demo"}. It returns null if the file can't be loaded or has no attributes, and an empty
        /// list if the filter rejects them all.
        /// </summary>
        public List<string[]> GetAssemblyAttributes(string assemblyPath, string filter)
        {
            List<string[]> attributesNoInfo = null;
            Assembly asm = Load(assemblyPath);

            if (asm != null)
            {
                IList<CustomAttributeData> attrs = CustomAttributeData.GetCustomAttributes(asm);

                if (attrs != null && attrs.Count > 0)
                {
                    attributesNoInfo = new List<string[]>();
                    // Filter prefixes are '|'-separated like in GetAssemblyReferenceNames. Here
                    // they are compared with the default culture-sensitive, case-sensitive
                    // StartsWith, not OrdinalIgnoreCase.
                    string[] filters = filter != null && filter.Length > 0 ? filter.Split('|') : null;
                    foreach (CustomAttributeData attr in attrs)
                    {
                        ConstructorInfo ci = attr.Constructor;
                        string name = ci.ReflectedType.FullName;

                        if (filters != null)
                        {
                            bool filterOK = false;
                            foreach (string f in filters)
                            {
                                if (name.StartsWith(f))
                                {
                                    filterOK = true;
                                    break;
                                }
                            }
                            if (!filterOK)
                            {
                                continue;
                            }
                        }

                        IList<CustomAttributeTypedArgument> cas = attr.ConstructorArguments;
                        IList<CustomAttributeNamedArgument> nas = attr.NamedArguments;

                        // Sized as one slot for the name plus one per positional and named
                        // argument. idx walks them in that order.
                        string[] attributeNoInfo = new string[1 + cas.Count + nas.Count];
                        attributeNoInfo[0] = name;

                        int idx = 1;
                        foreach (CustomAttributeTypedArgument cat in cas)
                        {
                            if (cat.ArgumentType != typeof(string))
                            {
                                attributeNoInfo[idx] = cat.Value.ToString();
                            }
                            else
                            {
                                attributeNoInfo[idx] = cat.Value as string;
                            }
                            idx++;
                        }
                        foreach (CustomAttributeNamedArgument nat in nas)
                        {
                            // Named arguments carry their field or property name, so they stay
                            // distinguishable from positional values in the flat array.
                            string parametersText = nat.MemberInfo.Name + "=";
                            if (nat.TypedValue.ArgumentType != typeof(string))
                            {
                                parametersText += nat.TypedValue.Value.ToString();
                            }
                            else
                            {
                                parametersText += nat.TypedValue.Value as string;
                            }

                            attributeNoInfo[idx] = parametersText;
                            idx++;
                        }

                        attributesNoInfo.Add(attributeNoInfo);
                    }
                }
            }

            return attributesNoInfo;
        }
    }

    /// <summary>
    /// This class runs in the current application domain
    /// </summary> 
    public class AssemblyByProxy : IDisposable
    {
        /// <summary>
        /// Domain that holds every assembly loaded through processor. It is set to null once
        /// unloaded.
        /// </summary>
        private AppDomain appDomain;
        /// <summary>
        /// Transparent proxy to the AssemblyInfoFetch instance living in appDomain. Calls on it run
        /// in that domain.
        /// </summary>
        private AssemblyInfoFetch processor;

        private bool disposed = false;

        public AssemblyByProxy()
        {
            initializeLoader();
        }

        #region Dispose

        /// <summary>
        /// The disposed flag makes repeat calls, including the finalizer after an explicit Dispose,
        /// do nothing. An Unload failure is swallowed, and the reference is cleared anyway.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (appDomain != null)
                {
                    try
                    {
                        AppDomain.Unload(appDomain);
                    }
                    catch
                    { }
                    appDomain = null;
                }
                this.disposed = true;
            }
        }

        ~AssemblyByProxy()
        {
            this.Dispose(false);
        }

        #endregion Dispose

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
        }
        #endregion IDisposable

        /// <summary>
        /// Builds the domain and the remote loader in one step. If anything throws, the exception
        /// is swallowed and processor keeps whatever value it had.
        /// </summary>
        private bool initializeLoader()
        {
            bool isLoaded = false;
            AppDomainSetup appDomainSetup = new AppDomainSetup();
            appDomainSetup.ApplicationName = "AssemblyInfoFetch";
            // With shadow copying off, assemblies are read from their own location and not from a
            // copied cache.
            appDomainSetup.ShadowCopyFiles = "false";
            try
            {
                // Path to the exe assembly.
                String path = System.Reflection.Assembly.GetExecutingAssembly().Location;

                // Create the second appDomain.
                appDomain = AppDomain.CreateDomain("AssemblyInfoFetchAppDomain", null, appDomainSetup);

                // Create an instance on the other domain
                String path2 = GetType().Namespace + ".AssemblyInfoFetch";
                // Loads this program's own assembly into the new domain and instantiates the type
                // named by namespace plus ".AssemblyInfoFetch" there. Because that type derives
                // from MarshalByRefObject, the unwrapped result is a proxy and not a local copy.
                processor = (AssemblyInfoFetch)appDomain.CreateInstanceFromAndUnwrap(path, path2);

                isLoaded = false;
            }
            catch (System.Exception)
            {
                isLoaded = false;
            }
            return isLoaded;
        }


        /// <summary>
        /// The three forwarding methods marshal their arguments into appDomain and serialize the
        /// string or list result back.
        /// </summary>
        public string GetAssemblyReferenceNames(string assemblyPath, string filter, bool fullName)
        {
            return processor.GetAssemblyReferenceNames(assemblyPath, filter, fullName);
        }

        public string GetVersionString(string assemblyPath)
        {
            return processor.GetVersionString(assemblyPath);
        }

        public List<string[]> GetAssemblyAttributes(string assemblyPath, string filter)
        {
            return processor.GetAssemblyAttributes(assemblyPath, filter);
        }
    }
}
