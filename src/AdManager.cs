using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows an ad between rounds through the ad service, and raises AdComplete once the service reports that it has
/// ended.
/// </summary>
public class AdManager : MonoBehaviour
{
    public delegate void AdDelegate();
    public static event AdDelegate AdComplete;     // GameManager starts the next countdown

    public static void ShowAd()
    {
        Advertisement.Show("video", new ShowOptions { resultCallback = HandleShowResult });
    }

    /// <summary>
    /// Raises AdComplete whatever the result, so that play goes on after a skipped or failed ad too.
    /// </summary>
    static void HandleShowResult(ShowResult result)
    {
        Debug.Log("Ad ended: " + result);
        if (AdComplete != null)
        {
            AdComplete();
        }
    }
}
