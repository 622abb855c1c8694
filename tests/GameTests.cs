/*
 * Plays the game end to end through the Play host and asserts on the static state it leaves
 * behind. Match writes a saved local match as JSON, Resume stores it with
 * GameManager.SaveToDbString and reopens it from the menu, and Roll fixes the next die with
 * Play.NextDie before clicking the die and perhaps tapping a token. Frames advances simulated
 * seconds, so the tests wait out the splash and each move before checking BoardController,
 * GameManager and the saved string.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameTests
{
    /// <summary>
    /// A saved local match. Each seat is "name:pos,pos,..[:won|:left]"; a name starting with
    /// "Computer" is a computer seat.
    /// </summary>
    static string Match(int turn, params string[] seats)
    {
        // Each seat string splits into name, comma-separated token positions and an optional flag,
        // so "Bob:57,57:won" gives ["Bob", "57,57", "won"].
        string[][] parts = seats.Select(s => s.Split(':')).ToArray();
        // All values are strings, booleans as "True" or "False", and MyTurn is the 1-based seat.
        // GlobalPos maps a seat's own position to a board square: seat index 1 at 49 gives (13 +
        // 48) % 52 + 1 = 10, while 0 and anything from 52 up give 0. Position 57 counts as home
        // and 0 as dead.
        var players = parts.Select((p, seat) => new
        {
            HasLeft = (p.Length > 2 && p[2] == "left").ToString(), IsWon = (p.Length > 2 && p[2] == "won").ToString(),
            IsComputerPlayer = p[0].StartsWith("Computer").ToString(), Rank = p.Length > 2 && p[2] == "won" ? "1" : "0",
            Name = p[0], MyTurn = (seat + 1).ToString(), Uid = (seat + 1).ToString(), IsFB = "0", ProfileLink = "na", Live = "0",
            Token = p[1].Split(',').Select(int.Parse).Select((pos, id) => new
            {
                Pos = pos.ToString(), GlobalPos = (pos > 0 && pos < 52 ? (13 * seat + pos - 1) % 52 + 1 : 0).ToString(),
                IsWin = pos == 57, Isdead = pos == 0, Id = id.ToString(),
            }),
        }).ToList();
        return JsonConvert.SerializeObject(new
        {
            TotalPlayer = seats.Length.ToString(), CurrentTurn = turn.ToString(), DiceValue = "1", TokenCount = players[0].Token.Count().ToString(),
            IsOnline = "False", GameState = "Ready", PlayerWinCount = players.Count(p => p.IsWon == "True").ToString(),
            PlayerLeftCount = players.Count(p => p.HasLeft == "True").ToString(), Key = "", Seconds = "0", Players = players,
        });
    }

    /// <summary>Resumes the saved match from the menu, as a player does.</summary>
    static Play Resume(string match)
    {
        Play play = new Play();
        play.Frames(3.1f);
        // The match is stored before OnLocalMode, the step that offers a saved match, and
        // OnResumeOfline then loads it.
        GameManager.SaveToDbString(match);
        play.Do("call MainMenu OnLocalMode", "call MainMenu OnResumeOfline");
        play.Frames(0.1f);
        return play;
    }

    /// <summary>
    /// Seats count from 1 and token ids from 0; Find skips inactive objects, so a hidden or missing
    /// token throws here.
    /// </summary>
    static Token Token(int seat, int id) => GameObject.Find("Token" + seat + "_" + id).GetComponent<Token>();

    /// <summary>Rolls the given value for the current seat and plays the frames that follow.</summary>
    static void Roll(Play play, int value, string tap = null)
    {
        // NextDie only sets what the next roll shows; the click makes the roll, one second passes
        // before the optional tap and three after it.
        Play.NextDie(value);
        play.Do("call BoardController OnDiceClick");
        play.Frames(1);
        if (tap != null)
            play.Do("tap " + tap);
        play.Frames(3);
    }

    [Fact]
    public void LocalSetupSavesTheMatchLogsItAndOpensTheBoard()
    {
        using Play play = new Play();
        play.Frames(3.1f);
        // Seat 3 is switched to a computer before its name is set, so the host refuses the name
        // and the seat plays as Computer3, while seat 2 keeps its default name.
        play.Do("call MainMenu OnLocalMode", "call LocalMode OnPlayerSelected 3", "set LocalMode.AI3_toggle on",
            "set LocalMode.p1Name Ann", "set LocalMode.p3Name Zed", "call LocalMode OnTokenCountClick 2", "call LocalMode OnPlay");
        play.Frames(0.1f);
        Assert.Contains("[host] LocalMode.p3Name cannot be changed now", play.Output);
        Assert.Contains("[analytics] New Game Started TotalPlayer=3", play.Output);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "Ann", "Player2", "Computer3" }, BoardController.playerList.Skip(1).Take(BoardController.totalPLayer).Select(p => p.name));
        Assert.True(BoardController.playerList[3].isComputerPlayer);
        Assert.Equal(2, BoardController.playerList[1].tokens.Count);
        Assert.Null(GameObject.Find("Token1_2"));
        Assert.Null(GameObject.Find("Name4"));
        Assert.Contains("\"TotalPlayer\":\"3\"", GameManager.GetDbString());
    }

    [Fact]
    public void SavedLocalMatchIsOfferedAfterARestartAndResumesWhereItStood()
    {
        string prefs;
        using (Play first = Resume(Match(1, "Ann:0,0", "Bob:0,0")))
        {
            // A six takes the second token out to position 1, which the quit leaves in the saved
            // prefs.
            Roll(first, 6, "Token1_1");
            Assert.Equal(1, Token(1, 1).myPos);
            prefs = first.prefs;
            first.Do("quit");
        }
        using Play play = new Play(prefs);
        play.Frames(3.1f);
        play.Do("call MainMenu OnLocalMode");
        Assert.True(MainMenu.instance.resumePopup.activeSelf);
        play.Do("call MainMenu OnResumeOfline");
        play.Frames(0.1f);
        Assert.Equal(1, Token(1, 1).myGlobalPos);
        Assert.True(Token(1, 0).isDead && Token(2, 0).isDead && !Token(1, 1).isDead);
        Assert.Equal(1, BoardController.currentTurn);
    }

    [Fact]
    public void LocalGameIsPlayedToTheEndAgainstTheComputer()
    {
        using Play play = Resume(Match(1, "Ann:0,0", "Computer2:0,0"));
        string saved = GameManager.GetDbString();
        // Only seat 1 is driven: the die is clicked when Ready and the first movable token tapped
        // once rolled; the computer seat plays by itself, and the frame cap ends the loop if the
        // game never does.
        for (int frame = 0; frame < 200000 && !MainMenu.isGameOverPopupOpen; frame++)
        {
            if (BoardController.currentTurn == 1 && BoardController.currentState == BoardController.gameState.Ready)
                play.Do("call BoardController OnDiceClick");
            Token movable = BoardController.playerList[1].tokens.Select(t => t.GetComponent<Token>()).FirstOrDefault(t => t.canMove);
            if (BoardController.currentTurn == 1 && BoardController.currentState == BoardController.gameState.DiceRolled && movable != null)
                play.Do("tap " + movable.name);
            play.Frames(0.05f);
        }
        Assert.True(BoardController.instance.gameOverPopup.activeSelf);
        Assert.Equal(new[] { 1, 2 }, BoardController.playerList.Skip(1).Take(2).Select(p => p.rank).OrderBy(r => r));
        Assert.Matches("^1\\. (Ann|Computer2)\n2\\. (Ann|Computer2)$", BoardController.instance.ranksText.text);
        Assert.Equal("", GameManager.GetDbString());
        play.Do("call BoardController OnGameOverMenu");
        play.Frames(0.1f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LeavingALocalGameKeepsTheSavedMatch()
    {
        using Play play = Resume(Match(1, "Ann:3,0", "Bob:0,0"));
        // Back opens the leave popup, and leaving returns to the menu with the match still saved,
        // so the resume popup shows again.
        play.Do("back");
        play.Frames(0.1f);
        play.Do("call BoardController OnLeaveGame");
        play.Frames(0.1f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        play.Do("call MainMenu OnLocalMode");
        Assert.True(MainMenu.instance.resumePopup.activeSelf);
        Assert.Contains("\"Pos\":\"3\"", GameManager.GetDbString());
    }

    [Fact]
    public void YardNeedsASixWhichRollsAgainAndALoneMovableTokenMovesByItself()
    {
        using Play play = Resume(Match(1, "Ann:0,0", "Bob:0,0"));
        // A 5 moves nothing from the yard, so the turn passes; a 6 brings Token1_0 out and keeps
        // the turn, and the 4 then moves that lone token without a tap. Bob's six puts his token
        // on (13 + 0) % 52 + 1 = 14.
        Roll(play, 5);
        Assert.Equal(2, BoardController.currentTurn);
        Roll(play, 5);
        Roll(play, 6, "Token1_0");
        Assert.Equal((1, 1, false), (Token(1, 0).myPos, Token(1, 0).myGlobalPos, Token(1, 0).isDead));
        Assert.Equal(1, BoardController.currentTurn);
        Roll(play, 4);
        Assert.Equal(5, Token(1, 0).myPos);
        Assert.Equal(2, BoardController.currentTurn);
        Assert.Contains("\"Pos\":\"5\"", GameManager.GetDbString());
        Roll(play, 6, "Token2_1");
        Assert.Equal(14, Token(2, 1).myGlobalPos);
    }

    [Fact]
    public void CaptureSendsTokensHomeAndRollsAgainButNotOnASafeSquare()
    {
        using Play play = Resume(Match(1, "Ann:5,4", "Bob:49,48"));
        Assert.Equal((10, 9), (Token(2, 0).myGlobalPos, Token(2, 1).myGlobalPos));
        // Ann's 5 + 5 lands on square 10, where Bob's first token sits, sends it home and keeps
        // her turn.
        Roll(play, 5, "Token1_0");
        Assert.Equal(10, Token(1, 0).myGlobalPos);
        Assert.True(Token(2, 0).isDead);
        Assert.Equal(0, Token(2, 0).myPos);
        Assert.Equal(1, BoardController.currentTurn);
        // Her 4 + 5 lands on square 9, a safe square, so Bob's token stays and the turn passes.
        Roll(play, 5, "Token1_1");
        Assert.Equal(9, Token(1, 1).myGlobalPos);
        Assert.False(Token(2, 1).isDead);
        Assert.Equal(2, BoardController.currentTurn);
    }

    [Fact]
    public void HomeNeedsTheExactCountAndTheLastSeatPlayingEndsTheGame()
    {
        using Play play = Resume(Match(1, "Ann:55,57", "Bob:0,0"));
        // From 55 a 3 would overshoot 57, so nothing moves; Bob's 1 frees nothing, and Ann's 2
        // lands exactly home.
        Roll(play, 3);
        Assert.Equal(55, Token(1, 0).myPos);
        Assert.Equal(2, BoardController.currentTurn);
        Roll(play, 1);
        Roll(play, 2);
        Assert.True(Token(1, 0).isWon);
        Assert.Equal(1, BoardController.playerList[1].rank);
        Assert.Equal("1. Ann\n2. Bob", BoardController.instance.ranksText.text);
        Assert.True(MainMenu.isGameOverPopupOpen);
    }

    [Fact]
    public void TurnSkipsSeatsThatWonOrLeftAndComputerSeatsPlayTheirFurthestToken()
    {
        using Play play = Resume(Match(1, "Ann:0,0", "Bob:57,57:won", "Cid:0,0:left", "Computer4:5,20"));
        Assert.Null(GameObject.Find("Token3_0"));
        Play.NextDie(2);
        play.Do("call BoardController OnDiceClick");
        play.Frames(1.2f);
        Assert.Equal(4, BoardController.currentTurn);
        // The computer rolls by itself; with a 3 it moves the token at 20, the furthest along, to
        // 23 and leaves the one at 5.
        Play.NextDie(3);
        play.Frames(4);
        Assert.Equal(23, Token(4, 1).myPos);
        Assert.Equal(5, Token(4, 0).myPos);
        Assert.Equal(1, BoardController.currentTurn);
    }

    [Fact]
    public void MatchStateReadsBackAsWritten()
    {
        GameManager.isOnline = false;
        JSONInterpreter.DeserializeGameplayJSON(Match(2, "Ann:57,0", "Bob:12,3:won"));
        string written = JSONInterpreter.SerializeGameplayJSONWithVars();
        // Writing, reading and writing again must give the same text, so every field survives a
        // round trip.
        JSONInterpreter.DeserializeGameplayJSON(written);
        Assert.Equal(written, JSONInterpreter.SerializeGameplayJSONWithVars());
        JSONInterpreter.TokenData home = JSONInterpreter.playerList[0].token[0], yard = JSONInterpreter.playerList[0].token[1];
        Assert.True(home.IsWon && !home.IsDead && yard.IsDead && !yard.IsWon);
        Assert.True(JSONInterpreter.playerList[1].isWon);
        // Read back, the string values become numbers: turn 2, Bob's muTurn 2 from his 1-based
        // seat, and his first token's Pos 12.
        Assert.Equal((2, 2, 12), (JSONInterpreter.currentTurn, JSONInterpreter.playerList[1].muTurn, JSONInterpreter.playerList[1].token[0].Pos));
    }

    [Fact]
    public void MultiKeyDictionaryFindsByBothKeysAndOnlyItsIndexerAdds()
    {
        MultiKeyDictionary<int, int, string> squares = new MultiKeyDictionary<int, int, string>();
        Assert.False(squares.ContainsKey(10, 2));
        Assert.Empty(squares);
        // Reading squares[10] makes the inner dictionary that Add fills, while ContainsKey adds
        // nothing.
        squares[10].Add(2, "token");
        Assert.True(squares.ContainsKey(10, 2));
        Assert.False(squares.ContainsKey(10, 1));
        Assert.Equal("token", squares[10][2]);
    }
}
