/*
 * Holds the version string as a compile-time constant.
 */
using System;

class VersionInfo
{
    internal const string Version = "20141.391";
}
