using UnityEngine;
using System;
using System.Collections;

namespace ParseModule
{
    /// <summary>
    /// Loads assets out of the bundles AssetDownloader has saved. Its catalogue says which bundle
    /// holds an asset; the bundle is read from "&lt;bundle&gt;.unity3d" in the save location.
    /// </summary>
    public static class AssetLibrary
    {
        /// <summary>
        /// Loads the named asset from its bundle and hands it to the callback, or null when no saved
        /// bundle holds it.
        /// </summary>
        /// <param name="assetName"> the asset's file name without its extension, as catalogued </param>
        /// <param name="callback"> receives the asset, or null </param>
        public static void LoadAsync<T>( string assetName, Action<T> callback ) where T : UnityEngine.Object
        {
            string bundleName;
            AssetDownloader runner = UnityEngine.Object.FindObjectOfType<AssetDownloader>();

            if ( !AssetDownloader.AssetCatalogue.TryGetValue( assetName, out bundleName ) ||
                 !FileIO.FileExists( bundleName + ".unity3d", string.Empty ) || runner == null )
            {
                if ( Log.Validate( Log.Type.Server, Log.Verbosity.Warning ) )
                { Debug.LogWarning( "AssetLibrary - LoadAsync : No saved bundle holds " + assetName ); }

                callback( null );
                return;
            }

            runner.StartCoroutine( Load( assetName, bundleName, callback ) );
        }

        private static IEnumerator Load<T>( string assetName, string bundleName, Action<T> callback ) where T : UnityEngine.Object
        {
            WWW www = new WWW( "file://" + FileIO.GetSaveLocationPrefix() + bundleName + ".unity3d" );
            yield return www;

            if ( www.error != null )
            {
                if ( Log.Validate( Log.Type.Server, Log.Verbosity.Error ) )
                { Debug.LogError( "AssetLibrary - Load : Error loading asset bundle " + bundleName + ". " + www.error ); }

                callback( null );
                yield break;
            }

            AssetBundle bundle = www.assetBundle;
            T asset = bundle.LoadAsset<T>( assetName );
            bundle.Unload( false );

            callback( asset );
        }
    }
}
