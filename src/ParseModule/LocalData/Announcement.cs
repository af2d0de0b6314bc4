/*
 * An announcement ready to show: ServerData.Announcement with its title and text read into one
 * string per language (keyed by LanguageGlobal.eLanguages) and its pictures downloaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParseModule.LocalData
{
    [Serializable]
    public class Announcement
    {
        public string id;
        public int priority;
        public Dictionary<int, string> title;
        public Dictionary<int, string> textInfo;
        public string url;
        public string unit;
        public int amount;
        public Texture2D fullScreen;
        public Texture2D popImage;
    }
}
