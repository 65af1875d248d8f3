/*
 * Holds the build version as an internal compile-time constant string.
 */
using System;
using System.Windows;

internal class VersionInfo
{
	internal const string Version = "20141.391";
}
