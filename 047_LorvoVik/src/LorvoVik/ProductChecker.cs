/*
 * A ProductProcessor worker that only refreshes build information: it serves products flagged
 * UpdateVersionPending, clears the flag and runs the shared GetProductVersion, which stores the
 * builds it finds on the product, so the returned URLs are discarded.
 */
using System;

namespace LorvoVik
{
    public static partial class UpdateEngine
    {
        public class ProductChecker : ProductProcessor
        {
            public ProductChecker()
            {
            }

            protected override bool GetProductPending(Product product)
            {
                return product.UpdateVersionPending;
            }

            protected override void ResetProductPending(Product product)
            {
                product.UpdateVersionPending = false;
            }

            protected override void ProcessProduct(Product product)
            {
                product.AvailableBuildChecked = false;
                String latestUrl;
                String latestLicensedUrl;
                GetProductVersion(product, out latestUrl, out latestLicensedUrl);
            }
        }
    }
}
