/*
 * Record of one update attempt: the product, its installed build when the record was made, the
 * build sought or installed, the outcome and the files replaced or backed up. ProductUpdater
 * creates it before the version lookup, fills it in as the stages end and raises UpdateCallback
 * with it.
 */
using System;
using System.Collections.Generic;

namespace LorvoVik
{
    public static partial class UpdateEngine
    {
        public class ProductUpdateLogItem
        {
            public List<UpdateEngine.ProductItemInfo> UpdatedFiles { get; set; }
            public Product Product { get; set; }
            public UpdateEngine.ActionEnum CurrentAction { get; set; }
            public Result Result { get; set; }
            public Build OldBuild { get; set; }
            public Build NewBuild { get; set; }
            public DateTime StartTime { get; private set; }
            public Files BackupFiles { get; set; }

            private ProductUpdateLogItem()
            {
                UpdatedFiles = new List<ProductItemInfo>();
            }
            public ProductUpdateLogItem(Product product, ActionEnum currentAction)
                : this()
            {
                // StartTime is local time; OldBuild is read now, before installation changes the
                // product.
                this.StartTime = DateTime.Now;
                this.OldBuild = product.InstalledBuild;
                this.Product = product;
                this.CurrentAction = currentAction;
                this.Result = null;
                this.NewBuild = null;
            }
        }
    }
}
