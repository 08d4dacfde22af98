/*
 * Exercises CustomNetwork's account and data calls against the server that Scene starts once for
 * all tests, while each test gets a fresh device id. Most checks wait on log lines counted by
 * Logged and compare against a count taken before the call, so lines from earlier calls don't
 * count. Second devices come from NewDevice or a new CustomNetwork. Account creation, Google
 * linking, data upload and adoption, and shop and purchase calls can then be followed from both
 * sides.
 */
using System;
using Assets.Scripts;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class NetworkTests : Scene
{
    // Signs in to Google as TP_GPS does for the setting popup's button
    static void SignIn()
    {
        // Must leave Global.bLogin set, which the callers rely on.
        Global.pTP_GPS.LoginFromButton(null, null);
        Assert.True(Global.bLogin);
    }

    [Fact]
    public void VersionCheckAsksAnOlderClientToUpdate()
    {
        // At version 1.0.0, which is restored at the end, the server reports state 0 and asks for
        // no update.
        Network.VERSION_CHECK();
        Wait(() => Logged("receive Version Check") > 0);
        Assert.Equal(0, Global.pServerState.server_state);
        Assert.False(Global.bUpdateClient);

        // An older client version makes the answer set bUpdateClient.
        Application.version = "0.9.0";
        Network.VERSION_CHECK();
        Wait(() => Global.bUpdateClient);
        Application.version = "1.0.0";
    }

    [Fact]
    public void LoginCreatesTheAccountOnceThenLogsTheDeviceIn()
    {
        // Counts taken before the calls, so only lines from this test's login are compared.
        int created = Logged("receive Create Account"), known = Logged("receive Login Game");
        Login();
        int uuid = Data.pData.GetUUID();
        Assert.Equal(created + 1, Logged("receive Create Account"));

        // A second CustomNetwork on the same device id logs in without creating an account and
        // keeps the UUID.
        CustomNetwork again = new GameObject("CustomNetwork").AddComponent<CustomNetwork>();
        FrameLoop.Frame();
        again.SetAddress(server);
        again.LOGIN();
        Wait(() => again.IsLogin());
        Wait(() => Logged("receive Login Game") == known + 1);
        Assert.Equal(uuid, Data.pData.GetUUID());
        Assert.Equal(created + 1, Logged("receive Create Account"));
    }

    [Fact]
    public void CheckLoginAccountCallsBackAfterTheAnswer()
    {
        Login();
        bool called = false;
        // Without the server check, the callback runs at once, inside the call.
        Network.CHECK_LOGIN_ACCOUNT(false, () => called = true);
        Assert.True(called);

        int answers = Logged("receive Check Login Certification"), answersAtCall = -1;
        // With the check, it runs only after the answer is logged: -1 just after the call, then
        // the count one higher.
        Network.CHECK_LOGIN_ACCOUNT(true, () => answersAtCall = Logged("receive Check Login Certification"));
        Assert.Equal(-1, answersAtCall);
        Wait(() => answersAtCall >= 0);
        Assert.Equal(answers + 1, answersAtCall);
    }

    [Fact]
    public void ChangeLoginMovesTheAccountToTheGoogleId()
    {
        Login();
        int uuid = Data.pData.GetUUID();
        SignIn();
        bool answered = false;
        // The Google id is not linked yet, so the account query answers no.
        Network.IS_ACCOUNT(() => answered = true);
        Wait(() => answered);
        Assert.False(Network.IsAccount());

        // Linking moves the account to the Google id: the player ID becomes that id, the UUID
        // stays, PREFS_GPS_STATE is saved as 1 and the shop is loaded again.
        Network.CHANGE_LOGIN();
        Wait(() => Global.pTP_GPS.isLogin);
        Assert.Equal(PlayGamesPlatform.SignInUserId, Data.pData.GetID());
        Assert.Equal(uuid, Data.pData.GetUUID());
        Assert.Equal(1, PlayerPrefs.GetInt(Global.PREFS_GPS_STATE));
        Wait(() => Global.isUpdateShop);

        answered = false;
        Network.IS_ACCOUNT(() => answered = true);
        Wait(() => answered);
        Assert.True(Network.IsAccount());
    }

    [Fact]
    public void AnErrorResultStopsTheAnswer()
    {
        Login();
        SignIn();
        Network.CHANGE_LOGIN();
        Wait(() => Global.pTP_GPS.isLogin);

        // A second device cannot take the Google id that is already linked
        CustomNetwork second = NewDevice();
        // The second device's ID before its login, which the refused change must leave as it is.
        string device = Data.pData.GetID();
        Login();
        // 2 is ERROR_RESULT.EXIGST_GOOGLE_ACCOUNT
        int errors = Logged("Error Code : 2");
        // The first device already linked this Google id, so the change is refused.
        second.CHANGE_LOGIN();
        Wait(() => Logged("Error Code : 2") > errors);
        Assert.Equal(device, Data.pData.GetID());
    }

    [Fact]
    public void NoAnswerOrAnErrorKeepsTheAccount()
    {
        Login();
        SignIn();
        int uuid = Data.pData.GetUUID();
        // The error address replaces the /cert path of the server address with /none.
        string device = Data.pData.GetID(), error = server.Replace("/cert", "/none");
        // The account query gets no answer, then an error: the callback runs, no account is taken
        foreach (string address in new[] { "http://127.0.0.1:1/cert", error })
        {
            // The first address, port 1 on the local host, gets no answer; the second gets an
            // error.
            Network.SetAddress(address);
            bool answered = false;
            Network.IS_ACCOUNT(() => answered = true);
            Wait(() => answered);
            Assert.False(Network.IsAccount());
        }

        // The game server answers the data change with an error: the account stays
        Network.SetAddressGame(error);
        // An error answer from the game server is logged with code -1.
        int errors = Logged("Error Code : -1");
        Network.CHANGE_PLAYER_DATA(true);
        Wait(() => Logged("Error Code : -1") > errors);
        // The UUID and ID both stay as they were.
        Assert.Equal(new object[] { uuid, device }, new object[] { Data.pData.GetUUID(), Data.pData.GetID() });
    }

    [Fact]
    public void ChangePlayerDataUploadsThisDeviceOrAdoptsTheGoogleAccounts()
    {
        Login();
        SignIn();
        Data.pData.userData["Gem"] = 123;
        Data.SaveData();
        // With false, this device's data, 123 gems, is sent to the Google account.
        Network.CHANGE_PLAYER_DATA(false);
        Wait(() => Global.pTP_GPS.isLogin);
        int uuid = Data.pData.GetUUID();

        // A new device logs in with no gems; with true it takes the Google account's data, its 123
        // gems and the first UUID.
        NewDevice();
        Login();
        Assert.Equal(0, Data.pData.GetCash());
        Network.CHANGE_PLAYER_DATA(true);
        Wait(() => Data.pData.GetCash() == 123);
        Assert.Equal(uuid, Data.pData.GetUUID());
    }

    [Fact]
    public void UserDataUploadedByOneDeviceLoadsOnAnother()
    {
        Login();
        // sets counts the answers to SET_USER_DATA, so the wait sees this upload.
        int uuid = Data.pData.GetUUID(), sets = Logged("Receive Set User Data");
        Data.pData.userData["Gem"] = 77;
        Network.SET_USER_DATA();
        Wait(() => Logged("Receive Set User Data") > sets);

        NewDevice();
        Login();
        // Taking the first account's UUID makes GET_USER_DATA fetch its 77 gems, with data version
        // 1.
        Data.pData.SetUUID(uuid);
        Network.GET_USER_DATA();
        Wait(() => Data.pData.GetCash() == 77);
        Assert.Equal(1, Data.pData.GetDataVersion());
    }

    [Fact]
    public void GetUserDataUploadsWhenTheServerHasNoneOrOlder()
    {
        int sets = Logged("Receive Set User Data");
        // Asked before login, it waits for Login, finds no data on the server and uploads, so the
        // local version becomes 1.
        Network.GET_USER_DATA();
        Login();
        Wait(() => Logged("Receive Set User Data") > sets);
        Assert.Equal(1, Data.pData.GetDataVersion());
        // A second call uploads again and raises the version to 2.
        Network.GET_USER_DATA();
        Wait(() => Logged("Receive Set User Data") > sets + 1);
        Assert.Equal(2, Data.pData.GetDataVersion());
    }

    [Fact]
    public void ShopDataWaitsForLoginThenFillsTheShop()
    {
        // Asked before login, the shop stays empty through half a second of game time.
        Network.GET_SHOP_DATA();
        Play(0.5f);
        Assert.False(Global.isUpdateShop);
        Login();
        Wait(() => Global.isUpdateShop);
        // Five stamina, solution and gem goods each and seven special ones; the player gets seven
        // special items to match.
        Assert.Equal(new[] { 5, 5, 5, 7 }, new[] { Data.staminaShop.Count, Data.solutionShop.Count, Data.gemShop.Count, Data.specialShop.Count });
        Assert.Equal(7, Data.pData.specialItems.Count);

        // Loading it again, as a Google sign-in does, does not add the goods twice
        Global.isUpdateShop = false;
        Network.GET_SHOP_DATA();
        Wait(() => Global.isUpdateShop);
        Assert.Equal(5, Data.solutionShop.Count);
    }

    [Fact]
    public void SpecialPurchaseIsMarkedInThePlayerData()
    {
        int sets = Logged("receive Set Special Puarchase Data");
        // Called before login; its answer only comes after Login.
        Network.SET_SPECIAL_PURCHASE_DATA("lanraria_item_adremove");
        Login();
        Wait(() => Logged("receive Set Special Puarchase Data") > sets);
        Network.GET_SPECIAL_PURCHASE_DATA();
        Wait(() => Data.pData.SIIsPurchased("lanraria_item_adremove") && Global.isUpdateShop);
        // Only the purchased product is marked.
        Assert.False(Data.pData.SIIsPurchased("lanraria_donation_1"));
    }
}
