/*
 * Keeps the game's shared state in static fields: setting flags, string tables, fonts, helper
 * objects, the lists of open popups and the custom map being used. Strings and Fonts load from
 * Resources when the class is initialized, so the Strings text asset is read before anything else
 * in Global is used. Its methods count this player's published maps through DBHelper, compare the
 * server's newest client version with Application.version, reset the player data and log analytics
 * events.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using SimpleJSON;
using Firebase.Analytics;

// The game's shared state, settings and constants.
public static class Global
{
    public enum Mode { None, CustomMap_Play }
    public enum CustomMapLevelSelectType { None, MyMap }

    // PlayerPrefs keys of the settings
    public const string PREFS_BGM = "BGM";
    public const string PREFS_SFX = "SFX";
    public const string PREFS_RECORDING = "Recording";
    public const string PREFS_GPS_STATE = "GPS_State";

    public const string ON_Img = "Btn_Setting_On";
    public const string OFF_Img = "Btn_Setting_Off";
    public const float Alpha_Full = 1.0f;
    public const float Alpha_Half = 0.5f;
    public const float Popup_WaitTime = 0.5f;

    // Item kinds and the string tables of the shop goods
    public const int ITEM_HINT = 0;
    public const int STRING_SOLUTION = 9;
    public const int STRING_STAMINA = 10;

    public static bool isBGM = true;
    public static bool isSFX = true;
    public static bool isRecording = true;
    public static AudioSource SFX;

    // Language is 1-based: 1 Korean, 2 English, 3 French, 4 Japanese
    public static int Language = 2;
    public static UIFont[] Fonts = { Resources.Load<UIFont>("Fonts/Font_kr"), Resources.Load<UIFont>("Fonts/Font_en"), Resources.Load<UIFont>("Fonts/Font_fr"), Resources.Load<UIFont>("Fonts/Font_jp") };
    /// <summary>
    /// Tables missing from the file stay null.
    /// </summary>
    public static string[][] Strings = LoadStrings();

    /// <summary>
    /// Popups open over the main scenes; Start's Screen lists them by name.
    /// </summary>
    public static List<GameObject> loadedObjects = new List<GameObject>();
    public static CustomNetwork pNetwork;
    public static TP_GPS pTP_GPS = new TP_GPS();
    public static TP_ADMOB pTP_ADMOB = new TP_ADMOB();
    public static UnityIAP pUnityIAP = new UnityIAP();
    public static ServerState pServerState = new ServerState();
    public static UserData userData = new UserData(string.Empty, string.Empty, 0, string.Empty, string.Empty, string.Empty);

    public static bool bConnectNetwork = false;
    public static bool bLogin = false;
    public static bool bUpdateClient = false;
    public static bool isUpdateShop = false;
    public static bool bQuestion = false;
    public static bool isReward = false;
    public static int bResolutionMode = 0;

    public static bool bViewStoryPopup = false;
    public static bool bViewPrologue = false;
    public static bool bViewStory = false;
    public static bool bViewCredit = false;
    public static int nViewStoryChapter = 0;
    public static int nPreviousScene = 0;

    // Custom maps
    public static bool bDynamic = false;
    public static string currentMapid;
    public static string sCurrentFile;
    public static Mode nMode = Mode.None;
    public static XmlDocument activeLevel;
    public static CustomMapLevelSelectType C_Type = CustomMapLevelSelectType.None;
    public static int createMaps = 0;

    // Strings[table][index], read from Resources/Strings: one "table<TAB>index<TAB>text" a line
    static string[][] LoadStrings()
    {
        // Has room for table numbers 0 to 19; a larger number throws IndexOutOfRangeException.
        string[][] strings = new string[20][];
        foreach (string line in Resources.Load<TextAsset>("Strings").text.Split('\n'))
        {
            // Trailing carriage returns are removed so CRLF files parse. Lines with fewer than
            // three tab-separated columns, such as a blank last line, are skipped.
            string[] cols = line.TrimEnd('\r').Split('\t');
            if (cols.Length < 3) continue;
            int table = int.Parse(cols[0]);
            int index = int.Parse(cols[1]);
            // A table grows to fit the largest index seen so far: lines for indexes 0 and 5 give a
            // table of six entries, with nulls at 1 to 4.
            if (strings[table] == null || strings[table].Length <= index) Array.Resize(ref strings[table], index + 1);
            // A literal backslash followed by n in the file becomes a line break.
            strings[table][index] = cols[2].Replace("\\n", "\n");
        }
        return strings;
    }

    // Counts the maps this player has published
    public static void GetCreateMaps()
    {
        // The count arrives through the callback, so createMaps keeps its old value until DBHelper
        // answers; a null list counts as zero.
        Singleton<DBHelper>.Instance.SearchMap(Data.pData.GetUUID().ToString(), delegate (List<MapData> maps) {
            createMaps = maps == null ? 0 : maps.Count;
        });
    }

    // The server names the newest client; an older client is asked to update
    public static void CheckClientVersion(JSONNode client)
    {
        Version newest, current;
        // If either string does not parse as a Version, bUpdateClient stays false. Parts compare
        // as numbers, so 1.2.10 is newer than 1.2.9.
        bUpdateClient = Version.TryParse(client, out newest) && Version.TryParse(Application.version, out current) && newest > current;
        if (bUpdateClient) Debug.Log("Client Update! (" + client + ")");
    }

    // Forgets this device's player data before an account's data is loaded
    public static void DataReset()
    {
        // A fresh PlayerData, so ID goes back to the device identifier and all counts go back to
        // their defaults.
        Data.pData = new Assets.Scripts.PlayerData();
    }

    public static void FirebaseLog(string name, string parameterName, string parameterValue)
    {
        FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
    }
}
