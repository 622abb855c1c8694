/*
 * Runs the main menu scene. On load it resets the static panel flags, shows the top banner and
 * music, scales the UI to the screen height, and opens at most one startup panel. Each Open/Close
 * pair switches one panel GameObject together with its static is...Open flag and hides or reshows
 * mainScreen, so the flag and what is visible change together. Online play goes from OnMultiplayer
 * to the waiting panel, where a 20- or 90-second coroutine disconnects and returns to the
 * multiplayer panel if the wait times out. Local play checks GameManager.GetDbString to choose
 * between the setup popup and a resume prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DeadMosquito.AndroidGoodies;
using Firebase.Analytics;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is set before any Start runs, including this class's own Start.
    /// </summary>
    public static MainMenu instance;

    public GameObject exitPopup, resumePopup, localPopup, mainScreen, rateUsPanel, updatePanel, forceUpdatePanel, RulesPanel, MultiplayerPanel, waitingPanel;
    /// <summary>
    /// Holds whichever timeout coroutine OpenWaitingPanel started, the 20-second or the 90-second
    /// one. It stays null until the first start and is stopped before each restart and in
    /// CloseWaitingPanel.
    /// </summary>
    public Coroutine waitingTimer20Sec;
    public GameObject ResumePanel;
    public bool isWaitingPanelOpen = false;
    public GameObject MultiplayerResumePanel;
    public static bool isMultiplayerResumeOpen;
    public GameObject mainScreenBG, localPanelBG;
    public GameObject WaitingTextForPrivate;
    /// <summary>
    /// These static flags outlive scene loads, which is why ResetVars clears them each time the
    /// menu starts.
    /// </summary>
    public static bool isRulesPanelOPen,isMaincontainerOpen, isExitAppPopupOpen, isExitGamePopupOpen, isResumePopupOpen, isGameOverPopupOpen, isLocalPanel, isMultiplayerPanel, isRateUsOpen, isForceUpdateOpen, isUpdateOPen;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // ResetVars must come first because it clears isMaincontainerOpen, which is set back to
        // true a few steps later.
        ResetVars();
        Admob_Manager.instance.ShowBannerAtTop();
        AudioManager.instance.PlayMusic();
        // Scales the UI against a 2160-pixel-high reference. For example, a 1080-pixel-high screen
        // gives 1080 / 2160 = 0.5 on both axes.
        Scalar.transform.localScale = new Vector2(Screen.height / 2160f, Screen.height / 2160f);
        FireBaseManager.instance.LogScreen("Menu");
        isMaincontainerOpen = true;
        // Counts menu loads. The counter is only reset when the rate prompt is shown.
        PlayerPrefs.SetInt("RateUs", PlayerPrefs.GetInt("RateUs") + 1);

        // Only one startup panel opens, in this priority: force update, then dynamic-link join,
        // then optional update, then rate prompt.
        if (GameManager.isForceUpdateAvailable)
        {
            OpenForceUpdate();
        }
        else if (GameManager.isComingThroughDynamicLink)
        {
            OnMultiplayer();
            OnSearchForPrivateInvitee();
            // The flag is cleared so that later returns to the menu do not rejoin the private room
            // again.
            GameManager.isComingThroughDynamicLink = false;
        }
        else if (GameManager.isUpdateAvailable)
        {
            OpenUpdatePanel();
        }
        else  if (PlayerPrefs.GetInt("RateUs") >= 3 && PlayerPrefs.GetInt("RateUsDone") == 0)
        {
            PlayerPrefs.SetInt("RateUs", 0);
            OpenrateUS();
        }
    }


    /// <summary>
    /// Three waiting-slot images. Slot 1 is used alone for two players, slots 0 and 2 are pushed
    /// left and right for three, and all three show for four.
    /// </summary>
    public List<GameObject> listOfProfilesOnWaiting;
    public GameObject myPicOnWaiting;
    public GameObject waiting2Panel, waitingLoadingPanel;

    /// <summary>
    /// Switches from the loading view to the opponent view and rebuilds GameManager.globalProfiles
    /// with one entry per player, so its count equals noOfPlayers for 2, 3 or 4. Any other value
    /// only switches panels, clears the list and sets this player's picture.
    /// </summary>
    public void ManageOpponentProfiles(int noOfPlayers)
    {
        waiting2Panel.SetActive(true);
        waitingLoadingPanel.SetActive(false);

        // Cleared first so entries from an earlier match do not add to this match's count.
        GameManager.instance.globalProfiles.Clear();

        Texture2D temp = GameManager.myTexture;
        // Builds a sprite from the whole texture with a centred pivot, so GameManager.myTexture
        // must be set before this runs.
        myPicOnWaiting.GetComponent<Image>().sprite =
            Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), new Vector2(0.5f, 0.5f));
        
        if (noOfPlayers == 2)
        {
            GameManager.PlayerProfile tempProfile = default(GameManager.PlayerProfile);
            tempProfile.MenuPic = listOfProfilesOnWaiting[1].GetComponent<Image>();
            // The name Text is found at child index 1 of the slot's parent, so the slot hierarchy
            // must keep that order.
            tempProfile.MenuText =  listOfProfilesOnWaiting[1].transform.parent.GetChild(1).GetComponent<Text>();
            GameManager.instance.globalProfiles.Add(tempProfile);
            // The same slot-1 profile is added twice, giving two entries for two players.
            GameManager.instance.globalProfiles.Add(tempProfile);

            listOfProfilesOnWaiting[0].transform.parent.gameObject.SetActive(false);
            listOfProfilesOnWaiting[1].transform.parent.gameObject.SetActive(true);
            listOfProfilesOnWaiting[2].transform.parent.gameObject.SetActive(false);
        }
        else if(noOfPlayers == 3)
        {
            GameManager.PlayerProfile tempProfile = default(GameManager.PlayerProfile);
            tempProfile.MenuPic = listOfProfilesOnWaiting[0].GetComponent<Image>();
            tempProfile.MenuText = listOfProfilesOnWaiting[0].transform.parent.GetChild(1).GetComponent<Text>();
            GameManager.instance.globalProfiles.Add(tempProfile);

            GameManager.PlayerProfile tempProfile2 = default(GameManager.PlayerProfile);
            tempProfile2.MenuPic = listOfProfilesOnWaiting[2].GetComponent<Image>();
            tempProfile2.MenuText = listOfProfilesOnWaiting[2].transform.parent.GetChild(1).GetComponent<Text>();
            GameManager.instance.globalProfiles.Add(tempProfile2);

            // The slot-2 profile is added a second time, giving entries slot 0, slot 2, slot 2 for
            // three players.
            GameManager.instance.globalProfiles.Add(tempProfile2);

            listOfProfilesOnWaiting[0].transform.parent.gameObject.SetActive(true);
            listOfProfilesOnWaiting[1].transform.parent.gameObject.SetActive(false);
            listOfProfilesOnWaiting[2].transform.parent.gameObject.SetActive(true);
            
            Vector3 pos1 = listOfProfilesOnWaiting[0].transform.parent.GetComponent<RectTransform>().anchoredPosition;
            // Only x changes. Slots 0 and 2 sit 120 units left and right, keeping their y and z.
            listOfProfilesOnWaiting[0].transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector3(-120, pos1.y, pos1.z);
            Vector3 pos2 = listOfProfilesOnWaiting[2].transform.parent.GetComponent<RectTransform>().anchoredPosition;
            listOfProfilesOnWaiting[2].transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector3(120, pos2.y, pos2.z);
        }
        else if(noOfPlayers == 4)
        {
            GameManager.PlayerProfile tempProfile = default(GameManager.PlayerProfile);
            tempProfile.MenuPic = listOfProfilesOnWaiting[0].GetComponent<Image>();
            tempProfile.MenuText = listOfProfilesOnWaiting[0].transform.parent.GetChild(1).GetComponent<Text>();
            GameManager.instance.globalProfiles.Add(tempProfile);

            GameManager.PlayerProfile tempProfile2 = default(GameManager.PlayerProfile);
            tempProfile2.MenuPic = listOfProfilesOnWaiting[2].GetComponent<Image>();
            tempProfile2.MenuText = listOfProfilesOnWaiting[2].transform.parent.GetChild(1).GetComponent<Text>();
            GameManager.instance.globalProfiles.Add(tempProfile2);

            GameManager.PlayerProfile tempProfile3 = default(GameManager.PlayerProfile);
            tempProfile3.MenuPic = listOfProfilesOnWaiting[1].GetComponent<Image>();
            tempProfile3.MenuText = listOfProfilesOnWaiting[1].transform.parent.GetChild(1).GetComponent<Text>();
            GameManager.instance.globalProfiles.Add(tempProfile3);

            // Entries end as slot 0, slot 2, slot 1, slot 1 for four players.
            GameManager.instance.globalProfiles.Add(tempProfile3);

            listOfProfilesOnWaiting[0].transform.parent.gameObject.SetActive(true);
            listOfProfilesOnWaiting[1].transform.parent.gameObject.SetActive(true);
            listOfProfilesOnWaiting[2].transform.parent.gameObject.SetActive(true);


            Vector3 pos1 = listOfProfilesOnWaiting[0].transform.parent.GetComponent<RectTransform>().anchoredPosition;
            // With all three slots showing, the outer slots are spread to x = -200 and 200.
            listOfProfilesOnWaiting[0].transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector3(-200, pos1.y, pos1.z);
            Vector3 pos2 = listOfProfilesOnWaiting[2].transform.parent.GetComponent<RectTransform>().anchoredPosition;
            listOfProfilesOnWaiting[2].transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector3(200, pos2.y, pos2.z);
        }
    }

    public void OnSearchForPrivateInvitee()
    {
        // Without a network only a toast is shown and no panel or flag changes.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            AndroidGoodiesMisc.ShowToast("No Network Connection!", AndroidGoodiesMisc.ToastLength.Short);
        }
        else
        {
            GameManager.isOnline = true;
            // isPrivateRoom must be set before OpenWaitingPanel, which reads it to pick the
            // 90-second timeout instead of the 20-second one.
            GameManager.isPrivateRoom = true;
            GameManager.isCreator = false;
            OpenWaitingPanel();
            MultiplayerHandler.instance.BeforeConnect(2,2);
        }
    }

    /// <summary>
    /// Clears the online and setup state in GameManager as well as every panel flag. Callers that
    /// need a flag true set it afterwards.
    /// </summary>
    public void ResetVars()
    {
        GameManager.isOnline = false;
        GameManager.isGameSetupDone = false;
        isWaitingPanelOpen = false;
        isMultiplayerResumeOpen = false;
        isRulesPanelOPen = false;
        isMaincontainerOpen = false;
        isExitAppPopupOpen = false;
        isExitGamePopupOpen = false;
        isResumePopupOpen = false;
        isGameOverPopupOpen = false;
        isLocalPanel = false;
        isMultiplayerPanel = false;
        isRateUsOpen = false;
        isForceUpdateOpen = false;
        isUpdateOPen = false;
    }
    // Update is called once per frame
    void Update()
    {

    }
    public void OnClickInviteSend()
    {
        // A new link is requested from FireBaseManager for each share and added to the end of the
        // message.
        AndroidShare.ShareText("LUDO MINI", "LUDO MINI, Click on the following link to start the game! " + FireBaseManager.instance.CreateDynamicLink(), true, "Share via...");
    }

    public void ClickRateUs()
    {
        AudioManager.instance.PlayClick();
        // Once set to 1, the rate prompt in Start no longer opens.
        PlayerPrefs.SetInt("RateUsDone", 1);
        OnLike();
    }

    public void OnMultiplayer()
    {
        // With a forced update pending, online play is refused and the store page opens instead.
        if (GameManager.isForceUpdateAvailable)
        {
            AndroidGoodiesMisc.ShowToast("Update to new version, to play online multiplayer!", AndroidGoodiesMisc.ToastLength.Long);
            OnLike();
        }else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            AndroidGoodiesMisc.ShowToast("No Network Connection!", AndroidGoodiesMisc.ToastLength.Short);
            // Shows the main screen again here because CloseWaitingPanel and
            // CloseMultiplayerResume come back through this method after hiding it.
            mainScreen.SetActive(true);
            isMaincontainerOpen = true;
        }
        else
        {
            GameManager.isOnline = true;
            // The banner is hidden while the multiplayer panel is up. CloseMultiplayer loads it
            // again.
            Admob_Manager.instance.HideBanner();
            isMultiplayerPanel = true;
            MultiplayerPanel.SetActive(true);
            localPanelBG.SetActive(true);
            mainScreenBG.SetActive(false);
            mainScreen.SetActive(false);
            isMaincontainerOpen = false;
        }
    }

    public void OnBackFromWaiting()
    {
        // Disconnects before closing. Both close calls run OnMultiplayer, so the user ends on the
        // multiplayer panel, or on the main screen if offline.
        MultiplayerHandler.instance.Disconnect();
        CloseMultiplayerResume();
        CloseWaitingPanel();
    }

    public void CloseMultiplayer()
    {
        resumePopup.SetActive(false);
        MultiplayerPanel.SetActive(false);
        localPanelBG.SetActive(false);
        mainScreenBG.SetActive(true);
        mainScreen.SetActive(true);
        isLocalPanel = false;
        isMultiplayerPanel = false;
        isMaincontainerOpen = true;
        // Loads the banner again because OnMultiplayer hid it.
        Admob_Manager.instance.LoadBannerAtTop();
    }

    public void OnPlayMultiplayer()
    {

    }

    public void OnLocalMode()
    {
        AudioManager.instance.PlayClick();
        GameManager.isOnline = false;
        // An empty result from GetDbString goes straight to the local setup popup. Any other value
        // first offers the resume popup.
        if (string.IsNullOrEmpty(GameManager.GetDbString()))
        {
            // The banner is hidden only on this path. The resume popup keeps it.
            Admob_Manager.instance.HideBanner();
            isLocalPanel = true;
            localPopup.SetActive(true);
            localPanelBG.SetActive(true);
            mainScreenBG.SetActive(false);
            mainScreen.SetActive(false);
            isMaincontainerOpen = false;
        }
        else
        {
            isMaincontainerOpen = false;
            mainScreen.SetActive(false);
            isResumePopupOpen = true;
            resumePopup.SetActive(true);
        }
    }

    public void OnResumeOfline()
    {
        AudioManager.instance.PlayClick();
        FirebaseAnalytics.LogEvent("OflineGameChoice", "Choice", "Resume");
        // Resuming skips the setup popup and loads the game scene directly.
        SceneManager.LoadScene("Game");
    }

    public void OnRestartOfline()
    {
        AudioManager.instance.PlayClick();
        FirebaseAnalytics.LogEvent("OflineGameChoice", "Choice", "Restart");
        // Restart swaps the resume popup for the same setup view that OnLocalMode opens when
        // GetDbString is empty.
        isLocalPanel = true;
        resumePopup.SetActive(false);
        localPopup.SetActive(true);
        localPanelBG.SetActive(true);
        mainScreenBG.SetActive(false);
        mainScreen.SetActive(false);
        isMaincontainerOpen = false;
    }

    public void OnBackLocal()
    {
        AudioManager.instance.PlayClick();
        resumePopup.SetActive(false);
        localPopup.SetActive(false);
        localPanelBG.SetActive(false);
        mainScreenBG.SetActive(true);
        mainScreen.SetActive(true);
        isLocalPanel = false;
        isMaincontainerOpen = true;
        Admob_Manager.instance.LoadBannerAtTop();
    }

    public void OnBackResume()
    {
        AudioManager.instance.PlayClick();
        isMaincontainerOpen = true;
        mainScreen.SetActive(true);
        isResumePopupOpen = false;
        resumePopup.SetActive(false);
    }

    public void OnBackexitApp()
    {
        AudioManager.instance.PlayClick();
        isExitAppPopupOpen = false;
        exitPopup.SetActive(false);
        isMaincontainerOpen = true;
        mainScreen.SetActive(true);
    }

    public void OpenExitPopup()
    {
        AudioManager.instance.PlayClick();
        isMaincontainerOpen = false;
        mainScreen.SetActive(false);
        isExitAppPopupOpen = true;
        exitPopup.SetActive(true);
    }

    public void OpenrateUS()
    {
        AudioManager.instance.PlayClick();
        isMaincontainerOpen = false;
        mainScreen.SetActive(false);
        isRateUsOpen = true;
        rateUsPanel.SetActive(true);
    }

    public void CloseRateUs()
    {
        AudioManager.instance.PlayClick();
        isRateUsOpen = false;
        rateUsPanel.SetActive(false);
        isMaincontainerOpen = true;
        mainScreen.SetActive(true);
    }

    public void OpenUpdatePanel()
    {
        AudioManager.instance.PlayClick();
        isMaincontainerOpen = false;
        mainScreen.SetActive(false);
        isUpdateOPen = true;
        updatePanel.SetActive(true);
    }

    public void CLoseUpdatePanel()
    {
        AudioManager.instance.PlayClick();
        isUpdateOPen = false;
        updatePanel.SetActive(false);
        isMaincontainerOpen = true;
        mainScreen.SetActive(true);
    }
    
    public void OpenForceUpdate()
    {
        AudioManager.instance.PlayClick();
        isMaincontainerOpen = false;
        mainScreen.SetActive(false);
        isForceUpdateOpen = true;
        forceUpdatePanel.SetActive(true);
    }

    public void CloseForceUpdate()
    {
        AudioManager.instance.PlayClick();
        isForceUpdateOpen = false;
        forceUpdatePanel.SetActive(false);
        isMaincontainerOpen = true;
        mainScreen.SetActive(true);
    }

    public void CloseRules()
    {
        AudioManager.instance.PlayClick();
        isRulesPanelOPen = false;
        mainScreen.SetActive(true);
        isMaincontainerOpen = true;
        RulesPanel.SetActive(false);
    }
    public void OpenRules()
    {
        AudioManager.instance.PlayClick();
        isRulesPanelOPen = true;
        mainScreen.SetActive(false);
        isMaincontainerOpen = false;
        RulesPanel.SetActive(true);
    }
    public void StopCouroutin20sec()
    {
        // The null check avoids calling StopCoroutine before any timer has started.
        if (waitingTimer20Sec != null)
        {
            StopCoroutine(waitingTimer20Sec);
        }
    }





    public GameObject Scalar;



    public Image LoaderAtWaiting;
    public Coroutine waitingTimeLoaderCoroutine;
    /// <summary>
    /// Animates the loader for about one second. It starts the fill at seconds / TotalWaitingTime
    /// and lowers it by a fixed amount per frame.
    /// </summary>
    private IEnumerator AdjustWaitingTimerCo(int seconds)
    {
        LoaderAtWaiting.GetComponent<Image>().fillAmount = (float)seconds/ GameManager.TotalWaitingTime;
        // The per-frame step uses the first frame's deltaTime. For example, with seconds 10,
        // TotalWaitingTime 20 and 60 fps, the fill starts at 0.5 and drops by 0.5 × 0.0167 / 10 ≈
        // 0.00083 per frame, about 1/20 over one second.
        float rate = ((LoaderAtWaiting.GetComponent<Image>().fillAmount * Time.deltaTime))/seconds;

        float elapsedTime = 0;
        // The loop ends after one second of frame time. With seconds at 0 or below it never runs,
        // and the fill just keeps its starting value.
        while (seconds > 0  && elapsedTime < 1f )
        {
            elapsedTime += Time.deltaTime;
            LoaderAtWaiting.GetComponent<Image>().fillAmount -= rate;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Stops any running animation first so two coroutines never lower the same fill at once.
    /// </summary>
    public void AdjustWaitingTimer(int seconds)
    {
        if (waitingTimeLoaderCoroutine != null)
        {
            StopCoroutine(waitingTimeLoaderCoroutine);
        }
        waitingTimeLoaderCoroutine =  StartCoroutine(AdjustWaitingTimerCo(seconds));
    }




    public void OpenWaitingPanel()
    {

        // Stops any earlier timeout before starting a new one, so only one can fire a disconnect.
        if (waitingTimer20Sec != null)
        {
            StopCoroutine(waitingTimer20Sec);
        }
        if (GameManager.isPrivateRoom)
        {
            waitingTimer20Sec = StartCoroutine(Count90Sec());
        }
        else
        {
            waitingTimer20Sec = StartCoroutine(Count20Sec());
        }
        isWaitingPanelOpen = true;
        // CloseMultiplayer shows mainScreen again and reloads the banner, so mainScreen must be
        // hidden after this call and not before.
        CloseMultiplayer();
        AudioManager.instance.PlayClick();
        isMaincontainerOpen = false;
        mainScreen.SetActive(false);
        waitingPanel.gameObject.SetActive(true);
    }
    

    /// <summary>
    /// Same as OpenWaitingPanel but with no click sound and no timeout coroutine, so the wait here
    /// never ends by itself.
    /// </summary>
    public void OpenWaitingPanelWithoutTimer()
    {
        isWaitingPanelOpen = true;
        CloseMultiplayer();
        isMaincontainerOpen = false;
        mainScreen.SetActive(false);
        waitingPanel.gameObject.SetActive(true);
    }

    IEnumerator Count20Sec()
    {
        // If CloseWaitingPanel or StopCouroutin20sec has not stopped this within 20 seconds, it
        // disconnects and returns to the multiplayer panel.
        yield return new WaitForSeconds(20);
        MultiplayerHandler.instance.Disconnect();
        CloseMultiplayerResume();
        CloseWaitingPanel();
        AndroidGoodiesMisc.ShowToast("No Opponent found, or server didn't respond. Try again!", AndroidGoodiesMisc.ToastLength.Short);
    }
    IEnumerator Count90Sec()
    {
        // The longer wait is used for private rooms. The timeout steps match Count20Sec.
        yield return new WaitForSeconds(90);
        MultiplayerHandler.instance.Disconnect();
        CloseMultiplayerResume();
        CloseWaitingPanel();
        AndroidGoodiesMisc.ShowToast("No Opponent found, or server didn't respond. Try again!", AndroidGoodiesMisc.ToastLength.Short);
    }



    public void OpenMultiplayerResume()
    {
        isMultiplayerResumeOpen = true;
        // CloseWaitingPanel reopens the multiplayer panel through OnMultiplayer, and
        // CloseMultiplayer then hides it, so only the resume panel remains.
        CloseWaitingPanel();
        CloseMultiplayer();
        AudioManager.instance.PlayClick();
        isMaincontainerOpen = false;
        mainScreen.SetActive(false);
        MultiplayerResumePanel.gameObject.SetActive(true);
    }

    public void CloseMultiplayerResume()
    {
        isMultiplayerResumeOpen = false;
        // Reopens the multiplayer panel, or the main screen when offline, before the resume panel
        // is hidden.
        OnMultiplayer();
        MultiplayerResumePanel.gameObject.SetActive(false);
    }


    public void OnMultiplayerResume()
    {
        // isResuming is set before StartTheGame so the flag is already in place when the handler
        // starts.
        GameManager.isResuming = true;
        CloseMultiplayerResume();
        // Uses the waiting panel without a timeout, so a resume attempt is not cut off after 20 or
        // 90 seconds.
        OpenWaitingPanelWithoutTimer();
        MultiplayerHandler.instance.StartTheGame(1);
    }

    public void OnMultiplayerNewGame()
    {
        GameManager.isResuming = false;
        CloseMultiplayerResume();
        // A new game uses the timed waiting panel, 20 or 90 seconds depending on
        // GameManager.isPrivateRoom.
        OpenWaitingPanel();
        MultiplayerHandler.instance.StartTheGame(0);
    }


    public void CloseWaitingPanel()
    {
        // Puts the waiting panel back to its loading view so the next open does not show the
        // previous opponents.
        waiting2Panel.SetActive(false);
        waitingLoadingPanel.SetActive(true);
        if (waitingTimer20Sec != null)
        {
            StopCoroutine(waitingTimer20Sec);
        }
        WaitingTextForPrivate.SetActive(false);
        MultiplayerHandler.instance.StopGetLink();
        isWaitingPanelOpen = false;
        waitingPanel.gameObject.SetActive(false);
        // Closing the waiting panel returns to the multiplayer panel, or to the main screen when
        // there is no network.
        OnMultiplayer();
    }

    /// <summary>
    /// Opens the store listing through Android's market URL scheme. Rate, forced update and
    /// force-update refusal all end here.
    /// </summary>
    public void OnLike()
    {
        AudioManager.instance.PlayClick();
        Application.OpenURL("market://details?id=com.Solsanix.Ludorun");

    }

    public void OnShare()
    {
        AudioManager.instance.PlayClick();
        AndroidShare.ShareText("LUDO MINI", " LUDO MINI, Utter excitement with quick fun, download and play now! https://app-link.example/Open", true, "Share via...");
    }

    public void ExitApp()
    {
        AudioManager.instance.PlayClick();
        // Application.Quit has no effect when running in the Unity editor.
        Application.Quit();
    }

}
