using System.Collections.ObjectModel;
using System;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1Data.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1Data.SilverlightTests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1.LiveLinq.Tests")]
#if !DEBUG
[assembly: System.Reflection.AssemblyDescription("VelteNor Entity Framework Data Source")]
#endif
[DoNotPruneType]
[DoNotObfuscateType]
internal static class ElveRaLinqAssemblyInfo
{
  public const string AssemblyVersion = "4.0.20141.83";
  public const string ProductName = "VelteNor Entity Framework Data Source";

  public const string PublicKeyString = "002400000480000094000000060200000024000052534131000400000100010023b9b2d3b36efcb04345ccbdaef26825b548508dbfb668c86524ea4a1065690a8b8cfea778f2668234a37f947de9b74073a2d1665de8397ca55d36f1f38b6a5dab5e4de0b4bdf5fe7d172e51e16ec4f58dde32c441257c5dc6b8d2e5cddba6da852127efc6d3a6544c4a4e7f8902040def97f316a33536a3ce3c255d5cf831c9";
  public const string AssemblyName = "FennoRa.LiveLinq";

  private static byte[] HexStringToBytes(string hex)
  {
    var bytes = new byte[hex.Length / 2];
    for (int i = 0; i < hex.Length; i += 2)
      bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
    return bytes;
  }
  public static readonly ReadOnlyCollection<byte> PublicKey = new ReadOnlyCollection<byte>(HexStringToBytes("002400000480000094000000060200000024000052534131000400000100010023b9b2d3b36efcb04345ccbdaef26825b548508dbfb668c86524ea4a1065690a8b8cfea778f2668234a37f947de9b74073a2d1665de8397ca55d36f1f38b6a5dab5e4de0b4bdf5fe7d172e51e16ec4f58dde32c441257c5dc6b8d2e5cddba6da852127efc6d3a6544c4a4e7f8902040def97f316a33536a3ce3c255d5cf831c9"));
}
