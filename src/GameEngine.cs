using System.Collections.Generic;
using UnityEngine;

// The game scene's engine: its popups and publishing the custom map being edited.
public class GameEngine : MonoBehaviour
{
    public static GameEngine engine;
    public static List<GameObject> loadedObjects = new List<GameObject>();
    public static MapData CurrentCustomMapData;
    public GameObject WaitingPanel;
    public GameObject Publish_MapEditor;

    void Awake()
    {
        engine = this;
    }

    // Closes a popup of the game scene
    public void Back(GameObject popup)
    {
        popup.SetActive(false);
        loadedObjects.Remove(popup);
    }

    // Publishes the current custom map: its data under a new key, then its file
    public void PublishMap()
    {
        string mapkey = Singleton<DBHelper>.Instance.GetNewMapKey();
        MapData map = new MapData(mapkey, Data.pData.GetUUID().ToString(), Global.sCurrentFile, Global.userData.username, Global.userData.country);
        Singleton<DBHelper>.Instance.UpdateNewMap(map, mapkey);
        WaitingPanel.SetActive(true);
        StorageHelper.UploadMap(mapkey, Level_IO.CustomMapFolder() + Global.sCurrentFile + ".xml");
    }
}
