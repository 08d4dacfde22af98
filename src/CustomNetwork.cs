/*
 * Talks to two HTTP endpoints: a certification server, and a game server whose address the login
 * or account reply supplies. Each request is a form post whose "index" field picks the request and
 * whose "data" field carries JSON. Public upper-case methods start coroutines that build the
 * payload, wait for the WWW response and pass its text to a Get_ handler. Each handler parses the
 * text with SimpleJSON and updates Data.pData, Global state or PlayerPrefs. Requests that need a
 * uuid wait on WaitForLogin until mIsLogin is set by the login chain. Player data travels
 * AES-encrypted and Base64-encoded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using SimpleJSON;

#region Json Schema
/// <summary>
/// Request payloads serialized with JsonUtility.ToJson, so each field name becomes the JSON key the
/// server reads and renaming a field changes the request sent.
/// </summary>
public class Data_id
{
    public string id;
}

public class Data_uuid
{
    public int uuid;
}

public class Data_Login
{
    public string id;
    public int uuid;
}

/// <summary>
/// Both defaults are replaced in WaitForCheckLoginAccount before serialization.
/// </summary>
public class Data_CheckLogin
{
    public string id = "";
    public string gid = "";
}

public class Data_CreateAccount
{
    public string id;
    public int uuid;
}

public class Data_ChangeLogin
{
    public string device_id = "";
    public string google_id = "";
    public int uuid;
}

/// <summary>
/// When setting is true, uuid, user_data and version keep their zero or empty values; when false,
/// they carry the local save (see WaitForChangePlayerData).
/// </summary>
public class Data_ChangePlayerData
{
    public string google_id = "";
    public string device_id = "";
    public bool setting = true;
    public int uuid = 0;
    public string user_data = "";
    public int version = 0;
}

/// <summary>
/// user_data holds the Base64 ciphertext from AESEncrypt256, and version holds the local data
/// version cast to int.
/// </summary>
public class Data_UserData
{
    public int uuid;
    public int version = 0;
    public string user_data = "";
}

public class Data_SpecialPurchaseData
{
    public int uuid;
    public string pid;
}
#endregion

public class CustomNetwork : MonoBehaviour
{
    /// <summary>
    /// Gates the "=====&gt;" trace logs and CheckErrorCode's logging; the unconditional Debug.Log
    /// calls ignore it.
    /// </summary>
    public bool debug = true;
    /// <summary>
    /// Start assigns the default certification address, so a SetAddress call made before Start runs
    /// is overwritten.
    /// </summary>
    string mServerAddress_cer;
    /// <summary>
    /// Filled by the Login reply (Get_Login), the Is Account reply or SetAddressGame; it must hold
    /// an address before any request that posts to the game server.
    /// </summary>
    string mServerAddress_game;
    /// <summary>
    /// Read by WaitForLogin; set true in Get_Login for existing accounts or when the Create Account
    /// reply arrives, and set back to false before a re-login in Get_ChangeLogin and
    /// Get_ChangePlayerData.
    /// </summary>
    private bool mIsLogin = false;
    /// <summary>
    /// Holds only the outcome of the latest Is Account reply.
    /// </summary>
    private bool mIsAccount = false;

    public delegate void Callback_None();
    /// <summary>
    /// These one-shot callbacks are invoked and then cleared when a Login Game or Create Account
    /// response arrives; call_pid is passed to call_uuid_pid together with the uuid.
    /// </summary>
    private Callback_None call_none = null;
    public delegate void Callback_uuid(int id);
    private Callback_uuid call_uuid = null;
    public delegate void Callback_uuid_pid(int id, string pid);
    private Callback_uuid_pid call_uuid_pid = null;
    private string call_pid;

    void Start()
    {
        mServerAddress_cer = "https://cert-server.example/index.php";
    }

    public void SetAddress(string address)
    {
        mServerAddress_cer = address;
    }
    public void SetAddressGame(string address)
    {
        mServerAddress_game = address;
    }
    public bool IsLogin()
    {
        return mIsLogin;
    }
    public bool IsAccount()
    {
        return mIsAccount;
    }

    #region Custom Functions
    public void VERSION_CHECK()
    {
        Version_Check();
    }
    /// <summary>
    /// Login returns at once while mIsLogin is true, so a re-login needs mIsLogin cleared first, as
    /// the change handlers do.
    /// </summary>
    public void LOGIN()
    {
        Debug.Log("Login ID :" + Data.pData.GetID());
        Login(Data.pData.GetID());                    // 로그인
    }

    /// <summary>
    /// With check false the callback runs immediately and no request is sent; with check true it
    /// runs after the check reply is handled.
    /// </summary>
    public void CHECK_LOGIN_ACCOUNT(bool check, Callback_None call = null)
    {
        if(check)
        {
            Check_Login_Account(call);
        }
        else
        {
            if (call != null) call();
        }
    }

    public void IS_ACCOUNT(Callback_None call)
    {
        Is_Account(call);
    }

    public void CHANGE_LOGIN()
    {
        Change_Login();                      // 로그인 정보 갱신
    }
    /// <summary>
    /// Restores normal time scale before sending; Get_ChangePlayerData sets it again once the reply
    /// arrives.
    /// </summary>
    public void CHANGE_PLAYER_DATA(bool setting)
    {
        Time.timeScale = 1.0f;
        Change_Player_Data(setting);
    }
    /// <summary>
    /// When not logged in, the request is deferred until mIsLogin becomes true; the lambda reads
    /// the uuid only when it runs, so it sends the uuid stored by the login reply rather than the
    /// current one.
    /// </summary>
    public void GET_USER_DATA()
    {
        if (IsLogin())
        {
            Get_User_Data(Data.pData.GetUUID());
        }
        else
        {
            StartCoroutine(WaitForLogin(()=> {
                Get_User_Data(Data.pData.GetUUID());
            }));
        }
    }
    public void SET_USER_DATA()
    {
        if(IsLogin())
        {
            Set_User_Data(Data.pData.GetUUID());
        }
        else
        {
            StartCoroutine(WaitForLogin(() => {
                Set_User_Data(Data.pData.GetUUID());
            }));
        }
    }
    public void GET_SHOP_DATA()
    {
        if(IsLogin())
        {
            Get_Shop_Data();
        }
        else
        {
            StartCoroutine(WaitForLogin(() => {
                Get_Shop_Data();
            }));
        }
    }
    /// <summary>
    /// The pid is captured by the closure, so a deferred request still sends the value given here.
    /// </summary>
    public void SET_SPECIAL_PURCHASE_DATA(string pid)
    {
        Debug.Log("Test1");
        if (IsLogin())
        {
            Set_Special_Purchase_Data(Data.pData.GetUUID(), pid);
        }
        else
        {
            StartCoroutine(WaitForLogin(() => {
                Set_Special_Purchase_Data(Data.pData.GetUUID(), pid);
            }));
        }
    }
    public void GET_SPECIAL_PURCHASE_DATA()
    {
        if (IsLogin())
        {
            Get_Special_Purchase_Data(Data.pData.GetUUID());
        }
        else
        {
            StartCoroutine(WaitForLogin(() => {
                Get_Special_Purchase_Data(Data.pData.GetUUID());
            }));
        }
    }

    /// <summary>
    /// Polls once per frame with no timeout; if login never succeeds, the coroutine keeps running
    /// until it is stopped or the behaviour is destroyed. The WaitForLogin(string) overload below
    /// sends the login request instead; the argument type selects which one runs.
    /// </summary>
    IEnumerator WaitForLogin(Callback_None call)
    {
        while(true)
        {
            if(IsLogin())
            {
                call();
                break;
            }
            yield return null;
        }
    }
    #endregion

    void Version_Check()
    {
        StartCoroutine(WaitForVersion_Check());
    }

    /// <summary>
    /// Certification request index 1, which carries no data field.
    /// </summary>
    IEnumerator WaitForVersion_Check()
    {
        WWWForm form = new WWWForm();
        form.AddField("index", "1");
       
        WWW www = new WWW(mServerAddress_cer, form);
        yield return www;
        if(debug) Debug.Log("=================> receive Version Check");
        Get_VersionCheck(www.text);
    }
    /// <summary>
    /// A repeated call while logged in sends nothing.
    /// </summary>
    void Login(string id)
    {
        if(IsLogin()) 
        {
            return;
        }
        if(debug) Debug.Log("=================> send Login");
        StartCoroutine(WaitForLogin(id));
    }

    /// <summary>
    /// Posts the stored ID to the certification server as index 2; the reply decides between
    /// creating an account and logging into the game server.
    /// </summary>
    IEnumerator WaitForLogin(string id)
    {
        Data_id data = new Data_id();
        data.id = id;

        WWWForm form = new WWWForm();
        form.AddField("index", "2");
        form.AddField("data", JsonUtility.ToJson(data));
        
        WWW www = new WWW(mServerAddress_cer, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Login Certification");
        Get_Login(www.text);
    }
    /// <summary>
    /// Sends both the stored ID and the Play Games ID.
    /// </summary>
    void Check_Login_Account(Callback_None call)
    {
        if(debug) Debug.Log("=================> send Check Login Account");
        StartCoroutine(WaitForCheckLoginAccount(Data.pData.GetID(), Global.pTP_GPS.Get_GPGS_ID(), call));
    }
    /// <summary>
    /// Certification index 5; the callback runs after the reply whatever its result.
    /// </summary>
    IEnumerator WaitForCheckLoginAccount(string id, string gid, Callback_None call)
    {
        Data_CheckLogin data = new Data_CheckLogin();
        data.id = id;
        data.gid = gid;

        WWWForm form = new WWWForm();
        form.AddField("index", "5");
        form.AddField("data", JsonUtility.ToJson(data));
       
        WWW www = new WWW(mServerAddress_cer, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Check Login Certification");
        Get_CheckLogin(www.text);

        if (call != null) call();
    }
    void Is_Account(Callback_None call)
    {
        if (debug) Debug.Log("=================> send Is Account");
        StartCoroutine(WaitForIsAccount(call));
    }
    /// <summary>
    /// Certification index 4 keyed by the Play Games ID. call is invoked without a null check, so
    /// callers must pass a callback.
    /// </summary>
    IEnumerator WaitForIsAccount(Callback_None call)
    {
        Data_id data = new Data_id();
        data.id = Global.pTP_GPS.Get_GPGS_ID();

        WWWForm form = new WWWForm();
        form.AddField("index", "4");
        form.AddField("data", JsonUtility.ToJson(data));

        WWW www = new WWW(mServerAddress_cer, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Is Account");
        Get_IsAccount(www.text);

        call();
    }
    void Change_Login()
    {
        if (debug) Debug.Log("=================> send Change Login");
        StartCoroutine(WaitForChangeLogin());
    }
    /// <summary>
    /// Certification index 3 links the device ID, the Play Games ID and the current uuid.
    /// </summary>
    IEnumerator WaitForChangeLogin()
    {
        Data_ChangeLogin data = new Data_ChangeLogin();
        data.device_id = SystemInfo.deviceUniqueIdentifier;
        data.google_id = Global.pTP_GPS.Get_GPGS_ID();
        data.uuid = Data.pData.GetUUID();

        WWWForm form = new WWWForm();
        form.AddField("index", "3");
        form.AddField("data", JsonUtility.ToJson(data));
       
        WWW www = new WWW(mServerAddress_cer, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Change Login");
        Get_ChangeLogin(www.text);
    }
    void Change_Player_Data(bool setting)
    {
        if (debug) Debug.Log("=================> send Change Player Data");
        StartCoroutine(WaitForChangePlayerData(setting));
    }
    /// <summary>
    /// Game-server index 17. With setting true, only the two IDs identify the player; otherwise the
    /// current uuid, the encrypted PlayerPrefs save and the data version are sent too.
    /// </summary>
    IEnumerator WaitForChangePlayerData(bool setting)
    {
        Data_ChangePlayerData data = new Data_ChangePlayerData();
        data.google_id = Global.pTP_GPS.Get_GPGS_ID();
        data.device_id = SystemInfo.deviceUniqueIdentifier;
        data.setting = setting;
        if(setting)
        {
            data.uuid = 0;
            data.user_data = string.Empty;
            data.version = 0;
        }
        else
        {
            data.uuid = Data.pData.GetUUID();
            data.user_data = AESEncrypt256(PlayerPrefs.GetString("PlayerData"), "YOUR_32_CHARACTER_AES_KEY_HERE!!");
            data.version = (int)Data.pData.GetDataVersion();
        }
        

        WWWForm form = new WWWForm();
        form.AddField("index", "17");
        form.AddField("data", JsonUtility.ToJson(data));
        
        WWW www = new WWW(mServerAddress_game, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Change Player Data");
        Get_ChangePlayerData(www.text);
    }
    void Login_Game(int uuid)
    {
        if (debug) Debug.Log("=================> send Login Game");
        StartCoroutine(WaitForLoginGame(uuid));
    }
    /// <summary>
    /// Game-server index 2. Pending callbacks fire before Get_Basic parses the reply, so they run
    /// even when the reply carries an error code.
    /// </summary>
    IEnumerator WaitForLoginGame(int uuid)
    {
        Data_uuid data = new Data_uuid();
        data.uuid = uuid;

        WWWForm form = new WWWForm();
        form.AddField("index", "2");
        form.AddField("data", JsonUtility.ToJson(data));
       
        WWW www = new WWW(mServerAddress_game, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Login Game");
        if (call_uuid != null)
        {
            call_uuid(Data.pData.GetUUID());
            call_uuid = null;
        }
        if (call_none != null)
        {
            call_none();
            call_none = null;
        }
        if(call_uuid_pid != null)
        {
            call_uuid_pid(Data.pData.GetUUID(), call_pid);
            call_pid = string.Empty;
            call_uuid_pid = null;
        }
        Get_Basic(www.text);
    }
    /// <summary>
    /// Also skipped while logged in. Get_Login calls this only on the new-account branch, where
    /// mIsLogin is still false.
    /// </summary>
    void Create_Account(string id, int uuid)
    {
        if(IsLogin()) 
        {
            return;
        }
        if(debug) Debug.Log("=================> send Create Account");
        StartCoroutine(WaitForCreateAccount(id, uuid));
    }
    /// <summary>
    /// Game-server index 3. mIsLogin becomes true as soon as any reply arrives, which releases
    /// every WaitForLogin waiter before the result code is checked.
    /// </summary>
    IEnumerator WaitForCreateAccount(string id, int uuid)
    {
        Data_CreateAccount data = new Data_CreateAccount();
        data.id = id;
        data.uuid = uuid;

        WWWForm form = new WWWForm();
        form.AddField("index", "3");
        form.AddField("data", JsonUtility.ToJson(data));
       
        WWW www = new WWW(mServerAddress_game, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Create Account");
        mIsLogin = true;
        if (call_uuid != null)
        {
            call_uuid(Data.pData.GetUUID());
            call_uuid = null;
        }
        if (call_none != null)
        {
            call_none();
            call_none = null;
        }
        if (call_uuid_pid != null)
        {
            call_uuid_pid(Data.pData.GetUUID(), call_pid);
            call_pid = string.Empty;
            call_uuid_pid = null;
        }
        Get_Basic(www.text);
    }
    void Get_User_Data(int uuid)
    {
        if(debug) Debug.Log("=================> send Get User Data");
        StartCoroutine(WaitForGetUserData(uuid));
    }
    IEnumerator WaitForGetUserData(int uuid)
    {
        Data_uuid data = new Data_uuid();
        data.uuid = uuid;

        WWWForm form = new WWWForm();
        form.AddField("index", "10");
        form.AddField("data", JsonUtility.ToJson(data));
        
        WWW www = new WWW(mServerAddress_game, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Get User Data");
        Get_GetUserData(www.text);
    }
    void Set_User_Data(int uuid)
    {
        if(debug) Debug.Log("=================> send Set User Data");
        StartCoroutine(WaitForSetUserData(uuid));
    }
    /// <summary>
    /// Player_IO.Save runs first so the "PlayerData" string read below reflects current state
    /// before it is encrypted.
    /// </summary>
    IEnumerator WaitForSetUserData(int uuid)
    {
        Data_UserData data = new Data_UserData();
        data.uuid = uuid;
        Assets.Scripts.Player_IO.Save();
        data.version = (int)Data.pData.GetDataVersion();
        data.user_data = AESEncrypt256(PlayerPrefs.GetString("PlayerData"), "YOUR_32_CHARACTER_AES_KEY_HERE!!");
        
        WWWForm form = new WWWForm();
        form.AddField("index", "11");
        form.AddField("data", JsonUtility.ToJson(data));
        
        WWW www = new WWW(mServerAddress_game, form);
        yield return www;
        if (debug) Debug.Log("=================> Receive Set User Data");
        Get_Basic(www.text);
    }
    void Get_Shop_Data()
    {
        if (debug) Debug.Log("=================> send Get Shop Data");
        StartCoroutine(WaitForGetShopData());
    }
    /// <summary>
    /// Game-server index 12 with a literal "1" as data; Get_GetShopData never reads the reply text.
    /// </summary>
    IEnumerator WaitForGetShopData()
    {
        WWWForm form = new WWWForm();
        form.AddField("index", "12");
        form.AddField("data", "1");

        WWW www = new WWW(mServerAddress_game, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Get Shop Data");
        Get_GetShopData(www.text);
    }
    void Get_Special_Purchase_Data(int uuid)
    {
        if (debug) Debug.Log("=================> send Get Special Purchase Data");
        StartCoroutine(WaitForGetSpecialPurchaseData(uuid));
    }
    /// <summary>
    /// Game-server index 15.
    /// </summary>
    IEnumerator WaitForGetSpecialPurchaseData(int uuid)
    {
        Data_uuid data = new Data_uuid();
        data.uuid = uuid;

        WWWForm form = new WWWForm();
        form.AddField("index", "15");
        form.AddField("data", JsonUtility.ToJson(data));

        WWW www = new WWW(mServerAddress_game, form);
        yield return www;
        if (debug) Debug.Log("=================> receive Get Special Purchase Data");
        Get_GetSpecialPurchaseData(www.text);
    }
    void Set_Special_Purchase_Data(int uuid, string pid)
    {
        Debug.Log("Test2");
        if (debug) Debug.Log("=================> send Set Special Purchase Data");
        StartCoroutine(WaitForSetSpecialPurchaseData(uuid, pid));
    }
    /// <summary>
    /// Game-server index 16.
    /// </summary>
    IEnumerator WaitForSetSpecialPurchaseData(int uuid, string pid)
    {
        Debug.Log("Test3");
        Data_SpecialPurchaseData data = new Data_SpecialPurchaseData();
        data.uuid = uuid;
        data.pid = pid;

        WWWForm form = new WWWForm();
        form.AddField("index", "16");
        form.AddField("data", JsonUtility.ToJson(data));

        WWW www = new WWW(mServerAddress_game, form);
        yield return www;
        Debug.Log("Test4");
        if (debug) Debug.Log("=================> receive Set Special Puarchase Data");
        Get_Basic(www.text);
    }
    
    /// <summary>
    /// server_state values 1 and 2 are only logged; any other value passes the "client" node to
    /// Global.CheckClientVersion. The state is stored in Global.pServerState in every case that
    /// passes CheckErrorCode.
    /// </summary>
    void Get_VersionCheck(string data)
    {
       JSONNode jData = JSON.Parse(data);
        if (CheckErrorCode(jData)) return;

       Global.pServerState.server_state = jData["server_state"].AsInt;
       if(jData["server_state"].AsInt == 1)//close
       {
           Debug.Log("Close Server!");
       }
       else if(jData["server_state"].AsInt == 2)//patch
       {
           Debug.Log("Patch Server!");
       }
       else//ok
       {
           Global.CheckClientVersion(jData["client"]);
       }
    }

    /// <summary>
    /// The game address and uuid must be stored before Create_Account or Login_Game, because both
    /// post to mServerAddress_game and read the uuid. On the existing-account branch, mIsLogin is
    /// set before the game login is sent, so waiting requests start in parallel with it.
    /// </summary>
    void Get_Login(string data)
    {
        JSONNode jData = JSON.Parse(data);
        if (CheckErrorCode(jData)) return;

        Global.pServerState.server_address = jData["server_address"];
        mServerAddress_game = jData["server_address"];
        Data.pData.SetUUID(DecodeUUID(jData));
        Data.pData.SetID(jData["id"]);
        Get_User_Record();

        if(jData["is_new"].AsBool)// true
        {
            Create_Account(Data.pData.GetID(), DecodeUUID(jData));
        }
        else//false
        {
            mIsLogin = true;
            Login_Game(Data.pData.GetUUID());
        }
    }
    void Get_CheckLogin(string data)
    {
        JSONNode jData = JSON.Parse(data);
    }
    /// <summary>
    /// A missing reply or any result other than SUCCESS counts as no account; only success also
    /// updates the game-server address.
    /// </summary>
    void Get_IsAccount(string data)
    {
        JSONNode jData = JSON.Parse(data);

        if(jData == null || jData["result"].AsInt != (int)ERROR_RESULT.SUCCESS)
        {
            mIsAccount = false;
        }
        else
        {
            mIsAccount = true;
            mServerAddress_game = jData["server_address"];
        }
    }
    /// <summary>
    /// After the new uuid and the Play Games ID are stored, mIsLogin is cleared so LOGIN actually
    /// resends. GET_SPECIAL_PURCHASE_DATA then waits in WaitForLogin until that new login finishes.
    /// The popup is found by the GameObject name "PopupManager".
    /// </summary>
    void Get_ChangeLogin(string data)
    {
        JSONNode jData = JSON.Parse(data);
        if (CheckErrorCode(jData)) return;

        if (jData["result"].AsInt == (int)ERROR_RESULT.EXIGST_GOOGLE_ACCOUNT)
        {
            Debug.Log("ChangeLogin Failed : Exigst Google Account");
            return;
        }
        Data.pData.SetUUID(jData["uuid"].AsInt);
        Data.pData.SetID(Global.pTP_GPS.Get_GPGS_ID());

        Debug.Log("Change Login to ("+Data.pData.GetID()+")");
        mIsLogin = false;
        Global.pNetwork.LOGIN();
        Global.pNetwork.GET_SPECIAL_PURCHASE_DATA();
        PopupManager popUp = GameObject.Find("PopupManager").GetComponent<PopupManager>();
        StartCoroutine(popUp.LoginApply());
    }


    /// <summary>
    /// Chooses between download and upload. NOT_FOUND_PLAYER_DATA uploads the local save. A server
    /// version above the local one replaces the save with the decrypted server copy and reloads it.
    /// Any other case, including a null reply, uploads. Example: with local version 3, server
    /// version 5 downloads and server version 3 uploads. A newer server version with empty
    /// user_data does neither.
    /// </summary>
    void Get_GetUserData(string data)
    {
        JSONNode jData = JSON.Parse(data);
        
        if (jData != null && jData["result"].AsInt == (int)ERROR_RESULT.NOT_FOUND_PLAYER_DATA)
        {
            SET_USER_DATA();
            return;
        }
        else if(jData != null && jData["version"].AsInt > Data.pData.GetDataVersion())
        {
            JSONNode user_data = jData["user_data"];
            if (user_data != null && user_data != string.Empty)
            {
                // Player_IO.Load and Data.LoadData must follow the save, because they rebuild game
                // state from the "PlayerData" string just written.
                PlayerPrefs.SetString("PlayerData", Decrypt256(user_data, "YOUR_32_CHARACTER_AES_KEY_HERE!!"));
                PlayerPrefs.Save();
                Assets.Scripts.Player_IO.Load();
                Data.LoadData();
                return;
            }
            
        }
        else
        {
            SET_USER_DATA();
        }
    }
    /// <summary>
    /// Builds the shop catalog in code: five stamina, five solution and five gem items, plus seven
    /// special items. Clearing the four lists first keeps repeated calls from duplicating entries.
    /// The special items are still registered again through SIAddItems on every call.
    /// </summary>
    void Get_GetShopData(string data)
    {
        Data.staminaShop.Clear();
        Data.solutionShop.Clear();
        Data.gemShop.Clear();
        Data.specialShop.Clear();
        ShopItem[] staminaShop = new ShopItem[5];
        staminaShop[0] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.STAMINA, "Test", "Img_ShopList_Energy", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 5, 0, 0, 50, 0, 0f, 0f, false, false, true, false, string.Empty);
        staminaShop[1] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.STAMINA, "Test", "Img_ShopList_Energy", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 11, 0, 0, 100, 0, 0f, 0f, false, false, true, false, string.Empty);
        staminaShop[2] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.STAMINA, "Test", "Img_ShopList_Energy", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 24, 0, 0, 200, 0, 0f, 0f, false, false, true, false, string.Empty);
        staminaShop[3] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.STAMINA, "Test", "Img_ShopList_Energy", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 52, 0, 0, 400, 0, 0f, 0f, false, false, true, false, string.Empty);
        staminaShop[4] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.STAMINA, "Test", "Img_ShopList_Energy", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 112, 0, 0, 800, 0, 0f, 0f, false, false, true, false, string.Empty);

        ShopItem[] solutionShop = new ShopItem[5];
        solutionShop[0] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SOLUTION, "Test", "Img_ShopList_LVS", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 1, 0, 0, 50, 0, 0f, 0f, false, true, false, true, string.Empty);
        solutionShop[1] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SOLUTION, "Test", "Img_ShopList_LVS", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 6, 0, 0, 250, 0, 0f, 0f, false, true, false, true, string.Empty);
        solutionShop[2] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SOLUTION, "Test", "Img_ShopList_LVS", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 20, 0, 0, 800, 0, 0f, 0f, false, true, false, true, string.Empty);
        solutionShop[3] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SOLUTION, "Test", "Img_ShopList_LVS", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 31, 0, 0, 1200, 0, 0f, 0f, false, true, false, true, string.Empty);
        solutionShop[4] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SOLUTION, "Test", "Img_ShopList_LVS", string.Empty, string.Empty, "Btn_ShopList_Use_Gem", false, 50, 0, 0, 1800, 0, 0f, 0f, false, true, false, true, string.Empty);

        ShopItem[] gemShop = new ShopItem[5];
        gemShop[0] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.GEM, "Test", "Img_ShopList_Gem", string.Empty, string.Empty, "Btn_ShopList_IAP", false, 200, 0, 0, 0, 0, 0f, 0f, true, false, false, true, "lanraria_item_cash1");
        gemShop[1] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.GEM, "Test", "Img_ShopList_Gem", string.Empty, string.Empty, "Btn_ShopList_IAP", false, 660, 0, 0, 0, 0, 0f, 0f, true, false, false, true, "lanraria_item_cash2");
        gemShop[2] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.GEM, "Test", "Img_ShopList_Gem", string.Empty, string.Empty, "Btn_ShopList_IAP", false, 1200, 0, 0, 0, 0, 0f, 0f, true, false, false, true, "lanraria_item_cash3");
        gemShop[3] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.GEM, "Test", "Img_ShopList_Gem", string.Empty, string.Empty, "Btn_ShopList_IAP", false, 2340, 0, 0, 0, 0, 0f, 0f, true, false, false, true, "lanraria_item_cash4");
        gemShop[4] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.GEM, "Test", "Img_ShopList_Gem", string.Empty, string.Empty, "Btn_ShopList_IAP", false, 4200, 0, 0, 0, 0, 0f, 0f, true, false, false, true, "lanraria_item_cash5");


        ShopItem[] specialShop = new ShopItem[7];
        Assets.Scripts.Item[] specialItem = new Assets.Scripts.Item[7];
        specialShop[0] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SPECIAL, "Test", string.Empty, string.Empty, string.Empty, "Btn_ShopList_IAP", true, 0, 0, 0, 6000, 3000, 40.0f, 0f, false, false, false, true, "lanraria_item_perfect_package_sale");
        specialShop[1] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SPECIAL, "Test", string.Empty, string.Empty, string.Empty, "Btn_ShopList_IAP", true, 0, 0, 0, 6000, 3000, 0f, 0f, false, false, false, true, "lanraria_item_infinity_energy_1day");
        specialShop[2] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SPECIAL, "Test", string.Empty, string.Empty, string.Empty, "Btn_ShopList_IAP", false, 0, 0, 0, 6000, 3000, 0f, 0f, false, false, false, false, "lanraria_donation_1");
        specialShop[3] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SPECIAL, "Test", string.Empty, string.Empty, string.Empty, "Btn_ShopList_IAP", false, 0, 0, 0, 6000, 3000, 0f, 0f, false, false, false, false, "lanraria_donation_2");
        specialShop[4] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SPECIAL, "Test", string.Empty, string.Empty, string.Empty, "Btn_ShopList_IAP", false, 0, 0, 0, 6000, 3000, 0f, 0f, false, false, false, false, "lanraria_donation_3");
        specialShop[5] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SPECIAL, "Test", string.Empty, string.Empty, string.Empty, "Btn_ShopList_IAP", false, 0, 0, 0, 6000, 3000, 0f, 0f, false, false, false, true, "lanraria_item_perfect_package");
        specialShop[6] = new ShopItem("KRW", (int)SHOP_TYPE_KIND.SPECIAL, "Test", string.Empty, string.Empty, string.Empty, "Btn_ShopList_IAP", false, 0, 0, 0, 6000, 3000, 0f, 0f, false, false, false, true, "lanraria_item_adremove");
        for (int i = 0; i < staminaShop.Length; i++)
        {
            Data.staminaShop.Add(staminaShop[i]);
        }
        for (int i = 0; i < solutionShop.Length; i++)
        {
            Data.solutionShop.Add(solutionShop[i]);
        }
        for (int i = 0; i < gemShop.Length; i++)
        {
            Data.gemShop.Add(gemShop[i]);
        }

        // Each special shop entry also gets an Item built from its pid and registered with the
        // player data.
        for (int i = 0; i < specialShop.Length; i++)
        {
            specialItem[i] = new Assets.Scripts.Item(specialShop[i].pid);
            Data.specialShop.Add(specialShop[i]);
            Data.pData.SIAddItems(specialItem[i]);
        }

        Debug.Log("ShopDataLoadComplete");
        // Flag other code can poll to learn the shop lists were rebuilt.
        Global.isUpdateShop = true;
    }
    /// <summary>
    /// GET_SHOP_DATA only starts a request, so the shop lists are rebuilt after this loop has
    /// already marked the purchased pids. A null reply or NOT_FOUND_SECIAL_PURCHASE_DATA stops
    /// after that request.
    /// </summary>
    void Get_GetSpecialPurchaseData(string data)
    {
        JSONNode jData = JSON.Parse(data);

        GET_SHOP_DATA();
        if (jData == null || jData["result"].AsInt == (int)ERROR_RESULT.NOT_FOUND_SECIAL_PURCHASE_DATA)
        {
            return;
        }
        
        // "pid" is expected to be an array of product IDs; each one is marked as purchased.
        for (int i = 0; i < jData["pid"].Count; i++)
        {
            Data.pData.SIPurchaseSpcItem(jData["pid"][i]);
        }
    }
    /// <summary>
    /// EXIST_PLAYER_DATA resets local data, installs the decrypted server save and reloads it, then
    /// falls through to the re-login like a success. Because of the else-if, that result skips
    /// CheckErrorCode, and any other non-success result returns without re-login.
    /// </summary>
    void Get_ChangePlayerData(string data)
    {
        JSONNode jData = JSON.Parse(data);
        if (jData == null) return;
        
        if (jData["result"].AsInt == (int)ERROR_RESULT.EXIST_PLAYER_DATA)
        {
            Global.DataReset();
            PlayerPrefs.SetString("PlayerData", Decrypt256(jData["user_data"], "YOUR_32_CHARACTER_AES_KEY_HERE!!"));
            PlayerPrefs.Save();
            Assets.Scripts.Player_IO.Load();
        }
        else if (CheckErrorCode(jData)) return;
        Data.pData.SetID(Global.pTP_GPS.Get_GPGS_ID());
        Data.pData.SetUUID(jData["uuid"].AsInt);
        Get_User_Record();
        Time.timeScale = 1.0f;
        // mIsLogin is cleared so LOGIN is not skipped; the purchase query then waits for the new
        // login.
        mIsLogin = false;
        Global.pNetwork.LOGIN();
        Global.pNetwork.GET_SPECIAL_PURCHASE_DATA();
        PopupManager popUp = GameObject.Find("PopupManager").GetComponent<PopupManager>();
        StartCoroutine(popUp.LoginApply());
    }
    /// <summary>
    /// Only reports an error code; the parsed reply is otherwise unused.
    /// </summary>
    void Get_Basic(string data)
    {        
        JSONNode jData = JSON.Parse(data);
        if (CheckErrorCode(jData)) return;
    }

    #region Local Functions
    // The player's record in the map database (name, country, stars) becomes Global.userData
    void Get_User_Record()
    {
        Singleton<DBHelper>.Instance.getUserData(Data.pData.GetUUID().ToString(), delegate (UserData user) {
            if (user != null) Global.userData = user;
        });
    }
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is true for a null reply, or for a present
    /// "result" that differs from SUCCESS. A reply with no "result" key counts as success.
    /// </summary>
    bool CheckErrorCode(JSONNode data)
    {
        if (null == data || data["result"] != null &&  data["result"].AsInt != (int)ERROR_RESULT.SUCCESS)
        {
            if(debug) Debug.Log("Error Code : " + (null == data ? "no answer" : (string)data["result"]));
            return true;
        }
        return false;
    }
    /// <summary>
    /// Reads "uuid" as an int.
    /// </summary>
    int DecodeUUID(JSONNode data)
    {
        return data["uuid"].AsInt;
    }

    /// <summary>
    /// The key's UTF-8 bytes must be exactly 32, because setting Key with any other length throws.
    /// The IV is sixteen zero bytes, and Decrypt256 uses the same settings, so the two must stay
    /// matched for saves to round-trip.
    /// </summary>
    string AESEncrypt256(string Input, string key)
    {
        RijndaelManaged aes = new RijndaelManaged();
        aes.KeySize = 256;
        aes.BlockSize = 128;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = Encoding.UTF8.GetBytes(key);
        aes.IV = new byte[16];

        var encrypt = aes.CreateEncryptor(aes.Key, aes.IV);

        byte[] xBuff = null;
        // Disposing the CryptoStream writes the final padded block into ms, so ToArray must run
        // after the inner using. Example: a 20-byte input gives 32 bytes of ciphertext and 44
        // Base64 characters.
        using (var ms = new MemoryStream())
        {
            using (var cs = new CryptoStream(ms, encrypt, CryptoStreamMode.Write))
            {
                byte[] xXml = Encoding.UTF8.GetBytes(Input);
                cs.Write(xXml, 0, xXml.Length);
            }

            xBuff = ms.ToArray();
        }

        return Convert.ToBase64String(xBuff);
    }
    /// <summary>
    /// Reverses AESEncrypt256 with Base64 decoding, the same key and IV, and UTF-8 decoding. Input
    /// that is not valid Base64 throws, and a wrong key or corrupt data usually throws a padding
    /// error when the stream is disposed.
    /// </summary>
    string Decrypt256(string Input, string key)
    {
        RijndaelManaged aes = new RijndaelManaged();
        aes.KeySize = 256;
        aes.BlockSize = 128;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = Encoding.UTF8.GetBytes(key);
        aes.IV = new byte[16];

        // The parameterless CreateDecryptor uses the Key and IV assigned above.
        var decrypt = aes.CreateDecryptor();
        byte[] xBuff = null;
        using (var ms = new MemoryStream())
        {
            using (var cs = new CryptoStream(ms, decrypt, CryptoStreamMode.Write))
            {
                byte[] xXml = Convert.FromBase64String(Input);
                cs.Write(xXml, 0, xXml.Length);
            }

            xBuff = ms.ToArray();
        }

        return Encoding.UTF8.GetString(xBuff);
    }
    #endregion
}
