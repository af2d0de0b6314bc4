// Stand-in for the Facebook SDK 6 for Unity and the Facebook service behind it: FB, FBResult and
// the SDK's delegates. Sign-in and social come from the data file facebook.json beside the program
// (the user, the friends and the invitable friends); the Graph paths the game asks are answered
// from it; app requests and feed posts are logged and reported sent. As the SDK keeps its token,
// the sign-in is kept in FacebookToken.json in the data folder until Logout, and Init signs in
// with it. Callbacks come at the next frame, through the frame loop's scheduler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Facebook;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    /// <summary>Null when the call succeeded.</summary>
    public string Error { get; private set; }
    public string Text { get; private set; }
    public Texture2D Texture { get; internal set; }
}

public static class FB
{
    public abstract class CompiledFacebookLoader : MonoBehaviour
    {
        protected abstract IFacebook fb { get; }
    }

    static Dictionary<string, object> account;
    static readonly HashSet<string> granted = new HashSet<string>();
    static int sent;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = "";
    public static string AccessToken { get; private set; } = "";
    public static DateTime AccessTokenExpiresAt { get; private set; }

    /// <summary>
    /// onHideUnity and authResponse are ignored here; the SDK calls onHideUnity when its own
    /// screens hide or show the game.
    /// </summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        Later(() =>
        {
            IsInitialized = true;
            if (File.Exists(TokenPath) && Account() != null)
                SignIn((List<object>)((Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(File.ReadAllText(TokenPath)))["granted_permissions"]);
            Debug.Log("Facebook: initialised" + (IsLoggedIn ? ", logged in as " + UserId : ""));
            if (onInitComplete != null) onInitComplete();
        });
    }

    /// <summary>Signs in the user of facebook.json, granting the permissions asked (comma-separated); the answer is kept as the token.</summary>
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        Later(() =>
        {
            string error = !IsInitialized ? "FB.Login called before FB.Init" : Account() == null ? "no facebook.json beside the program" : null;
            if (error != null)
            {
                Answer(callback, new FBResult("", error));
                return;
            }
            // Every permission asked is granted at once, with no dialog; the SDK asks the user,
            // who can refuse some or cancel.
            SignIn(new[] { "public_profile" }.Concat((scope ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0)));
            Debug.Log("Facebook: logged in as " + account["name"] + " (" + UserId + "), permissions " + string.Join(",", granted));
            var answer = ToJson(new Dictionary<string, object>
            {
                { "is_logged_in", true }, { "user_id", UserId }, { "access_token", AccessToken }, { "granted_permissions", granted.ToList() }
            });
            File.WriteAllText(TokenPath, answer);
            Answer(callback, new FBResult(answer));
        });
    }

    /// <summary>Signs in the user of facebook.json with a fresh token, adding these permissions.</summary>
    static void SignIn(IEnumerable<object> permissions)
    {
        IsLoggedIn = true;
        UserId = (string)account["id"];
        // The token is made up from the user id and is never checked; the SDK's token is issued by
        // Facebook.
        AccessToken = "stand-in-access-token-" + UserId;
        AccessTokenExpiresAt = DateTime.UtcNow.AddDays(60);
        foreach (string permission in permissions) granted.Add(permission);
    }

    public static void Logout()
    {
        File.Delete(TokenPath);
        IsLoggedIn = false;
        UserId = "";
        AccessToken = "";
        AccessTokenExpiresAt = default(DateTime);
        granted.Clear();
        Debug.Log("Facebook: logged out");
    }

    public static void ActivateApp()
    {
        // Only logs here; the SDK sends an app activation event to Facebook.
        Debug.Log("Facebook: app activated");
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        Later(() => Answer(callback, Graph(query, method, formData)));
    }

    /// <summary>
    /// The form is ignored here, so a POST made this way carries no fields; the SDK sends the form
    /// with the request.
    /// </summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
    {
        Later(() => Answer(callback, Graph(query, method, null)));
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Later(() =>
        {
            if (!IsLoggedIn)
            {
                Answer(callback, new FBResult("", "not logged in to Facebook"));
                return;
            }
            // No dialog is shown, and filters, excludeIds, maxRecipients and data are ignored; the
            // SDK lets the player pick friends and can be cancelled.
            var recipients = (to ?? new string[0]).Where(id => !string.IsNullOrEmpty(id)).ToList();
            var request = (900000000000000 + ++sent).ToString();
            Debug.Log("Facebook: app request " + request + " \"" + title + "\" \"" + message + "\" sent to " + (recipients.Count > 0 ? string.Join(", ", recipients) : "the friends chosen"));
            Answer(callback, new FBResult(ToJson(new Dictionary<string, object> { { "request", request }, { "to", recipients } })));
        });
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
        string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
        Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
    {
        Later(() =>
        {
            if (!IsLoggedIn)
            {
                Answer(callback, new FBResult("", "not logged in to Facebook"));
                return;
            }
            // The post is reported made at once, with no dialog the player could cancel as in the
            // SDK.
            var post = (string.IsNullOrEmpty(toId) ? UserId : toId) + "_" + (800000000000000 + ++sent);
            Debug.Log("Facebook: feed post " + post + " \"" + linkName + "\" \"" + linkDescription + "\" " + link);
            Answer(callback, new FBResult(ToJson(new Dictionary<string, object> { { "post_id", post } })));
        });
    }

    #region Graph

    /// <summary>The answer to a Graph path, from facebook.json.</summary>
    static FBResult Graph(string query, HttpMethod method, Dictionary<string, string> parameters)
    {
        if (!IsLoggedIn) return new FBResult("", "(#104) An access token is required to request this resource.");
        // Anything after '?' is dropped, so "me/picture?width=50" gives 128 wide; size reaches the
        // picture only through formData, while Facebook also reads the query.
        var path = (query ?? "").Split('?')[0].Trim('/');
        var parts = path.Split('/');
        if (method == HttpMethod.GET)
        {
            if (path == "me")
                return Json(new[] { "id", "name", "birthday", "gender" }.Where(account.ContainsKey).ToDictionary(key => key, key => account[key]));
            if (path == "me/friends")
                return Json(People("friends"));
            if (path == "me/invitable_friends")
                return Json(People("invitable_friends"));
            if (path == "me/permissions")
                return Json(new Dictionary<string, object> { { "data", granted.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() } });
            if (parts.Length == 3 && parts[0] == "me" && parts[1] == "likes")
            {
                var likes = (account.ContainsKey("likes") ? (List<object>)account["likes"] : new List<object>()).Where(id => parts[2].Equals(id));
                return Json(new Dictionary<string, object> { { "data", likes.Select(id => (object)new Dictionary<string, object> { { "id", id } }).ToList() } });
            }
            if (parts.Length == 2 && parts[1] == "picture")
            {
                int width = 128, height = 128;
                string value;
                if (parameters != null && parameters.TryGetValue("width", out value)) int.TryParse(value, out width);
                if (parameters != null && parameters.TryGetValue("height", out value)) int.TryParse(value, out height);
                // A blank texture of the asked size, not the person's picture.
                var texture = new Texture2D(Math.Max(width, 1), Math.Max(height, 1));
                texture.name = "facebook picture " + parts[0];
                return new FBResult("", null) { Texture = texture };
            }
        }
        else if (method == HttpMethod.DELETE && path == "me/permissions")
        {
            // Only the granted set is cleared and the user stays logged in here; on Facebook this
            // call removes the app's whole authorization.
            granted.Clear();
            Debug.Log("Facebook: permissions revoked");
            return Json(new Dictionary<string, object> { { "success", true } });
        }
        else if (method == HttpMethod.POST && parts.Length == 2 && parts[1] == "photos")
        {
            var photo = (700000000000000 + ++sent).ToString();
            Debug.Log("Facebook: photo " + photo + " posted to " + parts[0]);
            return Json(new Dictionary<string, object> { { "id", photo }, { "post_id", UserId + "_" + photo } });
        }
        return new FBResult("", "(#100) Unsupported " + method + " request: " + path);
    }

    /// <summary>{data:[{id, name, picture:{data:{url}}}]} for a list of people in facebook.json.</summary>
    static Dictionary<string, object> People(string list)
    {
        var people = account.ContainsKey(list) ? (List<object>)account[list] : new List<object>();
        return new Dictionary<string, object>
        {
            { "data", people.Cast<Dictionary<string, object>>().Select(person => (object)new Dictionary<string, object>
                {
                    { "id", person["id"] }, { "name", person["name"] },
                    { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", PictureUrl((string)person["id"]) } } } } }
                }).ToList() }
        };
    }

    /// <summary>A file:// address of a small picture, so WWW reads it without a network.</summary>
    static string PictureUrl(string id)
    {
        var folder = Path.Combine(Path.GetTempPath(), "facebook-pictures");
        var path = Path.Combine(folder, id + ".png");
        if (!File.Exists(path))
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGOon58PAAMuAY7zUKQuAAAAAElFTkSuQmCC"));
        }
        return new Uri(path).AbsoluteUri;
    }

    #endregion

    static string TokenPath
    {
        get { return Path.Combine(Application.persistentDataPath, "FacebookToken.json"); }
    }

    static Dictionary<string, object> Account()
    {
        if (account == null)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "facebook.json");
            if (File.Exists(path)) account = Facebook.MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>;
        }
        return account;
    }

    static FBResult Json(object value)
    {
        return new FBResult(ToJson(value));
    }

    static string ToJson(object value)
    {
        return JsonSerializer.Serialize(value);
    }

    static void Answer(FacebookDelegate callback, FBResult result)
    {
        if (callback != null) callback(result);
    }

    /// <summary>Runs at the next frame; an exception in the game's callback is logged, as Unity would.</summary>
    static void Later(Action action)
    {
        Task.Factory.StartNew(() =>
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }, CancellationToken.None, TaskCreationOptions.None, EngineLoop.Scheduler);
    }
}
