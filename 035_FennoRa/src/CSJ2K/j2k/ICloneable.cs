namespace CSJ2K.j2k
{
    /// <summary>
    /// This is the library's own interface, distinct from System.ICloneable. It declares a shallow,
    /// field-by-field copy.
    /// </summary>
    public interface ICloneable
    {
       

        /// <summary>
        /// clone method object based on the simple copying of the fields (the "shadow") of this object.
        /// </summary>
        /// <returns>returns a copy of the calling object</returns>
        object Clone();
    }
}
