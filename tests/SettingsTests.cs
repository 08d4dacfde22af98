/*
 * Presses the PopupManager handlers on the setting popup that Scene's Start builds. It checks
 * labels, sprites, saved PlayerPrefs, scene loads and the Global.loadedObjects stack of open
 * panels. Timed effects, such as fades, scene loads and the share reward, are checked by running
 * game time with Play on each side of the delay. Network steps log in first and read the user
 * record back through DBHelper. Shares and opened links are read from static lists that outlive a
 * test, so counts are taken before each action.
 */
using System;
using System.Linq;
using Assets.Scripts;
using GooglePlayGames;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SettingsTests : Scene
{
    [Fact]
    public void Profile_ShowsNameStatsAndPlayTime()
    {
        Global.userData.username = "Fox";
        Data.pData.playData["TotalRetries"] = 4;
        // 90061 seconds is 25 hours, 1 minute and 1 second, shown as 25h:01m:01s; hours run past
        // 24 with no day part.
        Data.pData.playData["TotalPlayed"] = 90061;
        Popups.Profile(Setting);
        Assert.Equal("Fox", Setting.Setting_txt_ProfileID.text);
        Assert.Equal("4", Setting.totalRetry.text);
        Assert.Equal("25h:01m:01s", Setting.totalPlayTime.text);
        Assert.Equal(Setting.SettingMenu[1], Global.loadedObjects.Last());
    }

    /// <summary>
    /// The four on/off buttons, in the order Toggle's index uses; SettingStrings_2 labels i and i +
    /// 4 belong to button i.
    /// </summary>
    UIButton[] Switches()
    {
        return new[] { Setting.BGMButton, Setting.SFXButton, Setting.RecordingButton, Setting.Setting_btn_Push };
    }

    [Fact]
    public void Options_ShowsVersionUserAndSettings()
    {
        Login();
        Popups.Options(Setting);
        // The label is Version followed by Application.version, 1.0.0 here.
        Assert.Equal("Version 1.0.0", Setting.Setting_txt_Version.text);
        Assert.Equal("User ID: " + Data.pData.GetUUID(), Setting.Setting_txt_UserInformation.text);
        Assert.Equal("English", Setting.Setting_txt_Language.text);
        Assert.Equal("Ico_English", Setting.LanguageCountryFlag.spriteName);
        // By default all four switches are on, and medium quality is selected, marked with the
        // rect sprite.
        Assert.All(Switches(), b => Assert.Equal(Global.ON_Img, b.GetComponent<UISprite>().spriteName));
        Assert.Equal("Btn_option_medium_rect_on", Setting.Setting_btn_Quality_Medium.normalSprite);
    }

    [Fact]
    public void Options_SignedInAndSettingsOff()
    {
        // Authenticating signs in the platform user; with no Login, the UUID shown is 0.
        Social.localUser.Authenticate(ok => { });
        Global.pTP_GPS.isLogin = true;
        Global.isBGM = Global.isSFX = Global.isRecording = Data.bNotify = false;
        Global.bResolutionMode = 1;
        Popups.Options(Setting);
        // The Google name is Player plus the sign-in id, with six spaces before User ID.
        Assert.Equal("Google: Player " + PlayGamesPlatform.SignInUserId + "      User ID: 0", Setting.Setting_txt_UserInformation.text);
        Assert.False(Setting.Setting_btn_Google.enabled);
        Assert.All(Switches(), b => Assert.Equal(Global.OFF_Img, b.GetComponent<UISprite>().spriteName));
        // bResolutionMode 1 selects High, marked with the round sprite.
        Assert.Equal("Btn_option_medium_round_on", Setting.Setting_btn_Quality_High.normalSprite);
    }

    [Fact]
    public void SetGraphicQuality_SavesModeAndLevel()
    {
        int level = QualitySettings.GetQualityLevel();
        // The choice is read from the button object's name: Resolution_Low gives mode 2, saved as
        // Resolution, and quality level 0.
        Popups.SetGraphicQuality(new GameObject("Resolution_Low"), Setting);
        Assert.Equal(2, Global.bResolutionMode);
        Assert.Equal(2, PlayerPrefs.GetInt("Resolution"));
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal("Btn_option_medium_round_on", Setting.Setting_btn_Quality_Low.normalSprite);
        Popups.SetGraphicQuality(new GameObject("Resolution_High"), Setting);
        // Resolution_High gives quality level 1; the level read at the start is then put back.
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        QualitySettings.SetQualityLevel(level);
    }

    [Fact]
    public void Share_OpensSharePanel()
    {
        Popups.Options(Setting);
        Popups.Share(Setting);
        // Share pushes panel 3 above options panel 2 and hides panel 2.
        Assert.Equal(new[] { Setting.SettingMenu[2], Setting.SettingMenu[3] }, Global.loadedObjects);
        Assert.Equal(new[] { false, true }, new[] { Setting.SettingMenu[2].activeSelf, Setting.SettingMenu[3].activeSelf });
    }

    [Fact]
    public void ShareToSocial_SharesToEachNetwork()
    {
        // The same share text goes to every network.
        string text = Global.Strings[8][1];
        foreach (string button in new[] { "btn_ShareFacebook", "btn_ShareTwitter", "btn_ShareInstagram", "btn_ShareEtc" })
        {
            // The network is chosen from the button object's name.
            Popups.ShareToSocial(new GameObject(button));
        }
        // Shared.results is static and keeps earlier shares, so only the last four are taken.
        var shared = Shared.results.Skip(Shared.results.Count - 4).ToArray();
        Assert.Equal(new[] { "Facebook", "Twitter", "Instagram", "Media" }, shared.Select(r => r.network));
        // The other-apps share puts a caption before the text, joined by a space in the stub's
        // ShareMedia.
        Assert.Equal(new[] { text, text, text, "Share Stellar Fox! " + text }, shared.Select(r => r.text));
        // Only Instagram gets an image.
        Assert.NotNull(shared[2].image);
    }

    [Fact]
    public void ShareReward_GivesGemsOnceAfter3s()
    {
        Popups.ShareToSocial(new GameObject("btn_ShareTwitter"));
        // The 300-gem share reward comes three seconds after sharing: nothing at 2.8 s, all of it
        // by 3.2 s.
        Play(2.8f);
        Assert.Equal(0, Data.pData.GetCash());
        Play(0.4f);
        Assert.Equal(300, Data.pData.GetCash());
        // The saved PlayerData has shared set, and a second share pays nothing.
        Assert.True(JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData")).shared);
        Popups.ShareToSocial(new GameObject("btn_ShareFacebook"));
        Play(3.2f);
        Assert.Equal(300, Data.pData.GetCash());
    }

    [Fact]
    public void Offline_ShareFacebookGoogleLogin_NoticeOnly()
    {
        int shared = Shared.results.Count, urls = Application.openedURLs.Count;
        // With no connection, each of the three actions shows only the offline notice.
        Application.internetReachability = NetworkReachability.NotReachable;
        Popups.ShareToSocial(new GameObject("btn_ShareFacebook"));
        Popups.Facebook(Setting);
        Popups.GoogleLogin(Setting.Setting_btn_Google, Setting);
        Play(3.2f);
        Assert.Equal(Enumerable.Repeat(Global.Strings[2][1], 3), Global.loadedObjects.Select(p => p.GetComponent<PopupInformation>().Popup_txt_Notice.text));
        // Nothing is shared, no link is opened, no gems are given even after the reward delay, and
        // there is no login.
        Assert.Equal(new[] { shared, urls, 0 }, new[] { Shared.results.Count, Application.openedURLs.Count, Data.pData.GetCash() });
        Assert.False(Global.bLogin);
    }

    [Fact]
    public void SettingBackButton_FadesAndPopsTopPanel()
    {
        Popups.Options(Setting);
        // The back button pops the stack at once, but the panel stays active until its fade ends
        // within 0.3 s.
        Popups.SettingBackButton(Setting);
        Assert.Empty(Global.loadedObjects);
        Assert.True(Setting.SettingMenu[2].activeSelf);
        Play(0.3f);
        Assert.False(Setting.SettingMenu[2].activeSelf);
    }

    [Fact]
    public void LanguageClose_FadesAndPopsPanel()
    {
        // Pushed by hand, since only closing is tested here.
        Global.loadedObjects.Add(Setting.SettingMenu[4]);
        Popups.LanguageClose(Setting);
        Assert.Empty(Global.loadedObjects);
        Play(0.3f);
        Assert.False(Setting.SettingMenu[4].activeSelf);
    }

    [Fact]
    public void StoryChapters_OpenAndClose()
    {
        Popups.Options(Setting);
        // Hidden first, so the check proves that SelectStoryChapter shows it.
        Setting.SettingMenu[5].SetActive(false);
        Popups.SelectStoryChapter(Setting);
        Assert.Equal(new[] { Setting.SettingMenu[2], Setting.SettingMenu[5] }, Global.loadedObjects);
        Assert.True(Setting.SettingMenu[5].activeSelf);
        // Closing pops panel 5 and hides it after the fade.
        Popups.StoryClose(Setting);
        Play(0.3f);
        Assert.Equal(new[] { Setting.SettingMenu[2] }, Global.loadedObjects);
        Assert.False(Setting.SettingMenu[5].activeSelf);
    }

    [Fact]
    public void ChangeCountry_OpenAndClose()
    {
        Popups.Profile(Setting);
        // Country panel 6 goes above profile panel 1.
        Popups.ChangeCountry(Setting);
        Assert.Equal(new[] { Setting.SettingMenu[1], Setting.SettingMenu[6] }, Global.loadedObjects);
        Popups.CountryClose(Setting);
        Play(0.3f);
        Assert.Equal(new[] { Setting.SettingMenu[1] }, Global.loadedObjects);
        Assert.False(Setting.SettingMenu[6].activeSelf);
    }

    [Fact]
    public void ViewStory_LoadsSceneAfterFade()
    {
        // Chapter 0 loads Prologue after a delay between 0.3 and 0.6 s.
        Popups.ViewStory(0);
        Play(0.3f);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Play(0.3f);
        Assert.Equal("Prologue", SceneManager.GetActiveScene().name);
        // Chapter 3 loads StoryScene and stores 2, one less than the argument, in
        // nViewStoryChapter.
        Popups.ViewStory(3);
        Play(0.6f);
        Assert.Equal("StoryScene", SceneManager.GetActiveScene().name);
        Assert.Equal(2, Global.nViewStoryChapter);
    }

    [Fact]
    public void Credit_LoadsSceneAfterWait()
    {
        Popups.Credit();
        // The credit scene loads after Popup_WaitTime: not 0.1 s before it, but by 0.1 s after.
        Play(Global.Popup_WaitTime - 0.1f);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Play(0.2f);
        Assert.Equal("Credit", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void UserName_SavedOrAskedFor()
    {
        Login();
        // ChangeUserName selects the name input for typing.
        Popups.ChangeUserName(Setting.UserName);
        Assert.True(Setting.UserName.isSelected);
        Setting.UserName.value = "Fox";
        // SetUserName shows the name in the profile label and saves it to the user record.
        Popups.SetUserName(Setting);
        Assert.Equal("Fox", Setting.Setting_txt_ProfileID.text);
        UserData saved = null;
        Singleton<DBHelper>.Instance.getUserData(Data.pData.GetUUID().ToString(), user => saved = user);
        Wait(() => saved != null);
        Assert.Equal("Fox", saved.username);
        Setting.UserName.value = string.Empty;
        // An empty name brings a notice asking for one and keeps the old name.
        Popups.SetUserName(Setting);
        Assert.Equal("Please enter a name.", Notice());
        Assert.Equal("Fox", Global.userData.username);
    }

    [Fact]
    public void Login_LoadsTheRecord_NameChangeKeepsIt()
    {
        Login();
        // A first login's record has country us and no stars.
        Assert.Equal(new[] { "us", "0" }, new[] { Global.userData.country, Global.userData.star.ToString() });
        string uuid = Data.pData.GetUUID().ToString();
        // The user record is overwritten in the database with a new name, country kr and 5 stars.
        Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("user/" + uuid).SetRawJsonValueAsync("{\"userid\":\"" + uuid + "\",\"username\":\"Zed\",\"star\":5,\"gem\":0,\"photo\":\"\",\"country\":\"kr\",\"email\":\"\"}");
        CustomNetwork again = new GameObject("CustomNetwork").AddComponent<CustomNetwork>();
        FrameLoop.Frame();
        again.SetAddress(server);
        // A login through a new CustomNetwork reads that record into Global.userData.
        again.LOGIN();
        Wait(() => Global.userData.username == "Zed");
        Popups.Profile(Setting);
        Assert.Equal(new[] { "Zed", "kr", "5" }, new[] { Setting.Setting_txt_ProfileID.text, Setting.CountryFlag.spriteName, Setting.totalCustomMapStars.text });
        Setting.UserName.value = "Alice";
        Popups.SetUserName(Setting);
        UserData saved = null;
        Singleton<DBHelper>.Instance.getUserData(uuid, user => saved = user);
        Wait(() => saved != null);
        // Renaming keeps the record's country and stars.
        Assert.Equal(new[] { "Alice", "kr", "5" }, new[] { saved.username, saved.country, saved.star.ToString() });
    }

    [Fact]
    public void UserName_InGameSceneClosesThePopupAndPublishesAgain()
    {
        Login();
        // Sets up a map editor session: a local NameMap file, GameScene loaded, and a publish
        // popup and a name popup on GameEngine's stack.
        Global.sCurrentFile = "NameMap";
        System.IO.Directory.CreateDirectory(Level_IO.CustomMapFolder());
        System.IO.File.WriteAllText(Level_IO.CustomMapFolder() + "NameMap.xml", "<Level/>");
        SceneManager.LoadScene("GameScene");
        GameObject publish = new GameObject("PublishPopup"), name = new GameObject("NamePopup");
        GameEngine.loadedObjects.AddRange(new[] { publish, name });
        GameEngine.engine.Publish_MapEditor.SetActive(false);
        Setting.UserName.value = "Fox";
        Popups.SetUserName(Setting);
        // The name popup is hidden at once; publishing then runs again and leaves only the
        // published popup on the stack.
        Assert.False(name.activeSelf);
        Wait(() => GameEngine.engine.Publish_MapEditor.activeSelf);
        Assert.Equal(new[] { GameEngine.engine.Publish_MapEditor }, GameEngine.loadedObjects);
    }

    // Presses switch i off and on again, checking sprites, label alphas, state and saved value
    void Toggle(Action<UISprite, UIButton, PopupInformation> handler, int i, Func<bool> state, Func<string> saved)
    {
        UIButton button = Switches()[i];
        // The switches start on, so the first press turns one off and the second turns it back on.
        foreach (bool on in new[] { false, true })
        {
            handler(button.GetComponent<UISprite>(), button, Setting);
            string sprite = on ? Global.ON_Img : Global.OFF_Img;
            Assert.Equal(new[] { sprite, sprite, on.ToString() }, new[] { button.GetComponent<UISprite>().spriteName, button.normalSprite, saved() });
            // The switch's own label is at full alpha when on and half when off; label i + 4 is
            // the reverse.
            Assert.Equal(new[] { on ? 1f : 0.5f, on ? 0.5f : 1f }, new[] { Setting.SettingStrings_2[i].color.a, Setting.SettingStrings_2[i + 4].color.a });
            Assert.Equal(on, state());
        }
    }

    [Fact]
    public void BGMOnOff_FlipsAndSaves()
    {
        // The BGM state is read from whether the BGM source is enabled.
        Toggle(Popups.BGMOnOff, 0, () => MainSound.BGM.enabled, () => PlayerPrefs.GetString("BGM"));
    }

    [Fact]
    public void SFXOnOff_FlipsAndSaves()
    {
        Toggle(Popups.SFXOnOff, 1, () => Global.isSFX, () => PlayerPrefs.GetString("SFX"));
    }

    [Fact]
    public void VideoRecordingOnOff_FlipsAndSaves()
    {
        Toggle(Popups.VideoRecordingOnOff, 2, () => Global.isRecording, () => PlayerPrefs.GetString("Recording"));
    }

    [Fact]
    public void Push_FlipsAndSaves()
    {
        // Push is saved as an int, 1 for on, turned into True or False to compare with
        // on.ToString().
        Toggle(Popups.Push, 3, () => Data.bNotify, () => (PlayerPrefs.GetInt("Notify") == 1).ToString());
    }

    [Fact]
    public void Contact_OpensEscapedMail()
    {
        Login();
        Popups.Contact();
        string url = Application.openedURLs.Last();
        // Subject and body are percent-escaped, with %20 for spaces and %0A for line breaks.
        Assert.StartsWith("mailto:support@game-help.example?subject=Inquiry&body=Please%20write%20your%20inquiry%20here.%0A", url);
        Assert.Contains("UserID%20%3A%20" + Data.pData.GetUUID() + "%0A", url);
        // No raw space and no plus sign anywhere, so spaces are never written as +.
        Assert.False(url.Contains('+') || url.Contains(' '));
    }

    [Fact]
    public void Facebook_OpensPageOrApp_GemsOnce()
    {
        int gold = Global.userData.gem;
        // With the app's package not listed as installed, the web page opens; the first visit
        // gives 300 gems, sets the gold label to the old gem count plus 300 and saves liked.
        Popups.Facebook(Setting);
        Assert.Equal("https://www.facebook.com/examplegamepage", Application.openedURLs.Last());
        Assert.Equal(300, Data.pData.GetCash());
        Assert.Equal((gold + 300).ToString(), Setting.Setting_txt_GoldPoint.text);
        Assert.True(JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData")).liked);
        // With the package listed, the page opens in the app instead.
        AndroidJavaObject.installedPackages.Add("com.facebook.katana");
        Popups.Facebook(Setting);
        AndroidJavaObject.installedPackages.Remove("com.facebook.katana");
        Assert.Equal("fb://page/YOUR_FACEBOOK_PAGE_ID", Application.openedURLs.Last());
        // No second reward comes, even after waiting.
        Play(1.2f);
        Assert.Equal(300, Data.pData.GetCash());
    }

    [Fact]
    public void EveryPlay_ShowsEveryplay()
    {
        int shown = Everyplay.shown;
        Popups.EveryPlay();
        Assert.Equal(shown + 1, Everyplay.shown);
    }

    [Fact]
    public void GoogleAchivement_ShowsAchievements()
    {
        int shown = PlayGamesPlatform.shown.Count;
        Popups.GoogleAchivement();
        Assert.Equal(shown + 1, PlayGamesPlatform.shown.Count);
    }

    [Fact]
    public void Restore_NoticeBySignIn()
    {
        // Signed out, Restore shows Strings[2][4]; once signed in, it shows Strings[2][3].
        Popups.Restore(Setting);
        Assert.Equal(Global.Strings[2][4], Notice());
        Social.localUser.Authenticate(ok => { });
        Popups.Restore(Setting);
        Assert.Equal(Global.Strings[2][3], Notice());
    }

    [Fact]
    public void GoogleLogin_NewAccount_ChangesToGoogleId()
    {
        Login();
        int uuid = Data.pData.GetUUID();
        Popups.Options(Setting);
        // Linking a new Google id keeps the UUID, shows the Google name and leaves options as the
        // only open panel.
        Popups.GoogleLogin(Setting.Setting_btn_Google, Setting);
        Wait(() => Global.pTP_GPS.isLogin);
        Assert.Equal(PlayGamesPlatform.SignInUserId, Data.pData.GetID());
        Assert.Equal(uuid, Data.pData.GetUUID());
        Assert.StartsWith("Google: ", Setting.Setting_txt_UserInformation.text);
        Assert.Equal(new[] { Setting.SettingMenu[2] }, Global.loadedObjects);
    }

    [Fact]
    public void GoogleLogin_AccountWithData_YesLoadsIt()
    {
        string google = PlayGamesPlatform.SignInUserId;
        Login();
        int uuid = Data.pData.GetUUID();
        Data.pData.userData["Gem"] = 777;
        Network.SET_USER_DATA();
        // Runs frames until nothing is pending, so the upload is done before linking.
        FrameLoop.RunUntilIdle();
        Popups.GoogleLogin(Setting.Setting_btn_Google, Setting);
        Wait(() => Global.pTP_GPS.isLogin);

        // A second device signs in with the same Google account
        PopupInformation setting = new SettingsTests().Setting;
        // new SettingsTests() ran Scene's constructor again, giving a fresh device, player data
        // and setting popup, along with a new random Google id, which is put back here.
        PlayGamesPlatform.SignInUserId = google;
        Login();
        Popups.Options(setting);
        Popups.GoogleLogin(setting.Setting_btn_Google, setting);
        Wait(() => Global.loadedObjects.Count == 2);
        // Strings[2][9] asks about the account's data; Yes is pressed by running its onClick.
        Assert.Equal(Global.Strings[2][9], Notice());
        EventDelegate.Execute(Global.loadedObjects[1].GetComponent<PopupInformation>().Popup_btn_Yes.onClick);
        Wait(() => Global.pTP_GPS.isLogin);
        // The device takes the first device's 777 gems, UUID and Google id, and options is the
        // only open panel.
        Assert.Equal(777, Data.pData.GetCash());
        Assert.Equal(uuid, Data.pData.GetUUID());
        Assert.Equal(google, Data.pData.GetID());
        Assert.Equal(new[] { setting.SettingMenu[2] }, Global.loadedObjects);
    }
}
