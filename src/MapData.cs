/*
 * Holds one map's descriptive fields and play counters, with field names matching the JSON keys
 * they are read from and written to. PerfactClearRate turns the counters into the share of plays
 * cleared with three stars, and getGameDifficulty buckets that share into Easy, Normal or Hard.
 */
using UnityEngine;


public class MapData
{
    public string mapid;
    public string userid;
    public string mapname;
    public int playcount;
    public int onestar;
    public int twostar;
    public int threestar;
    public string username;
    public string country;
    public int good;
    public int bad;
    public int createday;
    public int createtime;
    public int rank;

    public MapData()
    {

    }


    public MapData(string mapid, string userid, string mapname, string username, string country)
    {
        this.mapid = mapid;
        this.userid = userid;
        this.mapname = mapname;
        this.playcount = 0;
        this.onestar = 0;
        this.twostar = 0;
        this.threestar = 0;
        this.username = username;
        this.country = country;
        this.good = 0;
        this.bad = 0;
        this.createtime = TimeUtil.getTimeStamp();
        // createday is derived from the same timestamp, so the two always describe one moment.
        this.createday = TimeUtil.getYearMonthDay(this.createtime);
        this.rank = 0;
    }

    public MapData(string mapid, string userid, string mapname, int playcount, int onestar, int twostar, int threestar, string username, string country, int good, int bad, int createday, int createtime, int rank, int index)
    {
        this.mapid = mapid;
        this.userid = userid;
        this.mapname = mapname;
        this.playcount = playcount;
        this.onestar = onestar;
        this.twostar = twostar;
        this.threestar = threestar;
        this.username = username;
        this.country = country;
        this.good = good;
        this.bad = bad;
        this.createday = createday;
        this.createtime = createtime;
        this.rank = rank;
    }

    public float PerfactClearRate()
    {
        float rate = 0;
        if (playcount == 0)
        {
            // With no plays the rate is random, so repeated calls can disagree.
            rate = UnityEngine.Random.Range(0.0f, 1.0f);
        }
        else if (playcount != 0)
        {
            // The cast makes this float division; 3 three-star clears over 10 plays gives 0.3,
            // where integer division would give 0.
            rate = (float)threestar / playcount;
        }
        return rate;
    }


    public GameDifficulty getGameDifficulty()
    {
        float rate = PerfactClearRate();
        // Bounds are strict: a rate of exactly 0.7 is Normal and exactly 0.3 is Hard.
        if (rate > 0.7f)
        {
            return GameDifficulty.Easy;
        }
        else if (rate > 0.3f)
        {
            return GameDifficulty.Normal;
        }
        else
        {
            return GameDifficulty.Hard;
        }
    }
}
