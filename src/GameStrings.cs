/*
 * Loads a localisation table from the "HitballStrings" XML resource: each child of the root is a
 * string id, and that element's children are its translations keyed by language tag. Lookups
 * return the translation for Languages.currLang, or an empty string when the id or the language is
 * missing. GameCtrl calls Load before setting the language.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace HitBall
{
    class LanguageString
    {
        private Dictionary<string, string> lans = new Dictionary<string, string>();

        /// <summary>
        /// Each child element's tag name is the language code and its text is the translation; a
        /// repeated language tag keeps the last one.
        /// </summary>
        public LanguageString(XmlNode node)
        {
            foreach (XmlNode lanNode in node.ChildNodes)
            {
                lans[lanNode.Name] = lanNode.InnerText;
            }
        }

        /// <summary>
        /// Resolved on every read, so a language switch takes effect without reloading.
        /// </summary>
        public string languageString
        {
            get
            {
                string s = "";
                if (lans.TryGetValue(Languages.currLang, out s))
                {
                    return s;
                }else
                {
                    return "";
                }
            }
        }
    }

    public static class GameStrings
    {
        static Dictionary<string, LanguageString> strings = new Dictionary<string, LanguageString>();

        public static void Load()
        {
            // The resource must exist; the text is read without a null check.
            var strres = Resources.Load<TextAsset>("HitballStrings").text;

            XmlDocument xd = new XmlDocument();
            // With no resolver, external resources such as a DTD are not fetched while parsing.
            xd.XmlResolver = null;
            xd.LoadXml(strres);
            XmlElement rootNode = xd.DocumentElement;

            if (rootNode != null)
            {
                for (int i = 0; i < rootNode.ChildNodes.Count; i++)
                {
                    XmlNode node = rootNode.ChildNodes.Item(i);
                    // Keys by element name, so a later element with the same name replaces the
                    // earlier one; comment or text nodes directly under the root are added too,
                    // under names such as "#comment".
                    strings[node.Name] = new LanguageString(node);
                }
            }
        }

        /// <summary>
        /// Unknown ids give "" rather than null, so callers can use the result directly.
        /// </summary>
        public static string Get(string name)
        {
            LanguageString ls = null;
            if (strings.TryGetValue(name, out ls))
            {
                return ls.languageString;
            } else
            {
                return "";
            }
        }

        public static string NeedMorePlane
        {
            get { return Get("needMorePlane"); }
        }

        public static string NeedMoreGold
        {
            get { return Get("needMoreGold"); }
        }

        public static string NeedMoreDiamond
        {
            get { return Get("needMoreDiamond"); }
        }

        public static string BuySuccess
        {
            get { return Get("buySuccess"); }
        }

        public static string English
        {
            get { return Get("English"); }
        }

        public static string Chinese
        {
            get { return Get("Chinese"); }
        }
    }
}
