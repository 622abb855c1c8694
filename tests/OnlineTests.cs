/*
 * Drives the game's online flow end to end: each test boots the app in this process through Play,
 * steers its menus with typed commands, and plays the other seats with Device clients of a Server.
 * Search opens the multiplayer panel and submits a room request. Match builds on Search: it waits
 * for a room name, seats a second device, then waits until the board is set up and that device has
 * received a timer event. Play resets the GameManager and MainMenu statics when it is built, so
 * assertions on them always read the Play built last.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class OnlineTests
{
    /// <summary>
    /// Requires both the Game scene to be active and GameManager's setup flag to be set.
    /// </summary>
    static bool InGame => SceneManager.GetActiveScene().name == "Game" && GameManager.isGameSetupDone;

    /// <summary>From the menu, searches for a room of this many players and tokens.</summary>
    static void Search(Play play, string name, int players, int tokens, bool friends = false)
    {
        // About 3.1 seconds of game time in 0.05-second steps, roughly 62 frames, lets boot reach
        // the main menu before any command is sent.
        play.Frames(3.1f);
        // Control names are built from the counts, so players 3 and tokens 2 set playerCount3 and
        // tokenCount2; friends picks friendsToggle instead of publicToggle.
        play.Do("call MainMenu OnMultiplayer", "set MultiplayerPANEL.nameText " + name, "set MultiplayerPANEL.playerCount" + players + " on",
            "set MultiplayerPANEL.tokenCount" + tokens + " on", "set MultiplayerPANEL." + (friends ? "friendsToggle" : "publicToggle") + " on",
            "call MultiplayerPANEL OnSearch");
    }

    /// <summary>This device and another in a two-player match, this one on seat 1.</summary>
    static (Play, Device) Match(Server server, string prefs = null)
    {
        Play play = new Play(prefs);
        Search(play, "Alice", 2, 2);
        // A non-empty room name means the server has placed this device in a room, so the other
        // device has a room to join.
        play.Until(() => GameManager.rommName != "");
        Device other = new Device(server, "phone-b");
        other.Seat(2, 2);
        // The caller owns both returned objects and must dispose them.
        play.Until(() => InGame && other.Got("timer"));
        return (play, other);
    }

    [Fact]
    public void OnlineSetupNeedsANameOfFourAndANetwork()
    {
        using Play play = new Play();
        play.Frames(3.1f);
        // A three-letter name keeps search disabled and shows the caution text; Play logged
        // Facebook out, so its button reads LOGIN.
        play.Do("call MainMenu OnMultiplayer", "set MultiplayerPANEL.nameText Bob");
        MultiplayerPANEL panel = MultiplayerPANEL.instance;
        Assert.Equal("LOGIN", panel.FBButtonText.text);
        Assert.False(panel.searchButton.interactable);
        Assert.True(panel.causionText.gameObject.activeSelf);
        play.Do("set MultiplayerPANEL.nameText Bobby", "set MultiplayerPANEL.tokenCount2 on", "set MultiplayerPANEL.friendsToggle on");
        Assert.True(panel.searchButton.interactable && !panel.causionText.gameObject.activeSelf);
        // Turning on tokenCount2 and friendsToggle switched off tokenCount4 and publicToggle, so
        // each pair is one choice.
        Assert.True(!panel.tokenCount4.isOn && !panel.publicToggle.isOn);
        play.Do("network off", "call MultiplayerPANEL OnSearch");
        Assert.Contains("[toast] No Network Connection!", play.Output);
        Assert.False(MainMenu.instance.waitingPanel.activeSelf);
    }

    [Fact]
    public void MatchmakingWaitsShowsOpponentsAndMapsTheSeats()
    {
        using Server server = new Server();
        using Play play = new Play();
        Search(play, "Alice", 3, 2);
        Assert.True(MainMenu.instance.waitingPanel.activeSelf);
        play.Until(() => GameManager.rommName != "");
        using Device bob = new Device(server, "phone-b"), cid = new Device(server, "phone-c");
        bob.Seat(3, 2);
        // Waiting slot 2 shows the joined device's name in the Text at child index 1 of the slot's
        // parent.
        play.Until(() => MainMenu.instance.listOfProfilesOnWaiting[2].transform.parent.GetChild(1).GetComponent<Text>().text == "phone-b");
        Assert.Equal("/phone-b/picture", MainMenu.instance.listOfProfilesOnWaiting[2].GetComponent<Image>().sprite.name);
        // A fill below 0.99 shows that the waiting countdown is running.
        play.Until(() => MainMenu.instance.LoaderAtWaiting.fillAmount < 0.99f);
        cid.Seat(3, 2);
        // The third seat fills the three-player room, which starts the game with this device on
        // seat 1.
        play.Until(() => InGame);
        Assert.Equal(1, GameManager.myTurn);
        Assert.Equal(new[] { "Alice (You)", "phone-b", "phone-c" }, new[] { 1, 2, 3 }.Select(i => BoardController.playerList[i].nameText.text));
        Assert.True(BoardController.playerList[1].Dice.enabled);
    }

    [Fact]
    public void SearchFailsWithAToastOnABadLinkGoesBackFromWaitingAndTimesOut()
    {
        using Server server = new Server(waitSeconds: 2);
        // A config path that does not exist makes search fail with a toast instead of opening the
        // waiting panel.
        using (Play play = new Play(config: "/nonexistent/remote-config.json"))
        {
            Search(play, "Alice", 2, 2);
            play.Until(() => play.Output.Contains("[toast] Something went wrong, try again!"));
            Assert.False(MainMenu.instance.waitingPanel.activeSelf);
        }
        using (Play play = new Play())
        {
            Search(play, "Alice", 2, 2);
            play.Until(() => GameManager.rommName != "");
            // Going back from waiting closes the socket and returns to the multiplayer panel.
            play.Do("back");
            play.Until(() => !MultiplayerHandler.instance.socket.IsAlive);
            Assert.False(MainMenu.instance.waitingPanel.activeSelf);
            Assert.True(MainMenu.instance.MultiplayerPanel.activeSelf);
        }
        using (Play play = new Play(device: "phone-d"))
        {
            Search(play, "Alice", 4, 4);
            play.Until(() => GameManager.rommName != "");
            // Cutting the network while waiting in a four-player room ends with the timeout toast
            // and the main screen.
            play.Do("network off");
            play.Until(() => play.Output.Contains("[toast] No Opponent found, or server didn't respond. Try again!"));
            Assert.False(MainMenu.instance.waitingPanel.activeSelf);
            Assert.True(MainMenu.instance.mainScreen.activeSelf);
        }
    }

    [Fact]
    public void PrivateRoomIsSharedByItsLinkAndJoinedByADeviceOpenedWithIt()
    {
        using Server server = new Server();
        using (Play play = new Play())
        {
            Search(play, "Alice", 2, 2, friends: true);
            play.Until(() => GameManager.rommName != "");
            Assert.True(MainMenu.instance.WaitingTextForPrivate.activeSelf);
            // A friends search shows the private waiting text, and sending the invite prints a
            // link ending in the room name.
            play.Do("call MainMenu OnClickInviteSend");
            Assert.Contains("https://app-link.example/join/" + GameManager.rommName, play.Output);
            using Device friend = new Device(server, "phone-b");
            // The friend joins that exact private room as a non-creator, which fills it.
            friend.Seat(2, 2, isPrivate: "1", isCreator: "0", room: GameManager.rommName);
            play.Until(() => InGame);
        }
        using Device creator = new Device(server, "phone-c");
        creator.Seat(2, 4, isPrivate: "1");
        // The state event shows the server has made the private room; the wait gives up after 10
        // seconds.
        Assert.True(System.Threading.SpinWait.SpinUntil(() => creator.Got("state"), 10000));
        using Play invited = new Play(link: "https://app-link.example/join/" + creator.Room(), device: "phone-e");
        invited.Frames(3.1f);
        invited.Until(() => InGame);
        Assert.Equal((2, 4), (GameManager.myTurn, BoardController.tokenCount));
    }

    [Fact]
    public void RollsMovesTimerAndLeavesAreRelayedBothWays()
    {
        using Server server = new Server();
        (Play play, Device bob) = Match(server);
        using (play)
        using (bob)
        {
            Play.NextDie(6);
            play.Do("call BoardController OnDiceClick");
            // The pattern matches the die field with escaped quotes, as it appears inside the
            // payload the other device receives.
            play.Until(() => bob.Got("die", "\"die\\\":6") && BoardController.currentState == BoardController.gameState.DiceRolled);
            play.Do("tap Token1_0");
            play.Until(() => bob.Got("token", "\"id\\\":0") && BoardController.currentState == BoardController.gameState.Ready);
            Play.NextDie(2);
            play.Do("call BoardController OnDiceClick");
            play.Until(() => BoardController.currentTurn == 2);
            // After the 6 and the 2, Token1_0 stands at myPos 3 and the turn has passed to seat 2.
            Assert.Equal(3, GameObject.Find("Token1_0").GetComponent<Token>().myPos);
            Assert.True(bob.Got("die", "\"die\\\":2"));

            // Remote events carry the room key, the sender's seat and string values; a relayed 6
            // puts this board into DiceRolled.
            bob.Emit("die", new { key = GameManager.rommName, PlayerID = "2", die = "6" });
            play.Until(() => BoardController.currentState == BoardController.gameState.DiceRolled);
            Assert.Equal(6, BoardController.currentDieValue);
            bob.Emit("token", new { key = GameManager.rommName, PlayerID = "2", id = "1" });
            // The relayed 6 moves token 1 of seat 2 to global position 14.
            play.Until(() => GameObject.Find("Token2_1").GetComponent<Token>().myGlobalPos == 14);
            play.Until(() => BoardController.playerList[2].timer.fillAmount < 0.99f);

            bob.Emit("leave", new { key = GameManager.rommName, PlayerID = "2" });
            play.Until(() => MainMenu.isGameOverPopupOpen);
            // The leave of the only opponent ends the game, ranking Alice first and the leaver as
            // Left.
            Assert.Equal("1. Alice\nLeft. phone-b", BoardController.instance.ranksText.text);
        }
    }

    [Fact]
    public void DroppedGameReconnectsAndARestartedGameResumesOrStartsAnew()
    {
        using Server server = new Server();
        (Play play, Device bob) = Match(server);
        // The prefs path is kept so each restart reopens the saved match from the same PlayerPrefs
        // file.
        string prefs = play.prefs;
        using (bob)
        {
            using (play)
            {
                // Dropping the server's connections shows the disconnected panel until the client
                // reconnects.
                server.Drop();
                play.Until(() => BoardController.instance.disconnectedPanel.activeSelf);
                play.Until(() => !BoardController.instance.disconnectedPanel.activeSelf);
                Assert.True(MultiplayerHandler.instance.socket.IsAlive);
            }
            using (Play restarted = new Play(prefs))
            {
                Search(restarted, "Alice", 2, 2);
                restarted.Until(() => MainMenu.instance.MultiplayerResumePanel.activeSelf);
                restarted.Do("call MainMenu OnMultiplayerResume");
                restarted.Until(() => InGame);
            }
            using (Play restarted = new Play(prefs))
            {
                Search(restarted, "Alice", 2, 2);
                restarted.Until(() => MainMenu.instance.MultiplayerResumePanel.activeSelf);
                // The restarted Play reloaded the statics, so this is the saved room, which a new
                // game must replace.
                string oldRoom = GameManager.rommName;
                restarted.Do("call MainMenu OnMultiplayerNewGame");
                restarted.Until(() => GameManager.rommName != oldRoom && MainMenu.instance.waiting2Panel.activeSelf);
            }
            using (Play restarted = new Play(prefs))
            {
                Search(restarted, "Alice", 2, 2);
                restarted.Until(() => MainMenu.instance.MultiplayerResumePanel.activeSelf);
                restarted.Do("call MainMenu OnMultiplayerNewGame");
                // A new game asked for while the previous replacement room is still being created
                // is refused, and the resume panel stays open.
                restarted.Until(() => restarted.Output.Contains("[toast] Can not start new game as it is being created."));
                Assert.True(MainMenu.instance.MultiplayerResumePanel.activeSelf);
            }
        }
    }
}
