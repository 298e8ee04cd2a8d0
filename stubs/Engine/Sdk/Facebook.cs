// Stand-in for the Facebook SDK for Unity (Facebook.Unity). Init calls back on the next frame. A login
// succeeds for the user in the settings file Sdk/facebook-user.json beside the assemblies (id, email,
// first_name, last_name) and is cancelled when that file is missing; the session is kept in the persistent
// data folder until LogOut. The Graph API answers "/me" with that user's fields. App events are printed.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET is declared, where the SDK's HttpMethod also has POST and DELETE. API ignores the
    /// method it is given and answers the same way for any.
    /// </summary>
    public enum HttpMethod { GET = 0 }

    public static class AppEventParameterName
    {
        public const string ContentType = "fb_content_type";
        public const string Description = "fb_description";
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }

        internal Result(JObject raw, string error = null, bool cancelled = false)
        {
            RawResult = raw.ToString(Formatting.None);
            ResultDictionary = raw.ToObject<Dictionary<string, object>>();
            Error = error;
            Cancelled = cancelled;
        }
    }

    /// <summary>
    /// Only the token string is kept, where the SDK's AccessToken also carries the user id,
    /// permissions and expiry. A new instance is built from the session file on each read of
    /// CurrentAccessToken.
    /// </summary>
    public class AccessToken
    {
        public string TokenString { get; private set; }

        public static AccessToken CurrentAccessToken
        {
            get { var s = FB.Session(); return s == null ? null : new AccessToken { TokenString = (string)s["token"] }; }
        }
    }

    public static class FB
    {
        /// <summary>The stand-in's settings file: the Facebook user a login signs in.</summary>
        internal static string userFile = Path.Combine(AppContext.BaseDirectory, "Sdk", "facebook-user.json");

        static string SessionFile { get { return Path.Combine(Application.persistentDataPath, "facebook-session.json"); } }

        internal static JObject Session() { return File.Exists(SessionFile) ? JObject.Parse(File.ReadAllText(SessionFile)) : null; }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return Session() != null; } }

        /// <summary>
        /// onHideUnity is never called here, where the SDK can call it when its own dialogs hide or
        /// show the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Loop.After(0f, () => { IsInitialized = true; onInitComplete?.Invoke(); });
        }

        public static void ActivateApp() { Debug.Log("FB: activate app"); }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result;
            if (!File.Exists(userFile)) result = new Result(new JObject { ["cancelled"] = true }, null, true);
            else
            {
                var user = JObject.Parse(File.ReadAllText(userFile));
                var token = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(SessionFile, new JObject { ["token"] = token, ["user"] = user }.ToString());
                result = new Result(new JObject { ["access_token"] = token, ["user_id"] = user["id"], ["granted_permissions"] = string.Join(",", permissions) });
            }
            Loop.After(0f, () => callback?.Invoke(result));
        }

        public static void LogOut()
        {
            if (File.Exists(SessionFile)) File.Delete(SessionFile);
        }

        // "/me" answers the signed-in user's id and the fields asked for (id and name when none are).
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var session = Session();
            var path = query.Split('?')[0].TrimEnd('/');
            Result result;
            if (path != "/me") result = Failure("Unsupported get request: " + path);
            else if (session == null) result = Failure("An active access token must be used to query information about the current user.");
            else
            {
                var user = (JObject)session["user"];
                var answer = new JObject { ["id"] = user["id"] };
                var q = query.IndexOf("fields=", StringComparison.Ordinal);
                var fields = q < 0 ? new[] { "name" } : query.Substring(q + 7).Split('&')[0].Split(',');
                foreach (var f in fields)
                {
                    if (f == "name") answer["name"] = user["first_name"] + " " + user["last_name"];
                    else if (user[f] != null) answer[f] = user[f];
                }
                result = new Result(answer);
            }
            Loop.After(0f, () => callback?.Invoke(result));
        }

        static Result Failure(string message)
        {
            return new Result(new JObject { ["error"] = new JObject { ["message"] = message } }, message);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            Debug.Log("FB: app event " + logEvent + " " + valueToSum + " " + JsonConvert.SerializeObject(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            Debug.Log("FB: purchase " + logPurchase + " " + currency + " " + JsonConvert.SerializeObject(parameters));
        }
    }
}
