/*
 * Holds a single internal version string constant fixed at compile time.
 */
using System;

class VersionInfo
{
    internal const string Version = "20141.391";
}
