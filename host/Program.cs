/*
 * Boots the Loader scene and then runs frames in real time, running typed console commands between
 * frames. A background thread reads console lines into a concurrent queue. The main loop empties
 * that queue through Commands.Execute before each Engine.Step, so commands never run in the middle
 * of a frame. Commands find a script by reflection, either its public static instance field or the
 * first matching object in the scene. They then call its methods, change its InputField or Toggle
 * fields, tap named objects, or print the active scene as an indented tree.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: loads the splash scene, runs the frames in real time and takes typed commands
/// between frames, as the engine and a player's touches would.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Builders are registered first so that Engine.Boot can build the Loader scene by name.
        Scenes.Register();
        // The link is used only when a value follows the flag; with args {"--link"} alone, link is
        // 0 and 0 + 1 is not below a Length of 1.
        int link = Array.IndexOf(args, "--link");
        if (link >= 0 && link + 1 < args.Length)
            Firebase.DynamicLinks.DynamicLinks.OpenedWith(args[link + 1]);
        Engine.Boot("Loader");

        // The queue is concurrent because the reader thread enqueues while the main loop dequeues.
        ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
        // The thread is a background thread, so a ReadLine that is still blocked does not keep the
        // process alive once the loop ends.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                typed.Enqueue(line);
            // End of input queues a quit, so piped commands end the run after the last line.
            typed.Enqueue("quit");
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (!Engine.quitRequested)
        {
            // Quit is checked again here so that lines queued after a quit are not run.
            while (!Engine.quitRequested && typed.TryDequeue(out string line))
                Commands.Execute(line);
            // Each step gets the real seconds since the previous step, so frame pacing does not
            // depend on the sleep; for example now 0.047 and last 0.031 give a step of 0.016.
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            last = now;
            Thread.Sleep(15);
        }
    }
}

/// <summary>The typed commands (see the README).</summary>
public static class Commands
{
    public static void Execute(string line)
    {
        // The line splits into at most four words, and the fourth keeps any further spaces, so
        // "call S M a b" passes "a b" as one argument; a blank line gives no words and hits case
        // null.
        string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "call":
                    // A missing word throws IndexOutOfRangeException, which the filter below
                    // reports as a message.
                    Call(words[1], words[2], words.Length > 3 ? words[3] : null);
                    break;
                case "set":
                    Set(words[1], string.Join(" ", words.Skip(2)));
                    break;
                case "tap":
                    // Find matches only active objects, so a hidden button reads as missing.
                    GameObject target = GameObject.Find(words[1]);
                    if (target == null)
                        Console.WriteLine("[host] nothing active is named " + words[1]);
                    else
                        Engine.Tap(target);
                    break;
                case "back":
                    Engine.PressBack();
                    break;
                case "network":
                    // Any word other than "on" turns the network off.
                    Engine.networkOn = words[1] == "on";
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("[host] unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is FormatException || e is TargetInvocationException)
        {
            // For a TargetInvocationException, the message of the exception thrown inside the
            // invoked method is printed; other exception types are not caught here.
            Console.WriteLine("[host] " + (e.InnerException ?? e).Message);
        }
    }

    /// <summary>The script's instance: its static `instance` where it has one, else the first active one.</summary>
    static Component Find(string script)
    {
        // The name is looked up in the assembly that holds MainMenu.
        Type type = typeof(MainMenu).Assembly.GetType(script) ?? throw new ArgumentException("no script " + script);
        Component instance = type.GetField("instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as Component;
        // A null or destroyed instance falls back to the first active object of that type; Unity's
        // != treats a destroyed object as null.
        return instance != null ? instance : (Component)UnityEngine.Object.FindObjectOfType(type) ?? throw new ArgumentException(script + " is not in the scene");
    }

    /// <summary>What a button's persistent listener does.</summary>
    static void Call(string script, string method, string argument)
    {
        Component target = Find(script);
        MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance) ?? throw new ArgumentException("no method " + method);
        // Every parameter gets the one typed argument converted to its type, so "3" becomes int 3;
        // a method with no parameters gets an empty array.
        object[] arguments = info.GetParameters().Select(p => Convert.ChangeType(argument, p.ParameterType)).ToArray();
        info.Invoke(target, arguments);
    }

    /// <summary>Types into an InputField, or switches a Toggle on or off.</summary>
    static void Set(string scriptField, string value)
    {
        // The expected form is "Script.field"; without a dot, parts[1] throws and the error is
        // reported.
        string[] parts = scriptField.Split('.');
        Component target = Find(parts[0]);
        object field = target.GetType().GetField(parts[1])?.GetValue(target) ?? throw new ArgumentException("no field " + scriptField);
        // A control that is hidden or not interactable is refused, as a touch could not reach it.
        if (field is Selectable selectable && (!selectable.interactable || !selectable.gameObject.activeInHierarchy))
            Console.WriteLine("[host] " + scriptField + " cannot be changed now");
        else if (field is InputField input)
            input.text = value;
        else if (field is Toggle toggle)
            toggle.isOn = value == "on";
        else
            throw new ArgumentException(scriptField + " is neither an InputField nor a Toggle");
    }

    /// <summary>The active scene: its active objects with their texts, toggles and fills, and the board.</summary>
    public static string Show()
    {
        // The first line names the scene; each root and its children follow, indented by depth.
        StringBuilder text = new StringBuilder("Scene " + SceneManager.GetActiveScene().name + "\n");
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            Show(root, 1, text);
        return text.ToString();
    }

    static void Show(GameObject target, int depth, StringBuilder text)
    {
        // Inactive objects are skipped together with their whole subtree, and so is the object
        // named Track.
        if (!target.activeSelf || target.name == "Track")
            return;
        // The indent is two spaces per level, so roots get two spaces and their children four.
        text.Append(new string(' ', depth * 2)).Append(target.name).Append(Describe(target)).Append('\n');
        foreach (Transform child in target.transform)
            Show(child.gameObject, depth + 1, text);
    }

    static string Describe(GameObject target)
    {
        StringBuilder text = new StringBuilder();
        if (target.GetComponent<Text>() is Text label)
            text.Append(" \"").Append(label.text.Replace("\n", " | ")).Append('"');
        if (target.GetComponent<InputField>() is InputField input)
            text.Append(" [input \"").Append(input.text).Append("\"]");
        if (target.GetComponent<Toggle>() is Toggle toggle)
            text.Append(toggle.isOn ? " [on]" : " [off]");
        // A Selectable counts as locked when it is not interactable or its component is disabled.
        if (target.GetComponent<Selectable>() is Selectable selectable && (!selectable.interactable || !selectable.enabled))
            text.Append(" (locked)");
        // Fill is shown only below 1, so a draining timer prints something like " [fill 0.50]" and
        // a full one prints nothing.
        if (target.GetComponent<Image>() is Image image && image.fillAmount < 1)
            text.Append($" [fill {image.fillAmount:F2}]");
        if (target.GetComponent<Token>() is Token token)
            text.Append($" seat {token.myTurn} id {token.ID} pos {token.myPos} global {token.myGlobalPos}")
                .Append(token.isDead ? " dead" : "").Append(token.isWon ? " won" : "").Append(token.canMove ? " can-move" : "");
        if (target.GetComponent<BoardController>() != null)
            text.Append($" turn {BoardController.currentTurn} die {BoardController.currentDieValue} state {BoardController.currentState}");
        return text.ToString();
    }
}
