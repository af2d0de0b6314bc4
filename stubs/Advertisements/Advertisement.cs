// Stand-in for Unity Ads 1.x (UnityEngine.Advertisements): an ad is always ready and, shown,
// reports at the next frame that it was watched to the end.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public bool pause { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public enum DebugLevel { None, Error, Warning, Info, Debug }

        public static DebugLevel debugLevel { get; set; }
        public static bool allowPrecache { get; set; }
        public static bool isSupported { get { return true; } }

        /// <summary>
        /// Always true here, for any zone; Unity Ads gives true only once an ad is loaded.
        /// </summary>
        public static bool isReady(string zoneId = null)
        {
            return true;
        }

        public static void Initialize(string appId, bool testMode = false)
        {
            UnityEngine.Debug.Log("Unity Ads: initialised for " + appId);
        }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            UnityEngine.Debug.Log("Unity Ads: ad shown" + (zoneId != null ? " in zone " + zoneId : "") + ", watched to the end");
            // The pause option is ignored here, and the result is always Finished; Unity Ads can
            // also report Skipped or Failed.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
                }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }, CancellationToken.None, TaskCreationOptions.None, EngineLoop.Scheduler);
        }
    }
}
