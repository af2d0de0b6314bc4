/*
 * Keeps local catalogs of fiat and virtual products and the version string of each list. Each
 * catalog and version is loaded lazily on first read: first from a cached file on disk, otherwise
 * from a bundled resource under Products/. A missing resource gives an empty list for a catalog
 * and null for a version. CheckProductRefresh compares each local version with the config's
 * version and fetches a list from the server when it is missing or older. A fetched list is
 * converted into local records and written to disk through the private setters, and its version is
 * then recorded. The two refresh paths share _callbacksReceived, so the caller's callback fires
 * once both have reported.
 */
#region
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
#endregion

namespace ParseModule {
    public static class ProductController {
        /// <summary>
        /// Null means not yet loaded; the FiatProducts getter fills it on first access.
        /// </summary>
        static List<LocalData.FiatProduct> _fiatProducts = null;

        static List<LocalData.VirtualProduct> _virtualProducts;
        static string _localFiatListVersion;
        static string _localVirtualListVersion;
        /// <summary>
        /// Counts how many of the two refresh branches have finished; reset at the start of each
        /// CheckProductRefresh.
        /// </summary>
        static int _callbacksReceived;


        public static List<LocalData.FiatProduct> FiatProducts {
            get {
                if (_fiatProducts == null) {
                    // The disk cache is checked before the bundled resource, so a list fetched
                    // from the server earlier takes priority over the one shipped with the build.
                    if (FileIO.FileExists("FiatProductList.bytes")) {
                        _fiatProducts =
                            FileIO.Deserialize<List<LocalData.FiatProduct>>(
                                FileIO.ReadFromDisk<byte[]>("FiatProductList.bytes"), true);
                    } else {
                        TextAsset data = Resources.Load<TextAsset>("Products/FiatProductList");
                        _fiatProducts = data != null
                            ? FileIO.Deserialize<List<LocalData.FiatProduct>>(data.bytes, true)
                            : new List<LocalData.FiatProduct>();
                    }
                }
                return _fiatProducts;
            }
            // Every assignment is also written to disk, so a fetched list survives restarts. Only
            // the fetch callback assigns it.
            private set {
                _fiatProducts = value;
                FileIO.WriteToDisk(FileIO.Serialize(value, true), "FiatProductList.bytes");
            }
        }

        public static List<LocalData.VirtualProduct> VirtualProducts {
            get {
                if (_virtualProducts == null) {
                    if (FileIO.FileExists("VirtualProductList.bytes")) {
                        _virtualProducts =
                            FileIO.Deserialize<List<LocalData.VirtualProduct>>(
                                FileIO.ReadFromDisk<byte[]>("VirtualProductList.bytes"), true);
                    } else {
                        var data = Resources.Load<TextAsset>("Products/VirtualProductList");
                        _virtualProducts = data != null
                            ? FileIO.Deserialize<List<LocalData.VirtualProduct>>(data.bytes, true)
                            : new List<LocalData.VirtualProduct>();
                    }
                }
                return _virtualProducts;
            }
            private set {
                _virtualProducts = value;
                FileIO.WriteToDisk(FileIO.Serialize(value, true), "VirtualProductList.bytes");
            }
        }

        static string LocalFiatListVersion {
            get {
                if (_localFiatListVersion == null) {
                    if (FileIO.FileExists("FiatListVersion.txt")) {
                        _localFiatListVersion =
                            FileIO.Deserialize<string>(FileIO.ReadFromDisk<string>("FiatListVersion.txt"));
                    } else {
                        TextAsset data = Resources.Load<TextAsset>("Products/FiatListVersion");
                        // Stays null when neither the file nor the resource exists, and
                        // CheckProductRefresh treats null as needing a fetch.
                        _localFiatListVersion = data != null ? FileIO.Deserialize<string>(data.text) : null;
                    }
                }
                return _localFiatListVersion;
            }
            // Persists each new version string so the next session compares against it instead of
            // the bundled one.
            set {
                _localFiatListVersion = value;
                FileIO.WriteToDisk(FileIO.Serialize(value), "FiatListVersion.txt");
            }
        }

        static string LocalVirtualListVersion {
            get {
                if (_localVirtualListVersion == null) {
                    if (FileIO.FileExists("VirtualListVersion.txt")) {
                        _localVirtualListVersion =
                            FileIO.Deserialize<string>(FileIO.ReadFromDisk<string>("VirtualListVersion.txt"));
                    } else {
                        TextAsset data = Resources.Load<TextAsset>("Products/VirtualListVersion");
                        _localVirtualListVersion = data != null ? FileIO.Deserialize<string>(data.text) : null;
                    }
                }
                return _localVirtualListVersion;
            }
            set {
                _localVirtualListVersion = value;
                FileIO.WriteToDisk(FileIO.Serialize(value), "VirtualListVersion.txt");
            }
        }

        public static void CheckProductRefresh(Action callback) {
            if (Log.Validate(Log.Type.Server, Log.Verbosity.Entry)) {
                Debug.Log("ProductController : CheckProductRefresh()");
            }

            // Reset the "callback received counter".
            _callbacksReceived = 0;

            // Versions are compared as numbers parsed with the invariant culture. For example,
            // local "1.2" against config "1.3" gives 1.2 < 1.3, so a fetch is made. Because they
            // are floats, "1.10" parses as 1.1 and counts as older than "1.9". A version string
            // that is not a number makes float.Parse throw.
            if ((LocalVirtualListVersion == null) ||
                (VirtualProducts == null) ||
                float.Parse(LocalVirtualListVersion, CultureInfo.InvariantCulture) < float.Parse(ConfigController.Config.VirtualProductListVersion, CultureInfo.InvariantCulture)) {
                // The fetch is wrapped so its completion runs through FinishFetch and counts
                // toward the same total as the fiat branch.
                FetchVirtualGoodsList(() => FinishFetch(callback));
            } else {
                // With no fetch needed this branch counts itself as done immediately and
                // synchronously.
                FinishFetch(callback);
            }

            // This check runs right after the virtual fetch is started, not after it finishes, so
            // both fetches can be in flight at once.
            if ((LocalFiatListVersion == null) ||
                (FiatProducts == null) ||
                float.Parse(LocalFiatListVersion, CultureInfo.InvariantCulture) < float.Parse(ConfigController.Config.FiatProductListVersion, CultureInfo.InvariantCulture)) {
                FetchFiatGoodsList(() => FinishFetch(callback));
            } else {
                FinishFetch(callback);
            }
        }

        /// <summary>
        /// The callback runs only when the counter reaches exactly 2. For example, offline both
        /// fetches complete at once: the counter goes 1, then 2, and the callback fires. A third
        /// call within the same run would not fire it again.
        /// </summary>
        static void FinishFetch(Action callback) {
            // Increase the counter
            _callbacksReceived++;

            // Check if all the callbacks were received.
            if (_callbacksReceived == 2 && callback != null) {
                callback();
            }
        }

        static void FetchFiatGoodsList(Action callback = null) {
            if (Log.Validate(Log.Type.Server, Log.Verbosity.Entry)) {
                Debug.Log("ProductController : FetchFiatGoodsList()");
            }

            // Detail all the necessary parameters...//
            if (Reachability.IsServerReachable) {
                var dictionary = new Dictionary<string, object> {
																	{"Class", "FiatProducts"}
																};

                Server.CloudCall("fetchClassData", dictionary, (ServerResult<IList<ServerData.FiatProduct>> result) => {
                    // On failure the cached list and version are left as they were, so the next
                    // refresh tries again.
                    if (result.isSuccessful) {
                        IList<ServerData.FiatProduct> serverProducts = result.payload;
                        FiatProducts = PopulateFiatProducts(serverProducts);
                        // The version is recorded only after the list has been stored. It takes
                        // the config value that caused the fetch.
                        LocalFiatListVersion = ConfigController.Config.FiatProductListVersion;
                    }

                    if (callback != null) {
                        // Runs on success and on failure alike, so FinishFetch is always reached
                        // once the server replies.
                        callback();
                    }
                });
            } else if (callback != null) {
                // Offline, the callback runs immediately and nothing local changes.
                callback();
            }
        }

        static void FetchVirtualGoodsList(Action callback = null) {
            if (Log.Validate(Log.Type.Server, Log.Verbosity.Entry)) {
                Debug.Log("ProductController : FetchVirtualGoodsList()");
            }

            // Detail all the necessary parameters...//
            if (Reachability.IsServerReachable) {
                var dictionary = new Dictionary<string, object> {
																	{"Class", "VirtualProducts"}
								};

                Server.CloudCall("fetchClassData", dictionary, (ServerResult<IList<ServerData.VirtualProduct>> result) => {
                    if (result.isSuccessful) {
                        IList<ServerData.VirtualProduct> serverProducts = result.payload;
                        VirtualProducts = PopulateVirtualProducts(serverProducts);
                        LocalVirtualListVersion = ConfigController.Config.VirtualProductListVersion;
                    }

                    if (callback != null) {
                        callback();
                    }
                });
            } else if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Builds one local record per server record in the same order, copying only ProductId,
        /// Amount, DisplayType and Order. An empty server list produces an empty local list, which
        /// then replaces the cached catalog.
        /// </summary>
        static List<LocalData.FiatProduct> PopulateFiatProducts(IList<ServerData.FiatProduct> serverProducts) {
            if (Log.Validate(Log.Type.Server, Log.Verbosity.Entry)) {
                Debug.Log("ProductController : PopulateFiatProducts()");
            }

            // The local products built from the server's list //
            var localProducts = new List<LocalData.FiatProduct>();

            // Make sure we generate local and server array with the same length //
            for (int i = 0; i < serverProducts.Count; i++) {
                localProducts.Add(new LocalData.FiatProduct());

                localProducts[i].ProductId = serverProducts[i].ProductId;
                localProducts[i].Amount = serverProducts[i].Amount;
                localProducts[i].DisplayType = serverProducts[i].DisplayType;
                localProducts[i].Order = serverProducts[i].Order;
            }
            return localProducts;
        }

        /// <summary>
        /// Builds one local record per server record in the same order, copying ProductId, Price,
        /// Name, DisplayType, Store and Order.
        /// </summary>
        static List<LocalData.VirtualProduct> PopulateVirtualProducts(
            IList<ServerData.VirtualProduct> serverProducts) {
            if (Log.Validate(Log.Type.Server, Log.Verbosity.Entry)) {
                Debug.Log("ProductController : PopulateVirtualProducts()");
            }

            // The local products built from the server's list //
            var localProducts = new List<LocalData.VirtualProduct>();

            // Make sure we generate local and server array with the same length //
            for (int i = 0; i < serverProducts.Count; i++) {
                localProducts.Add(new LocalData.VirtualProduct());

                localProducts[i].ProductId = serverProducts[i].ProductId;
                localProducts[i].Price = serverProducts[i].Price;
                localProducts[i].Name = serverProducts[i].Name;
                localProducts[i].DisplayType = serverProducts[i].DisplayType;
                localProducts[i].Store = serverProducts[i].Store;
                localProducts[i].Order = serverProducts[i].Order;
            }
            return localProducts;
        }
    }
}
