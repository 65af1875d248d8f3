/*
 * Holds a single internal build version string as a compile-time constant.
 */
using System;

internal class VersionInfo
{
	internal const string Version = "20141.391";
}
