/*
 * Runs a match on the Game scene board. Start records each token's yard spot, loads the saved
 * match through ApplyState and starts the first turn. A turn passes through StartTurn, which
 * enables a dice or schedules a computer roll. OnDieRoll then picks or receives the value, and
 * RollDie marks the movable tokens, moving one itself when there is a single choice or a computer
 * seat. MoveTokenCo steps the chosen token and captures, and EndMove keeps or passes the turn,
 * saves the match and starts the next turn. turnRoutine holds the one coroutine driving the turn
 * and is stopped before a new move or received state. In online play, shouldSendOnlineData marks
 * actions made on this device so they are sent through MultiplayerHandler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The Game scene's board. It loads the saved match, runs the turns and the rules, and saves the
/// match after each move. Track squares are numbered 1 to 52 from seat 1's start square; each seat
/// starts 13 squares after the previous one. A token's myPos is 0 in the yard, 1 to 51 on the
/// track, 52 to 56 in its home column and 57 at home.
/// </summary>
public class BoardController : MonoBehaviour
{
    /// <summary>
    /// It is set in Awake so that other scripts can reach the board before Start runs.
    /// </summary>
    public static BoardController instance;

    /// <summary>
    /// Each turn moves through these states in order: Ready, DiceAnimating, DiceAnimationDone and
    /// then DiceRolled.
    /// </summary>
    public enum gameState { Ready, DiceAnimating, DiceAnimationDone, DiceRolled }

    /// <summary>One seat. The scene sets its objects; the match sets the rest.</summary>
    [System.Serializable]
    public class Player
    {
        public List<GameObject> tokens;
        public Button Dice;
        public Text nameText;
        public Image timer;
        public string name, uid, ProfileLink;
        public int myTurn, rank, IsFB;
        public bool hasLeft, isWon, isComputerPlayer;
    }

    /// <summary>Index 1 to totalPLayer; index 0 is unused.</summary>
    public static Player[] playerList = new Player[5];
    /// <summary>
    /// totalPLayer seats play with tokenCount tokens each; playerWinCount doubles as the next rank
    /// to hand out.
    /// </summary>
    public static int currentTurn, totalPLayer, tokenCount, currentDieValue, playerWinCount, playerLeftCount;
    public static gameState currentState;
    public static bool isOnline;
    /// <summary>True when the roll or move being played was made on this device, so it is sent.</summary>
    public static bool shouldSendOnlineData;
    /// <summary>
    /// This is a die value received from another device, used by OnDieRoll when the roll was not
    /// made here.
    /// </summary>
    public static int currDieValueForOnline;

    /// <summary>
    /// Start points playerList at this array, so the static list and the seats share the same
    /// Player objects.
    /// </summary>
    public Player[] seats = new Player[5];
    public Transform[] trackSquares;
    /// <summary>Six per seat: its home column (myPos 52 to 56), then home (57).</summary>
    public Transform[] homeSquares;
    public Text dieText;
    public GameObject exitGamePopup, gameOverPopup, disconnectedPanel;
    public Text ranksText;

    /// <summary>
    /// Tokens on track squares are indexed by global square, then by seat, for the capture lookup.
    /// </summary>
    readonly MultiKeyDictionary<int, int, List<Token>> tokensOnSquare = new MultiKeyDictionary<int, int, List<Token>>();
    /// <summary>
    /// Yard spots are taken from the scene placement before any saved state moves the tokens; dead
    /// and captured tokens return to them.
    /// </summary>
    readonly Dictionary<Token, Vector3> yardPositions = new Dictionary<Token, Vector3>();
    /// <summary>
    /// Each coroutine is held so it can be stopped before a replacement starts.
    /// </summary>
    Coroutine turnRoutine, timerRoutine;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        isOnline = GameManager.isOnline;
        playerList = seats;
        // Index 0 is skipped because the scene leaves it null.
        foreach (Player seat in seats.Skip(1))
        {
            foreach (GameObject token in seat.tokens)
            {
                yardPositions[token.GetComponent<Token>()] = token.transform.position;
            }
        }
        // The order matters: the state loads into the statics first, then setup is flagged done,
        // then the turn begins from the loaded seat.
        ApplyState(GameManager.GetDbString());
        GameManager.isGameSetupDone = true;
        StartTurn();
    }

    /// <summary>Puts the board in the state of a saved or received match.</summary>
    void ApplyState(string json)
    {
        JSONInterpreter.DeserializeGameplayJSON(json);
        totalPLayer = JSONInterpreter.totalPlayer;
        tokenCount = JSONInterpreter.tokenCount;
        currentTurn = JSONInterpreter.currentTurn;
        currentDieValue = JSONInterpreter.diceValue;
        playerWinCount = JSONInterpreter.playerWinCount;
        playerLeftCount = JSONInterpreter.playerLeftCount;
        dieText.text = currentDieValue.ToString();
        // The square index is rebuilt from scratch as each token is placed below.
        tokensOnSquare.Clear();
        for (int i = 1; i < seats.Length; i++)
        {
            Player seat = seats[i];
            bool seated = i <= totalPLayer;
            seat.nameText.gameObject.SetActive(seated);
            seat.Dice.gameObject.SetActive(seated);
            seat.timer.gameObject.SetActive(seated);
            // JSONInterpreter.playerList is zero-based, so seat i reads entry i-1; seats outside
            // the match get default data.
            JSONInterpreter.PlayerData data = seated ? JSONInterpreter.playerList[i - 1] : default(JSONInterpreter.PlayerData);
            seat.name = data.name;
            seat.uid = data.uid;
            seat.ProfileLink = data.ProfileLink;
            seat.myTurn = i;
            seat.rank = data.rank;
            seat.IsFB = data.IsFB;
            seat.hasLeft = data.hasLeft;
            seat.isWon = data.isWon;
            seat.isComputerPlayer = data.isComputerPlayer;
            seat.nameText.text = isOnline && i == GameManager.myTurn ? data.name + " (You)" : data.name;
            for (int j = 0; j < seat.tokens.Count; j++)
            {
                Token token = seat.tokens[j].GetComponent<Token>();
                // A token shows only if its seat plays, its index is below tokenCount and the seat
                // has not left; with tokenCount 2, only tokens 0 and 1 show.
                seat.tokens[j].SetActive(seated && j < tokenCount && !seat.hasLeft);
                token.myTurn = i;
                token.ID = j;
                token.canMove = false;
                token.isKilling = false;
                // Tokens without saved data keep their previous fields.
                if (seated && j < data.token.Count)
                {
                    token.myPos = data.token[j].Pos;
                    token.myGlobalPos = data.token[j].GlobalPos;
                    token.isDead = data.token[j].IsDead;
                    token.isWon = data.token[j].IsWon;
                }
                // The position and the move target are both set, so the token snaps into place
                // instead of walking there.
                token.transform.position = token.moveTo = BoardPosition(token);
                // Only tokens on the track (global above 0) are indexed; yard and home-column
                // tokens have global 0.
                if (token.myGlobalPos > 0 && !seat.hasLeft)
                {
                    AddToSquare(token);
                }
            }
            // The serializer writes every token in the list, so it holds only the match's tokens.
            seat.tokens = seat.tokens.Take(tokenCount).ToList();
        }
        disconnectedPanel.SetActive(false);
    }

    Vector3 BoardPosition(Token token)
    {
        // Dead tokens go to their yard, myPos up to 51 maps to a track square, and higher values
        // map to the seat's home column; for example seat 2 with myPos 54 uses homeSquares[8].
        if (token.isDead)
        {
            return yardPositions[token];
        }
        if (token.myPos <= 51)
        {
            return trackSquares[token.myGlobalPos - 1].position;
        }
        return homeSquares[(token.myTurn - 1) * 6 + token.myPos - 52].position;
    }

    static int TrackSquare(int seat, int myPos)
    {
        // This converts a seat-relative step into a global square 1 to 52: seat 2, myPos 1 gives
        // 14, and seat 4, myPos 51 gives (39+50)%52+1 = 38.
        return (13 * (seat - 1) + myPos - 1) % 52 + 1;
    }

    /// <summary>The start squares, and the squares 8 after them.</summary>
    static bool IsSafe(int square)
    {
        // The safe squares are 1, 14, 27 and 40, then 9, 22, 35 and 48.
        return (square - 1) % 13 == 0 || (square - 1) % 13 == 8;
    }

    void AddToSquare(Token token)
    {
        // The seat's list on this square is created on first use.
        if (!tokensOnSquare.ContainsKey(token.myGlobalPos, token.myTurn))
        {
            tokensOnSquare[token.myGlobalPos].Add(token.myTurn, new List<Token>());
        }
        tokensOnSquare[token.myGlobalPos][token.myTurn].Add(token);
    }

    void RemoveFromSquare(Token token)
    {
        if (tokensOnSquare.ContainsKey(token.myGlobalPos, token.myTurn))
        {
            tokensOnSquare[token.myGlobalPos][token.myTurn].Remove(token);
        }
    }

    /// <summary>Readies the current seat's roll: its dice for a player on this device, or the computer's roll.</summary>
    void StartTurn()
    {
        currentState = gameState.Ready;
        for (int i = 1; i <= totalPLayer; i++)
        {
            // Only the current seat's dice is enabled, and only for a human; online, it must also
            // be this device's seat.
            playerList[i].Dice.enabled = i == currentTurn && !playerList[i].isComputerPlayer && (!isOnline || i == GameManager.myTurn);
        }
        // Computer seats roll by themselves only in local play.
        if (playerList[currentTurn].isComputerPlayer && !isOnline)
        {
            turnRoutine = StartCoroutine(ComputerRoll());
        }
    }

    IEnumerator ComputerRoll()
    {
        yield return new WaitForSeconds(1f);
        OnDieRoll();
    }

    /// <summary>The dice's button.</summary>
    public void OnDiceClick()
    {
        // This ignores taps while a roll or move is under way and taps on a dice that is not
        // enabled.
        if (currentState != gameState.Ready || !playerList[currentTurn].Dice.enabled)
        {
            return;
        }
        // The roll is marked as made here, so it is sent and its single or computer move is played
        // here.
        shouldSendOnlineData = true;
        OnDieRoll();
    }

    public void OnDieRoll()
    {
        playerList[currentTurn].Dice.enabled = false;
        currentState = gameState.DiceAnimating;
        // A roll from another device takes the received value; otherwise Random.Range gives 1 to
        // 6, because its int upper bound is exclusive.
        if (isOnline && !shouldSendOnlineData)
        {
            currentDieValue = currDieValueForOnline;
        }
        else
        {
            currentDieValue = Random.Range(1, 7);
            if (isOnline)
            {
                MultiplayerHandler.instance.SendDie(currentDieValue, currentTurn, GameManager.rommName);
            }
        }
        turnRoutine = StartCoroutine(RollDie());
    }

    IEnumerator RollDie()
    {
        yield return new WaitForSeconds(0.5f);
        currentState = gameState.DiceAnimationDone;
        dieText.text = currentDieValue.ToString();
        // One frame passes between DiceAnimationDone and DiceRolled.
        yield return null;
        currentState = gameState.DiceRolled;
        List<Token> movable = new List<Token>();
        foreach (GameObject tokenObject in playerList[currentTurn].tokens)
        {
            Token token = tokenObject.GetComponent<Token>();
            // A dead token needs a 6; others must not have won or overshoot 57, so myPos 54 can
            // move on a 3 but not on a 4.
            token.canMove = token.isDead ? currentDieValue == 6 : !token.isWon && token.myPos + currentDieValue <= 57;
            if (token.canMove)
            {
                movable.Add(token);
            }
        }
        // With nothing movable the turn passes, even on a 6.
        if (movable.Count == 0)
        {
            yield return new WaitForSeconds(0.5f);
            EndMove(false);
        }
        else if (playerList[currentTurn].isComputerPlayer || movable.Count == 1)
        {
            // Online, only the device that rolled moves by itself; the others get its move.
            if (isOnline && !shouldSendOnlineData)
            {
                yield break;
            }
            // A single movable token is moved here too; with several choices, a human seat waits
            // for MoveToken.
            yield return new WaitForSeconds(0.3f);
            // The computer moves the token that is furthest along.
            Token chosen = movable.OrderByDescending(t => t.myPos).First();
            MoveToken(chosen.gameObject);
            if (isOnline)
            {
                MultiplayerHandler.instance.SendToken(chosen.ID, currentTurn, GameManager.rommName);
            }
        }
    }

    public void MoveToken(GameObject tokenObject)
    {
        // The pending roll or earlier move coroutine is stopped, so only one coroutine drives the
        // turn.
        if (turnRoutine != null)
        {
            StopCoroutine(turnRoutine);
        }
        currentState = gameState.DiceRolled;
        // All the seat's tokens lose canMove, so no other token can be picked during the move.
        foreach (GameObject other in playerList[currentTurn].tokens)
        {
            other.GetComponent<Token>().canMove = false;
        }
        turnRoutine = StartCoroutine(MoveTokenCo(tokenObject.GetComponent<Token>()));
    }

    IEnumerator MoveTokenCo(Token token)
    {
        RemoveFromSquare(token);
        // A dead token takes one step, onto its seat's start square (myPos 1).
        int steps = token.isDead ? 1 : currentDieValue;
        for (int step = 0; step < steps; step++)
        {
            token.myPos = token.isDead ? 1 : token.myPos + 1;
            token.isDead = false;
            token.isKilling = false;
            // Home-column and home positions have global 0, so they are never indexed or captured.
            token.myGlobalPos = token.myPos <= 51 ? TrackSquare(token.myTurn, token.myPos) : 0;
            token.moveTo = BoardPosition(token);
            // Each step waits until the token's position equals its move target.
            yield return new WaitUntil(() => token.transform.position == token.moveTo);
        }
        // A 6, reaching home or a capture each grant another roll.
        bool rollAgain = currentDieValue == 6;
        if (token.myPos == 57)
        {
            token.isWon = true;
            rollAgain = true;
            Player seat = playerList[token.myTurn];
            if (seat.tokens.All(t => t.GetComponent<Token>().isWon))
            {
                seat.isWon = true;
                // The seat's rank is its order of finishing, so the first seat to bring every
                // token home gets 1.
                seat.rank = ++playerWinCount;
            }
        }
        else if (token.myGlobalPos > 0)
        {
            // Tokens on safe squares are never captured, but the moving token still joins the
            // square's index.
            if (!IsSafe(token.myGlobalPos))
            {
                rollAgain |= Capture(token);
            }
            AddToSquare(token);
        }
        EndMove(rollAgain);
    }

    /// <summary>Sends the other seats' tokens on the token's square back to their yards.</summary>
    bool Capture(Token token)
    {
        bool captured = false;
        for (int seat = 1; seat <= totalPLayer; seat++)
        {
            if (seat == token.myTurn || !tokensOnSquare.ContainsKey(token.myGlobalPos, seat))
            {
                continue;
            }
            // Every token of the other seat on the square goes back, so two stacked tokens are
            // both captured.
            foreach (Token victim in tokensOnSquare[token.myGlobalPos][seat])
            {
                victim.isDead = true;
                victim.myPos = 0;
                victim.myGlobalPos = 0;
                victim.isKilling = true;
                victim.moveTo = yardPositions[victim];
                captured = true;
            }
            tokensOnSquare[token.myGlobalPos][seat].Clear();
        }
        return captured;
    }

    /// <summary>Keeps or passes the turn, saves the match, and ends the game when one seat is left.</summary>
    void EndMove(bool rollAgain)
    {
        // The game ends when at most one seat is still playing; for example 4 seats with 2 won and
        // 1 left leaves one.
        if (totalPLayer - playerWinCount - playerLeftCount <= 1)
        {
            GameOver();
            return;
        }
        // The seat keeps the turn on rollAgain unless it has just finished.
        if (!rollAgain || playerList[currentTurn].isWon)
        {
            PassTurn();
        }
        currentState = gameState.Ready;
        // The match is saved after every move, so a local match resumes from here.
        GameManager.SaveToDbString(JSONInterpreter.SerializeGameplayJSON());
        StartTurn();
    }

    /// <summary>The next seat that has neither won nor left.</summary>
    void PassTurn()
    {
        do
        {
            // Seats wrap from totalPLayer back to 1; with 3 seats, seat 3 passes to 1. EndMove's
            // count check above guarantees a seat is left to land on.
            currentTurn = currentTurn % totalPLayer + 1;
        }
        while (playerList[currentTurn].isWon || playerList[currentTurn].hasLeft);
    }

    void GameOver()
    {
        foreach (Player seat in playerList.Skip(1).Take(totalPLayer).Where(p => !p.isWon && !p.hasLeft))
        {
            // Seats still playing are ranked after the winners, in seat order.
            seat.rank = ++playerWinCount;
        }
        currentState = gameState.Ready;
        foreach (Player seat in playerList.Skip(1).Take(totalPLayer))
        {
            seat.Dice.enabled = false;
        }
        // Seats that left are listed last, marked Left instead of a rank.
        ranksText.text = string.Join("\n", playerList.Skip(1).Take(totalPLayer).OrderBy(p => p.hasLeft ? int.MaxValue : p.rank)
            .Select(p => (p.hasLeft ? "Left" : p.rank.ToString()) + ". " + p.name));
        // A finished local match cannot be resumed.
        if (!isOnline)
        {
            GameManager.SaveToDbString("");
        }
        MainMenu.isGameOverPopupOpen = true;
        gameOverPopup.SetActive(true);
    }

    public void OnGameOverMenu()
    {
        MainMenu.isGameOverPopupOpen = false;
        if (isOnline)
        {
            MultiplayerHandler.instance.Disconnect();
        }
        SceneManager.LoadScene("Menu");
    }

    public void OpenExitPopup()
    {
        MainMenu.isExitGamePopupOpen = true;
        exitGamePopup.SetActive(true);
    }

    public void CloseExitPopup()
    {
        MainMenu.isExitGamePopupOpen = false;
        exitGamePopup.SetActive(false);
    }

    /// <summary>Back to the Menu. A local match stays saved; online the other players are told.</summary>
    public void OnLeaveGame()
    {
        MainMenu.isExitGamePopupOpen = false;
        if (isOnline)
        {
            // This device's seat leave is sent before the disconnect.
            MultiplayerHandler.instance.SendLeave(GameManager.myTurn, GameManager.rommName);
            MultiplayerHandler.instance.Disconnect();
        }
        SceneManager.LoadScene("Menu");
    }

    /// <summary>Another device's player left: its tokens leave the board and its turns are skipped.</summary>
    public void LeaveGame(int player)
    {
        // A repeated leave is ignored, so playerLeftCount counts each seat once.
        if (playerList[player].hasLeft)
        {
            return;
        }
        playerList[player].hasLeft = true;
        playerLeftCount++;
        playerList[player].nameText.text = playerList[player].name + " (left)";
        foreach (GameObject tokenObject in playerList[player].tokens)
        {
            RemoveFromSquare(tokenObject.GetComponent<Token>());
            tokenObject.SetActive(false);
        }
        // If it was the leaving seat's turn, its roll or move stops and the turn passes; EndMove
        // also checks for game over.
        if (player == currentTurn)
        {
            if (turnRoutine != null)
            {
                StopCoroutine(turnRoutine);
            }
            EndMove(false);
        }
        else if (totalPLayer - playerWinCount - playerLeftCount <= 1)
        {
            GameOver();
        }
    }

    /// <summary>A state from the game server, after a reconnect or a resume.</summary>
    public void OnState(string json)
    {
        // The running roll or move is stopped so that it does not continue on the replaced state.
        if (turnRoutine != null)
        {
            StopCoroutine(turnRoutine);
        }
        ApplyState(json);
        StartTurn();
    }

    /// <summary>Drains the current seat's timer over the given seconds.</summary>
    public void StartTimerAnimation(int seconds)
    {
        if (timerRoutine != null)
        {
            StopCoroutine(timerRoutine);
        }
        // The timer always belongs to the current seat, and restarting stops the previous drain.
        timerRoutine = StartCoroutine(TimerCo(playerList[currentTurn].timer, seconds));
    }

    IEnumerator TimerCo(Image timer, int seconds)
    {
        // The fill falls from 1 by frame time, so a 10 second timer shows 0.5 after 5 seconds; it
        // ends exactly at 0.
        for (float left = seconds; left > 0; left -= Time.deltaTime)
        {
            timer.fillAmount = left / seconds;
            yield return null;
        }
        timer.fillAmount = 0;
    }

    public void ShowDisconnected()
    {
        disconnectedPanel.SetActive(true);
    }
}
