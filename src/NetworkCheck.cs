using UnityEngine;

// Whether the device is online.
[System.Serializable]
public class NetworkCheck
{
    public void CheckNetwork()
    {
        Global.bConnectNetwork = Application.internetReachability != NetworkReachability.NotReachable;
    }
}
