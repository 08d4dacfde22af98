// Stand-in for the game's ad service object behind Global.pTP_ADMOB: a plain stand-in with no ad
// network, so a rewarded video is only recorded as asked for and never plays or rewards.
using System.Collections.Generic;

public class TP_ADMOB
{
    public readonly List<int> requested = new List<int>();
    public void RewardVideoShow(int type)
    {
        requested.Add(type);
        UnityEngine.Debug.Log("RewardVideoShow " + type + ": no ad service here");
    }
}
