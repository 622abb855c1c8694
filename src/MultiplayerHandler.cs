/*
 * Runs the online match connection over Socket.IO and passes server events on to the menu and
 * board scripts. BeforeConnect makes sure a server link exists, either right away or by waiting on
 * GetLink. It then calls Connect, which builds a fresh socket and registers every handler. The
 * requested player and token counts are kept in static fields so that the handshake messages and
 * reconnects can reuse them. Each incoming handler first checks whether the active scene is "Menu"
 * or "Game", because the same event drives different objects in each scene.
 */
using System.Collections;
using System.Collections.Generic;
using Dpoch.SocketIO;
using UnityEngine;
using SimpleJSON;
using UnityEngine.SceneManagement;
using DeadMosquito.AndroidGoodies;

public class MultiplayerHandler : MonoBehaviour
{
    /// <summary>
    /// Each Connect call replaces this reference with a new socket, so any handlers registered on
    /// the old one stay on the old object.
    /// </summary>
    public SocketIO socket;
    public static  MultiplayerHandler instance; 
    /// <summary>
    /// Saved by Connect so that OnConnectFailed and OnClose can reconnect with the same counts, and
    /// so that the "did" and "start" messages can send them.
    /// </summary>
    public static  int totalPlayerdemanded;
    public static  int tokenCountDemanded;
    /// <summary>
    /// Read by OnConnectFailed and OnClose to decide whether to retry. Connect and OnConnect set it
    /// to true, and Disconnect sets it to false.
    /// </summary>
    public static  bool shouldRecconect;
    /// <summary>
    /// Set to true by OnClose just before it reconnects, and cleared again by OnConnect or
    /// Disconnect.
    /// </summary>
    public static  bool reconnecting;
    Coroutine getLinkCoroutine;

    private void Awake()
    {
        instance = this;
        // The object outlives scene loads, which lets one socket carry the player from the Menu
        // scene into the Game scene.
        DontDestroyOnLoad(this);
    }


    private void Start()
    {
    }


    private void Update()
    {
     
    }

    public void BeforeConnect(int noOfPlayers, int tokenCount)
    {
        // "error" is treated like a missing link, so a failed earlier fetch is requested again
        // instead of being used as a server address.
        if (string.IsNullOrEmpty(GameManager.multiplayerLink)|| GameManager.multiplayerLink=="error")
        {
            FireBaseManager.instance.FetchMultiplayerLink(noOfPlayers, tokenCount);
            // The coroutine handle is kept so that StopGetLink can cancel the wait, for example
            // when the player backs out.
            getLinkCoroutine = StartCoroutine(GetLink(noOfPlayers, tokenCount));
        }
        else
        {

            if (GameManager.isForceUpdateAvailable==true)
            {
                AndroidGoodiesMisc.ShowToast("Update to new version, to play online multiplyaer!", AndroidGoodiesMisc.ToastLength.Long);
                MainMenu.instance.OnLike();

            }
            else
            {
                Connect(noOfPlayers, tokenCount);
            }
            
        }
    }

    public void StopGetLink()
    {
        if (getLinkCoroutine != null)
        {
            StopCoroutine(getLinkCoroutine);
        }
    }

    IEnumerator GetLink(int noOfPlayers, int tokenCount)
    {
        // Polls once per frame until the link is no longer the empty string. After that, the link
        // is either the marker "error" or an address.
        yield return new WaitUntil(() =>GameManager.multiplayerLink != "");
        if (GameManager.multiplayerLink == "error")
        {
            MainMenu.instance.CloseWaitingPanel();
            MainMenu.instance.CloseMultiplayerResume();
            MainMenu.instance.CloseMultiplayer();
            AndroidGoodiesMisc.ShowToast("Something went wrong, try again!", AndroidGoodiesMisc.ToastLength.Short);
        }
        else
        {
            if (GameManager.isForceUpdateAvailable == true)
            {
                MainMenu.instance.CloseWaitingPanel();
                MainMenu.instance.CloseMultiplayerResume();
                MainMenu.instance.CloseMultiplayer();
                AndroidGoodiesMisc.ShowToast("Update to new version, to play online multiplyaer!", AndroidGoodiesMisc.ToastLength.Long);
                MainMenu.instance.OnLike();

            }
            else
            {
                Connect(noOfPlayers, tokenCount);
            }
            
        }
    }

    /// <summary>
    /// Connect must run before any Send method or StartTheGame. Until then the socket is null, and
    /// the Send methods return without emitting anything.
    /// </summary>
    public  void Connect(int noOfPlayers, int tokenCount)
    {
        // Reconnecting is turned back on for every new connection, even after an earlier
        // Disconnect.
        shouldRecconect = true;
        tokenCountDemanded = tokenCount;
        totalPlayerdemanded = noOfPlayers;
        socket = new SocketIO(GameManager.multiplayerLink, 30000, 300000);
        socket.OnOpen += OnConnect;
        socket.OnConnectFailed += OnConnectFailed;
        socket.OnClose += OnClose;
        socket.OnError += OnError;
        // The server starts the handshake with "First", and OnFirstResponse answers it with a
        // "did" message.
        socket.On("First", OnFirstResponse);
        socket.On("state", OnStateRecieved);
        socket.On("timer", OnTimer);
        socket.On("die", OnDie);
        socket.On("token", Ontoken);
        socket.On("leave", onLeave);
        socket.On("resume", OnResume);
        socket.On("timeout", OnTimeOut);
        socket.On("SendCantStartNewGameToSocket", SendCantStartNewGameToSocket);
        socket.Connect();
    }


    public  void Disconnect()
    {
       
        if (socket != null)
        {
            // Both flags are cleared before Close, so a close handler that runs as a result sees
            // shouldRecconect false and does not open a new socket.
            shouldRecconect = false;
            reconnecting = false;
            try
            {
                socket.Close();
            }
            catch (System.Exception)
            {
               
               
            }
            
        }

    }
    /// <summary>
    /// Answers the server's "First" event with this device's identity, the requested room settings
    /// and the invite name. If no player name is set, a name such as "Guest_417" is created from a
    /// random number below 1000 and saved to GameManager so that later messages reuse it.
    /// </summary>
    void OnFirstResponse(SocketIOEvent ev) {
        JSONObject msg =new  JSONObject();
        msg.Add("did", SystemInfo.deviceUniqueIdentifier);
        msg.Add("totalPlayer", totalPlayerdemanded.ToString());
        msg.Add("tokenCount",tokenCountDemanded.ToString());
        if (string.IsNullOrEmpty(GameManager.playerName))
        {
            GameManager.playerName = "Guest_" + Random.Range(0, 1000).ToString();
        }
        msg.Add("name", GameManager.playerName);
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            msg.Add("IsFB", "1");
            msg.Add("ProfileLink", GameManager.myFbPicLink);
        }
        else
        {
            msg.Add("IsFB", "0");
            msg.Add("ProfileLink", "");
        }

        // Tells the server whether this client can start a new game: "1" in Menu and "0" in Game.
        // In any other scene the key is not added.
        if (SceneManager.GetActiveScene().name == "Menu")
        {
            msg.Add("readyToStartNew", "1");
        }
        else if(SceneManager.GetActiveScene().name == "Game")
        {
            msg.Add("readyToStartNew", "0");
        }
        if (GameManager.isPrivateRoom)
        {
            msg.Add("isPrivate", "1");
        }
        else
        {
            msg.Add("isPrivate", "0");
        }

        if (GameManager.isCreator)
        {
            msg.Add("isCreator", "1");
        }
        else
        {
            msg.Add("isCreator", "0");
        }
        if (string.IsNullOrEmpty(GameManager.inviteLinkRecived))
        {
            msg.Add("roomJoineName", "");
        }
        else
        {
            msg.Add("roomJoineName",GameManager.inviteLinkRecived);
        }
        socket.Emit("did",msg.ToString());
    }

    /// <summary>
    /// Sends the same identity fields as the handshake plus a resume flag, and leaves out
    /// readyToStartNew. OnResume calls it with 1 when the server offers a resume while the Game
    /// scene is active.
    /// </summary>
    public void StartTheGame(int resume)
    {
        JSONObject msg = new JSONObject();
        msg.Add("did", SystemInfo.deviceUniqueIdentifier);
        msg.Add("totalPlayer", totalPlayerdemanded.ToString());
        msg.Add("tokenCount", tokenCountDemanded.ToString());
        if (string.IsNullOrEmpty(GameManager.playerName))
        {
            GameManager.playerName = "Guest_" + Random.Range(0, 1000).ToString();
        }
        msg.Add("name", GameManager.playerName);

        if (GameManager.isPrivateRoom)
        {
            msg.Add("isPrivate", "1");
        }
        else
        {
            msg.Add("isPrivate", "0");
        }

        if (GameManager.isCreator)
        {
            msg.Add("isCreator", "1");
        }
        else
        {
            msg.Add("isCreator", "0");
        }
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            msg.Add("IsFB", "1");
            msg.Add("ProfileLink", GameManager.myFbPicLink);
        }
        else
        {
            msg.Add("IsFB", "0");
            msg.Add("ProfileLink", "");
        }

        if (string.IsNullOrEmpty(GameManager.inviteLinkRecived))
        {
            msg.Add("roomJoineName", "");
        }
        else
        {
            msg.Add("roomJoineName", GameManager.inviteLinkRecived);
        }
        msg.Add("resume", resume.ToString());
        socket.Emit("start", msg.ToString());

    }

    void OnResume(SocketIOEvent ev)
    {
        // In Menu, the resume option is only offered while the waiting panel is open. A resume
        // event that arrives at any other time is ignored.
        if (SceneManager.GetActiveScene().name == "Menu")
        {
            if (MainMenu.instance.isWaitingPanelOpen == true)
            {
                MainMenu.instance.OpenMultiplayerResume(); 
            }
           
        }
        else if (SceneManager.GetActiveScene().name == "Game")
        {
            StartTheGame(1);
        }

    }

    void OnTimeOut(SocketIOEvent ev)
    {
        // Timeouts only affect the menu. A "timeout" received during the Game scene does nothing.
        if (SceneManager.GetActiveScene().name == "Menu")
        {
            MainMenu.instance.CloseMultiplayerResume();
            if (MainMenu.instance.isWaitingPanelOpen == true)
            {
                MainMenu.instance.CloseWaitingPanel();
                AndroidGoodiesMisc.ShowToast("No Opponent found, or server didn't respond. Try again!", AndroidGoodiesMisc.ToastLength.Short);
                Disconnect();
            }
           
        }
        

    }

    void SendCantStartNewGameToSocket(SocketIOEvent ev) 
    {

        GameManager.ShowToast("Can not start new game as it is being created. Kindly resume the same or come back leter!");
        MainMenu.instance.CloseWaitingPanel();
        MainMenu.instance.OpenMultiplayerResume();


    }


    /// <summary>
    /// Each "state" payload is saved and parsed into JSONInterpreter's static fields before any
    /// branch reads them, so every value below comes from this message.
    /// </summary>
    void OnStateRecieved(SocketIOEvent ev)
    {
        if (SceneManager.GetActiveScene().name == "Menu")
        {
            GameManager.SaveToDbString(ev.Data[0].ToString());
            JSONInterpreter.DeserializeGameplayJSON(ev.Data[0].ToString());

            GameManager.TotalWaitingTime = JSONInterpreter.TotalWaitingTime;
            GameManager.rommName = JSONInterpreter.key;
            GameManager.isPrivateRoom = JSONInterpreter.isPrivate;
            GameManager.totalPlayer = JSONInterpreter.totalPlayer;

            if (GameManager.isPrivateRoom)
            {

                MainMenu.instance.WaitingTextForPrivate.SetActive(true);
            }

            

            // "Ready" means the room is full. Names and pictures of the other players are filled
            // in, this device's turn number is saved, and the Game scene is loaded.
            if (JSONInterpreter.gameState == "Ready")
            {
                if (GameManager.isResuming == true)
                {
                    MainMenu.instance.ManageOpponentProfiles(JSONInterpreter.totalPlayer);
                }
                

                for (int i = 0; i < JSONInterpreter.totalPlayer; i++)
                {

                    // A player entry is matched to this device by comparing it with the unique
                    // device identifier that was sent in the "did" and "start" messages.
                    if (SystemInfo.deviceUniqueIdentifier == JSONInterpreter.playerList[i].uid)
                    {
                        GameManager.myTurn = JSONInterpreter.playerList[i].muTurn;

                    }
                    else
                    {
                        // Turn numbers start at 1, so turn 3 maps to globalProfiles[2]. The
                        // profile is read, changed and then stored back in the same slot, so the
                        // change reaches the array even if the profile type is a struct.
                        GameManager.PlayerProfile profile = GameManager.instance.globalProfiles[JSONInterpreter.playerList[i].muTurn - 1];
                        // The doneRequesting guard means a profile that was already filled while
                        // waiting is not named again and does not request its picture a second
                        // time.
                        if (profile.doneRequesting == false)
                        {
                            profile.doneRequesting = true;
                            profile.name = JSONInterpreter.playerList[i].name;
                            profile.MenuText.text = profile.name;
                            GameManager.instance.globalProfiles[JSONInterpreter.playerList[i].muTurn - 1] = profile;
                            if (JSONInterpreter.playerList[i].IsFB == 1)
                            {
                                FacebookManager.instance.GetOthersProfilePicture(JSONInterpreter.playerList[i].ProfileLink, JSONInterpreter.playerList[i].muTurn);

                            }
                        }

                    }

                }
                SceneManager.LoadScene("Game");
            }
            else if (JSONInterpreter.gameState == "Creating"||JSONInterpreter.gameState == "Created")
            {
                // firstResponse is set by OnConnect and cleared at the end of this method. As a
                // result, the opponent slots are laid out only for the first state after each
                // connection.
                if (GameManager.firstResponse == true)
                {
                    MainMenu.instance.ManageOpponentProfiles(JSONInterpreter.totalPlayer);
                }
                for (int i = 0; i < JSONInterpreter.playerList.Count; i++)
                {

                   
                  
                    if (SystemInfo.deviceUniqueIdentifier == JSONInterpreter.playerList[i].uid)//It is my id
                    {
                        GameManager.myTurn = JSONInterpreter.playerList[i].muTurn;
                    }
                    else
                    {
                        // While the room is still forming, every known opponent is rewritten on
                        // each state update, with no doneRequesting check, so players who join
                        // later appear as they arrive.
                        GameManager.PlayerProfile profile = GameManager.instance.globalProfiles[JSONInterpreter.playerList[i].muTurn - 1];
                        profile.doneRequesting = true;
                        profile.name = JSONInterpreter.playerList[i].name;
                        profile.MenuText.text = profile.name;
                        GameManager.instance.globalProfiles[JSONInterpreter.playerList[i].muTurn - 1] = profile;
                        if (JSONInterpreter.playerList[i].IsFB == 1)
                        {
                            FacebookManager.instance.GetOthersProfilePicture(JSONInterpreter.playerList[i].ProfileLink, JSONInterpreter.playerList[i].muTurn);


                        }

                    }


                }

                MainMenu.instance.CloseMultiplayerResume();
                MainMenu.instance.OpenWaitingPanelWithoutTimer();
                MainMenu.instance.AdjustWaitingTimer(JSONInterpreter.SecondsForWaiting);
            }
        }
        else if (SceneManager.GetActiveScene().name == "Game")
        {
            GameManager.SaveToDbString(ev.Data[0].ToString());
            JSONInterpreter.DeserializeGameplayJSON(ev.Data[0].ToString());
            GameManager.rommName = JSONInterpreter.key;
            // A room that is still being created is not valid once the Game scene is active. The
            // client drops the connection and returns to the menu.
            if (JSONInterpreter.gameState == "Creating" || JSONInterpreter.gameState == "Created")
            {
                AndroidGoodiesMisc.ShowToast("Something went wrong,try again!", AndroidGoodiesMisc.ToastLength.Short);
                Disconnect();
                SceneManager.LoadScene("Menu");
            }
            else
            {
                GameManager.SaveToDbString(ev.Data[0].ToString());
                BoardController.instance.OnState(ev.Data[0].ToString());
               

            }
        }
        GameManager.firstResponse = false;
    }


    /// <summary>
    /// A remote die value is only applied while the board is in its Ready state. A roll that
    /// arrives in any other state is ignored.
    /// </summary>
    void OnDie(SocketIOEvent ev) {

       
        JSONObject j = JSON.Parse(ev.Data[0].ToString()).AsObject;
        if (BoardController.currentState == BoardController.gameState.Ready)
        {
            BoardController.currDieValueForOnline = j["die"].AsInt;
            BoardController.shouldSendOnlineData = j["shouldSendOnlineData"].AsBool;
            BoardController.instance.OnDieRoll();
        }
    }
    void onLeave(SocketIOEvent ev) {

        JSONObject j = JSON.Parse(ev.Data[0].ToString()).AsObject;
        BoardController.instance.LeaveGame(j["player"].AsInt);

    }

    void Ontoken(SocketIOEvent ev) {
        JSONObject j = JSON.Parse(ev.Data[0].ToString()).AsObject;
        // The flag is updated on every token event, even when the move itself is skipped because
        // the board is not in a dice state.
        BoardController.shouldSendOnlineData = j["shouldSendOnlineData"].AsBool;
        if (BoardController.currentState == BoardController.gameState.DiceRolled ||
            BoardController.currentState == BoardController.gameState.DiceAnimationDone || BoardController.currentState == BoardController.gameState.DiceAnimating)
        {
            // The current player's dice is disabled before the move starts. The token is chosen by
            // the "id" field as an index into that player's tokens, so id 2 moves tokens[2].
            BoardController.playerList[BoardController.currentTurn].Dice.enabled = false;
            BoardController.instance.MoveToken(BoardController.playerList[BoardController.currentTurn].tokens[j["id"].AsInt].gameObject);
        }
    }

    /// <summary>
    /// Like SendDie and SendToken, this returns without emitting when there is no socket or the
    /// socket is not alive. The message is dropped and not queued.
    /// </summary>
    public void SendLeave(int playerID, string key) {
        if (socket != null)
        {
            if (socket.IsAlive == false )
            {
                return;
            }

        }
        else
        {
            return;
        }

        JSONObject msg = new JSONObject();
        msg.Add("key", key);
        msg.Add("PlayerID", playerID.ToString());
        socket.Emit("leave", msg.ToString());

    }

    public void SendDie(int dieVal,int playerID, string key)
    {
        if (socket != null)
        {
            if (socket.IsAlive == false )
            {

                return;
            }

        }
        else
        {
            return;
        }
        JSONObject msg = new JSONObject();
        msg.Add("key", key);
        msg.Add("PlayerID", playerID.ToString());
        msg.Add("die", dieVal.ToString());
        socket.Emit("die", msg.ToString());
    }

    public void SendToken(int id,int playerid, string key) {
        if (socket != null)
        {
            if (socket.IsAlive == false )
            {
                return;
            }

        }
        else
        {
            return;
        }
        

        JSONObject msg = new JSONObject();
        msg.Add("key", key);

        msg.Add("PlayerID", playerid.ToString());
        msg.Add("id", id.ToString());
        socket.Emit("token", msg.ToString());
    }

    void OnTimer(SocketIOEvent ev)
    {
        if (SceneManager.GetActiveScene().name == "Game")
        {
            // The event payload is parsed as a whole number and passed to the board's timer
            // animation. The event is ignored outside the Game scene.
            BoardController.instance.StartTimerAnimation(int.Parse(ev.Data[0].ToString()));
        }
        
    }

    void OnConnect()
    {
        // MainMenu.instance is checked for null because a reconnect from the Game scene can open a
        // connection when the menu object may not exist.
        if (MainMenu.instance != null)
        {
            MainMenu.instance.StopCouroutin20sec();

        }
        
        // Every successful open marks the session as resuming and as waiting for its first state.
        // OnStateRecieved relies on both values.
        GameManager.isResuming = true;
        GameManager.firstResponse = true;
        reconnecting = false;
        shouldRecconect = true;

    }

    void OnConnectFailed()
    {
        if (shouldRecconect == true)
        {

            // In the Game scene each failure starts a new attempt straight away, for as long as
            // shouldRecconect stays true. In the menu the flow ends and the player is told to try
            // again.
            if (SceneManager.GetActiveScene().name == "Game")
            {
                Connect(totalPlayerdemanded, tokenCountDemanded);
            }
            else
            {
                MainMenu.instance.CloseWaitingPanel();
                MainMenu.instance.CloseMultiplayerResume();
                MainMenu.instance.CloseMultiplayer();
                AndroidGoodiesMisc.ShowToast("Something went wrong, try again!", AndroidGoodiesMisc.ToastLength.Short);

            }
        }
    }
    void OnClose()
    {
        if (shouldRecconect == true)
        {

            if (SceneManager.GetActiveScene().name == "Game")
            {
                // The reconnecting flag is set before Connect and cleared by OnConnect, so it is
                // true for as long as the new socket has not opened.
                reconnecting = true;
                Connect(totalPlayerdemanded, tokenCountDemanded);
                BoardController.instance.ShowDisconnected();
            }
            else
            {
                MainMenu.instance.CloseWaitingPanel();
                MainMenu.instance.CloseMultiplayerResume();
                MainMenu.instance.CloseMultiplayer();
                AndroidGoodiesMisc.ShowToast("Something went wrong, try again!", AndroidGoodiesMisc.ToastLength.Short);

            }
        }
    }
    void OnError(SocketIOException err)
    {

        

    }


}
