/*
 * Holds one string constant, Version, and declares no other behaviour.
 */
using System;
using System.Windows;

internal class VersionInfo
{
    /// <summary>
    /// A const value is copied into code that uses it when that code compiles.
    /// </summary>
    internal const string Version = "20141.391";

    public VersionInfo()
    {}
}
