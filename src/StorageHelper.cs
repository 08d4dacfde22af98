using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.Storage;
using Firebase.Extensions;
using System;
using Firebase.Unity.Editor;
using Assets.Scripts;

public class StorageHelper
{


    private void makeDirectory()
    {
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        string root = System.IO.Path.GetFullPath(folder);
        if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
        {
            root += System.IO.Path.DirectorySeparatorChar;
        }
        return System.IO.Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
    }
    public static void DownloadMaps(List<String> mapids, CallbackMapsDown callback)
    {
        int total = mapids.Count;
        int downcount = 0;
        foreach (String mapid in mapids)
        {
            Debug.Log("Download Start: " + mapid);
            void StorageCallback(string id, bool success)
            {
                downcount++;
                callback(downcount, total,id,success);
            }
            DownloadMap(mapid, StorageCallback);
        }
    }

    public static void DownloadMap(string mapid, CallbackMapDown callback)
    {
#if UNITY_EDITOR || UNITY_ANDROID
        FirebaseStorage storage = FirebaseStorage.DefaultInstance;
        StorageReference storageRef = storage.GetReferenceFromUrl("gs://YOUR_PROJECT_ID.appspot.com/map");
        StorageReference mapRef = storageRef.Child(mapid);
        string localFolder = (SystemInfo.deviceType.Equals(DeviceType.Desktop) ? Application.dataPath : Application.persistentDataPath) + "/Levels/CustomMap/";
        System.IO.Directory.CreateDirectory(localFolder);
        string localPath = localFolder + mapid + ".xml";
        if (!IsInsideFolder(localFolder, localPath))
        {
            Debug.Log("File fail.");
            callback(mapid, false);
            return;
        }
        mapRef.GetFileAsync(localPath).ContinueWithOnMainThread(task => {
            if (!task.IsFaulted && !task.IsCanceled)
            {
                Debug.Log("File downloaded.");
                callback(mapid,true);
            }
            else
            {
                Debug.Log("File fail.");
                callback(mapid, false);
            }
        });
#endif
    }
    public static void DownloadMap(string mapid)
    {
        FirebaseStorage storage = FirebaseStorage.DefaultInstance;
        StorageReference storageRef = storage.GetReferenceFromUrl("gs://YOUR_PROJECT_ID.appspot.com/map");
        StorageReference mapRef = storageRef.Child(mapid);
#if UNITY_EDITOR || UNITY_ANDROID
        string localPath = "";
        string localFolder = "";
        if(SystemInfo.deviceType.Equals(DeviceType.Desktop))
        {
            localFolder = Application.dataPath + "/Levels/CustomMap/";
            System.IO.Directory.CreateDirectory(localFolder);
            localPath = localFolder + mapid + ".xml";
        }
        else
        {
            localFolder = Application.persistentDataPath + "/Levels/CustomMap/";
            System.IO.Directory.CreateDirectory(localFolder);
            localPath = localFolder + mapid + ".xml";
        }
        if (!IsInsideFolder(localFolder, localPath))
        {
            Debug.Log("File fail.");
            return;
        }
        
        mapRef.GetFileAsync(localPath).ContinueWithOnMainThread(task => {
            if (!task.IsFaulted && !task.IsCanceled)
            {
                Debug.Log("File downloaded.");
                    if (Global.bDynamic)
                    {
                        Debug.Log("File Load");
                        Singleton<DBHelper>.Instance.getMapData(mapid);
                    }
                    else
                    {
                        LevelManager.levelManager.CancelLoading();
                        Global.activeLevel = Level_IO.LoadLevel(mapid + ".xml");
                        Global.sCurrentFile = mapid;
                        LevelManager.levelManager.ScenePreview();
                    }
            }
            else
            {
                Debug.Log("File fail.");
                if (Global.bDynamic)
                    Global.bDynamic = false;
                else
                    LevelManager.levelManager.CancelLoading();
            }
        });
#endif
    }

    public static void UploadMap(string mapid, string mapPath)
    {
#if UNITY_EDITOR || UNITY_ANDROID
        FirebaseStorage storage = FirebaseStorage.DefaultInstance;

        StorageReference storageRef = storage.GetReferenceFromUrl("gs://YOUR_PROJECT_ID.appspot.com/map");
        StorageReference mapRef = storageRef.Child(mapid);

        mapRef.PutFileAsync(mapPath).ContinueWithOnMainThread(task => {
            if (task.IsFaulted || task.IsCanceled)
            {
                Debug.Log(task.IsCanceled ? "Upload canceled." : task.Exception.ToString());
                GameEngine.engine.WaitingPanel.SetActive(false);

            }
            else
            {
                Debug.Log("Finished uploading...");
                Debug.Log("download url = " + task.ToString());

                GameEngine.engine.WaitingPanel.SetActive(false);
                GameEngine.engine.Back(GameEngine.loadedObjects[GameEngine.loadedObjects.Count - 1]);
                GameEngine.engine.Publish_MapEditor.SetActive(true);
                GameEngine.loadedObjects.Add(GameEngine.engine.Publish_MapEditor);
            }
        });
#endif
    }
}
