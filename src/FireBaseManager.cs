using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using Firebase.Analytics;
using Firebase.DynamicLinks;
using Firebase.RemoteConfig;

/// <summary>
/// Analytics, remote values (newest and minimum version codes, the game server's link) and invite
/// links. Kept across scenes.
/// </summary>
public class FireBaseManager : MonoBehaviour
{
    public static FireBaseManager instance;
    const string InviteLinkDomain = "https://app-link.example/join/";

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
        DynamicLinks.DynamicLinkReceived += OnDynamicLink;
    }

    public void FetchRemoteData()
    {
        StartCoroutine(FetchRemoteDataCo());
    }

    IEnumerator FetchRemoteDataCo()
    {
        Task fetch = FirebaseRemoteConfig.DefaultInstance.FetchAndActivateAsync();
        yield return new WaitUntil(() => fetch.IsCompleted);
        if (fetch.IsFaulted)
        {
            yield break;
        }
        // A version code below the minimum must update before playing online.
        GameManager.isUpdateAvailable = FirebaseRemoteConfig.DefaultInstance.GetValue("newest_version_code").LongValue > GameManager.currentVersionCode;
        GameManager.isForceUpdateAvailable = FirebaseRemoteConfig.DefaultInstance.GetValue("minimum_version_code").LongValue > GameManager.currentVersionCode;
    }

    public void LogEvent(string eventName)
    {
        FirebaseAnalytics.LogEvent(eventName);
    }

    public void LogScreen(string screenName)
    {
        FirebaseAnalytics.LogEvent("Screen", "Name", screenName);
    }

    /// <summary>
    /// Empties multiplayerLink at once; a later frame sets it to the server's link, or to "error"
    /// when the fetch fails.
    /// </summary>
    public void FetchMultiplayerLink(int noOfPlayers, int tokenCount)
    {
        GameManager.multiplayerLink = "";
        StartCoroutine(FetchMultiplayerLinkCo());
    }

    IEnumerator FetchMultiplayerLinkCo()
    {
        Task fetch = FirebaseRemoteConfig.DefaultInstance.FetchAndActivateAsync();
        yield return new WaitUntil(() => fetch.IsCompleted);
        string link = fetch.IsFaulted ? "" : FirebaseRemoteConfig.DefaultInstance.GetValue("multiplayer_link").StringValue;
        GameManager.multiplayerLink = string.IsNullOrEmpty(link) ? "error" : link;
    }

    /// <summary>An invite link to this device's room.</summary>
    public string CreateDynamicLink()
    {
        return InviteLinkDomain + GameManager.rommName;
    }

    void OnDynamicLink(object sender, ReceivedDynamicLinkEventArgs args)
    {
        System.Uri url = args.ReceivedDynamicLink.Url;
        GameManager.inviteLinkRecived = url.Segments[url.Segments.Length - 1];
        GameManager.isComingThroughDynamicLink = true;
    }
}
