/*
 * Bit flags for trace message details; Default shows only the calling method name.
 */
using System;
using SmartAssembly.Attributes;

namespace C1.LiveLinq
{
	[DoNotObfuscate, Flags]
	internal enum TraceMessageParameters
	{
		None = 0,

		[DoNotObfuscate]
		ShowTime = (1 << 0),

		ShowCallingMethodName = (1 << 1),

		Default = ShowCallingMethodName
	}
}
