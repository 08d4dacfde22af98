/*
 * Keeps the player's data, four shop lists and the notify setting in static fields, and loads and
 * saves them. LoadData copies saved settings from PlayerPrefs into Global and Data, then lets
 * Player_IO replace pData. ChangeResolution scales the screen size captured when Data was first
 * set up.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts;

// The player's data, the shop's goods and the saved settings.
public static class Data
{
    const string PREFS_NOTIFY = "Notify";
    const string PREFS_RESOLUTION = "Resolution";

    public static PlayerData pData = new PlayerData();
    public static List<ShopItem> staminaShop = new List<ShopItem>();
    public static List<ShopItem> solutionShop = new List<ShopItem>();
    public static List<ShopItem> gemShop = new List<ShopItem>();
    public static List<ShopItem> specialShop = new List<ShopItem>();
    public static bool bNotify = true;

    /// <summary>
    /// Captured once, so repeated ChangeResolution calls scale the original size rather than the
    /// last size set.
    /// </summary>
    static readonly int nativeWidth = Screen.width;
    static readonly int nativeHeight = Screen.height;

    // Reads the saved settings and the player data
    public static void LoadData()
    {
        // Stored as the strings "True" and "False"; a missing key means on.
        Global.isBGM = bool.Parse(PlayerPrefs.GetString(Global.PREFS_BGM, "True"));
        Global.isSFX = bool.Parse(PlayerPrefs.GetString(Global.PREFS_SFX, "True"));
        Global.isRecording = bool.Parse(PlayerPrefs.GetString(Global.PREFS_RECORDING, "True"));
        Global.bResolutionMode = PlayerPrefs.GetInt(PREFS_RESOLUTION, 0);
        bNotify = PlayerPrefs.GetInt(PREFS_NOTIFY, 1) == 1;
        Player_IO.Load();
    }

    public static void SaveData()
    {
        Player_IO.Save();
    }

    // Resolution mode 0 Medium, 1 High, 2 Low
    public static void ChangeResolution()
    {
        // Mode 1 gives full size, mode 2 half, and any other value three quarters: at mode 0 a
        // 1920x1080 screen becomes 1440x810.
        float scale = Global.bResolutionMode == 1 ? 1.0f : (Global.bResolutionMode == 2 ? 0.5f : 0.75f);
        Screen.SetResolution((int)(nativeWidth * scale), (int)(nativeHeight * scale), true);
    }

    public static void ChangeNotify()
    {
        bNotify = !bNotify;
        // Stored as 1 or 0, which LoadData compares with 1.
        PlayerPrefs.SetInt(PREFS_NOTIFY, bNotify ? 1 : 0);
    }
}
