/// <summary>
/// Holds a version string as a compile-time constant for this assembly.
/// </summary>
internal class VersionInfo
{
	/// <summary>
	/// Being const, the value is compiled directly into each code site that uses it.
	/// </summary>
	internal const string Version = "20141.391";
}

namespace FennoRa.Theming.ExpressionLight
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using FennoRa.Theming;
}
