/*
 * Declares the license status values and shared string constants, including the assembly names and
 * the About menu text used by the designer code.
 */
using System.ComponentModel.Design;
using System.Reflection;

using C1.Util.Licensing;

namespace C1.Util.Licensing
{
  enum LicenseStatus
  {
    Valid,
    Expired,
    Unlicensed
  }
}

static class AppStatic
{
  internal const string AssemblyName = "FennoRa.Data.Entity";
  internal const string DesignAssemblyName = "FennoRa.Data.Entity.Design.4.0";
  internal const string About = "About";
  internal const string AboutText = "About C1DataSource...";
}
