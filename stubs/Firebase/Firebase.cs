// Stand-in for the Firebase SDK: analytics events are printed; remote values are read from
// stubs/remote-config.json (path: LUDO_REMOTE_CONFIG), where "{LUDO_SERVER_PORT}" becomes that
// setting; an invite link that the host was started with is delivered as a received link.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => Console.WriteLine("[analytics] " + name);
        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            Console.WriteLine($"[analytics] {name} {parameterName}={parameterValue}");
    }
}

namespace Firebase.RemoteConfig
{
    public class ConfigValue
    {
        public string StringValue { get; internal set; } = "";
        public long LongValue => long.TryParse(StringValue, out long value) ? value : 0;
    }

    public class FirebaseRemoteConfig
    {
        public static FirebaseRemoteConfig DefaultInstance { get; } = new FirebaseRemoteConfig();
        Dictionary<string, string> active = new Dictionary<string, string>();

        static string FilePath => Settings.Get("LUDO_REMOTE_CONFIG", Path.Combine(AppContext.BaseDirectory, "remote-config.json"));

        /// <summary>Fails without a network, or when the remote values cannot be read.</summary>
        public Task FetchAndActivateAsync()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return Task.FromException(new IOException("no network"));
            string port = Settings.Get("LUDO_SERVER_PORT", "3000");
            try
            {
                string text = File.ReadAllText(FilePath).Replace("{LUDO_SERVER_PORT}", port);
                active = JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
                return Task.CompletedTask;
            }
            catch (IOException e)
            {
                return Task.FromException(e);
            }
        }

        public ConfigValue GetValue(string key) =>
            new ConfigValue { StringValue = active.TryGetValue(key, out string value) ? value : "" };
    }
}

namespace Firebase.DynamicLinks
{
    public class ReceivedDynamicLink
    {
        public Uri Url { get; internal set; }
    }

    public class ReceivedDynamicLinkEventArgs : EventArgs
    {
        public ReceivedDynamicLink ReceivedDynamicLink { get; internal set; }
    }

    public static class DynamicLinks
    {
        static EventHandler<ReceivedDynamicLinkEventArgs> received;
        static Uri pending;

        /// <summary>A link that opened the app reaches a handler as soon as one is added.</summary>
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived
        {
            add { received += value; Deliver(); }
            remove { received -= value; }
        }

        /// <summary>The app was opened by this link (the host's --link).</summary>
        public static void OpenedWith(string url)
        {
            pending = url == null ? null : new Uri(url);
            Deliver();
        }

        static void Deliver()
        {
            if (pending == null || received == null) return;
            Uri url = pending;
            pending = null;
            received(null, new ReceivedDynamicLinkEventArgs { ReceivedDynamicLink = new ReceivedDynamicLink { Url = url } });
        }
    }
}
