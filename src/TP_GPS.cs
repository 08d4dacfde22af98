/*
 * Wraps Google Play Games sign-in and the achievement board through Unity's Social API.
 */
using UnityEngine;
using GooglePlayGames;

// Google Play Games sign-in and achievements.
public class TP_GPS
{
    public bool isLogin = false;

    public TP_GPS()
    {
        // Activating makes Play Games the Social platform used by the calls below.
        PlayGamesPlatform.Activate();
    }

    public string Get_GPGS_ID()
    {
        return Social.localUser.id;
    }

    // Signs in from the setting popup's Google button
    public void LoginFromButton(UIButton button, PopupInformation info)
    {
        // Only success sets Global.bLogin; a failure is just logged.
        Social.localUser.Authenticate((bool success) => {
            if (success)
            {
                Global.bLogin = true;
            }
            else
            {
                Debug.Log("Google Login Failed");
            }
        });
    }

    public void ShowAchieveBoard()
    {
        Social.ShowAchievementsUI();
    }
}
