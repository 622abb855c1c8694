/*
 * Holds the current game's setup and board state in static fields and converts it to and from JSON
 * text with SimpleJSON. DeserializeGameplayJSON fills the fields and playerList from a JSON
 * string. It substitutes defaults for empty header values and orders the players by their MyTurn
 * number. SerializeGameplayJSONWithVars writes the same fields back out under the same key names.
 * SerializeGameplayJSON builds the same shape from BoardController's live state and Token
 * components instead. Because every member is static, all callers share one copy of this state,
 * and each deserialize overwrites it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
public class JSONInterpreter : MonoBehaviour {
	
	public static string DEMO = "{\"totalPlayer\":\"1\" ,\"IsOnline\":\"\" , \"currentTurn\":\"\",\"gameState\":\"\",\"diceValue\":\"\",\"tokenCount\":\"\",\n\"Players\":[{\"isWon\":\"\"},\n{\"hasLeft\":\"\"},\n{\"rank\":\"\"},\n{\"myTurn\":\"\"},\n{\"isComputerPlayer\":\"\"},\n{\"isMultiplayer\":\"\"},\n{\"token\":[]}]}";

    /// <summary>
    /// Header values shared by every caller: DeserializeGameplayJSON overwrites them,
    /// SerializeGameplayJSONWithVars reads them, and LocalMode sets them directly before a local
    /// game.
    /// </summary>
    public static bool IsOnline;
	public static int totalPlayer = 0;
	public static int currentTurn = 0;
	public static string gameState = "";
	public static int diceValue = 1;
	public static int tokenCount = 4;
	public static int playerWinCount = 0;
	public static int playerLeftCount = 0;
    public static string key;
    public static int seconds;
    public static bool isPrivate;
    public static int TotalWaitingTime;
    public static int SecondsForWaiting;
	/// <summary>
	/// One player's entry from the Players array; muTurn holds the MyTurn value, a 1-based turn
	/// number that also fixes the player's index in playerList after deserializing.
	/// </summary>
	public struct PlayerData{
		public string name;
		public bool isWon;
		public bool hasLeft;
		public bool isComputerPlayer;
		public bool isMultiplayer;
		public int rank;
		public int muTurn;
		public string uid;
		public List<TokenData> token;
		public int live;
        public int IsFB;
        public string ProfileLink;
    }
	/// <summary>
	/// One token's entry from a player's Token array, mapped key by key: IsWin to IsWon, Isdead to
	/// IsDead and Id to id.
	/// </summary>
	public struct TokenData{
		public bool IsWon;
		public bool IsDead;
		public int Pos;
		public int GlobalPos;
		public int id;
    }
	/// <summary>
	/// Replaced by a new list on every DeserializeGameplayJSON call, and cleared and refilled by
	/// LocalMode before a local game.
	/// </summary>
	public static List<PlayerData> playerList = new List<PlayerData>();
	void Start () {
			
	}


	void Update () {
		
	}
	/// <summary>
	/// Parses text as a JSON object and copies its values into the static fields and playerList. An
	/// empty value for a checked header key falls back to a default: TotalPlayer, CurrentTurn and
	/// DiceValue go to 1, TokenCount goes to 1, the win and left counts and Seconds go to 0,
	/// IsOnline goes to false, and GameState and Key go to empty.
	/// </summary>
	public static void DeserializeGameplayJSON(string text){
		
		// Null or empty input returns at once and leaves every field as it was.
		if(string.IsNullOrEmpty(text)) return;
		JSONObject temp = JSON.Parse(text).AsObject;

		if (string.IsNullOrEmpty(temp["TotalPlayer"].Value))
		{
			totalPlayer=1;
		}
		else
		{totalPlayer = temp["TotalPlayer"].AsInt;
}
        if (string.IsNullOrEmpty(temp["Key"].Value))
        {
            key = "";
        }
        else
        {
            key = temp["Key"].Value;
        }
        if (string.IsNullOrEmpty(temp["CurrentTurn"].Value))
		{
			currentTurn = 1;
		}
		else
		{currentTurn= temp["CurrentTurn"].AsInt;
		}
		if (string.IsNullOrEmpty(temp["PlayerWinCount"].Value))
		{
			playerWinCount = 0;
		}
		else
		{playerWinCount = temp["PlayerWinCount"].AsInt;
		}
		// The private flag and the two waiting-time values are read only while
		// GameManager.isOnline is set, so in an offline game they keep their previous values;
		// IsPrivate counts as true only when it equals 1.
		if (GameManager.isOnline)
		{
			if (temp["IsPrivate"].AsInt == 1)
            {
                isPrivate = true;

			}
            else
            {
				isPrivate = false; 
			}
			TotalWaitingTime = temp["TotalWaitingTime"].AsInt;
			SecondsForWaiting = temp["SecondsForWaiting"].AsInt;
		}
        if (string.IsNullOrEmpty(temp["PlayerLeftCount"].Value))
		{
			playerLeftCount = 0;
		}
		else
		{playerLeftCount = temp["PlayerLeftCount"].AsInt;
		}
		if (string.IsNullOrEmpty(temp["DiceValue"].Value))
		{
			diceValue = 1;
		}
		else
		{diceValue = temp["DiceValue"].AsInt;
		}
		if (string.IsNullOrEmpty(temp["TokenCount"].Value))
		{
			tokenCount = 1;
		}
		else
		{tokenCount = temp["TokenCount"].AsInt;
		}
		if (string.IsNullOrEmpty(temp["IsOnline"].Value))
		{
			IsOnline = false;
		}
		else
		{IsOnline = temp["IsOnline"].AsBool;
		}
		
		if (string.IsNullOrEmpty(temp["GameState"].Value))
		{
			gameState = "";
		}
		else
		{gameState= temp["GameState"].Value;
		}
        if (string.IsNullOrEmpty(temp["Seconds"].Value))
        {
            seconds = 0;
        }
        else
        {
            seconds = temp["Seconds"].AsInt;
        }
        JSONArray playerListProperty = temp["Players"].AsArray;

		List<PlayerData> parsedPlayers = new List<PlayerData> ();
		// playerList first receives the players in array order so it has one slot per player, and
		// parsedPlayers keeps a second copy for the reordering pass below.
		playerList =new List<PlayerData> ();
		for (int i=0;i<playerListProperty.Count;i++){
			
			PlayerData tempPlayerData = new PlayerData();
			JSONObject playerDataDecoded = playerListProperty[i].AsObject;


			tempPlayerData.hasLeft = playerDataDecoded["HasLeft"].AsBool;

			tempPlayerData.isWon = playerDataDecoded["IsWon"].AsBool;
			tempPlayerData.name = playerDataDecoded["Name"].Value;
			tempPlayerData.isComputerPlayer = playerDataDecoded["IsComputerPlayer"].AsBool;
			tempPlayerData.rank = playerDataDecoded["Rank"].AsInt;
			tempPlayerData.muTurn = playerDataDecoded["MyTurn"].AsInt;


			tempPlayerData.live = playerDataDecoded["Live"].AsInt;
			tempPlayerData.uid = playerDataDecoded["Uid"].Value;
			tempPlayerData.IsFB = playerDataDecoded["IsFB"].AsInt;
			tempPlayerData.ProfileLink = playerDataDecoded["ProfileLink"].Value;

			// Each player gets a fresh token list, filled in array order.
			tempPlayerData.token = new List<TokenData> ();
			JSONArray tokenProperty = playerDataDecoded["Token"].AsArray;
			for (int j=0;j<tokenProperty.Count;j++){


				JSONObject tokenPropertyDecoded = tokenProperty[j].AsObject;


				var  tokenData =new TokenData();
				tokenData.IsDead = tokenPropertyDecoded["Isdead"].AsBool;
				tokenData.IsWon= tokenPropertyDecoded["IsWin"].AsBool;
				tokenData.GlobalPos = tokenPropertyDecoded["GlobalPos"].AsInt;
				tokenData.Pos = tokenPropertyDecoded["Pos"].AsInt;
				tokenData.id = tokenPropertyDecoded["Id"].AsInt;

				tempPlayerData.token.Add(tokenData);

			}
			playerList.Add(tempPlayerData);
			parsedPlayers.Add (tempPlayerData);
		}
		// Moves each player to index MyTurn - 1. For example, entries parsed as A (MyTurn 2) then
		// B (MyTurn 1) start as [A, B] and end as [B, A]. MyTurn values must run from 1 to the
		// player count, because 0 or a value past the end makes the indexer throw. If two entries
		// share a MyTurn, the later one takes that slot and the other slot keeps its array-order
		// entry.
		foreach (PlayerData item in parsedPlayers) {
			playerList[item.muTurn-1]=item;
		}
	}
	/// <summary>
	/// Builds the same JSON shape from BoardController's live values rather than from the static
	/// fields here; Key is always empty, and Seconds and every Live are always "0".
	/// </summary>
	public static string SerializeGameplayJSON(){
		JSONObject rootNode = new JSONObject();
		rootNode.Add("TotalPlayer", BoardController.totalPLayer.ToString() );
		rootNode.Add("CurrentTurn", BoardController.currentTurn.ToString() );
		rootNode.Add("DiceValue", BoardController.currentDieValue.ToString() );
		rootNode.Add("TokenCount", BoardController.tokenCount.ToString() );
		rootNode.Add("IsOnline", BoardController.isOnline.ToString() );
		rootNode.Add("GameState", BoardController.currentState.ToString() );
		rootNode.Add("PlayerWinCount", BoardController.playerWinCount.ToString() );
		rootNode.Add("PlayerLeftCount", BoardController.playerLeftCount.ToString() );
        rootNode.Add("Key","");
        
        rootNode.Add("Seconds", "0");

        JSONArray playerListProperty = new JSONArray();
		// BoardController.playerList is read from index 1 through totalPLayer inclusive, so its
		// entries are addressed by 1-based turn and index 0 is never read.
		for (int i = 1; i <= BoardController.totalPLayer; i++) {
			JSONObject playerData = new JSONObject();

			playerData.Add ("HasLeft", BoardController.playerList [i].hasLeft.ToString () );
			playerData.Add ("IsWon", BoardController.playerList [i].isWon.ToString () );
			playerData.Add ("IsComputerPlayer",BoardController.playerList [i].isComputerPlayer.ToString () );
			playerData.Add ("Rank",BoardController.playerList [i].rank.ToString () );
			playerData.Add ("Name",BoardController.playerList [i].name );
			playerData.Add ("MyTurn",BoardController.playerList [i].myTurn.ToString () );
			playerData.Add ("Uid",BoardController.playerList [i].uid );
			playerData.Add ("IsFB",BoardController.playerList [i].IsFB.ToString () );
			playerData.Add ("ProfileLink",BoardController.playerList [i].ProfileLink );

			playerData.Add ("Live", "0" );
			JSONArray tokenProperty = new JSONArray ();
			for (int j = 0; j < BoardController.playerList [i].tokens.Count; j++) {
				JSONObject tokenPropertyData = new JSONObject ();
				// Token values come from the Token component on each token object; IsWin and
				// Isdead are added as booleans, while the other values are added as text via
				// ToString.
				tokenPropertyData.Add ("Pos",BoardController.playerList [i].tokens [j].GetComponent<Token> ().myPos.ToString ());
				tokenPropertyData.Add ("GlobalPos",BoardController.playerList [i].tokens [j].GetComponent<Token> ().myGlobalPos.ToString ());
				tokenPropertyData.Add ("IsWin",BoardController.playerList [i].tokens [j].GetComponent<Token> ().isWon);
				tokenPropertyData.Add ("Isdead",BoardController.playerList [i].tokens [j].GetComponent<Token> ().isDead);
				tokenPropertyData.Add ("Id",BoardController.playerList [i].tokens [j].GetComponent<Token> ().ID.ToString ());
				tokenProperty.Add (tokenPropertyData);
			}
			playerData.Add ("Token", tokenProperty);
			playerListProperty.Add (playerData);
		}
		rootNode.Add ("Players", playerListProperty);
		return rootNode.ToString ();
	}
	/// <summary>
	/// Writes the static fields and playerList out under the keys DeserializeGameplayJSON reads.
	/// Players come from playerList indices 0 to totalPlayer - 1, so the list must hold at least
	/// totalPlayer entries in turn order. gameState is written as stored, without ToString.
	/// </summary>
	public static string SerializeGameplayJSONWithVars()
    {
		JSONObject rootNode = new JSONObject();
		rootNode.Add("TotalPlayer", totalPlayer.ToString() );
		rootNode.Add("CurrentTurn", currentTurn.ToString() );
		rootNode.Add("DiceValue", diceValue.ToString() );
		rootNode.Add("TokenCount", tokenCount.ToString() );
		rootNode.Add("IsOnline", IsOnline.ToString() );
		rootNode.Add("GameState", gameState );
		rootNode.Add("PlayerWinCount", playerWinCount.ToString() );
		rootNode.Add("PlayerLeftCount", playerLeftCount.ToString() );
        rootNode.Add("Key", "");

        rootNode.Add("Seconds", "0");
        JSONArray playerListProperty = new JSONArray();

		for (int i = 0; i < totalPlayer; i++) {
			JSONObject playerData = new JSONObject();



			playerData.Add ("IsFB",playerList [i].IsFB.ToString ());
			playerData.Add ("ProfileLink",playerList [i].ProfileLink );


			playerData.Add ("HasLeft", playerList [i].hasLeft.ToString () );
			playerData.Add ("IsWon", playerList [i].isWon.ToString () );
			playerData.Add ("IsComputerPlayer",playerList [i].isComputerPlayer.ToString () );
			playerData.Add ("Rank",playerList [i].rank.ToString () );
			playerData.Add ("Name",playerList [i].name );
			playerData.Add ("MyTurn",playerList [i].muTurn.ToString () );
			playerData.Add ("Uid",playerList [i].uid );
			playerData.Add ("Live", "0" );

			JSONArray tokenProperty = new JSONArray ();
            for (int j = 0; j <  playerList [i].token.Count; j++) {

				JSONObject tokenPropertyData = new JSONObject ();

				tokenPropertyData.Add ("Pos",playerList [i].token [j].Pos.ToString ());

				tokenPropertyData.Add ("GlobalPos",playerList [i].token [j].GlobalPos.ToString ());
				tokenPropertyData.Add ("IsWin",playerList [i].token [j].IsWon);
				tokenPropertyData.Add ("Isdead",playerList [i].token [j].IsDead);
				tokenPropertyData.Add ("Id",playerList [i].token [j].id.ToString ());
				tokenProperty.Add (tokenPropertyData);

			}
			playerData.Add ("Token", tokenProperty);
            playerListProperty.Add (playerData);

		}
		rootNode.Add ("Players", playerListProperty);

		return rootNode.ToString ();
	}
}
