/*
 * Worker that installs updates. It takes products flagged UpdatePending and, for each installed
 * one, looks up the target build and downloads the drop zip, or reuses one kept from an earlier
 * install. It then unzips the zip into TempDir and hands the files to UpdateEngine.InstallProduct.
 * Each attempt becomes a ProductUpdateLogItem in Log and is announced through UpdateCallback when
 * created and when finished, while stage progress goes through the inherited Callback. State is
 * checked between stages, and Stop and Close also halt a running Downloader.
 */
using System;
using System.Collections.Generic;
using LorvoVik.com.veltenor.prerelease;
using System.Threading;
using System.IO;

namespace LorvoVik
{
    public static partial class UpdateEngine
    {
        public class ProductUpdater : ProductProcessor
        {
            /// <summary>
            /// Set only while a download runs, so Stop and Close on another thread can reach the
            /// download in progress.
            /// </summary>
            private Downloader _downloader;
            /// <summary>
            /// Head of the UpdateCallback subscriber chain, kept with the same compare-and-swap
            /// loops as the base class events.
            /// </summary>
            private ProductUpdateCallbackDelegate cg;

            private event ProductUpdateCallbackDelegate _updateCallback
            {
                add
                {
                    ProductUpdateCallbackDelegate p;
                    ProductUpdateCallbackDelegate p1;
                    p = cg;
                    do
                    {
                        p1 = p;
                        ProductUpdateCallbackDelegate p2 = (ProductUpdateCallbackDelegate)Delegate.Combine(p1, value);
                        p = Interlocked.CompareExchange<ProductUpdateCallbackDelegate>(ref cg, p2, p1);
                    }
                    while (p != p1);
                }
                remove
                {
                    ProductUpdateCallbackDelegate p;
                    ProductUpdateCallbackDelegate p1;
                    p = cg;
                    do
                    {
                        p1 = p;
                        ProductUpdateCallbackDelegate p2 = (ProductUpdateCallbackDelegate)Delegate.Remove(p1, value);
                        p = Interlocked.CompareExchange<ProductUpdateCallbackDelegate>(ref cg, p2, p1);
                    }
                    while (p != p1);
                }
            }

            /// <summary>
            /// Gains one item for each installed product processed; callers read the same list
            /// through Log.
            /// </summary>
            private List<ProductUpdateLogItem> _log = new List<ProductUpdateLogItem>();

            public ProductUpdater()
            {
            }

            /// <summary>
            /// Turns byte counts into a percentage, for example 250 of 1000 bytes gives 25.0.
            /// userData is cast to Product, and anything else reports against null.
            /// </summary>
            private void DownloadCallback(long bytesRead, long totalBytes, object userData)
            {
                DoCallback(ActionEnum.DownloadingProduct, bytesRead * 100.0 / totalBytes, null, userData as Product);
            }

            private void DoUpdateCallback(ProductUpdateLogItem puli)
            {
                ProductUpdateCallbackDelegate c = cg;
                if (c != null)
                {
                    c(puli);
                }
            }

            /// <summary>
            /// The base Stop clears the flags and sets Stopping; stopping the downloader as well
            /// ends a transfer in progress instead of letting it run to the end.
            /// </summary>
            public override void Stop()
            {
                base.Stop();
                if (_downloader != null)
                {
                    _downloader.Stop();
                }
            }

            protected override bool GetProductPending(Product product)
            {
                return product.UpdatePending;
            }

            protected override void ResetProductPending(Product product)
            {
                product.UpdatePending = false;
            }

            protected override void ProcessProduct(Product product)
            {
                // Products that are not installed are skipped without a log item.
                if (!product.Installed)
                {
                    return;
                }
                Product dpp = product.DropProduct;
                // A patch, which has a BaseProductPrefix, installs into its base product, and that
                // product's installed build and groups are used; other products install into
                // themselves.
                Product inprod = String.IsNullOrEmpty(product.BaseProductPrefix)
                    ? product
                    : Products.FindByPrefix(product.BaseProductPrefix);

                ProductUpdateLogItem puli = new ProductUpdateLogItem(product, ActionEnum.GettingProductVersion);
                _log.Add(puli);
                DoUpdateCallback(puli);

                // Clears the version-check flags on both, so the checker thread does not pick
                // either up for a separate lookup.
                product.UpdateVersionPending = inprod.UpdateVersionPending = false;

                String latestUrl;
                String latestLicensedUrl;
                Result res = GetProductVersion(product, out latestUrl, out latestLicensedUrl);
                Build buildToSearch = null;
                String fileToUpdate;
                // PendingUpdateType picks the target: ToLatest uses the latest build and URL,
                // ToLicensed the newest build the license allows. Any other value ends processing,
                // leaving the announced log item without a Result.
                switch (product.PendingUpdateType)
                {
                    case UpdateType.ToLatest:
                        buildToSearch = product.AvailableBuild;
                        fileToUpdate = latestUrl;
                        break;
                    case UpdateType.ToLicensed:
                        buildToSearch = product.AvailableLicensedBuild;
                        fileToUpdate = latestLicensedUrl;
                        break;
                    default:
                        return;
                }
                puli.NewBuild = buildToSearch;

                // A failed lookup and a missing target build both end here with a Result on the
                // log item; NewBuild was set just before, so the log still shows which build was
                // sought.
                if (res.Code != ResultCodeEnum.Success)
                {
                    puli.Result = res;
                    DoUpdateCallback(puli);
                    return;
                }
                if (buildToSearch == null)
                {
                    puli.Result = Result.BuildNotAvailable;
                    DoUpdateCallback(puli);
                    return;
                }

                Build installedBuild = inprod.InstalledBuild;
                // Only ToLatest refuses a target that is not newer than the installed build
                // (Compare <= 0), and test mode skips even that check; a licensed target may be
                // equal or older.
                if (product.PendingUpdateType == UpdateType.ToLatest &&
                    installedBuild != null &&
                    Build.Compare(buildToSearch, installedBuild) <= 0 &&
                    !CommandLine.TestMode)
                {
                    puli.Result = Result.NewBuildNotAvailable;
                    DoUpdateCallback(puli);
                    return;
                }

                // Each State check between stages lets Stop or Close end processing quietly, and
                // the log item then keeps no Result.
                if (State != StateEnum.Working)
                {
                    return;
                }

                DoCallback(ActionEnum.DownloadingProduct, -1, null, product);
                String zipFileName;
                // A zip kept on disk for this URL by an earlier install is reused, but only while
                // the file still exists.
                if (s_DownloadedDropZips.ContainsKey(fileToUpdate) && File.Exists(s_DownloadedDropZips[fileToUpdate]))
                {
                    zipFileName = s_DownloadedDropZips[fileToUpdate];
                    res = Result.Success;
                }
                else
                {
                    // Otherwise the drop is downloaded into memory and then written to TempDir
                    // under the URL's file name. A write failure deletes the partial file and
                    // turns the exception message into a failed Result.
                    zipFileName = TempDir + Path.GetFileName(fileToUpdate);
                    _downloader = new Downloader();
                    Byte[] bytes;
                    res = _downloader.Download(fileToUpdate,
                        new DownloadProgressHandler(DownloadCallback), dpp, out bytes);
                    // Cleared right after the call, so Stop and Close only reach a download that
                    // is still running.
                    _downloader = null;
                    if (res.Code == ResultCodeEnum.Success)
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(zipFileName, FileMode.Create))
                            {
                                fs.Write(bytes, 0, bytes.Length);
                            }
                        }
                        catch (Exception ex)
                        {
                            Utils.DeleteFileOrDirectory(zipFileName);
                            res = new Result(ex.Message);
                        }
                    }
                }

                DoCallback(ActionEnum.DownloadingProduct, 100, res, product);
                if (res.Code != ResultCodeEnum.Success)
                {
                    puli.Result = res;
                    DoUpdateCallback(puli);
                    return;
                }

                if (State != StateEnum.Working)
                {
                    return;
                }

                DoCallback(ActionEnum.UnzippingProduct, -1, null, product);

                Files files;
                String dir;
                res = UnzipFile(zipFileName, out dir, out files);

                DoCallback(ActionEnum.UnzippingProduct, 100, res, product);
                if (res.Code != ResultCodeEnum.Success)
                {
                    puli.Result = res;
                    DoUpdateCallback(puli);
                    return;
                }

                if (State != StateEnum.Working)
                {
                    return;
                }

                DoCallback(ActionEnum.InstallingProduct, -1, null, product);

                List<ProductItemInfo> updatedFiles;
                Files backupFiles;
                res = InstallProduct(inprod, dir, files, buildToSearch, out updatedFiles, out backupFiles);

                // The zip is kept for reuse when installation failed, when the product names a
                // container, or when another product names this one as its container; otherwise it
                // is deleted. The unzipped folder is deleted in every case.
                if (res.Code != ResultCodeEnum.Success || 
                    !String.IsNullOrEmpty(product.ContainerPrefix) ||
                    Products.Exists(delegate(Product p) { return p.ContainerPrefix == product.Prefix; }))
                {
                    s_DownloadedDropZips[fileToUpdate] = zipFileName;
                }
                else
                {
                    Utils.DeleteFileOrDirectory(zipFileName);
                }
                Utils.DeleteFileOrDirectory(dir);

                DoCallback(ActionEnum.InstallingProduct, -1, res, product);

                puli.Result = res;
                puli.UpdatedFiles = updatedFiles;
                puli.BackupFiles = backupFiles;
                // On success NewBuild is replaced by the base product's InstalledBuild after
                // installation.
                if (res.Code == ResultCodeEnum.Success)
                {
                    puli.NewBuild = inprod.InstalledBuild;
                }
                DoUpdateCallback(puli);
            }

            #region void Close()

            /// <summary>
            /// Besides closing the base worker, this cancels a running download.
            /// </summary>
            public override void Close()
            {
                base.Close();
                if (_downloader != null)
                {
                    _downloader.Stop();
                }
            }
            #endregion
            /// <summary>
            /// Returns the live list, not a copy.
            /// </summary>
            public List<ProductUpdateLogItem> Log
            {
                get { return _log; }
            }
            #region event UpdateCallback

            /// <summary>
            /// Raised when an update log item is added or completed.
            /// </summary>
            public event ProductUpdateCallbackDelegate UpdateCallback
            {
                add { _updateCallback += value; }
                remove { _updateCallback -= value; }
            }
            #endregion
        }
    }
}
