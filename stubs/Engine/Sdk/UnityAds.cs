// Stand-in for Unity Ads (legacy UnityEngine.Advertisements API). After Initialize an ad is ready on the next
// frame; a show plays it at once, reports Finished to the show's callback on the next frame, and the next ad
// is ready the frame after.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public class MetaData
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly string category;

        public MetaData(string category) { this.category = category; }
        public void Set(string key, object value) { values[key] = value; }
        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var kv in values) parts.Add(category + "." + kv.Key + "=" + kv.Value);
            return string.Join(", ", parts);
        }
    }

    public static class Advertisement
    {
        static bool ready;

        public static void SetMetaData(MetaData metaData) { Debug.Log("Unity Ads: metadata " + metaData); }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Unity Ads: initialize game " + gameId + (testMode ? " (test mode)" : ""));
            Loop.After(0f, () => ready = true);
        }

        public static bool IsReady() { return ready; }

        public static void Show() { Show(null); }

        public static void Show(ShowOptions options)
        {
            if (!ready) { Loop.After(0f, () => options?.resultCallback?.Invoke(ShowResult.Failed)); return; }
            ready = false;
            Debug.Log("Unity Ads: show");
            Loop.After(0f, () =>
            {
                options?.resultCallback?.Invoke(ShowResult.Finished);
                Loop.After(0f, () => ready = true);
            });
        }
    }
}
