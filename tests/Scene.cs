using System;
using System.IO;
using System.Reflection;
using Firebase.DynamicLinks;
using Assets.Scripts;
using Firebase.Database;
using Firebase.Storage;
using GameServerStandIn;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh on a new device, with the objects the start builds, against
// the server stand-in and empty map database and bucket.
public abstract class Scene
{
    protected static readonly string server = GameServer.Start();
    protected readonly Start start;
    protected readonly StringWriter output = new StringWriter();

    protected Scene()
    {
        FrameLoop.Reset();
        // The link handlers of earlier scenes go with them
        typeof(DynamicLinks).GetField("DynamicLinkReceived", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        PlayerPrefs.DeleteAll();
        FirebaseDatabase.DefaultInstance.Reset();
        FirebaseStorage.BucketFolder = Directory.CreateTempSubdirectory().FullName;
        SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
        PlayGamesPlatform.SignInUserId = "g" + Guid.NewGuid().ToString("N");
        PlayGamesPlatform.Activate();
        SceneManager.LoadScene("MainScene");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Global.loadedObjects.Clear();
        GameEngine.loadedObjects.Clear();
        Global.bLogin = Global.isUpdateShop = Global.bQuestion = Global.isReward = Global.bDynamic = false;
        Global.pTP_GPS.isLogin = false;
        Global.nMode = Global.Mode.None;
        Data.staminaShop.Clear();
        Data.solutionShop.Clear();
        Data.gemShop.Clear();
        Data.specialShop.Clear();
        Data.pData = new PlayerData();
        Global.userData = new UserData(string.Empty, string.Empty, 0, string.Empty, string.Empty, string.Empty);
        start = new Start(server, output);
    }

    protected PopupInformation Setting { get { return start.setting; } }
    protected PopupManager Popups { get { return GameObject.Find("PopupManager").GetComponent<PopupManager>(); } }
    protected CustomNetwork Network { get { return Global.pNetwork; } }

    // Runs frames until the condition holds
    protected static void Wait(Func<bool> condition)
    {
        Assert.True(FrameLoop.RunUntil(condition), "timed out");
    }

    // Runs frames for the given seconds of game time
    protected static void Play(float seconds)
    {
        float end = Time.time + seconds;
        FrameLoop.RunUntil(() => Time.time >= end);
    }

    protected void Login()
    {
        Network.LOGIN();
        Wait(() => Network.IsLogin() && Data.pData.GetUUID() > 0 && Global.userData.userid == Data.pData.GetUUID().ToString());
    }

    // A second device: new device id, fresh player data and its own CustomNetwork
    protected CustomNetwork NewDevice()
    {
        SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
        Data.pData = new PlayerData();
        Global.pNetwork = new GameObject("CustomNetwork").AddComponent<CustomNetwork>();
        FrameLoop.Frame();
        Global.pNetwork.SetAddress(server);
        return Global.pNetwork;
    }

    // How many log lines so far contain the text
    protected static int Logged(string text)
    {
        return Debug.Lines().FindAll(l => l.Contains(text)).Count;
    }

    // The newest open popup's text
    protected static string Notice()
    {
        GameObject popup = Global.loadedObjects[Global.loadedObjects.Count - 1];
        return popup.GetComponent<PopupInformation>().Popup_txt_Notice.text;
    }
}
