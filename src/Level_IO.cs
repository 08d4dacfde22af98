using System.Xml;
using UnityEngine;

// Reads custom map files.
public class Level_IO
{
    // The folder StorageHelper.DownloadMap(mapid) keeps custom maps in
    public static string CustomMapFolder()
    {
        string root = SystemInfo.deviceType.Equals(DeviceType.Desktop) ? Application.dataPath : Application.persistentDataPath;
        return root + "/Levels/CustomMap/";
    }

    public static XmlDocument LoadLevel(string file)
    {
        XmlDocument level = new XmlDocument();
        level.Load(CustomMapFolder() + file);
        return level;
    }
}
