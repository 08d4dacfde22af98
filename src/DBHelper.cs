using Firebase.Database;
using Firebase.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.Unity.Editor;
using Assets.Scripts;
public class DBHelper : Singleton<DBHelper>
{
    public void Init()
    {
        FirebaseEditorExtensions.SetEditorDatabaseUrl(Firebase.FirebaseApp.DefaultInstance, "https://YOUR_PROJECT_ID.firebaseio.com/");
    }
    public string GetNewMapKey()
    {
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.RootReference;
        return reference.Child("map").Push().Key;
    }
    public string UpdateNewMap(MapData map, string mapkey)
    {
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.RootReference;
        string jsonMap = JsonUtility.ToJson(map);
        reference.Child("map/" + mapkey).SetRawJsonValueAsync(jsonMap);
        return mapkey;
    }
    public void GoodMap(string mapid)
    {
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.RootReference;
        DatabaseReference childRef = reference.Child("map").Child(mapid);
        childRef.RunTransaction(data =>
        {
            long val = 0;

            if (data.Value == null)
            {
            }
            else
            {
                val = (long)data.Child("good").Value;
                val++;
                data.Child("good").Value = val;
            }

            return TransactionResult.Success(data);
        });
    }
    public void BadMap(string mapid)
    {
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.RootReference;
        DatabaseReference childRef = reference.Child("map").Child(mapid).Child("bad");
        childRef.RunTransaction(data =>
        {
            long val = 0;
            if (data.Value == null)
            {
            }
            else
            {
                val = (long)data.Value;
                val++;
                data.Value = val;
            }

            return TransactionResult.Success(data);
        });
    }


    public void PlayCountup(string mapid)
    {
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.RootReference;
        DatabaseReference childRef = reference.Child("map").Child(mapid).Child("playcount");
        childRef.RunTransaction(data =>
        {
            long val = 0;
            if (data.Value == null)
            {
            }
            else
            {
                val = (long)data.Value;
                val++;
                data.Value = val;
            }
            return TransactionResult.Success(data);
        });
    }
    public void ClearStar(string mapid, int star)
    {
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.RootReference;
        string[] arrayStar = new string[] { "zerostar", "onestar", "twostar", "threestar" };
        string sstar = arrayStar[star];
        DatabaseReference childRef = reference.Child("map").Child(mapid).Child(sstar);
        childRef.RunTransaction(data =>
        {
            long val = 0;
            if (data.Value == null)
            {
            }
            else
            {
                val = (long)data.Value;
                val++;
                data.Value = val;
            }
            return TransactionResult.Success(data);
        });
    }

    public void UpdateUser(UserData user, string userId)
    {
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.RootReference;
        string jsonUser = JsonUtility.ToJson(user);
        reference.Child("user").Child(userId).SetRawJsonValueAsync(jsonUser);
    }

    public void getUserData(string userId,CallbackUser callback)
    {
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("user/" + userId);
        childRef.GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log("User Error");
                callback(null);
            }
            else if (task.IsCompleted)
            {
                Debug.Log("Get User Data");
                DataSnapshot snapshot = task.Result;
                UserData user = JsonUtility.FromJson<UserData>(snapshot.GetRawJsonValue());

                if(user == null)
                {
                    int uuid = Data.pData.GetUUID();
                    user = new UserData(uuid.ToString(), null, 0, string.Empty, Data.pData.GetCountryCode(), null);
                    UpdateUser(user, Data.pData.GetUUID().ToString());
                }
                callback(user);
            }
        });
    }
    
    public void getMapData(string mapid)
    {
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("map/" + mapid);
        childRef.GetValueAsync().ContinueWithOnMainThread(task =>
        {

            if (task.IsFaulted)
            {
                Global.bDynamic = false;
            }
            else if (task.IsCompleted)
            {
                
                DataSnapshot snapshot = task.Result;
                MapData map = JsonUtility.FromJson<MapData>(snapshot.GetRawJsonValue());
#if UNITY_EDITOR || UNITY_ANDROID
                if (Global.bDynamic)
                {
                    GameEngine.CurrentCustomMapData = map;
                    Global.currentMapid = mapid;
                    Global.bDynamic = false;
                    Global.nMode = Global.Mode.CustomMap_Play;
                    Global.activeLevel = Level_IO.LoadLevel(mapid + ".xml");

                    StartPreLoad.FinishedLoading();
                }
#endif
            }
            
        });
    }
    
    public void SearchMap(List<String> mapids, CallbackMap callback)
    {
        Debug.Log("Search Map Meta Start");

        List<MapData> maps = new List<MapData>();

        int total = mapids.Count;
        int done = 0;
        
        foreach (String mapid in mapids)
        {

            DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("map/" + mapid);
            childRef.GetValueAsync().ContinueWithOnMainThread(task =>
            {

                if (task.IsFaulted)
                {
                    Debug.Log("IsFaulted ");
                }
                else if (task.IsCompleted)
                {
                    if(SceneManager.GetActiveScene().name == "LevelSelect")
                    {
                        LevelManager.levelManager.StartLoading();
                    }
                    
                    DataSnapshot snapshot = task.Result;
                    MapData map = JsonUtility.FromJson<MapData>(snapshot.GetRawJsonValue());
                    maps.Add(map);
                }
                done++;
                Debug.Log("Progress: "+done + "/" + total);
                if (done == total)
                {
                    callback(maps);
                }
            });
        }

        if (SceneManager.GetActiveScene().name == "LevelSelect" && total == 0)
        {
            LevelManager.levelManager.CancelLoading();
        }
    }
    

    public void SearchMap(string userid, CallbackMap callback)
    {
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("map/");
        Query query = childRef.OrderByChild("userid").EqualTo(userid);

        query.GetValueAsync().ContinueWithOnMainThread(task =>
        {
            Scene scene = SceneManager.GetActiveScene();
            if (scene.name == "LevelSelect" && Global.C_Type == Global.CustomMapLevelSelectType.MyMap)
            {
                LevelManager.levelManager.StartLoading();
            }
            if (task.IsFaulted)
            {
                callback(null);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                IEnumerable<DataSnapshot> children = snapshot.Children;

                List<MapData> maps = new List<MapData>();

                foreach (DataSnapshot s in children)
                {
                    MapData map = JsonUtility.FromJson<MapData>(s.GetRawJsonValue());
                    maps.Add(map);
                }

                if(scene.name == "LevelSelect" && maps.Count == 0)
                {
                    LevelManager.levelManager.CancelLoading();
                }
                callback(maps);
            }
        });
    }
    public void TopPlayMap(CallbackMap callback)
    {
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("map/");
        Query query = childRef.OrderByChild("playcount").LimitToLast(40);

        query.GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                callback(null);
            }
            else if (task.IsCompleted)
            {
                Scene scene = SceneManager.GetActiveScene();
                if (scene.name == "LevelSelect")
                {
                    LevelManager.levelManager.StartLoading();
                }
                DataSnapshot snapshot = task.Result;
                IEnumerable<DataSnapshot> children = snapshot.Children;

                List<MapData> maps = new List<MapData>();

                foreach (DataSnapshot s in children)
                {
                    MapData map = JsonUtility.FromJson<MapData>(s.GetRawJsonValue());
                    maps.Add(map);
                }
                if (scene.name == "LevelSelect" && maps.Count == 0)
                {
                    LevelManager.levelManager.CancelLoading();
                }
                maps.Reverse();
                callback(maps);
            }
        });
    }
    public void RandomMap(CallbackMap callback)
    {
        int random = UnityEngine.Random.Range(10, 30);
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("map/");
        Query query = childRef.OrderByChild("playcount").StartAt(random).LimitToFirst(200);

        query.GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                callback(null);
            }
            else if (task.IsCompleted)
            {
                Scene scene = SceneManager.GetActiveScene();
                if (scene.name == "LevelSelect")
                {
                    LevelManager.levelManager.StartLoading();
                }
                DataSnapshot snapshot = task.Result;
                IEnumerable<DataSnapshot> children = snapshot.Children;

                List<MapData> maps = new List<MapData>();
                int i = 0;
                foreach (DataSnapshot s in children)
                {
                    MapData map = JsonUtility.FromJson<MapData>(s.GetRawJsonValue());
                    if (map.good > map.bad) {
                        maps.Add(map);
                        i++;
                        if(i > 39)
                        {
                            break;
                        }
                    }
                }

                callback(maps);
            }
        });
    }
    public void LatestMap(CallbackMap callback)
    {
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("map/");
        Query query = childRef.OrderByKey().LimitToLast(40);

        query.GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                callback(null);
            }
            else if (task.IsCompleted)
            {
                Scene scene = SceneManager.GetActiveScene();
                if (scene.name == "LevelSelect")
                {
                    LevelManager.levelManager.StartLoading();
                }
                DataSnapshot snapshot = task.Result;
                IEnumerable<DataSnapshot> children = snapshot.Children;

                List<MapData> maps = new List<MapData>();

                foreach (DataSnapshot s in children)
                {
                    MapData map = JsonUtility.FromJson<MapData>(s.GetRawJsonValue());
                    maps.Add(map);
                }

                maps.Reverse();

                callback(maps);
            }
        });
    }

    public void SearchMap(GameDifficulty mode, CallbackMap callback)
    {
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("map/");
        Query query = childRef.OrderByKey().LimitToLast(40);

        query.GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                callback(null);
            }
            else if (task.IsCompleted)
            {
                Scene scene = SceneManager.GetActiveScene();
                if (scene.name == "LevelSelect")
                {
                    LevelManager.levelManager.StartLoading();
                }
                DataSnapshot snapshot = task.Result;
                IEnumerable<DataSnapshot> children = snapshot.Children;

                List<MapData> maps = new List<MapData>();
                int i = 0;
                foreach (DataSnapshot s in children)
                {
                    MapData map = JsonUtility.FromJson<MapData>(s.GetRawJsonValue());
                    if (map.getGameDifficulty().Equals(mode))
                    {
                        maps.Add(map);
                        i++;
                        if (i > 9)
                        {
                            break;
                        }
                    }
                }

                if (scene.name == "LevelSelect" && i == 0)
                {
                    LevelManager.levelManager.CancelLoading();
                }
                callback(maps);
            }
        });
    }

    public void TopPlayMapDaily(CallbackMap callback, CallbackTime callbackTime)
    {
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("dailymax/");
        Query query = childRef.OrderByKey().LimitToLast(1);

        query.GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                callback(null);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                IEnumerable<DataSnapshot> children = snapshot.Children;
                List<string> maps = new List<string>();

                foreach (DataSnapshot s in children)
                {
                    callbackTime(s.Key);
                    IEnumerable<DataSnapshot> mapNodes = s.Children;

                    foreach (DataSnapshot ss in mapNodes)
                    {
                        string mapid = (string)ss.Value;
                        maps.Add(mapid);
                        Debug.Log(mapid);
                    }
                }
                if(maps.Count == 0)
                {
                    callback(null);
                }
                SearchMap(maps,callback);
            }
        });
    }

    public void getDailyMap(CallbackMap callback, CallbackTime callbackTime)
    {
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("dailymap/");
        Query query = childRef.OrderByKey().LimitToLast(1);

        query.GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log("rank Error");
                callback(null);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                IEnumerable<DataSnapshot> children = snapshot.Children;
                List<string> maps = new List<string>();

                foreach (DataSnapshot s in children)
                {
                    callbackTime(s.Key);
                    IEnumerable<DataSnapshot> mapNodes = s.Children;

                    foreach (DataSnapshot ss in mapNodes)
                    {
                        string mapid = (string)ss.Value;
                        if (maps.Count < 15)
                        {
                            maps.Add(mapid);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (maps.Count == 0)
                {
                    callback(null);
                }
                Debug.Log(maps.Count);
                SearchMap(maps, callback);
            }
        });
    }

    public void setReward()
    {
        DatabaseReference childRef = FirebaseDatabase.DefaultInstance.GetReference("reward");

        childRef.GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                String val = snapshot.GetRawJsonValue();
                if (val != null && val.Equals("true"))
                {
                    MainScene.mainScene.FreeSolution_Button.SetActive(true);
                }
            }

        });
    }
}
