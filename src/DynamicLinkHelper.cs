/*
 * Listens from Start for received dynamic links, takes the map id from the link's query, flags the
 * load as dynamic and starts the map download; MakeDynamicLink builds the matching link for
 * sharing a map.
 */
using UnityEngine;
using Firebase.DynamicLinks;
using System;
using UnityEngine.SceneManagement;

public class DynamicLinkHelper : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        DynamicLinks.DynamicLinkReceived += OnDynamicLink;
    }
    private void OnDynamicLink(object sender, EventArgs args)
    {
        var dynamicLinkEventArgs = args as ReceivedDynamicLinkEventArgs;
        Debug.LogFormat("Received dynamic link {0}", dynamicLinkEventArgs.ReceivedDynamicLink.Url.OriginalString);
        string query = dynamicLinkEventArgs.ReceivedDynamicLink.Url.Query;
        // Only the "?id=" text is stripped, so a query of "?id=abc" gives "abc", but any further
        // parameters would stay in the id.
        string mapid = query.Replace("?id=", string.Empty);
        Global.bDynamic = true;
        StorageHelper.DownloadMap(mapid);
    }

    public static Uri MakeDynamicLink(string mapid)
    {
        string link = "https://links.game.example/map?id=" + mapid; 
        DynamicLinkComponents components = new DynamicLinkComponents(new System.Uri(link), "YOUR_DYNAMIC_LINK_DOMAIN.app.goo.gl")
        {
            IOSParameters = new IOSParameters("com.example.game"),
            AndroidParameters = new AndroidParameters("com.example.game")
        };
        return components.LongDynamicLink;
    }
}
