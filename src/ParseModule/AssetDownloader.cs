/*
 * Keeps downloaded asset bundles on disk in step with a server-side asset library and records
 * which bundle holds each asset. CheckForUpdates asks a cloud function for the bundle names
 * changed since the stored last-check time, then saves the current time. It passes any names to
 * Download, which fetches their server records and starts the Save coroutine. Save downloads each
 * bundle in turn, adds its asset names to the catalogue, writes the bytes to disk and finally runs
 * the stored callback. The catalogue and the last-check time are static, loaded lazily from disk
 * and written back whenever assigned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ParseModule.ServerData;
using ParseModule.LocalData;
using Parse;

namespace ParseModule
{
    public class AssetDownloader : MonoBehaviour
    {

        private static AssetDownloader _instance;
        private static Dictionary<string, string> _assetCatalogue;
        private static AssetDownloaderData _lastDownloadCheck;
        /// <summary>
        /// True from the start of Download until Save finishes, including when Save stops on an
        /// error.
        /// </summary>
        public static bool isDownloading = false;
        /// <summary>
        /// Set by Download and invoked by Save when it ends; Save does not use its own callback
        /// parameter.
        /// </summary>
        private static Action _callback;

        private static AssetDownloader Instance
        { get { return _instance ?? ( _instance = FindObjectOfType<AssetDownloader>() ); } }

        /// <summary>
        /// Maps an asset file name, without folder or extension, to the bundle that holds it.
        /// Reading changes only the in-memory map, and only assigning the property writes it to
        /// disk, which is why RecordAssets assigns it back.
        /// </summary>
        public static Dictionary<string, string> AssetCatalogue
        {
            get { return _assetCatalogue ?? ( _assetCatalogue = FileIO.FileExists( "AssetCatalogue", string.Empty ) ? FileIO.Deserialize<Dictionary<string, string>>( FileIO.ReadFromDisk<string>( "AssetCatalogue", string.Empty ) ) : new Dictionary<string, string>() ); }
            set { _assetCatalogue = value; FileIO.WriteToDisk( FileIO.Serialize( _assetCatalogue ), "AssetCatalogue", string.Empty ); }
        }

        public static AssetDownloaderData LastDownloadCheck
        {
            // With no saved file, lastUpdate starts at DateTime.MinValue, so the first check asks
            // for changes since the earliest possible time.
            get { return _lastDownloadCheck ?? ( _lastDownloadCheck = FileIO.FileExists( "AssetDownloaderData", string.Empty ) ? FileIO.Deserialize<AssetDownloaderData>( FileIO.ReadFromDisk<string>( "AssetDownloaderData", string.Empty ) ) : new AssetDownloaderData() { lastUpdate = DateTime.MinValue } ); }
            set { _lastDownloadCheck = value; FileIO.WriteToDisk( FileIO.Serialize( _lastDownloadCheck ), "AssetDownloaderData", string.Empty ); }
        }

        public static void CheckForUpdates( Action callback )
        {
            if ( Log.Validate( Log.Type.Server, Log.Verbosity.Entry ) )
            { Debug.Log( "AssetDownloader - CheckForUpdates" ); }

            IDictionary<string, object> param = new Dictionary<string, object>()
                    {
                        { "Class", "AssetLibrary" },
                        { "DateTime", LastDownloadCheck.lastUpdate }
                    };

            Server.CloudCall<string>( "CheckAssetLibrary", param, result =>
            {
                // Copies the payload into a list; an empty list completes at once without any
                // download.
                List<string> assetsToUpdate = new List<string>( result.payload );

                // Record time stamp before potentially downloading asset bundles
                LastDownloadCheck = new AssetDownloaderData( DateTime.UtcNow );

                if ( assetsToUpdate.Count > 0 )
                { Download( assetsToUpdate, callback ); }
                else
                { callback.Invoke(); }
            } );
        }

        private static void Download( List<string> assetsToUpdate, Action callback )
        {
            isDownloading = true;

            for ( int i = 0; i < assetsToUpdate.Count; i++ )
            {
                if ( Log.Validate( Log.Type.Server, Log.Verbosity.Info ) )
                { Debug.Log( "AssetDownloader - Download : Asset Bundle To Download = " + assetsToUpdate[i] ); }
            }

            IDictionary<string, object> param = new Dictionary<string, object>()
                    {
                        { "Class", "AssetLibrary" },
                        { "Field", "name" },
                        { "Values", assetsToUpdate }
                    };

            Server.CloudCall<ServerAsset>( "fetchObjects", param, result =>
            {
                _callback = callback;
                Instance.StartCoroutine( Save( new List<ServerAsset>( result.payload ), callback ) );
            } );
        }

        private static IEnumerator Save( List<ServerAsset> assetObjects, Action callback )
        {
            if ( Log.Validate( Log.Type.Server, Log.Verbosity.Entry ) )
            { Debug.Log( "AssetDownloader - Save" ); }

            for ( int i = 0; i < assetObjects.Count; i++ )
            {
                // Bundles download one at a time, and each one comes from the Android bundle file
                // of its record.
                WWW www = new WWW( GetBundlePlatform( assetObjects[i] ).Url.AbsoluteUri );
                yield return www;

                if ( www.error != null )
                {
                    if ( Log.Validate( Log.Type.Server, Log.Verbosity.Error ) )
                    { Debug.LogError( "Bundle Download Exception : Error loading asset bundle. " + www.error ); }

                    // Check from the start again, so the bundles not saved are fetched at the next check
                    LastDownloadCheck = new AssetDownloaderData( DateTime.MinValue );
                    // Leaving the loop skips the remaining bundles, but isDownloading is still
                    // cleared and the callback still runs.
                    break;
                }
                else
                {
                    if ( Log.Validate( Log.Type.Server, Log.Verbosity.Info ) )
                    { Debug.Log( "AssetDownloader - Save : Asset bundle = " + assetObjects[i].Name ); }
                }

                // Asset names are read before Unload releases the bundle. The raw downloaded bytes
                // are then saved as the bundle name plus .unity3d.
                RecordAssets( assetObjects[i].Name, www.assetBundle.GetAllAssetNames() );
                www.assetBundle.Unload( true );

                // Save to Disk
                FileIO.WriteToDisk( www.bytes, assetObjects[i].Name + ".unity3d", string.Empty );
            }

            isDownloading = false;

            _callback.Invoke();
        }

        private static ParseFile GetBundlePlatform( ServerAsset serverAsset )
        {
            // Returns the Android bundle file for every asset.
            return serverAsset.AndroidBundle;
        }

        private static void RecordAssets( string bundleName, string[] assetNames )
        {
            // Create a catalogue of all assets and their associated bundle name
            Dictionary<string,string> assetCatalogue = AssetCatalogue;

            for ( int i = 0; i < assetNames.Length; i++ )
            {
                // Takes the text between the last slash and the first dot. For
                // assets/bundles/chunk0.prefab, LastIndexOf gives 14 and IndexOf gives 21, so
                // Substring(15, 6) yields chunk0.
                string filename = assetNames[i].Substring( assetNames[i].LastIndexOf( "/" ) + 1, assetNames[i].IndexOf( "." ) - 1 - assetNames[i].LastIndexOf( "/" ) );

                if ( Log.Validate( Log.Type.Server, Log.Verbosity.Info ) )
                { Debug.Log( "AssetDownloader - Record Assets: " + filename ); }

                // A name already in the catalogue keeps its first bundle, and later bundles with
                // the same asset name are ignored.
                if ( !assetCatalogue.ContainsKey( filename ) )
                {
                    assetCatalogue.Add( filename, bundleName );
                }
            }

            AssetCatalogue = assetCatalogue;
        }
    }

}
