using UnityEngine;

/// <summary>
/// Stands in for the ad service, which cannot be had here: the banner calls keep and print whether
/// the top banner shows. Kept across scenes.
/// </summary>
public class Admob_Manager : MonoBehaviour
{
    public static Admob_Manager instance;
    public bool isBannerShowing;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    public void ShowBannerAtTop()
    {
        isBannerShowing = true;
        Debug.Log("[banner] shown at top");
    }

    /// <summary>Requests a new top banner, which shows once loaded.</summary>
    public void LoadBannerAtTop()
    {
        ShowBannerAtTop();
    }

    public void HideBanner()
    {
        isBannerShowing = false;
        Debug.Log("[banner] hidden");
    }
}
