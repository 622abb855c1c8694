/*
 * Builds each scene's objects when the engine asks for that scene by name. Each builder adds the
 * scripts' objects as children and wires the fields that need a structure of their own: lists,
 * parent and child order, listeners and initial values. It then calls Fill, which makes a child
 * named after every public GameObject, Graphic or Selectable field that is still unset. The Game
 * builder also lays out track, home and yard positions on circles through Place.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's objects as the scene files would hold them, with each script's public
/// fields set as the editor would. Art and sound are blank placeholders.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // These names are the ones passed to Engine.Boot and SceneManager.LoadScene.
        Engine.RegisterScene("Loader", BuildLoader);
        Engine.RegisterScene("Menu", BuildMenu);
        Engine.RegisterScene("Game", BuildGame);
    }

    static void BuildLoader()
    {
        Fill(Add<Loader>("Loader"));
        // The static texture is set before the GameManager object is added.
        GameManager.NoFbImage = new Texture2D(128, 128) { name = "NoFbImage" };
        Add<GameManager>("GameManager");
        AudioManager audio = Add<AudioManager>("AudioManager");
        // Music and clicks use two separate sources, so a click does not cut off the looping
        // music.
        audio.musicSource = audio.gameObject.AddComponent<AudioSource>();
        audio.clickSource = audio.gameObject.AddComponent<AudioSource>();
        audio.music = new AudioClip { name = "music" };
        audio.click = new AudioClip { name = "click" };
        Add<Admob_Manager>("Admob_Manager");
        Add<FireBaseManager>("FireBaseManager");
        Add<FacebookManager>("FacebookManager");
    }

    static void BuildMenu()
    {
        MainMenu menu = Add<MainMenu>("MainMenu");
        GameObject root = menu.gameObject;
        // Panels that own scripts are made here first, so Fill later finds these fields set and
        // leaves them alone.
        MultiplayerPANEL online = Add<MultiplayerPANEL>("MultiplayerPanel", root);
        menu.MultiplayerPanel = online.gameObject;
        LocalMode local = Add<LocalMode>("localPopup", root);
        menu.localPopup = local.gameObject;
        menu.waitingPanel = Child("waitingPanel", root);
        menu.waitingLoadingPanel = Child("waitingLoadingPanel", menu.waitingPanel);
        menu.LoaderAtWaiting = Add<Image>("LoaderAtWaiting", menu.waitingPanel);
        menu.WaitingTextForPrivate = Add<Text>("WaitingTextForPrivate", menu.waitingPanel).gameObject;
        menu.WaitingTextForPrivate.GetComponent<Text>().text = "Waiting for your friend to join";
        menu.waiting2Panel = Child("waiting2Panel", menu.waitingPanel);
        menu.myPicOnWaiting = Add<Image>("myPicOnWaiting", menu.waiting2Panel).gameObject;
        // Each opponent slot: its picture, and the name Text as the parent's second child.
        menu.listOfProfilesOnWaiting = new List<GameObject>();
        // Children are ordered by when they are added, so each picture comes first and each name
        // second in its slot.
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Child("OpponentSlot" + i, menu.waiting2Panel);
            menu.listOfProfilesOnWaiting.Add(Add<Image>("OpponentPic" + i, slot).gameObject);
            Add<Text>("OpponentName" + i, slot);
        }
        // Fill runs after the hand-made fields and creates only the rest.
        Fill(menu);
        // Objects made by Fill start active, so every popup and panel is hidden here to match the
        // menu's opening state.
        foreach (GameObject panel in new[] { menu.exitPopup, menu.resumePopup, menu.localPopup, menu.rateUsPanel, menu.updatePanel, menu.forceUpdatePanel, menu.RulesPanel, menu.MultiplayerPanel, menu.waitingPanel, menu.ResumePanel, menu.MultiplayerResumePanel, menu.localPanelBG, menu.WaitingTextForPrivate, menu.waiting2Panel })
            panel.SetActive(false);

        Fill(online);
        online.causionText.text = "Name must have at least 4 characters";
        // Typing a name calls OnNameChange for every change, as the editor's On Value Changed
        // listener would.
        online.nameText.onValueChanged.AddListener(_ => online.OnNameChange());
        // The defaults are two players, four tokens and a public room; they are set before Group
        // adds listeners, so no listener fires yet.
        online.playerCount2.isOn = online.tokenCount4.isOn = online.publicToggle.isOn = true;
        Group(online.playerCount2, online.playerCount3, online.playerCount4);
        Group(online.tokenCount2, online.tokenCount4);
        Group(online.publicToggle, online.friendsToggle);

        Fill(local);
        // Any change to an AI toggle reports which seat it belongs to.
        local.AI2_toggle.onValueChanged.AddListener(_ => local.OnAIClick(2));
        local.AI3_toggle.onValueChanged.AddListener(_ => local.OnAIClick(3));
        local.AI4_toggle.onValueChanged.AddListener(_ => local.OnAIClick(4));
        // LocalMode starts with two seats, so seats 3 and 4 start locked.
        local.AI3_toggle.interactable = local.AI4_toggle.interactable = false;
        local.p3Name.interactable = local.p4Name.interactable = false;

        Add<MultiplayerHandler>("MultiplayerHandler");
    }

    static void BuildGame()
    {
        BoardController board = Add<BoardController>("Board");
        GameObject root = board.gameObject;
        GameObject track = Child("Track", root);
        board.trackSquares = new Transform[52];
        // Square k+1 sits on radius 7 at angle 2πk/52, so Square1 is at angle 0 and Square14 at a
        // quarter turn.
        for (int k = 0; k < 52; k++)
            board.trackSquares[k] = Place(Child("Square" + (k + 1), track), 7, k);
        board.homeSquares = new Transform[24];
        for (int seat = 1; seat <= 4; seat++)
        {
            for (int h = 0; h < 6; h++)
                board.homeSquares[(seat - 1) * 6 + h] = Place(Child("Home" + seat + "_" + (52 + h), track), 6 - h, 13 * (seat - 1) - 1);
            GameObject seatObject = Child("Seat" + seat, root);
            BoardController.Player player = new BoardController.Player { tokens = new List<GameObject>() };
            for (int id = 0; id < 4; id++)
            {
                Token token = Add<Token>("Token" + seat + "_" + id, seatObject);
                token.obj = token.gameObject;
                token.originalScale = token.transform.localScale;
                // Yard spots alternate radius 9 and 10 by id parity and sit 3 or 5 squares past
                // the seat's start by id/2; for example seat 2, id 3 is at radius 10 on square 18.
                Place(token.gameObject, 9 + id % 2, 13 * (seat - 1) + id / 2 * 2 + 3);
                player.tokens.Add(token.gameObject);
            }
            player.Dice = Add<Button>("Dice" + seat, seatObject);
            player.nameText = Add<Text>("Name" + seat, seatObject);
            player.timer = Add<Image>("Timer" + seat, seatObject);
            // Seats fill indexes 1 to 4, and index 0 stays null.
            board.seats[seat] = player;
        }
        // The game-over popup is made before Fill so that ranksText is its child; Fill then makes
        // the exit popup, the disconnected panel and the die text.
        board.gameOverPopup = Child("gameOverPopup", root);
        board.ranksText = Add<Text>("ranksText", board.gameOverPopup);
        Fill(board);
        board.exitGamePopup.SetActive(false);
        board.gameOverPopup.SetActive(false);
        board.disconnectedPanel.SetActive(false);
    }

    static Transform Place(GameObject target, float radius, int square)
    {
        double angle = 2 * Math.PI * square / 52;
        // Square 13 gives angle π/2, so radius r puts the object at (0, r, 0).
        target.transform.position = new Vector3((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)), 0);
        return target.transform;
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        // With a null parent, the object becomes a scene root.
        child.transform.SetParent(parent?.transform);
        return child;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Child(name, parent).AddComponent<T>();

    /// <summary>Makes a named child for every unset public field of a UI or GameObject type.</summary>
    static void Fill(Component script)
    {
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Any field already set, including those wired by hand above, is kept.
            if (field.GetValue(script) is object)
                continue;
            if (field.FieldType == typeof(GameObject))
                field.SetValue(script, Child(field.Name, script.gameObject));
            else if (typeof(Graphic).IsAssignableFrom(field.FieldType) || typeof(Selectable).IsAssignableFrom(field.FieldType))
                field.SetValue(script, Child(field.Name, script.gameObject).AddComponent(field.FieldType));
        }
    }

    /// <summary>Toggles of which one is on at a time.</summary>
    static void Group(params Toggle[] toggles)
    {
        // When a toggle turns on, it sets itself on and all the others off. The others then fire
        // with false and do nothing, and the toggle's own isOn is already true, so no further
        // events loop back.
        foreach (Toggle toggle in toggles)
            toggle.onValueChanged.AddListener(on =>
            {
                if (on)
                    Array.ForEach(toggles, other => other.isOn = other == toggle);
            });
    }
}
