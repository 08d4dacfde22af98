// Stand-in for the Everyplay video-recording service: a plain stand-in that records that its
// window was asked for.
public static class Everyplay
{
    public static int shown;
    public static void Show()
    {
        shown++;
        UnityEngine.Debug.Log("Everyplay Show");
    }
}
