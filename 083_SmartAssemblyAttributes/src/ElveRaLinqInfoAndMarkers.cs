/*
 * Holds fixed identity data for the assembly (name, version, product title and a public key kept
 * both as hex text and as a read-only byte list) and declares a set of marker attributes that
 * carry no data. The byte list is built once, when ElveRaLinqAssemblyInfo is first initialized, by
 * passing the key text through HexStringToBytes. The markers mean something only through where
 * they are applied, since none of them stores a value.
 */
using System;
using System.Collections.ObjectModel;

[SmartAssembly.Attributes.DoNotPruneType]
[SmartAssembly.Attributes.DoNotObfuscateType]
internal static class ElveRaLinqAssemblyInfo
{
	/// <summary>
	/// These are const, so their values are copied into any code that compiles against them, and a
	/// change takes effect there only after that code is rebuilt.
	/// </summary>
	public const string AssemblyName = "FennoRa.LiveLinq";
	public const string AssemblyVersion = "4.0.20141.83";
	public const string ProductName = "VelteNor Entity Framework Data Source";
	public const string PublicKeyString = "002400000480000094000000060200000024000052534131000400000100010023b9b2d3b36efcb04345ccbdaef26825b548508dbfb668c86524ea4a1065690a8b8cfea778f2668234a37f947de9b74073a2d1665de8397ca55d36f1f38b6a5dab5e4de0b4bdf5fe7d172e51e16ec4f58dde32c441257c5dc6b8d2e5cddba6da852127efc6d3a6544c4a4e7f8902040def97f316a33536a3ce3c255d5cf831c9";

	/// <summary>
	/// Parses each pair of hex digits in base 16 into one byte, in either letter case; for example
	/// "0a1F" gives {0x0A, 0x1F}. An empty string yields an empty array and null throws when Length
	/// is read. A pair that is not hex makes Convert.ToByte throw FormatException.
	/// </summary>
	private static byte[] HexStringToBytes(string hex)
	{
		// Integer division rounds down, so with an odd length the last digit has no slot, and the
		// final Substring(i, 2) runs past the end and throws ArgumentOutOfRangeException.
		byte[] bytes = new byte[hex.Length / 2];
		for (int i = 0; i < hex.Length; i += 2)
		{
			bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
		}
		return bytes;
	}

	/// <summary>
	/// This key text must stay identical to PublicKeyString and to
	/// PublicKey_FennoRa_LiveLinq, since the same key appears in three places. The read-only
	/// wrapper keeps callers from changing the bytes.
	/// </summary>
	public static readonly ReadOnlyCollection<byte> PublicKey = new ReadOnlyCollection<byte>(HexStringToBytes("002400000480000094000000060200000024000052534131000400000100010023b9b2d3b36efcb04345ccbdaef26825b548508dbfb668c86524ea4a1065690a8b8cfea778f2668234a37f947de9b74073a2d1665de8397ca55d36f1f38b6a5dab5e4de0b4bdf5fe7d172e51e16ec4f58dde32c441257c5dc6b8d2e5cddba6da852127efc6d3a6544c4a4e7f8902040def97f316a33536a3ce3c255d5cf831c9"));
}

/// <summary>
/// The constructor is internal, so only code in this assembly can create an instance.
/// </summary>
[SmartAssembly.Attributes.DoNotPruneType]
[SmartAssembly.Attributes.DoNotObfuscateType]
internal class Beta
{
	internal Beta()
	{
	}

	/// <summary>
	/// Static readonly, so the value is set once when the type initializes and cannot be reassigned
	/// afterwards.
	/// </summary>
	private static readonly DateTime _expirationDate = new DateTime(2011, 12, 15);
}

public static class ElveRaLinqInfo
{
	/// <summary>
	/// A second key text, different from the one above, sits beside a public copy of that key.
	/// Being public const, both literals are compiled into every caller.
	/// </summary>
	public const string PublicKey_System_Core = "00240000048000009400000006020000002400005253413100040000010001008d56c76f9e8649383049f383c44be0ec204181822a6c31cf5eb7ef486944d032188ea1d3920763712ccb12d75fb77e9811149e6148e5d32fbaab37611c1878ddc19e20ef135d0cb2cff2bfec3d115810c3d9069638fe4be215dbf795861920e5ab6f7db2e2ceef136ac23d5dd2bf031700aec232f6c6b1c785b4305c123b37ab";
	public const string PublicKey_FennoRa_LiveLinq = "002400000480000094000000060200000024000052534131000400000100010023b9b2d3b36efcb04345ccbdaef26825b548508dbfb668c86524ea4a1065690a8b8cfea778f2668234a37f947de9b74073a2d1665de8397ca55d36f1f38b6a5dab5e4de0b4bdf5fe7d172e51e16ec4f58dde32c441257c5dc6b8d2e5cddba6da852127efc6d3a6544c4a4e7f8902040def97f316a33536a3ce3c255d5cf831c9";
}

namespace SmartAssembly.Attributes
{
	/// <summary>
	/// Each marker in this namespace has an empty constructor, so only its presence on a target is
	/// recorded in metadata. AttributeUsage leaves AllowMultiple false, so each marker can appear
	/// at most once per target, and leaves Inherited true. This marker and the next three also tag
	/// themselves, which C# permits even before the tagging type is declared.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
	[DoNotPrune]
	[DoNotObfuscate]
	internal sealed class DoNotObfuscateAttribute : Attribute
	{
		public DoNotObfuscateAttribute()
		{
		}
	}

	[DoNotPrune]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	[DoNotObfuscate]
	internal sealed class DoNotObfuscateTypeAttribute : Attribute
	{
		public DoNotObfuscateTypeAttribute()
		{
		}
	}

	[DoNotPrune]
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate)]
	[DoNotObfuscate]
	internal sealed class DoNotPruneAttribute : Attribute
	{
		public DoNotPruneAttribute()
		{
		}
	}

	[DoNotPrune]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	[DoNotObfuscate]
	internal sealed class DoNotPruneTypeAttribute : Attribute
	{
		public DoNotPruneTypeAttribute()
		{
		}
	}

	/// <summary>
	/// Unlike the four markers above, this one and all the ones after it carry no markers of their
	/// own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	internal sealed class DoNotSealTypeAttribute : Attribute
	{
		public DoNotSealTypeAttribute()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class ReportExceptionAttribute : Attribute
	{
		public ReportExceptionAttribute()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
	internal sealed class ObfuscateControlFlowAttribute : Attribute
	{
		public ObfuscateControlFlowAttribute()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
	internal sealed class DoNotObfuscateControlFlowAttribute : Attribute
	{
		public DoNotObfuscateControlFlowAttribute()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Interface)]
	internal sealed class ObfuscateToAttribute : Attribute
	{
		/// <summary>
		/// The constructor accepts newName but does not store it, so an instance read back through
		/// reflection exposes no name. The value survives only as the constructor argument recorded
		/// in metadata. Because the constructor is internal, only this assembly can apply the
		/// attribute.
		/// </summary>
		internal ObfuscateToAttribute(string newName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	internal sealed class ObfuscateNamespaceToAttribute : Attribute
	{
		/// <summary>
		/// Like the constructor above, this one is internal and discards its argument.
		/// </summary>
		internal ObfuscateNamespaceToAttribute(string newName)
		{
		}
	}

	/// <summary>
	/// This marker and the next form an opposing pair. Only this one may also target an assembly or
	/// module.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
	internal sealed class DoNotEncodeStringsAttribute : Attribute
	{
		public DoNotEncodeStringsAttribute()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
	internal sealed class EncodeStringsAttribute : Attribute
	{
		public EncodeStringsAttribute()
		{
		}
	}

	/// <summary>
	/// It allows the same targets as the string-encoding exclusion marker above.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
	internal sealed class ExcludeFromMemberRefsProxyAttribute : Attribute
	{
		public ExcludeFromMemberRefsProxyAttribute()
		{
		}
	}
}
