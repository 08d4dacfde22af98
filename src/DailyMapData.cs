/*
 * Serializable pair of a map id and its rank, holding nothing else.
 */
using UnityEngine;
[System.Serializable]
public class DailyMapData {
    public string mapid;
    public int rank;
    
    public DailyMapData(string mapid, int rank)
    {
        this.mapid = mapid;
        this.rank = rank;
    }


}
