namespace C1.C1Zip
{
    public enum CompressionLevelEnum
    {
        /// <summary>
        /// Levels 0 to 9 trade speed for size; -1 lets the compressor pick its default.
        /// </summary>
        NoCompression = 0,
        // The fastest compression.
        BestSpeed = 1,
        // The slowest but the most effective compression.
        BestCompression = 9,
        //The default compression level. This corresponds to compromise between speed and efficiency of compression.
        DefaultCompression = -1
    }
}
