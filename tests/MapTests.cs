/*
 * Drives the map features against the map database and bucket that Scene empties before each test:
 * publishing, counters, user records, searches and browse lists, daily lists, downloads, shared
 * links, the reward flag, difficulty bands and saved player data. Records are written raw with
 * Seed or through DBHelper. They are read back raw with Read, or collected with Fetch, which runs
 * frames until the query's callback arrives. Bucket files are plain files under the per-test
 * BucketFolder, so PutFile puts a published map in place and File reads check what an upload
 * stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Firebase.Database;
using Firebase.DynamicLinks;
using Firebase.Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MapTests : Scene
{
    static DBHelper Db { get { return Singleton<DBHelper>.Instance; } }

    /// <summary>
    /// Writes raw JSON at a database path without going through DBHelper, so a test can set up
    /// records in exactly the shape it needs; the returned task is not awaited.
    /// </summary>
    static void Seed(string path, string json)
    {
        FirebaseDatabase.DefaultInstance.GetReference(path).SetRawJsonValueAsync(json);
    }

    static string Read(string path)
    {
        return FirebaseDatabase.DefaultInstance.GetReference(path).GetValueAsync().Result.GetRawJsonValue();
    }

    static string BucketFile(string mapid)
    {
        // Scene gives each test a fresh temporary BucketFolder, so a map file is found under the
        // bucket's folder, then map, then the id with no extension.
        return Path.Combine(FirebaseStorage.BucketFolder, "YOUR_PROJECT_ID.appspot.com", "map", mapid);
    }

    // A map file in the bucket, as a published map has
    static void PutFile(string mapid, string name)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(BucketFile(mapid)));
        // The name attribute lets tests tell which file was loaded; the single Row is sample level
        // content.
        File.WriteAllText(BucketFile(mapid), "<Level name=\"" + name + "\"><Row>0110</Row></Level>");
    }

    /// <summary>
    /// Runs a DBHelper query with a callback that keeps the list and the id of the thread it ran
    /// on, then runs frames until a list arrives; a null answer never satisfies the wait, so it
    /// would time out.
    /// </summary>
    static List<MapData> Fetch(Action<CallbackMap> query)
    {
        List<MapData> found = null;
        int thread = 0;
        query(maps => { found = maps; thread = Environment.CurrentManagedThreadId; });
        Wait(() => found != null);
        // The answer comes on the main thread, where the engine's objects may be used
        Assert.Equal(Environment.CurrentManagedThreadId, thread);
        return found;
    }

    [Fact]
    public void PublishMapStoresDataAndFileThenShowsPublishedPopup()
    {
        // A unique name, so no custom map file left from another run can match.
        string name = "m" + Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(Level_IO.CustomMapFolder());
        // The local level that PublishMap uploads; its text is compared with the bucket copy
        // further down.
        File.WriteAllText(Level_IO.CustomMapFolder() + name + ".xml", "<Level name=\"" + name + "\"/>");
        Global.sCurrentFile = name;
        Global.userData.username = "Kim";
        Global.userData.country = "kr";
        // An editor menu on GameEngine's stack that publishing is expected to hide and remove.
        GameObject menu = new GameObject("EditorMenu");
        GameEngine.loadedObjects.Add(menu);
        GameEngine engine = GameEngine.engine;
        engine.Publish_MapEditor.SetActive(false);

        engine.PublishMap();
        // Publishing ends by pushing the published popup last on GameEngine's stack.
        Wait(() => GameEngine.loadedObjects.LastOrDefault() == engine.Publish_MapEditor);

        // The database was emptied by Scene, so the new map must be the only child of map; Single
        // fails on none or several.
        string key = FirebaseDatabase.DefaultInstance.GetReference("map").GetValueAsync().Result.Children.Single().Key;
        MapData map = JsonUtility.FromJson<MapData>(Read("map/" + key));
        Assert.Equal(new[] { key, name, "Kim", "kr" }, new[] { map.mapid, map.mapname, map.username, map.country });
        // The bucket copy stored under the new key must have the same text as the local file.
        Assert.Equal(File.ReadAllText(Level_IO.CustomMapFolder() + name + ".xml"), File.ReadAllText(BucketFile(key)));
        Assert.True(engine.Publish_MapEditor.activeSelf);
        Assert.False(engine.WaitingPanel.activeSelf);
        Assert.False(menu.activeSelf);
        Assert.DoesNotContain(menu, GameEngine.loadedObjects);

        // A failed upload takes the waiting panel down
        Global.sCurrentFile = "m" + Guid.NewGuid().ToString("N");
        // No file exists for this fresh name, so the upload fails.
        engine.PublishMap();
        Wait(() => !engine.WaitingPanel.activeSelf);
    }

    [Fact]
    public void CountersOfPublishedMapGoUpByOne()
    {
        // From the counter checks below, the fourth argument is playcount (5), the seventh
        // threestar (2), the tenth good (3) and the eleventh bad (4); UpdateNewMap returns the key
        // it stored under.
        string key = Db.UpdateNewMap(new MapData("x", "u1", "Maze", 5, 0, 0, 2, "Kim", "kr", 3, 4, 0, 0, 0, 0), Db.GetNewMapKey());

        Db.GoodMap(key);
        Db.BadMap(key);
        Db.PlayCountup(key);
        Db.ClearStar(key, 3);

        MapData map = JsonUtility.FromJson<MapData>(Read("map/" + key));
        // Each call adds one: good 3 to 4, bad 4 to 5, playcount 5 to 6, and threestar 2 to 3 for
        // a three-star clear.
        Assert.Equal(new[] { 4, 5, 6, 3 }, new[] { map.good, map.bad, map.playcount, map.threestar });
    }

    [Fact]
    public void MissingUserIsCreatedAndUpdatedNameComesBack()
    {
        // After Scene's reset, player 4321 has no user record yet.
        Data.pData.SetUUID(4321);
        Data.pData.countryCode = "kr";
        UserData created = null, updated = null;

        // Reading a missing record creates one from the player's UUID and country and writes it to
        // user/4321.
        Db.getUserData("4321", user => created = user);
        Wait(() => created != null);
        Assert.Equal(new[] { "4321", "kr" }, new[] { created.userid, created.country });
        Assert.NotNull(Read("user/4321"));

        created.username = "Lee";
        // UpdateUser writes the new name, so a second read returns it.
        Db.UpdateUser(created, "4321");
        Db.getUserData("4321", user => updated = user);
        Wait(() => updated != null);
        Assert.Equal("Lee", updated.username);
    }

    [Fact]
    public void SearchMapFindsByIdsAndByUser()
    {
        Seed("map/a", "{\"mapid\":\"a\",\"userid\":\"u1\"}");
        Seed("map/b", "{\"mapid\":\"b\",\"userid\":\"u2\"}");
        Seed("map/c", "{\"mapid\":\"c\",\"userid\":\"u1\"}");

        // The id search is compared after sorting, since its order is not checked; the user search
        // must give a then c in key order.
        List<MapData> byIds = Fetch(cb => Db.SearchMap(new List<string> { "a", "b" }, cb));
        List<MapData> byUser = Fetch(cb => Db.SearchMap("u1", cb));

        Assert.Equal(new[] { "a", "b" }, byIds.Select(m => m.mapid).OrderBy(id => id));
        Assert.Equal(new[] { "a", "c" }, byUser.Select(m => m.mapid));
    }

    [Fact]
    public void BrowseListsOrderLimitAndFilterMaps()
    {
        // 41 maps, newest key last: playcount 30 + i, liked when i is even, Easy below 20 else Hard
        List<string> keys = new List<string>();
        for (int i = 0; i <= 40; i++)
        {
            string key = Db.GetNewMapKey();
            int plays = 30 + i;
            // For i below 20, threestar equals playcount, a ratio of one, so those maps are Easy;
            // from 20 on it is zero, so they are Hard, as the bands in DifficultyBandsAndCreateDay
            // show.
            Db.UpdateNewMap(new MapData(key, "u", "n" + i, plays, 0, 0, i < 20 ? plays : 0, "Kim", "kr", i % 2 == 0 ? 1 : 0, 0, 0, 0, 0, 0), key);
            keys.Add(key);
        }

        List<MapData> top = Fetch(Db.TopPlayMap);
        List<MapData> random = Fetch(Db.RandomMap);
        List<MapData> latest = Fetch(Db.LatestMap);
        List<MapData> easy = Fetch(cb => Db.SearchMap(GameDifficulty.Easy, cb));
        List<MapData> hard = Fetch(cb => Db.SearchMap(GameDifficulty.Hard, cb));

        // Top play gives 40 maps by falling playcount, i from 40 down to 1; map 0, with the fewest
        // plays at 30, is left out.
        Assert.Equal(keys.Skip(1).Reverse(), top.Select(m => m.mapid));
        // Random gives every liked map, the 21 with an even i, in key order.
        Assert.Equal(keys.Where((k, i) => i % 2 == 0), random.Select(m => m.mapid));
        // Latest gives the 40 newest, newest first, again leaving out map 0.
        Assert.Equal(keys.Skip(1).Reverse(), latest.Select(m => m.mapid));
        // Easy gives ten maps, i from 1 to 10, and Hard ten, i from 20 to 29, both in key order.
        Assert.Equal(keys.Skip(1).Take(10), easy.Select(m => m.mapid));
        Assert.Equal(keys.Skip(20).Take(10), hard.Select(m => m.mapid));
    }

    [Fact]
    public void DailyListsComeFromLatestDate()
    {
        // Twenty maps, d0 to d19, for the daily lists to point at.
        for (int i = 0; i < 20; i++) Seed("map/d" + i, "{\"mapid\":\"d" + i + "\"}");
        // dailymax holds two dates; only the later one's list, d1 and d2, should be used.
        Seed("dailymax", "{\"20240101\":[\"d5\"],\"20240102\":[\"d1\",\"d2\"]}");
        // Keys k00 to k19 are zero padded, so their text order is their number order; each names
        // map d0 to d19.
        string ids = string.Join(",", Enumerable.Range(0, 20).Select(i => "\"k" + i.ToString("00") + "\":\"d" + i + "\""));
        Seed("dailymap", "{\"20240101\":{\"k\":\"d5\"},\"20240102\":{" + ids + "}}");
        string maxDay = null, mapDay = null;

        // Each call also hands back the date it read.
        List<MapData> top = Fetch(cb => Db.TopPlayMapDaily(cb, day => maxDay = day));
        List<MapData> daily = Fetch(cb => Db.getDailyMap(cb, day => mapDay = day));

        Assert.Equal(new[] { "20240102", "20240102" }, new[] { maxDay, mapDay });
        Assert.Equal(new[] { "d1", "d2" }, top.Select(m => m.mapid).OrderBy(id => id));
        // Fifteen of the twenty come back, d0 to d14; both sides are sorted as text, so d10 comes
        // before d2 on each.
        Assert.Equal(Enumerable.Range(0, 15).Select(i => "d" + i).OrderBy(id => id), daily.Select(m => m.mapid).OrderBy(id => id));
    }

    [Fact]
    public void DownloadMapsReportsProgressAndSuccessOfEach()
    {
        // Two maps in the bucket; gmissing below has no file.
        PutFile("ga", "A");
        PutFile("gb", "B");
        List<string> reports = new List<string>();
        // On a phone maps go to the folder the levels are read from
        Directory.CreateDirectory(Level_IO.CustomMapFolder());
        // Deleting ga.xml first means the existence check below proves the download wrote it.
        File.Delete(Level_IO.CustomMapFolder() + "ga.xml");
        int main = Environment.CurrentManagedThreadId;
        bool elsewhere = false;

        // Each report carries done/total, the id and success; reports are added under a lock, and
        // any report from another thread is noted.
        StorageHelper.DownloadMaps(new List<string> { "ga", "gb", "gmissing" }, (done, total, id, ok) =>
        {
            lock (reports) reports.Add(done + "/" + total + " " + id + " " + ok);
            elsewhere |= Environment.CurrentManagedThreadId != main;
        });
        Wait(() => { lock (reports) return reports.Count == 3; });

        // Reports arrive in no fixed order, so counters and outcomes are each sorted; Substring(4)
        // drops the four characters of "n/3 ". Counters run 1/3 to 3/3, and only gmissing fails.
        Assert.Equal(new[] { "1/3", "2/3", "3/3" }, reports.Select(r => r.Split(' ')[0]).OrderBy(r => r));
        Assert.Equal(new[] { "ga True", "gb True", "gmissing False" }, reports.Select(r => r.Substring(4)).OrderBy(r => r));
        Assert.True(File.Exists(Level_IO.CustomMapFolder() + "ga.xml"));
        Assert.False(elsewhere);
    }

    [Fact]
    public void DownloadMapLoadsLevelAndOpensPreview()
    {
        string id = "p" + Guid.NewGuid().ToString("N");
        PutFile(id, "Preview me");
        // Shown by hand, so each download can be seen to take it down.
        LevelManager.levelManager.LoadingPanel.SetActive(true);
        // A map that is not in the store only takes the loading panel down
        StorageHelper.DownloadMap("missing" + id);
        Wait(() => !LevelManager.levelManager.LoadingPanel.activeSelf);
        // A missing map loads no scene.
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        LevelManager.levelManager.LoadingPanel.SetActive(true);

        StorageHelper.DownloadMap(id);
        // A map that is found becomes the active level and opens the Preview scene.
        Wait(() => SceneManager.GetActiveScene().name == "Preview");

        Assert.Equal("Preview me", Global.activeLevel.DocumentElement.GetAttribute("name"));
        Assert.Equal(id, Global.sCurrentFile);
        Assert.False(LevelManager.levelManager.LoadingPanel.activeSelf);
    }

    [Fact]
    public void SharedMapLinkOpensMapInGame()
    {
        string key = Db.GetNewMapKey();
        Db.UpdateNewMap(new MapData(key, "u1", "Shared", "Kim", "kr"), key);
        PutFile(key, "Shared");

        // The link made for the key is received as if opened from outside; it should load the
        // map's level and start GameScene in custom map play mode.
        DynamicLinks.ReceiveLink(DynamicLinkHelper.MakeDynamicLink(key).ToString());
        Wait(() => SceneManager.GetActiveScene().name == "GameScene");

        Assert.Equal(Global.Mode.CustomMap_Play, Global.nMode);
        Assert.Equal(key, Global.currentMapid);
        Assert.Equal(key, GameEngine.CurrentCustomMapData.mapid);
        Assert.Equal("Shared", Global.activeLevel.DocumentElement.GetAttribute("name"));
        // bDynamic is false again once the link has been handled.
        Assert.False(Global.bDynamic);
    }

    [Fact]
    public void RewardFlagShowsFreeSolutionButton()
    {
        GameObject button = MainScene.mainScene.FreeSolution_Button;
        button.SetActive(false);
        // setReward reads this reward node and shows the free solution button.
        Seed("reward", "true");

        Db.setReward();
        Wait(() => button.activeSelf);
    }

    [Fact]
    public void DifficultyBandsAndCreateDay()
    {
        Func<int, int, GameDifficulty> band = (plays, three) => new MapData("m", "u", "n", plays, 0, 0, three, "", "", 0, 0, 0, 0, 0, 0).getGameDifficulty();
        // The band comes from three-star clears over plays: 8 of 10 is Easy, 7 of 10 Normal, and 3
        // or 1 of 10 Hard.
        Assert.Equal(GameDifficulty.Easy, band(10, 8));
        Assert.Equal(GameDifficulty.Normal, band(10, 7));
        Assert.Equal(GameDifficulty.Hard, band(10, 3));
        Assert.Equal(GameDifficulty.Hard, band(10, 1));

        // getYearMonthDay turns Unix seconds into a yyyymmdd number.
        Assert.Equal(20231114, TimeUtil.getYearMonthDay(1700000000));
        MapData map = new MapData("m", "u", "n", "Kim", "kr");
        // createtime is the current Unix time at construction, within five seconds of slack, and
        // createday is derived from it.
        Assert.InRange(map.createtime, TimeUtil.getTimeStamp() - 5, TimeUtil.getTimeStamp());
        Assert.Equal(TimeUtil.getYearMonthDay(map.createtime), map.createday);
    }

    [Fact]
    public void DailyMapDataArrayRoundTripsThroughJson()
    {
        DailyMapData[] days = { new DailyMapData("a", 1), new DailyMapData("b", 2) };

        // arrayToJson writes {"array":[...]}; getJsonArray reads the bare array
        string array = Newtonsoft.Json.Linq.JObject.Parse(JsonHelper.arrayToJson(days))["array"].ToString();
        DailyMapData[] back = JsonHelper.getJsonArray<DailyMapData>(array);

        Assert.Equal(new[] { "a 1", "b 2" }, back.Select(d => d.mapid + " " + d.rank));
    }

    [Fact]
    public void PlayerDataSurvivesSaveAndLoadWithNewerVersion()
    {
        Data.pData.userData["Gem"] = 77;
        // Each Save raises the data version, so second must be greater than first.
        Player_IO.Save();
        long first = Data.pData.GetDataVersion();
        Player_IO.Save();
        long second = Data.pData.GetDataVersion();
        // A fresh PlayerData leaves only the saved copy to restore from.
        Data.pData = new PlayerData();

        Player_IO.Load();

        Assert.True(second > first);
        // The Gem entry of userData is what GetCash reports.
        Assert.Equal(77, Data.pData.GetCash());
        Assert.Equal(second, Data.pData.GetDataVersion());
    }
}
