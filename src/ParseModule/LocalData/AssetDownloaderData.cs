/*
 * When AssetDownloader last asked the server for new asset bundles.
 */
using System;

namespace ParseModule.LocalData
{
    [Serializable]
    public class AssetDownloaderData
    {
        public DateTime lastUpdate;

        public AssetDownloaderData()
        {
        }

        public AssetDownloaderData(DateTime lastUpdate)
        {
            this.lastUpdate = lastUpdate;
        }
    }
}
