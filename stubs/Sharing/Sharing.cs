// Stand-in for the native sharing plug-in (SPShareUtility, SPInstagram and its namespaces
// SA.Common.Models and SA.Common.Pattern): a plain stand-in that records what was shared.
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Models
{
    public class Result
    {
        public string network, text;
        public Texture2D image;
    }
}

namespace SA.Common.Pattern
{
    // What the plug-in has been asked to share, oldest first.
    public static class Shared
    {
        public static readonly List<SA.Common.Models.Result> results = new List<SA.Common.Models.Result>();
        public static void Add(string network, string text, Texture2D image = null)
        {
            results.Add(new SA.Common.Models.Result { network = network, text = text, image = image });
            Debug.Log("Share " + network + ": " + text);
        }
    }
}

public static class SPShareUtility
{
    public static void FacebookShare(string status) { SA.Common.Pattern.Shared.Add("Facebook", status); }
    public static void TwitterShare(string status) { SA.Common.Pattern.Shared.Add("Twitter", status); }
    public static void ShareMedia(string caption, string message) { SA.Common.Pattern.Shared.Add("Media", caption + " " + message); }
}

public class SPInstagram
{
    public void Share(Texture2D image, string message) { SA.Common.Pattern.Shared.Add("Instagram", message, image); }
}
