/*
 * Signs the player in and out of Facebook and feeds the results to GameManager's statics and the
 * multiplayer panel. LoginFb starts a callback chain: OnLogin checks the login and asks for the
 * profile's id and name. OnProfile stores them and requests a picture path built from the id, and
 * OnProfilePicture stores that picture as both FBTexture and myTexture. LogoutFB clears the flag
 * and restores the blank image, and GetOthersProfilePicture fills an opponent's waiting-room slot.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Facebook login and logout for the online panel, and the opponents' pictures in the waiting
/// room. Kept across scenes.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    public static FacebookManager instance;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    public void LoginFb()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile" }, OnLogin);
    }

    void OnLogin(ILoginResult result)
    {
        if (!FB.IsLoggedIn)
        {
            GameManager.ShowToast("Facebook login failed, try again!");
            return;
        }
        FB.API("/me?fields=id,name", HttpMethod.GET, OnProfile);
    }

    void OnProfile(IGraphResult result)
    {
        GameManager.FBLoggedIn = 1;
        GameManager.playerName = result.ResultDictionary["name"].ToString();
        // An id of 123 gives "/123/picture", which is kept in myFbPicLink and requested below.
        GameManager.myFbPicLink = "/" + result.ResultDictionary["id"] + "/picture";
        MultiplayerPANEL.instance.LoggedInAtMenu();
        MultiplayerPANEL.instance.OnFetchFbName();
        FB.API(GameManager.myFbPicLink, HttpMethod.GET, OnProfilePicture);
    }

    void OnProfilePicture(IGraphResult result)
    {
        GameManager.FBTexture = result.Texture;
        GameManager.myTexture = result.Texture;
        MultiplayerPANEL.instance.OnFbProfilePic();
    }

    public void LogoutFB()
    {
        FB.LogOut();
        GameManager.FBLoggedIn = 0;
        GameManager.myTexture = GameManager.NoFbImage;
        MultiplayerPANEL.instance.LoggedOutAtMenu();
    }

    /// <summary>Shows the picture at link in the waiting-room slot of seat muTurn.</summary>
    public void GetOthersProfilePicture(string link, int muTurn)
    {
        FB.API(link, HttpMethod.GET, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                // On error the slot keeps whatever picture it already had.
                return;
            }
            Texture2D picture = result.Texture;
            // Seat 1 is globalProfiles[0]; the sprite spans the whole texture with its pivot at
            // the centre.
            GameManager.instance.globalProfiles[muTurn - 1].MenuPic.sprite = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
        });
    }
}
