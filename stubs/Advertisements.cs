// Stand-in for the Unity Ads service (UnityEngine.Advertisements): shows nothing and reports every
// ad as skipped. Only a test's own call may set another result; no start, setting or scene does.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>The result every ad reports.</summary>
        public static ShowResult result = ShowResult.Skipped;
        /// <summary>How many ads were asked for.</summary>
        public static int shown;

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            shown++;
            options?.resultCallback?.Invoke(result);
        }
    }
}
