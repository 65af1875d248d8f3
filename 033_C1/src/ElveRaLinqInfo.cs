/// <summary>
/// Holds two long hexadecimal string constants named as public keys. Because they are const, every
/// assembly that reads them embeds the value at compile time, so changing one requires recompiling
/// its users.
/// </summary>
public static class ElveRaLinqInfo
{
	public const string PublicKey_System_Core = "00240000048000009400000006020000002400005253413100040000010001008d56c76f9e8649383049f383c44be0ec204181822a6c31cf5eb7ef486944d032188ea1d3920763712ccb12d75fb77e9811149e6148e5d32fbaab37611c1878ddc19e20ef135d0cb2cff2bfec3d115810c3d9069638fe4be215dbf795861920e5ab6f7db2e2ceef136ac23d5dd2bf031700aec232f6c6b1c785b4305c123b37ab";

	public const string PublicKey_FennoRa_LiveLinq = "002400000480000094000000060200000024000052534131000400000100010023b9b2d3b36efcb04345ccbdaef26825b548508dbfb668c86524ea4a1065690a8b8cfea778f2668234a37f947de9b74073a2d1665de8397ca55d36f1f38b6a5dab5e4de0b4bdf5fe7d172e51e16ec4f58dde32c441257c5dc6b8d2e5cddba6da852127efc6d3a6544c4a4e7f8902040def97f316a33536a3ce3c255d5cf831c9";
}
