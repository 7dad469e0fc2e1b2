// Stands in for the Unity Ads service (UnityEngine.Advertisements), which is not rebuilt: it shows nothing, writes
// one line to the console and reports the ad finished. Only the call that AdManager makes.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Ad service stand-in: no ad shown for placement " + placementId);
            showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
