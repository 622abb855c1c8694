/*
 * Drives the local game setup screen. Its button and toggle callbacks record the player count and
 * token count and lock the name field of any computer seat. OnPlay then turns those choices into a
 * fresh game state: it resets JSONInterpreter's static fields and builds one PlayerData per seat.
 * Finally it serializes that state, saves it through GameManager and loads the Game scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class LocalMode : MonoBehaviour
{
    public InputField p1Name;
    public InputField p2Name;
    public InputField p3Name;
    public InputField p4Name;
    /// <summary>
    /// AI toggles for seats 2 to 4; seat 1 has none and is always human.
    /// </summary>
    public Toggle AI2_toggle, AI3_toggle, AI4_toggle;

    /// <summary>
    /// The defaults of 2 players and 4 tokens hold until the matching buttons are pressed.
    /// </summary>
    int totalPlayer=2, tokenCount=4;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
   
    /// <summary>
    /// Enables the AI toggles for the seats in play and makes a seat's name field editable only
    /// when its AI toggle is off. OnPlay decides whether seats 3 and 4 exist from whether their AI
    /// toggles are interactable, not from totalPlayer, so both are set together here. A count other
    /// than 2, 3 or 4 changes nothing beyond playing the click sound.
    /// </summary>
    public void OnPlayerSelected(int playerCount)
    {
        AudioManager.instance.PlayClick();
        if (playerCount==2)
        {
            AI2_toggle.interactable = true;
            AI3_toggle.interactable = false;
            AI4_toggle.interactable = false;
            p3Name.interactable = false;
            p4Name.interactable = false;
            p2Name.interactable = !AI2_toggle.isOn;
            totalPlayer = 2;
        }
        else if(playerCount == 3)
        {
            AI2_toggle.interactable = true;
            AI3_toggle.interactable = true;
            AI4_toggle.interactable = false;
            p4Name.interactable = false;
            p2Name.interactable = !AI2_toggle.isOn;
            p3Name.interactable = !AI3_toggle.isOn;
            totalPlayer = 3;
        }
        else if (playerCount == 4)
        {
            AI2_toggle.interactable = true;
            AI3_toggle.interactable = true;
            AI4_toggle.interactable = true;
            p2Name.interactable = !AI2_toggle.isOn;
            p3Name.interactable = !AI3_toggle.isOn;
            p4Name.interactable = !AI4_toggle.isOn;
            totalPlayer = 4;
        }
    }
    /// <summary>
    /// Keeps one name field in step with its AI toggle after the toggle changes, so a computer
    /// seat's name cannot be edited.
    /// </summary>
    public void OnAIClick(int playerNumber)
    {
        AudioManager.instance.PlayClick();
        if (playerNumber == 2)
        {
            p2Name.interactable =!AI2_toggle.isOn;
        }
        else if(playerNumber == 3)
        {
            p3Name.interactable = !AI3_toggle.isOn;
        }
        else if(playerNumber == 4)
        {
            p4Name.interactable = !AI4_toggle.isOn;
        }
    }
    /// <summary>
    /// Stored here and copied into JSONInterpreter.tokenCount by OnPlay, which creates that many
    /// tokens for each player.
    /// </summary>
    public void OnTokenCountClick(int Count)
    {
        AudioManager.instance.PlayClick();
        tokenCount = Count;
    }
    /// <summary>
    /// The static fields are set before any player is built, because the token loops read
    /// JSONInterpreter.tokenCount and the serializer reads all of these fields.
    /// </summary>
    public void OnPlay() {
        GameManager.isOnline = false;
        AudioManager.instance.PlayClick();
        JSONInterpreter.playerList.Clear();
        JSONInterpreter.gameState = "";
        JSONInterpreter.diceValue = 1;
        JSONInterpreter.tokenCount = tokenCount;
        JSONInterpreter.totalPlayer = totalPlayer;
        JSONInterpreter.currentTurn = 1;
        JSONInterpreter.IsOnline = false;
        JSONInterpreter.playerWinCount = 0;
        JSONInterpreter.playerLeftCount = 0;
        // Seat 1 is always human and takes turn 1 and uid "1"; an empty name field falls back to
        // "Player1".
        JSONInterpreter.PlayerData pdata = new JSONInterpreter.PlayerData();
        pdata.muTurn = 1;
        pdata.token = new List<JSONInterpreter.TokenData>();
        pdata.uid = "1";
        pdata.ProfileLink = "na";
        JSONInterpreter.TokenData sdata;
        // Each token starts with IsDead true, at position 0, with ids counting from 0; with a
        // token count of 2 the ids are 0 and 1.
        for (int i=0;i<JSONInterpreter.tokenCount;i++)
        {
            sdata = new JSONInterpreter.TokenData();
            sdata.IsDead = true;
            sdata.Pos = 0;
            sdata.IsWon = false;

            sdata.GlobalPos = 0;
            sdata.id = i;
            pdata.token.Add(sdata);
        }
        if (string.IsNullOrEmpty(p1Name.text))
        {
            pdata.name = "Player1";
        }
        else
        {
            pdata.name = p1Name.text;
        }
        JSONInterpreter.playerList.Add(pdata);

        /////2nd Player//////

      
         pdata = new JSONInterpreter.PlayerData();
        pdata.muTurn = 2;
        pdata.token = new List<JSONInterpreter.TokenData>();
        pdata.uid = "2";
        pdata.ProfileLink = "na";
        for (int i = 0; i < JSONInterpreter.tokenCount; i++)
        {
            sdata = new JSONInterpreter.TokenData();
            sdata.IsDead = true;
            sdata.Pos = 0;
            sdata.id = i;
            pdata.token.Add(sdata);
        }

        // A computer seat gets a fixed name and ignores any typed name, while a human seat with an
        // empty field gets the default name.
        if (AI2_toggle.isOn)
        {
            pdata.isComputerPlayer = true;
            pdata.name = "Computer2";
        }
        else
        {
            if (string.IsNullOrEmpty(p2Name.text))
            {
                pdata.name = "Player2";
            }
            else
            {
                pdata.name = p2Name.text;
            }
        }
        JSONInterpreter.playerList.Add(pdata);

        /////3rd Player//////
        if (AI3_toggle.IsInteractable())
        {
            pdata = new JSONInterpreter.PlayerData();
            pdata.muTurn = 3;
            pdata.token = new List<JSONInterpreter.TokenData>();
            pdata.uid = "3";
            pdata.ProfileLink = "na";
            for (int i = 0; i < JSONInterpreter.tokenCount; i++)
            {
                sdata = new JSONInterpreter.TokenData();
                sdata.IsDead = true;
                sdata.Pos = 0;
                sdata.id = i;
                pdata.token.Add(sdata);
            }
            if (AI3_toggle.isOn)
            {
                pdata.isComputerPlayer = true;
                pdata.name = "Computer3";
            }
            else
            {
                if (string.IsNullOrEmpty(p3Name.text))
                {
                    pdata.name = "Player3";
                }
                else
                {
                    pdata.name = p3Name.text;
                }
            }
            JSONInterpreter.playerList.Add(pdata);
        }
        /////4th Player//////
        if (AI4_toggle.IsInteractable())
        {
            pdata = new JSONInterpreter.PlayerData();
            pdata.muTurn = 4;
            pdata.token = new List<JSONInterpreter.TokenData>();
            pdata.uid = "4";
            pdata.ProfileLink = "na";
            for (int i = 0; i < JSONInterpreter.tokenCount; i++)
            {
                sdata = new JSONInterpreter.TokenData();
                sdata.IsDead = true;
                sdata.Pos = 0;
                sdata.id = i;
                pdata.token.Add(sdata);
            }
            if (AI4_toggle.isOn)
            {
                pdata.isComputerPlayer = true;
                pdata.name = "Computer4";
            }
            else
            {
                if (string.IsNullOrEmpty(p4Name.text))
                {
                    pdata.name = "Player4";
                }
                else
                {
                    pdata.name = p4Name.text;
                }
            }
            JSONInterpreter.playerList.Add(pdata);
        }

        // Serializes from the static fields just filled, which needs playerList to hold at least
        // totalPlayer entries; the text is then saved before the Game scene loads.
        GameManager.SaveToDbString(JSONInterpreter.SerializeGameplayJSONWithVars());
        Firebase.Analytics.FirebaseAnalytics.LogEvent("New Game Started", "TotalPlayer", JSONInterpreter.totalPlayer.ToString());
        SceneManager.LoadScene("Game");

    }
}
