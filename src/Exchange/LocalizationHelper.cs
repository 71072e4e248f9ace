/*
 * Replaces $key$ placeholders in a text with values; the two smaller overloads pack their pairs
 * into a dictionary and hand it to the dictionary overload.
 */
using System.Collections.Generic;

namespace Exchange
{
    public static class LocalizationHelper
    {
        public static string LanguageSubst(string content, Dictionary<string, string> substs)
        {
            var res = content;

            foreach (KeyValuePair<string, string> subst in substs)
            {
                var key = "$" + subst.Key + "$";
                // Each pair is applied to the previous result, so {name: World} turns "Hi $name$"
                // into "Hi World"; text without the placeholder stays unchanged.
                res = res.Replace(key, subst.Value);
            }

            return res;
        }

        public static string LanguageSubst(string content, string key, string value)
        {
            var substs = new Dictionary<string, string>() { {key, value} };

            return LanguageSubst(content, substs);
        }

        public static string LanguageSubst(string content, string key1, string value1, string key2, string value2)
        {
            // Equal key1 and key2 throw, because the initializer adds both keys.
            var substs = new Dictionary<string, string>() { { key1, value1 }, { key2, value2 } };

            return LanguageSubst(content, substs);
        }
    }
}
