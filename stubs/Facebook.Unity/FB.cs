// Stand-in for the Facebook SDK for Unity, a sign-in service that cannot be had here: a login
// succeeds at once as a profile whose name is the LUDO_FB_NAME setting, and every picture is a
// blank placeholder texture.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod { GET }

    public interface ILoginResult { }

    public interface IGraphResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        Texture2D Texture { get; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        public static bool IsLoggedIn { get; private set; }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            callback(new Result());
        }

        public static void LogOut() => IsLoggedIn = false;

        /// <summary>Answers "/me" with the profile's id and name, and a "/{id}/picture" path with its picture.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result();
            if (query.StartsWith("/me"))
            {
                result.ResultDictionary["id"] = "fb-" + SystemInfo.deviceUniqueIdentifier;
                result.ResultDictionary["name"] = Settings.Get("LUDO_FB_NAME", "Facebook Player");
            }
            else if (query.EndsWith("/picture"))
                result.Texture = new Texture2D(100, 100) { name = query };
            else
                result.Error = "Unknown query " + query;
            callback(result);
        }
    }
}
