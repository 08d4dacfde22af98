// Stand-in for Firebase Dynamic Links: DynamicLinkComponents builds the long link from its parts;
// DynamicLinks.ReceiveLink plays the OS opening a link and raises DynamicLinkReceived.
using System;
using System.Linq;

namespace Firebase.DynamicLinks
{
    public static class DynamicLinks
    {
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived;

        // Control member: a long dynamic link (one with a link= parameter) arrives as its unescaped
        // deep link; any other url arrives as itself.
        public static void ReceiveLink(string url)
        {
            Uri received = new Uri(url);
            string link = received.Query.TrimStart('?').Split('&').FirstOrDefault(p => p.StartsWith("link=", StringComparison.Ordinal));
            if (link != null) received = new Uri(Uri.UnescapeDataString(link.Substring(5)));
            DynamicLinkReceived?.Invoke(null, new ReceivedDynamicLinkEventArgs { ReceivedDynamicLink = new ReceivedDynamicLink { Url = received } });
        }
    }

    public class ReceivedDynamicLinkEventArgs : EventArgs
    {
        public ReceivedDynamicLink ReceivedDynamicLink { get; internal set; }
    }

    public class ReceivedDynamicLink
    {
        public Uri Url { get; internal set; }
    }

    public class IOSParameters
    {
        public IOSParameters(string bundleId) { BundleId = bundleId; }
        public string BundleId { get; }
    }

    public class AndroidParameters
    {
        public AndroidParameters(string packageName) { PackageName = packageName; }
        public string PackageName { get; }
    }

    public class DynamicLinkComponents
    {
        readonly Uri link;
        readonly string domain;

        public DynamicLinkComponents(Uri link, string domainUriPrefix)
        {
            this.link = link;
            domain = (domainUriPrefix.Contains("://") ? domainUriPrefix : "https://" + domainUriPrefix).TrimEnd('/');
        }

        public IOSParameters IOSParameters { get; set; }
        public AndroidParameters AndroidParameters { get; set; }

        public Uri LongDynamicLink
        {
            get
            {
                string url = domain + "/?link=" + Uri.EscapeDataString(link.OriginalString);
                if (AndroidParameters != null) url += "&apn=" + Uri.EscapeDataString(AndroidParameters.PackageName);
                if (IOSParameters != null) url += "&ibi=" + Uri.EscapeDataString(IOSParameters.BundleId);
                return new Uri(url);
            }
        }
    }
}
