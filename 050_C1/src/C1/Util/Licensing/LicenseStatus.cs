namespace C1.Util.Licensing
{
    /// <summary>
    /// Describes the status of license for a specific product.
    /// </summary>
    internal enum LicenseStatus
    {
        /// <summary>
        /// Represents the valid status with complete license.
        /// </summary>
        Valid,
        /// <summary>
        /// Indicates whether the trial has expired.
        /// </summary>
        Expired,
        /// <summary>
        /// Indicates whether the product is unlicensed.
        /// Usually it means the user used the product without a trial.
        /// </summary>
        Unlicensed,
    }
}
