using System.Collections.Generic;

// Answers of the map database and the map file store.
public delegate void CallbackMap(List<MapData> maps);
public delegate void CallbackTime(string time);
public delegate void CallbackUser(UserData user);
public delegate void CallbackMapDown(string mapid, bool success);
public delegate void CallbackMapsDown(int done, int total, string mapid, bool success);
