/*
 * Maps enum keys to display text held as nested members of Strings, so callers look up a message
 * or a product item type name by value instead of touching the resource members directly. Both
 * tables are static readonly dictionaries filled when StringsEtc is first used; readonly fixes
 * only the references, so callers can still change the entries.
 */
using System.Collections.Generic;

namespace LorvoVik
{
    public static class StringsEtc
    {
        /// <summary>
        /// Every member here has a matching entry in KeyedMessages; a new member needs a new entry,
        /// or looking it up with the indexer throws KeyNotFoundException.
        /// </summary>
        public enum MessageKey
        {
            /// <summary>
            /// Being first, None is value 0, the default of an unset MessageKey, and it maps to
            /// null rather than to any text.
            /// </summary>
            None,
            VisualStudioRunning,
            TurnVersionSpecificOff,
            InstallOldVersion,
            InstallLicRenewalRequired,
            InstallLicRenewalRequiredOldVerAvail,
            WarnDloadBaseProduct,
            WarnOnAbort,
            WarnOnNoPlatformFilters,
            WarnOnPlatformsChanged,
            WarnNoProductsMatchFilter,
        }

        /// <summary>
        /// The collection initializer calls Add for each pair, so a repeated key throws
        /// ArgumentException during static initialization, which surfaces as
        /// TypeInitializationException on first use of StringsEtc.
        /// </summary>
        public static readonly Dictionary<MessageKey, string> KeyedMessages = new Dictionary<MessageKey, string>
        {
            { MessageKey.None, null },
            { MessageKey.VisualStudioRunning, Strings.MessageNames.VisualStudioRunning },
            { MessageKey.TurnVersionSpecificOff, Strings.MessageNames.TurnVersionSpecificOff },
            { MessageKey.InstallOldVersion, Strings.MessageNames.InstallOldVersion },
            { MessageKey.InstallLicRenewalRequired, Strings.MessageNames.InstallLicRenewalRequired },
            { MessageKey.InstallLicRenewalRequiredOldVerAvail, Strings.MessageNames.InstallLicRenewalRequiredOldVerAvail },
            { MessageKey.WarnDloadBaseProduct, Strings.MessageNames.WarnDloadBaseProduct },
            { MessageKey.WarnOnAbort, Strings.MessageNames.WarnOnAbort },
            { MessageKey.WarnOnNoPlatformFilters, Strings.MessageNames.WarnOnNoPlatformFilters },
            { MessageKey.WarnOnPlatformsChanged, Strings.MessageNames.WarnOnPlatformsChanged },
            { MessageKey.WarnNoProductsMatchFilter, Strings.MessageNames.WarnNoProductsMatchFilter },
        };

        /// <summary>
        /// Looking up a ProductItemType not listed here with the indexer throws
        /// KeyNotFoundException; TryGetValue avoids that.
        /// </summary>
        public static readonly Dictionary<ProductItemType, string> ProductItemTypeNames = new Dictionary<ProductItemType, string>
        {
            { ProductItemType.FileMain, Strings.ProductItemTypes.FileMain },
            { ProductItemType.File, Strings.ProductItemTypes.File },
            { ProductItemType.Registry, Strings.ProductItemTypes.Registry },
            { ProductItemType.VBItemTemplate, Strings.ProductItemTypes.VBItemTemplate },
            { ProductItemType.VBProjectTemplate, Strings.ProductItemTypes.VBProjectTemplate },
            { ProductItemType.CSItemTemplate, Strings.ProductItemTypes.CSItemTemplate },
            { ProductItemType.CSProjectTemplate, Strings.ProductItemTypes.CSProjectTemplate },
            { ProductItemType.VBItemTemplate2005, Strings.ProductItemTypes.VBItemTemplate2005 },
            { ProductItemType.VBProjectTemplate2005, Strings.ProductItemTypes.VBProjectTemplate2005 },
            { ProductItemType.CSItemTemplate2005, Strings.ProductItemTypes.CSItemTemplate2005 },
            { ProductItemType.CSProjectTemplate2005, Strings.ProductItemTypes.CSProjectTemplate2005 },
            { ProductItemType.VBItemTemplate2008, Strings.ProductItemTypes.VBItemTemplate2008 },
            { ProductItemType.VBProjectTemplate2008, Strings.ProductItemTypes.VBProjectTemplate2008 },
            { ProductItemType.CSItemTemplate2008, Strings.ProductItemTypes.CSItemTemplate2008 },
            { ProductItemType.CSProjectTemplate2008, Strings.ProductItemTypes.CSProjectTemplate2008 },
        };
    }
}
