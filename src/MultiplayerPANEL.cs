/*
 * Drives the online-match setup panel. It keeps the player name field in step with
 * GameManager.playerName and turns the search button on only for names longer than three
 * characters. It shows Facebook login state by locking and dimming the name field and by swapping
 * the profile picture. When the player searches, it reads the room options from the toggles and
 * hands the player and token counts to MultiplayerHandler.BeforeConnect.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using Firebase.Analytics;
using DeadMosquito.AndroidGoodies;

public class MultiplayerPANEL : MonoBehaviour {

    public static MultiplayerPANEL instance;
    public InputField nameText;
    public Toggle playerCount2;
    public Toggle playerCount4;
    public Toggle playerCount3;
    public Toggle tokenCount2;
    public Toggle tokenCount4;
    public Toggle publicToggle;
    public Toggle friendsToggle; 
    public Button searchButton;
    public Text causionText;
    public Text FBButtonText;
    public Image myProfilePic;
    public Text nameTextText;
    public Image nameTextBG;


    private void Awake()
    {
        // Only the first panel to wake becomes the shared instance. A later copy keeps the earlier
        // reference.
        if (instance == null)
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        nameText.text = GameManager.playerName;
        OnNameChange();
    }

    private void OnEnable()
    {
        // The login state is checked each time the panel is shown, so the name and picture follow
        // a login or logout that happened while the panel was hidden.
        if (FB.IsLoggedIn == true)
        {

            LoggedInAtMenu();
            OnFetchFbName();
            OnFbProfilePic();

        }
        else
        {
            LoggedOutAtMenu();
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    public  void LoggedInAtMenu()
    {
        nameText.interactable = false;
        FBButtonText.text = "LOGOUT";
        
        Color c = nameTextText.color;
        // While logged in, the name comes from Facebook, so the field is locked and faded: text
        // alpha 0.5 and background alpha 0.2. LoggedOutAtMenu restores these to 1 and 0.5.
        nameTextText.color = new Color(c.r, c.g, c.b, 0.5f);
        c = nameTextBG.color;
        nameTextBG.color = new Color(c.r, c.g, c.b, 0.2f);

    }

    public void LoggedOutAtMenu()
    {
        nameText.interactable = true;
        FBButtonText.text = "LOGIN";
        Texture2D notFBLogedInImg = GameManager.NoFbImage;
        // The sprite covers the whole texture and is pivoted at its centre. The same setup is used
        // for the Facebook picture in OnFbProfilePic.
        myProfilePic.sprite = Sprite.Create(notFBLogedInImg, new Rect(0.0f, 0.0f, notFBLogedInImg.width, notFBLogedInImg.height), new Vector2(0.5f, 0.5f));
        Color c = nameTextText.color;
        nameTextText.color = new Color(c.r, c.g, c.b, 1f);
        c = nameTextBG.color;
        nameTextBG.color = new Color(c.r, c.g, c.b, 0.5f);
    }

    public void OnFetchFbName()
    {
            nameText.text = GameManager.playerName;
            OnNameChange();
    }

    public void OnFbProfilePic()
    {
        // With no downloaded picture the current sprite stays as it is, which may be the
        // placeholder set by LoggedOutAtMenu.
        if (GameManager.FBTexture == null)
        {
            return;
        }
        Texture2D profileFB = GameManager.FBTexture;
        myProfilePic.sprite = Sprite.Create(profileFB, new Rect(0.0f, 0.0f, profileFB.width, profileFB.height), new Vector2(0.5f, 0.5f));
    }

    public void OnNameChange()
    {
        // Every edit is written straight to GameManager.playerName, which the multiplayer
        // handshake sends as the player's name.
        GameManager.playerName = nameText.text;
        // Longer than three characters means at least four: "Ann" keeps the button off and shows
        // the warning, and "Anna" turns the button on.
        if (nameText.text.Length >3 )
        {
            searchButton.interactable = true;
            causionText.gameObject.SetActive(false);
        }
        else
        {
            searchButton.interactable = false;
            causionText.gameObject.SetActive(true);
        }
    }

    public void OnSearch()
    {

        // The offline check returns before any game flags are changed or the waiting panel is
        // opened.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            AndroidGoodiesMisc.ShowToast("No Network Connection!", AndroidGoodiesMisc.ToastLength.Short);
            return;
        }

        GameManager.isCreator = true;
        GameManager.isOnline = true;
        int noOfPlayers=0;
        int tokenCount =0;
       

        // Only the public toggle is read. Any state other than public makes the room private.
        if (publicToggle.isOn)
        {

            GameManager.isPrivateRoom = false;
        }
        else
        {
            GameManager.isPrivateRoom = true;
        }
        MainMenu.instance.OpenWaitingPanel();
        // The checks run in order and the last one that is on wins. If both token toggles are on,
        // the count is 2. If no toggle in a group is on, that count stays 0 and is passed on as 0.
        if (tokenCount4.isOn)
        {
            tokenCount = 4;
        }
        if (tokenCount2.isOn)
        {
            tokenCount = 2;
        }

        if (playerCount4.isOn)
        {
            noOfPlayers = 4;
        }
        if (playerCount3.isOn)
        {
            noOfPlayers = 3;
        }
        if (playerCount2.isOn)
        {
            noOfPlayers = 2;
        }
        MultiplayerHandler.instance.BeforeConnect(noOfPlayers, tokenCount);
    }
    public void OnFBBUttonClick()
    {

        // Login state is read from GameManager.FBLoggedIn and not from FB.IsLoggedIn, so the
        // button acts on whichever value that field holds.
        if(GameManager.FBLoggedIn == 1)
        {
            FacebookManager.instance.LogoutFB();

        }
        else
        {
            FacebookManager.instance.LoginFb();
        }
    }
}
