using System.Security.Cryptography;

/// <summary>
/// The MD5 hash under the name the PDF parsers use (the phone and browser platforms had no MD5 of
/// their own); the framework's MD5 does the work. Initialize starts a new hash, so one instance
/// can hash several inputs in turn.
/// </summary>
internal class MD5Managed : HashAlgorithm
{
    private readonly MD5 _md5 = MD5.Create();

    public MD5Managed()
    {
        HashSizeValue = 128;
    }

    public override void Initialize()
    {
        _md5.Initialize();
    }

    protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
        _md5.TransformBlock(array, ibStart, cbSize, null, 0);
    }

    protected override byte[] HashFinal()
    {
        _md5.TransformFinalBlock(new byte[0], 0, 0);
        byte[] hash = _md5.Hash;
        _md5.Initialize();
        return hash;
    }
}
