/*
 * Drives the user, social-login and asset code by hand through an on-screen button panel. Start
 * initialises the Facebook SDK, and the buttons then log in to Parse or Facebook and check whether
 * the Facebook id already has an account. Based on that answer, the panel offers either to
 * retrieve or keep an account, or to link Facebook. Completion handlers copy
 * UserController.LocalUser into the inspectable localUser field and log results. The three test
 * buttons print localisation data, load bundles in a chain and generate a seeded password.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

using ParseModule;
using ParseModule.LocalData;

public class UserTest : MonoBehaviour
{

    public User localUser;

    /// <summary>
    /// Set by FacebookCheckComplete: true shows Link Facebook, and false shows the Retrieve and
    /// Keep choices.
    /// </summary>
    private bool    _linkFacebook = false;
    /// <summary>
    /// Until this is set, the third row shows Check FacebookId; afterwards the same slot holds
    /// Retrieve Account or Link Facebook.
    /// </summary>
    private bool    _facebookCheckComplete = false;


    void OnGUI()
    {
        if ( GUI.Button ( new Rect ( 10,10,150,50 ), "Login Parse" ) )
        { UserController.Login( LoginComplete ); }

        if ( GUI.Button ( new Rect ( 10,70,150,50 ), "Login Facebook" ) )
        { FB.Login( "", FacebookLoginComplete ); }

        if ( !_facebookCheckComplete && GUI.Button ( new Rect ( 10,130,150,50 ), "Check FacebookId" ) )
        { UserController.CheckFacebookId( FB.UserId, FacebookCheckComplete ); }

        if ( _facebookCheckComplete && !_linkFacebook && GUI.Button ( new Rect ( 10,130,150,50 ), "Retrieve Account" ) )
        { UserController.RetrieveFacebookAccount( FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt, FacebookLinkComplete ); }

        if ( _facebookCheckComplete && !_linkFacebook && GUI.Button ( new Rect ( 180,130,150,50 ), "Keep Account" ) )
        { UserController.OverwriteFacebookAccount( FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt, FacebookLinkComplete ); }

        if ( _facebookCheckComplete && _linkFacebook && GUI.Button ( new Rect ( 10,130,150,50 ), "Link Facebook" ) )
        { UserController.LinkFacebook( FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt, FacebookLinkComplete ); }

        if ( GUI.Button ( new Rect ( 10,190,150,50 ), "Test Function 1" ) )
        { TestFunction1(); }

        if ( GUI.Button ( new Rect ( 10,250,150,50 ), "Test Function 2" ) )
        { TestFunction2(); }

        if ( GUI.Button ( new Rect ( 10,310,150,50 ), "Test Function 3" ) )
        { TestFunction3(); }

        // Logout only logs its completion and leaves localUser as it was.
        if ( GUI.Button ( new Rect ( 10,370,150,50 ), "Logout Parse" ) )
        { Server.LogoutUser( result => { Debug.Log( "Logout Complete" ); } ); }
    }

    /// <summary>
    /// Logs the system memory size and starts Facebook initialisation.
    /// </summary>
    void Start()
    {
        Debug.Log( SystemInfo.systemMemorySize );

        FB.Init ( InitFacebookComplete );
    }

    private void InitFacebookComplete()
    { Debug.Log( "FacebookInitComplete()" ); }

    private void FacebookCheckComplete( int result )
    {
        Debug.Log( "FacebookCheckComplete() result: " + result.ToString() );
        _facebookCheckComplete = true;

        // A result of 1 offers Retrieve and Keep; any other value offers Link.
        if ( result == 1 )
        { _linkFacebook = false; }
        else
        { _linkFacebook = true; }
    }

    /// <summary>
    /// Ignores the FBResult and only copies the current local user.
    /// </summary>
    private void FacebookLoginComplete( FBResult result )
    {
        localUser = UserController.LocalUser;
        Debug.Log( "FacebookLoginComplete()" );
    }

    private void LoginComplete()
    {
        localUser = UserController.LocalUser;
        Debug.Log( "LoginComplete() - " + UserController.LocalUser.Username );
        Debug.Log( "LoginComplete() - " + UserController.LocalUser.SocialNetworkId );
    }

    private void FacebookLinkComplete()
    {
        localUser = UserController.LocalUser;
        Debug.Log( "FacebookLinkComplete() - " + UserController.LocalUser.Username );
    }


    private void TestFunction1()
    {
        LocalizeDictionary();
    }

    private void TestFunction2()
    {
        LoadTestBundle( 0 );
    }

    private void TestFunction3()
    {
        VerifyString();
    }


    private void TestFunctionComplete()
    {
        Debug.Log( "TestFunctionComplete()" );
    }

    /// <summary>
    /// Needs at least one entry at every nesting level, since it reads the first score of the first
    /// map, quest and level.
    /// </summary>
    private void TestFunctionComplete1( List<List<List<List<float>>>> scores )
    {
        Debug.Log( "TestFunctionComplete() - Score for Map 1, Quest 1, Level 1 = " + scores[0][0][0][0] );
    }

    /// <summary>
    /// Needs a non-empty result, since it reads element 0.
    /// </summary>
    private void TestFunctionComplete3( IList<float> result )
    {
        Debug.Log( "TestFunctionComplete() - Result.Count: " + result.Count );
        Debug.Log( "TestFunctionComplete() - Result[0]: " + result[0] );
    }

    /// <summary>
    /// Fills GameState with one outer Stars and Scores entry holding 10 lists of 5 values each (3
    /// stars, score 100). It then adds 25 referral and receipt strings, raises Currency by 25 and
    /// saves.
    /// </summary>
    private void LocalUserStressTest()
    {
        Debug.Log( "LocalUserStressTest() : Populate user with test data." );

        UserController.LocalUser.GameState.RevealLocationBooster = 20;
        UserController.LocalUser.GameState.Hints = 20;
        UserController.LocalUser.GameState.Lives = 20;
        UserController.LocalUser.GameState.Stars.Add( new List<List<int>>() );
        UserController.LocalUser.GameState.Scores.Add( new List<List<float>>() );

        for ( int i = 0; i < 10; i++ )
        {
            UserController.LocalUser.GameState.Stars[0].Add( new List<int>() );
            UserController.LocalUser.GameState.Scores[0].Add( new List<float>() );

            for ( int j = 0; j < 5; j++ )
            {
                UserController.LocalUser.GameState.Stars[0][i].Add( 3 );
                UserController.LocalUser.GameState.Scores[0][i].Add( 100 );
            }
        }

        for ( int i = 0; i < 25; i++ )
        {
            SocialController.Social.ReferralsSent.Add( "TestString_" + i );
            SocialController.Social.ReferralsAccepted.Add( "TestString_" + i );
            UserController.LocalUser.Wallet.FiatReceipts.Add( "TestString_" + i );
            UserController.LocalUser.Wallet.VirtualReceipts.Add( "TestString_" + i );
            UserController.LocalUser.Wallet.Currency++;
        }

        
        UserController.Save( TestFunctionComplete );
    }

    /// <summary>
    /// Adds one more item to each list, raises Currency by one, then saves.
    /// </summary>
    private void AddObjectToLocalUser()
    {
        UserController.LocalUser.Messages.Bytes.Add( new byte[] { 25 } );
        SocialController.Social.ReferralsSent.Add( "TestString_WildCard" );
        SocialController.Social.ReferralsAccepted.Add( "TestString_WildCard" );
        UserController.LocalUser.Wallet.FiatReceipts.Add( "TestString_" + 26 );
        UserController.LocalUser.Wallet.VirtualReceipts.Add( "TestString_" + 26 );
        UserController.LocalUser.Wallet.Currency++;

        UserController.Save( TestFunctionComplete );
    }

    /// <summary>
    /// Loads chunk0 to chunk5 one after another. Each completion instantiates the object 30 units
    /// further along z and then requests the next index, so index 2 is placed at z = 60 before
    /// ++index asks for chunk3. Index 6 ends the chain.
    /// </summary>
    private void LoadTestBundle( int index )
    {
        if ( index > 5 )
        { return; }
        else
        {
            AssetLibrary.LoadAsync<GameObject>( "chunk" + index.ToString(), result =>
            {
                Instantiate( result, new Vector3( 0, 0, 30 * index ), Quaternion.identity );
                LoadTestBundle( ++index );
            } );
        }
    }

    private void TestFetchLives()
    {
        IDictionary<string, object> param = new Dictionary<string, object>()
                    {
                        { "Value", new List<string> { "100000000000001", "100000000000002", "100000000000003", "100000000000004", "test" } }
                    };

        // The five ids go under Value, and the callback logs the count and every returned life
        // value.
        Server.CloudCall<int>( "FetchFriendLivesState", param, result =>
        {
            FetchLivesCallback( result.payload );
        } );
    }

    private void FetchLivesCallback( IList<int> lives )
    {
        Debug.Log( "FetchLivesCallback: Lives Count = " + lives.Count );

        for ( int i = 0; i < lives.Count; i++ )
        {
            Debug.Log( "FetchLivesCallback: Lives[" + i + "] = " + lives[i] );
        }
    }


    /// <summary>
    /// Seeds Unity's generator with the digits of the username read as one integer, then draws 10
    /// characters from the 36 allowed. The same username therefore always yields the same password;
    /// for example, A1B2 gives the seed 12. The username needs at least one digit, and its digits
    /// must fit in an int, or Convert.ToInt32 throws.
    /// </summary>
    private void VerifyString()
    {
        string username = "UX577XM4PK2";
        string password = string.Empty;
        string allowedCharacters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        StringBuilder sb = new StringBuilder();
        StringBuilder sbStripped = new StringBuilder();

        for ( int i = 0; i < username.Length; i++ )
        {
            if ( Char.IsNumber( username[i] ) )
            { sbStripped.Append( username[i] ); }
        }

        Debug.Log( "SEED: " + Convert.ToInt32( sbStripped.ToString() ) );
        UnityEngine.Random.seed = Convert.ToInt32( sbStripped.ToString() );

        for ( int i = 0; i < 10; i++ )
        {
            // Range with int bounds excludes the upper bound, so rnd runs from 0 to 35 and always
            // indexes a valid character.
            int rnd = UnityEngine.Random.Range( 0, allowedCharacters.Length );
            sb.Append( allowedCharacters[rnd] );
        }

        password = sb.ToString();

        Debug.Log( "Password: " + password );
    }

    private void LocalizeDictionary()
    {
        // Keys 0 to 4 each hold one language's text. Logging prints the serialized form of the
        // same Dictionary<int, string> type that Assemble in AnnouncementDownloader deserializes
        // for title and text.
        Dictionary<int, string> title = new Dictionary<int, string>()
        {
            { 0, "Free Hint!" },
            { 1, "¡Pista gratis!" },
            { 2, "Indizio gratuito!" },
            { 3, "Kostenloser Hinweis!" },
            { 4, "Conseil gratuit !" }
        };
        Dictionary<int, string> info = new Dictionary<int, string>()
        {
            { 0, "Stuck on a puzzle? Have a free hint on us!" },
            { 1, "¿Estás atascado en un puzle? ¡Toma una pista gratis!" },
            { 2, "Bloccato su un puzzle? Ti regaliamo un indizio gratuito" },
            { 3, "Kommst du bei einem Puzzle nicht voran? Hol dir einen kostenlosen Hinweis!" },
            { 4, "Bloqué sur un puzzle ? Obtenez un conseil gratuit à nos frais !" }
        };    

        Debug.Log( "Announcement Title = " + FileIO.Serialize( title ) );
        Debug.Log( "Announcement Info = " + FileIO.Serialize( info ) );
        
    }
}
