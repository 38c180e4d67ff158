/*
 * Static helpers that convert names between underscore keys and title case, join URLs, run a
 * one-shot timer, flatten a JSON object into string pairs, and merge dictionaries. None of them
 * keep state, apart from the fixed "_" separator that the two name converters share.
 */
namespace Assets.Script.Plugin.Utilities
{
    using System;
    using System.Timers;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;
    using System.Linq;

    public class CommonFunc
    {
        public CommonFunc()
        {
        }

        private static string spliter = "_";

        //_TEST_ID ~ "TestId"
        public static string TitleName(string name)
        {
            // Empty pieces are dropped, and each piece is lowercased and then title-cased with the
            // current culture. For example, "REGION_ID_001" becomes "RegionId001".
            var strings = name.Split(spliter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var newstring = new Queue<string>();
            foreach (string s in strings)
            {
                newstring.Enqueue(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(s.ToLower()));
            }

            return string.Join(string.Empty, newstring.ToArray());
        }

        //TestId ~ test_id
        public static string ConvertTitleNameToKeyName(string titleName)
        {
            // Any name that already contains "_" is returned unchanged.
            if (titleName.Contains(spliter))
            {
                return titleName;
            }
            // Only runs that start with a capital letter, and runs of digits, are kept.
            // "RegionId001" becomes "region_id_001", "HTTPCode" becomes "h_t_t_p_code", and a
            // lowercase start such as "region" in "regionId" is dropped.
            var regexStr = "([A-Z][a-z]*)|(\\d+)";
            var matches = Regex.Matches(titleName, regexStr);
            var strings = new Queue<string>();
            foreach (Match match in matches)
            {
                strings.Enqueue(match.Value.ToLower());
            }

            return string.Join(spliter, strings.ToArray());
        }

        public static string CombineUrl(string startStr, string endStr)
        {
            // The relative part is resolved the standard URI way. A base path /api with no
            // trailing slash plus "v1" gives /v1, while /api/ plus "v1" gives /api/v1.
            var startUri = new UriBuilder(startStr);
            Uri newUri;
            if (Uri.TryCreate(startUri.Uri, endStr, out newUri))
            {
                return newUri.ToString();
            }
            throw new ArgumentException(String.Format("Combine Url failed:{0}/{1}", startStr, endStr));
        }

        public static void SetTimeout(Action<ElapsedEventArgs> callback, double time)
        {
            // time is the interval in milliseconds, and the Timer constructor throws for values
            // that are zero or below. Elapsed runs on a thread-pool thread, not Unity's main
            // thread. Disabling the timer inside the handler turns the repeating timer into a
            // single shot.
            var t = new Timer(time);
            t.Elapsed += (sender, e) =>
            {
                t.Enabled = false;
                callback(e);
            };
            t.Enabled = true;
        }


        public static Dictionary<string, string> ConvetJsonStringToDectionary(string jsonstr)
        {
            // Null, an empty string, the text "null", and any JSON that is not an object all give
            // an empty dictionary. Non-null values are stored as their ToString result.
            if (string.IsNullOrEmpty(jsonstr) || jsonstr == "null")
            {
                return new Dictionary<string, string>();
            }
            var fbData = new Dictionary<string, string>();
            var fbDataJson = Json.Deserialize(jsonstr) as Dictionary<string, object>;
            if (fbDataJson == null)
            {
                return fbData;
            }
            foreach (var keyValuePair in fbDataJson)
            {
                fbData.Add(keyValuePair.Key, keyValuePair.Value == null ? null : keyValuePair.Value.ToString());
            }
            return fbData;
        }

        /// <summary>
        /// oldDict <- newDict
        /// </summary>
        /// <returns>The dectionary.</returns>
        /// <param name="oldDict">Old dict.</param>
        /// <param name="newDict">New dict.</param>
        /// <typeparam name="K">The 1st type parameter.</typeparam>
        /// <typeparam name="T">The 2nd type parameter.</typeparam>
        public static Dictionary<K, T> CombineDectionary<K, T>(Dictionary<K, T> oldDict, Dictionary<K, T> newDict)
        {
            // oldDict is changed in place and returned, and values from newDict overwrite values
            // on matching keys. For example, {a:1, b:2} merged with {b:3} becomes {a:1, b:3}. When
            // one argument is null, the other is returned as is.
            if (oldDict == null)
                return newDict;
            if (newDict == null)
                return oldDict;
            foreach (var kvp in newDict)
            {
                oldDict[kvp.Key] = kvp.Value;
            }
            return oldDict;
        }
    }
}
