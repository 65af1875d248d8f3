/*
 * Holds the product version string as an internal compile-time constant.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Windows.Design.Metadata;

internal class VersionInfo { internal const string Version = "20132.353"; }
