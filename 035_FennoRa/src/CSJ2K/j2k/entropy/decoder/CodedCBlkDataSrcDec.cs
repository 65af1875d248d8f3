using CSJ2K.j2k.wavelet.synthesis;

namespace CSJ2K.j2k.entropy.decoder
{
    //
    /// <summary> This interface declares all the methods needed for an entropy decoder specialized
    /// in decoding code-blocks. Since the entropy decoder works like a data source the
    /// interface <code>CBlkQuantDataSrcDec</code> is extended. For random code-block
    /// accessing the <code>CBlkQuantDataSrcDec</code> interface should be used. Since the
    /// data that is coming from the entropy decoder is subject to requantization the
    /// interfaces <code>CBlkQuantDataSrcDec</code>, <code>CBlkSBDataSrcDec</code>, <code>MultiResImgData</code> and <code>InvWTData</code> need to be
    /// supported as well.
    ///
    /// </summary>
    /// <seealso cref="EntropyDecoder">
    /// </seealso>
    /// <seealso cref="MultiResImgData">
    /// </seealso>
    /// <seealso cref="InvWTData">
    /// </seealso>
    /// <seealso cref="CBlkSBDataSrcDec">
    /// </seealso>
    /// <seealso cref="CBlkQuantDataSrcDec">
    /// </seealso>

    public interface CodedCBlkDataSrcDec:InvWTData, MultiResImgData
    {
        /// <summary> Returns the code-block at a specified location in a subband. The length
        /// of the block might be truncated if a limit has been previously set
        /// through the <code>setTruncationPoints()</code> method.
        ///
        /// <p>If a code-block is returned it is guaranteed to have the following
        /// semantics:
        ///
        /// <ul>
        /// <li>m == getCbULX(c,m,n,sb)-getCbULX(c,m,n,sb)</li>
        /// <li>b == getCBULY(c,m,n,sb)-getCBULY(c,m,n,sb)</li>
        /// <li>The trailing bits of the sequences are set to zero if the code-block
        /// is partial.</li>
        /// <li>The wmseNumPasses variable is set to the number of passes if
        /// truncation points have been previously defined for this code-block.
        /// If truncation points have been defined for this code-block the
        /// truncation point th is guaranteed to be <= wmseNumPasses. If no
        /// truncation points have been defined for this code block or if they
        /// have been removed, the wmseNumPasses is undefined but still needs to
        /// be non zero UNLESS no data is made available for this code-block.</li>
        /// </ul>
        ///
        /// </summary>
        /// <param name="c">index of current tile.
        ///
        /// </param>
        /// <param name="m">horizontal index of the code-block in the subband.
        ///
        /// </param>
        /// <param name="n">vertical index of the code-block in the subband.
        ///
        /// </param>
        /// <param name="sb">backward origin subband from which the code-block must
        /// be extracted.
        ///
        /// </param>
        /// <param name="fl">The number of passes from the beginning of the stream to
        /// consider. A value of -1 means all of them.
        ///
        /// </param>
        /// <param name="nl">The number of passes from the end of the stream to consider.
        /// A value of -1 means all of them.
        /// 
        /// </param>
        /// <param name="ccb">a coded code-block containing coded data and additional
        /// information. This object can be re-used to return a different
        /// code-block, thus avoiding object creation as much (region of interest
        /// mask, modified terminated packed data, etc). If a null is passed then
        /// a new code-block is created and returned.
        ///
        /// </param>
        /// <returns> The coded code-block at location (m,n) in subband 'sb'
        ///
        /// </returns>
        /// <seealso cref="SubbandSyn.getCBULX">
        /// </seealso>
        /// <seealso cref="SubbandSyn.getCBULY">
        /// </seealso>
        ///
        DecLyrdCBlk getCodeBlock(int c, int m, int n, SubbandSyn sb, int fl, int nl, DecLyrdCBlk ccb);
    }
}
