/*
 * A test panel wires UI buttons to the shared GameService. Each action calls the service, Callback
 * logs the Result, and SetValues then copies the initialised state, login state and user id into
 * text fields.
 */
using UnityEngine;
using UnityEngine.UI;
using SocialModule;

public class GameServiceDemo : MonoBehaviour {
    public Text initialised;
    public Text loggedIn;
    public Text UserId;
    public Text loadAchievements;

    public InputField achievementId;
    public InputField progression;

    void SetValues()
    {
        initialised.text = GameService.Service.Initialised.ToString();
        loggedIn.text = GameService.Service.IsLoggedIn.ToString();
        UserId.text   = GameService.Service.UserId;
    }

    void Callback(Result result)
    {
        Debug.Log(string.Format("Result: success:{0} | error:{1} | payload:{2}",result.Succeeded, result.error, result.payload));
        SetValues();
    }

    public void Init()
    {
        GameService.Service.Init( Callback );
    }

    public void Login()
    {
        GameService.Service.Login((Result result, ISocialUser user) =>
            {
                Callback(result);
            }
        );
    }

    public void ShowAchievements()
    {
        GameService.Service.ShowAchievements();
    }

    public void SignOut()
    {
        GameService.Service.Logout();
        // Logout takes no callback, so the labels are refreshed straight away.
        SetValues();
    }

    public void UpdateAchievement()
    {
        // int.Parse throws on empty or non-integer text such as "2.5", so only whole amounts can
        // be sent from here even though the service takes a double.
        double progress = int.Parse(progression.text);
        GameService.Service.ReportProgress(achievementId.text, progress);
    }
}
