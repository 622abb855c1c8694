using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Firebase.DynamicLinks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One device running the game in this process as the host runs it: the host's scene builders and
/// typed commands, with frames of game time. Each is a fresh start of the app; a saved match stays
/// in its PlayerPrefs file unless the test asks for a new one.
/// </summary>
public sealed class Play : IDisposable
{
    static readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    public readonly string prefs;

    public Play(string prefs = null, string link = null, string device = "device-1", string config = null, int versionCode = 1)
    {
        this.prefs = prefs ?? Path.GetTempFileName();
        if (prefs == null) File.Delete(this.prefs);
        Environment.SetEnvironmentVariable("LUDO_PREFS", this.prefs);
        Environment.SetEnvironmentVariable("LUDO_DEVICE_ID", device);
        Environment.SetEnvironmentVariable("LUDO_REMOTE_CONFIG", config);
        Environment.SetEnvironmentVariable("LUDO_VERSION_CODE", versionCode.ToString());
        // A new process starts with the statics as declared.
        foreach (Type type in new[] { typeof(GameManager), typeof(MainMenu) })
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                field.SetValue(null, field.FieldType == typeof(string) ? "" : field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        Facebook.Unity.FB.LogOut();
        Engine.networkOn = true;
        Console.SetOut(output);
        Scenes.Register();
        DynamicLinks.OpenedWith(link);
        Engine.Boot("Loader");
    }

    public string Output => output.ToString();

    public void Do(params string[] commands) => Array.ForEach(commands, Commands.Execute);

    /// <summary>Runs frames for this many seconds of game time.</summary>
    public void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f)
            Engine.Step(0.05f);
    }

    /// <summary>Runs frames in real time, as the host does, until the condition holds.</summary>
    public void Until(Func<bool> condition, float realSeconds = 20)
    {
        DateTime start = DateTime.Now, last = start;
        while (!condition())
        {
            Assert.True(DateTime.Now < start.AddSeconds(realSeconds), "timed out; output:\n" + Output);
            Thread.Sleep(10);
            Engine.Step((float)(DateTime.Now - last).TotalSeconds);
            last = DateTime.Now;
        }
    }


    /// <summary>The next die that Random gives is this value.</summary>
    public static void NextDie(int value)
    {
        for (int seed = 0; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            if (UnityEngine.Random.Range(1, 7) == value)
            {
                UnityEngine.Random.InitState(seed);
                return;
            }
        }
    }

    /// <summary>A remote config file with these values.</summary>
    public static string Config(int newest, int minimum, string link)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, $"{{\"newest_version_code\":\"{newest}\",\"minimum_version_code\":\"{minimum}\",\"multiplayer_link\":\"{link}\"}}");
        return path;
    }

    public void Dispose()
    {
        if (MultiplayerHandler.instance != null)
            MultiplayerHandler.instance.Disconnect();
        Console.SetOut(console);
        Assert.DoesNotContain("[error]", Output);
    }
}
