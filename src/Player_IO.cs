using UnityEngine;

namespace Assets.Scripts
{
    // Keeps the player data in PlayerPrefs "PlayerData".
    public class Player_IO
    {
        // Every save makes the data version newer, so the server can tell the newest copy
        public static void Save()
        {
            Data.pData.version++;
            PlayerPrefs.SetString("PlayerData", JsonUtility.ToJson(Data.pData));
            PlayerPrefs.Save();
        }

        public static void Load()
        {
            PlayerData loaded = JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData"));
            if (loaded != null) Data.pData = loaded;
        }
    }
}
