using System;
using System.IO;
using Microsoft.Win32;

namespace C1ProjectUpdater
{
    /// <summary>
    /// Reads and writes the 'External Tools' lists that each installed Visual Studio version
    /// keeps in the current user's registry (Software\Microsoft\VisualStudio\[version]\External Tools).
    /// </summary>
    static class VSExternalTools
    {
        const string VSKey = @"Software\Microsoft\VisualStudio";
        const string ToolsKey = "External Tools";

        // true if some installed version has a tools list that does not hold this tool yet
        public static bool RegistrationNeeded(string exePath, string title)
        {
            foreach (string version in GetVersions())
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(VSKey + "\\" + version + "\\" + ToolsKey))
                {
                    if (key != null && FindTool(key, exePath, title) < 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // adds the tool to every version's list that lacks it; false if there was none to update
        public static bool RegisterTools(string exePath, string title, string arguments, string initialDir)
        {
            bool registered = false;
            foreach (string version in GetVersions())
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(VSKey + "\\" + version + "\\" + ToolsKey, true))
                {
                    if (key == null)
                    {
                        continue;
                    }
                    if (FindTool(key, exePath, title) < 0)
                    {
                        int index = Convert.ToInt32(key.GetValue("ToolNumKeys", 0));
                        key.SetValue("ToolTitle" + index, title);
                        key.SetValue("ToolCmd" + index, exePath);
                        key.SetValue("ToolArg" + index, arguments);
                        key.SetValue("ToolDir" + index, initialDir);
                        key.SetValue("ToolOpt" + index, 0x12, RegistryValueKind.DWord);
                        key.SetValue("ToolNumKeys", index + 1, RegistryValueKind.DWord);
                    }
                    registered = true;
                }
            }
            return registered;
        }

        // version subkeys (such as "9.0", "10.0") that have an external tools list
        static string[] GetVersions()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(VSKey))
            {
                if (key == null)
                {
                    return new string[0];
                }
                return Array.FindAll(key.GetSubKeyNames(), delegate(string name)
                {
                    double version;
                    return double.TryParse(name, System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture, out version);
                });
            }
        }

        // index of the tool with this title or command in the list, or -1
        static int FindTool(RegistryKey key, string exePath, string title)
        {
            int count = Convert.ToInt32(key.GetValue("ToolNumKeys", 0));
            for (int i = 0; i < count; i++)
            {
                string cmd = key.GetValue("ToolCmd" + i) as string;
                if (string.Equals(key.GetValue("ToolTitle" + i) as string, title, StringComparison.OrdinalIgnoreCase) ||
                    (cmd != null && string.Equals(Path.GetFullPath(cmd), Path.GetFullPath(exePath), StringComparison.OrdinalIgnoreCase)))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
