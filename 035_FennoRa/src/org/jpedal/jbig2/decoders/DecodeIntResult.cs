/*
 * Immutable pair of an integer result and a boolean flag, set once in the constructor and read
 * back through virtual getter methods.
 */
namespace org.jpedal.jbig2.decoders
{
    public class DecodeIntResult
    {
        private int intResult_Renamed;
        private bool booleanResult_Renamed;

        public DecodeIntResult(int intResult, bool booleanResult)
        {
            intResult_Renamed = intResult;
            booleanResult_Renamed = booleanResult;
        }

        public virtual int intResult()
        {
            return intResult_Renamed;
        }

        public virtual bool booleanResult()
        {
            return booleanResult_Renamed;
        }
    }
}
