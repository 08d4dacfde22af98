// Stand-in for Google Play Games sign-in (a plain stand-in: no sign-in service is rebuilt). Once
// activated it is Social.Active; Authenticate succeeds with the user id the start or a test sets
// in SignInUserId, and fails while none is set. The achievements window is logged as asked for.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static string SignInUserId;
        public static readonly List<string> shown = new List<string>();
        string userId;

        public static PlayGamesPlatform Activate()
        {
            PlayGamesPlatform platform = new PlayGamesPlatform();
            Social.Active = platform;
            return platform;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return userId != null; } }
        public string id { get { return userId ?? string.Empty; } }

        public void Authenticate(Action<bool> callback)
        {
            userId = SignInUserId;
            callback(authenticated);
        }

        public string GetUserDisplayName() { return authenticated ? "Player " + userId : string.Empty; }
        public void ShowAchievementsUI()
        {
            shown.Add("achievements");
            Debug.Log("Google Achievements Show");
        }
    }
}
