/*
 * Holds a version string as a constant, reachable only from inside this assembly since the class
 * is internal.
 */
#region ** refs

using System;

#region ** mods


#endregion


#region ** mods

using System.Windows.Controls.Primitives;

#endregion

using FennoRa;

#region ** mods

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

#endregion

#region ** extra


#endregion

#endregion

internal class VersionInfo
{
    /// <summary>
    /// Being a const, this value is compiled into each place that reads it.
    /// </summary>
    internal const string Version = "20141.391";
}
