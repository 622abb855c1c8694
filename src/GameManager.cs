using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DeadMosquito.AndroidGoodies;

/// <summary>
/// App-wide state, kept across scenes. The statics hold the player, the online request and the
/// update flags; the saved match lives in PlayerPrefs. Update also handles the Android back key.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    /// <summary>
    /// One opponent slot of the waiting room. This is a value type, so an edited copy must be
    /// written back into globalProfiles.
    /// </summary>
    public struct PlayerProfile
    {
        public Image MenuPic;
        public Text MenuText;
        public bool doneRequesting;
        public string name;
    }

    public List<PlayerProfile> globalProfiles = new List<PlayerProfile>();

    public static int currentVersionCode;
    public static bool isUpdateAvailable, isForceUpdateAvailable, isComingThroughDynamicLink;
    public static bool isOnline, isGameSetupDone, isCreator, isPrivateRoom, isResuming, firstResponse;
    public static string playerName = "", multiplayerLink = "", rommName = "", myFbPicLink = "", inviteLinkRecived = "";
    public static int FBLoggedIn, TotalWaitingTime, totalPlayer, myTurn;
    // NoFbImage is the scene's blank picture; myTexture shows it until a Facebook picture replaces it.
    public static Texture2D NoFbImage, FBTexture, myTexture;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
        myTexture = NoFbImage;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }

    /// <summary>
    /// The back key closes what MainMenu's flags say is open, using the panels' own close methods.
    /// On the bare main screen it opens the exit popup; in a game it opens or closes the exit popup.
    /// </summary>
    void OnBack()
    {
        if (SceneManager.GetActiveScene().name == "Game")
        {
            if (MainMenu.isExitGamePopupOpen)
            {
                BoardController.instance.CloseExitPopup();
            }
            else if (!MainMenu.isGameOverPopupOpen)
            {
                BoardController.instance.OpenExitPopup();
            }
            return;
        }
        if (SceneManager.GetActiveScene().name != "Menu")
        {
            return;
        }
        MainMenu menu = MainMenu.instance;
        if (MainMenu.isMaincontainerOpen) menu.OpenExitPopup();
        else if (MainMenu.isRulesPanelOPen) menu.CloseRules();
        else if (MainMenu.isRateUsOpen) menu.CloseRateUs();
        else if (MainMenu.isUpdateOPen) menu.CLoseUpdatePanel();
        else if (MainMenu.isForceUpdateOpen) menu.CloseForceUpdate();
        else if (MainMenu.isExitAppPopupOpen) menu.OnBackexitApp();
        else if (MainMenu.isLocalPanel) menu.OnBackLocal();
        else if (MainMenu.isResumePopupOpen) menu.OnBackResume();
        else if (MainMenu.isMultiplayerResumeOpen) menu.CloseMultiplayerResume();
        else if (menu.isWaitingPanelOpen) menu.OnBackFromWaiting();
        else if (MainMenu.isMultiplayerPanel) menu.CloseMultiplayer();
    }

    /// <summary>The saved match: one key for a local and one for an online match, chosen by isOnline.</summary>
    public static string GetDbString()
    {
        return PlayerPrefs.GetString(isOnline ? "OnlineGame" : "LocalGame");
    }

    public static void SaveToDbString(string json)
    {
        PlayerPrefs.SetString(isOnline ? "OnlineGame" : "LocalGame", json);
    }

    public static void ShowToast(string message)
    {
        AndroidGoodiesMisc.ShowToast(message, AndroidGoodiesMisc.ToastLength.Long);
    }
}
