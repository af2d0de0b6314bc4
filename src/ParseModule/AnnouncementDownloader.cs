/*
 * Fetches one unread announcement from a cloud function, builds a local Announcement from it,
 * downloads its optional images and holds it until Serve shows it as a popup. Fetch sends the ids
 * already recorded on disk as read, adds the returned id to that list, then hands the server
 * object to Assemble. Assemble starts WaitForFiles on the scene instance, which pulls each image
 * through FetchTexture. The finished announcement waits in the static cache, and Serve empties it
 * after spawning the popup. On every path in this class, the callback passed to Fetch is invoked
 * at the end, with or without an announcement.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ParseModule.LocalData;
using Parse;

namespace ParseModule
{
	public class AnnouncementDownloader : MonoBehaviour
	{

        /// <summary>
        /// Found lazily through Instance, so an object of this type must exist in the scene; the
        /// image coroutines run on it.
        /// </summary>
        private static AnnouncementDownloader _instance;
        /// <summary>
        /// Null when nothing is waiting: WaitForFiles sets it, and both Assemble on failure and
        /// Serve after use clear it.
        /// </summary>
        private static Announcement _cachedAnnouncement;                        //  Used to cache ONLY latest announcement.

        /// <summary>
        /// Searches the scene only while nothing is cached in _instance, then reuses that object.
        /// </summary>
        private static AnnouncementDownloader Instance
        { get { return _instance ?? ( _instance = FindObjectOfType<AnnouncementDownloader>() ); } }

        /// <summary>
        /// Copies the plain fields and deserializes title and text as maps from a language index to
        /// a string. If anything throws while building, localAnnouncement stays null, so the cache
        /// is cleared and the callback runs at once instead of waiting for images.
        /// </summary>
        private static void Assemble( ServerData.Announcement serverAnnouncement, Action callback )
        {
            if ( Log.Validate( Log.Type.Server, Log.Verbosity.Entry ) )
            { Debug.Log( "AnnouncementDownloader() : Assemble Announcement." ); }

            Announcement localAnnouncement = null;

            try
            {
                localAnnouncement = new Announcement()
                {
                    id              = serverAnnouncement.ObjectId,
                    priority        = serverAnnouncement.Priority,
                    title           = FileIO.Deserialize<Dictionary<int, string>>( serverAnnouncement.Title ),
                    textInfo        = FileIO.Deserialize<Dictionary<int, string>>( serverAnnouncement.TextInfo ),
                    url             = serverAnnouncement.Url,
                    unit            = serverAnnouncement.Unit,
                    amount          = serverAnnouncement.Amount
                };
            }
            catch ( Exception e )
            { if ( Log.Validate( Log.Type.Server, Log.Verbosity.Error ) ) { Debug.LogError( "AnnouncementDownloader() : Failed to assemble announcement with " + e ); } }

            if ( localAnnouncement == null )
            {
                _cachedAnnouncement = null;
                if ( callback != null )
                { callback.Invoke(); }
            }
            else
            { Instance.StartCoroutine( Instance.WaitForFiles( localAnnouncement, serverAnnouncement, callback ) ); }
        }

        private IEnumerator WaitForFiles( Announcement localAnnouncement, ServerData.Announcement serverAnnouncement, Action callback )
        {
            if ( Log.Validate( Log.Type.Server, Log.Verbosity.Entry ) )
            { Debug.Log( "AnnouncementDownloader() : Attempt to download Parse Files." ); }

            // Each image is fetched only when its key exists and holds a file, and the two
            // downloads run one after the other. A missing or failed image leaves its field unset,
            // but the announcement is still cached.
            if ( serverAnnouncement.ContainsKey( "fullScreen" ) && serverAnnouncement.Get<ParseFile>( "fullScreen" ) != null )
            {
                yield return Instance.StartCoroutine( Instance.FetchTexture( "fullScreen", serverAnnouncement, result => { localAnnouncement.fullScreen = result; } ) );
            }

            if ( serverAnnouncement.ContainsKey( "popImage" ) && serverAnnouncement.Get<ParseFile>( "popImage" ) != null )
            {
                yield return Instance.StartCoroutine( Instance.FetchTexture( "popImage", serverAnnouncement, result => { localAnnouncement.popImage = result; } ) );
            }

            // Caching happens only after both downloads finish, so a Serve call made earlier does
            // not see this announcement.
            _cachedAnnouncement = localAnnouncement;

            if ( callback != null )
            { callback.Invoke(); }
        }

        private IEnumerator FetchTexture( string key, Parse.ParseObject parseObject, Action<Texture2D> result )
        {
            if ( Log.Validate( Log.Type.Server, Log.Verbosity.Entry ) )
            { Debug.Log( "AnnouncementDownloader() : Retrieve Parse File." ); }

            // Downloads from the file's absolute URL. On any error the result callback is never
            // invoked, so the target field keeps whatever value it already had.
            WWW www = new WWW( parseObject.Get<ParseFile>( key ).Url.AbsoluteUri );
            yield return www;

            if ( www.error != null )
            { www.Dispose(); yield break; }

            // LoadImage resizes the texture to the decoded image, so 1024 by 1024 is only a
            // starting size.
            Texture2D tex = new Texture2D( 1024, 1024, TextureFormat.RGB24, false );
            tex.LoadImage( www.bytes );
            www.Dispose();
            tex.Apply();

            result.Invoke( tex );
        }
        
        public static void Fetch( Action callback )
        {
            if ( Log.Validate( Log.Type.Server, Log.Verbosity.Entry ) )
            { Debug.Log( "AnnouncementDownloader() : Fetch Announcement." ); }

            // The ids of announcements already fetched are sent with the request under Key and
            // Value.
            List<string> readAnnouncements = Load();

            IDictionary<string, object> param = new Dictionary<string,object>()
            {
                { "Key", "objectId" },
                { "Value", readAnnouncements }
            };

            Server.CloudCall( "FetchAnnouncement", param, ( ServerResult<ServerData.Announcement> result ) =>
            {
                if ( Log.Validate( Log.Type.Server, Log.Verbosity.Info ) )
                { Debug.Log( "AnnouncementDownloader() : Announcement Fetched." ); }

                if ( result.isSuccessful && result.payload != null )
                {
                    // Reloads the list from disk rather than reusing readAnnouncements, and
                    // records the id before assembly. An announcement that fails to assemble, or
                    // whose images fail, therefore still stays in the read list.
                    List<string> readIds = Load();
                    readIds.Add( result.payload.ObjectId );
                    Save( readIds );

                    Assemble( result.payload, callback );
                }
                else if ( callback != null )
                { callback.Invoke(); }
            } );
        }

        /// <summary>
        /// Shows the cached announcement only once, because clearing the cache after spawning means
        /// a second call with no new Fetch does nothing.
        /// </summary>
        public static void Serve()
        {
            if ( _cachedAnnouncement == null )
            { return; }

            if ( Log.Validate( Log.Type.Server, Log.Verbosity.Entry ) )
            { Debug.Log( "AnnouncementDownloader() : Serve Announcement." ); }

            UserInterface.System.PopupMachine.Spawn( new AnnouncementsPopup( _cachedAnnouncement ), false );
            _cachedAnnouncement = null;
        }

        private static void Save( IList<string> objectIds )
        {
            if ( Log.Validate( Log.Type.Server, Log.Verbosity.Entry ) )
            { Debug.Log( "AnnouncementDownloader() : Save objectId list to disk." ); }

            List<string> savedIDs = new List<string>( objectIds );
            // Writes the whole list under the ReadAnnouncements name that Load reads back.
            FileIO.WriteToDisk( FileIO.Serialize( savedIDs, true ), "ReadAnnouncements", string.Empty );
        }

        private static List<string> Load()
        {
            if ( Log.Validate( Log.Type.Server, Log.Verbosity.Entry ) )
            { Debug.Log( "AnnouncementDownloader() : Load objectId list from disk." ); }

            // With no file yet this starts from an empty list, so the first Fetch sends no read
            // ids.
            List<string> readIds = FileIO.FileExists( "ReadAnnouncements", string.Empty ) ?
                                                            FileIO.Deserialize<List<string>>( FileIO.ReadFromDisk<byte[]>( "ReadAnnouncements", string.Empty ), true ) :
                                                            new List<string>();

            return readIds;
        }
    }

}
