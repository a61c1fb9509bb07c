// Stand-in for Unity Ads: Show reports its result to resultCallback at the end of the frame.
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
        // What the next ads report; a test may set it.
        public static ShowResult result = ShowResult.Finished;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads: showing " + placementId);
            ShowResult shown = result;
            Host.Post(() => options.resultCallback(shown));
        }
    }
}
