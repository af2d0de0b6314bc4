/*
 * Defines the typed records exchanged with the Parse backend and a reader for its remote
 * configuration. Each ParseObject subclass names a server class through ParseClassName and exposes
 * its fields as properties that go through the SDK's GetProperty and SetProperty. Config loads a
 * ParseConfig through Server.FetchConfig on first read and answers each setting with a built-in
 * default when the key is not found. GameState.Populate fills the server record from a
 * LocalData.GameState.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Parse;
using Debug = UnityEngine.Debug;
using Thread = System.Threading.Thread;
using ThreadManager = ParseModule.ThreadManager;

namespace ParseModule.ServerData
{
    /// <summary>
    /// ParseClassName gives the server class name that this subclass stands for.
    /// </summary>
    [ParseClassName("Announcement")]
    public class Announcement : ParseObject
    {
        [ParseFieldName("priority")]
        public int Priority
        {
            // The string given to GetProperty and SetProperty is the C# property name, which the
            // SDK maps to the field named in ParseFieldName (here priority), so renaming a
            // property means changing both strings to match.
            get { return GetProperty<int>("Priority"); }
            set { SetProperty(value, "Priority"); }
        }
        [ParseFieldName("title")]
        public string Title
        {
            get { return GetProperty<string>("Title"); }
            set { SetProperty(value, "Title"); }
        }
        [ParseFieldName("textInfo")]
        public string TextInfo
        {
            get { return GetProperty<string>("TextInfo"); }
            set { SetProperty(value, "TextInfo"); }
        }
        [ParseFieldName("fullScreen")]
        public ParseFile FullScreen
        {
            // Images are held as ParseFile references rather than as inline data.
            get { return GetProperty<ParseFile>("FullScreen"); }
            set { SetProperty(value, "FullScreen"); }
        }
        [ParseFieldName("popImage")]
        public ParseFile PopImage
        {
            get { return GetProperty<ParseFile>("PopImage"); }
            set { SetProperty(value, "PopImage"); }
        }
        [ParseFieldName("url")]
        public string Url
        {
            get { return GetProperty<string>("Url"); }
            set { SetProperty(value, "Url"); }
        }
        [ParseFieldName("unit")]
        public string Unit
        {
            get { return GetProperty<string>("Unit"); }
            set { SetProperty(value, "Unit"); }
        }
        [ParseFieldName("amount")]
        public int Amount
        {
            get { return GetProperty<int>("Amount"); }
            set { SetProperty(value, "Amount"); }
        }
    }

    /// <summary>
    /// A plain wrapper, not a ParseObject; it only reads settings out of a ParseConfig.
    /// </summary>
    public class Config
    {
        private ParseConfig _parseConfig;

        public ParseConfig ParseConfig
        {
            // The getter is private, so outside code can replace the config but not read it; the
            // first setting read with no config set triggers a synchronous Server.FetchConfig, and
            // the result is cached until overwritten.
            private get { return _parseConfig ?? (_parseConfig = Server.FetchConfig()); }
            set { _parseConfig = value; }
        }

        public int ConfigRefreshInterval
        {
            get
            {
                int value;
                // Each setting follows the same pattern: TryGetValue fills value and returns true
                // when the key is found, otherwise the literal after the colon is returned, here
                // 0.
                return ParseConfig.TryGetValue("configRefreshInterval", out value) ? value : 0;
            }
        }

        public int MessagePollRate
        {
            get
            {
                int value;
                // Example: with no messagePollRate key the result is 180; with the key set to 60
                // it is 60.
                return ParseConfig.TryGetValue("messagePollRate", out value) ? value : 180;
            }
        }

        public int FriendProgressPollRate
        {
            get
            {
                int value;
                return ParseConfig.TryGetValue("friendProgressPollRate", out value) ? value : 240;
            }
        }

        public int UserSaveInterval
        {
            get
            {
                int value;
                return ParseConfig.TryGetValue("userSaveInterval", out value) ? value : 180;
            }
        }

        public int AnalyticsAllocation
        {
            get
            {
                int value;
                // A missing analyticsAllocation key gives 10.
                return ParseConfig.TryGetValue("analyticsAllocation", out value) ? value : 10;
            }
        }

        public string FiatProductListVersion
        {
            get
            {
                string value;
                // Versions are strings, so a missing key gives the text "1.00", not a number.
                return ParseConfig.TryGetValue("fiatProductListVersion", out value) ? value : "1.00";
            }
        }

        public string VirtualProductListVersion
        {
            get
            {
                string value;
                return ParseConfig.TryGetValue("virtualProductListVersion", out value) ? value : "1.00";
            }
        }

        public int TotemWinChance
        {
            get
            {
                int value;
                // A missing totemWinChance key gives 25.
                return ParseConfig.TryGetValue("totemWinChance", out value) ? value : 25;
            }
        }

        public string StoreUrl
        {
            get
            {
                string value;
                // The setting is read from the googleStoreUrl key; the literal after the colon is
                // only the fallback.
                return ParseConfig.TryGetValue("googleStoreUrl", out value) ? value
                    : "https://play.google.com/store/apps/details?id=com.example.foresthome";
            }
        }

        public string BinaryVersion
        {
            get
            {
                string value;
                // Unlike the other settings, the fallback here is null, so callers must handle a
                // missing androidBinaryVersion.
                return ParseConfig.TryGetValue("androidBinaryVersion", out value) ? value : null;
            }
        }
    }

    /// <summary>
    /// The server class name is the plural FiatProducts, while the C# type is singular.
    /// </summary>
    [ParseClassName("FiatProducts")]
    public class FiatProduct : ParseObject
    {
        [ParseFieldName("productId")]
        public string ProductId
        {
            get { return GetProperty<string>("ProductId"); }
            set { SetProperty(value, "ProductId"); }
        }

        [ParseFieldName("amount")]
        public int Amount
        {
            get { return GetProperty<int>("Amount"); }
            set { SetProperty(value, "Amount"); }
        }

        [ParseFieldName("displayType")]
        public string DisplayType
        {
            get { return GetProperty<string>("DisplayType"); }
            set { SetProperty(value, "DisplayType"); }
        }

        [ParseFieldName("order")]
        public int Order
        {
            // Order is stored as a plain integer field; nothing in this class sorts by it.
            get { return GetProperty<int>("Order"); }
            set { SetProperty(value, "Order"); }
        }
    }

    /// <summary>
    /// Server record of a player's progress; each property maps to one field of the GameState
    /// class.
    /// </summary>
    [ParseClassName("GameState")]
    public class GameState : ParseObject
    {
        [ParseFieldName("revealLocationBooster")]
        public int RevealLocationBooster
        {
            get { return GetProperty<int>("RevealLocationBooster"); }
            set { SetProperty(value, "RevealLocationBooster"); }
        }

        [ParseFieldName("hints")]
        public int Hints
        {
            get { return GetProperty<int>("Hints"); }
            set { SetProperty(value, "Hints"); }
        }

        [ParseFieldName("lives")]
        public int Lives
        {
            get { return GetProperty<int>("Lives"); }
            set { SetProperty(value, "Lives"); }
        }

        [ParseFieldName("maxLives")]
        public int MaxLives
        {
            get { return GetProperty<int>("MaxLives"); }
            set { SetProperty(value, "MaxLives"); }
        }

        [ParseFieldName("spinTokens")]
        public int SpinTokens
        {
            get { return GetProperty<int>("SpinTokens"); }
            set { SetProperty(value, "SpinTokens"); }
        }

        [ParseFieldName("movesBoost")]
        public int MovesBoost
        {
            get { return GetProperty<int>("MovesBoost"); }
            set { SetProperty(value, "MovesBoost"); }
        }

        [ParseFieldName("scores")]
        public IList<IList<IList<float>>> Scores
        {
            // Three levels of nested float lists; Populate fills this through
            // CastNestedLists<float>.
            get { return GetProperty<IList<IList<IList<float>>>>("Scores"); }
            set { SetProperty(value, "Scores"); }
        }

        [ParseFieldName("stars")]
        public IList<IList<IList<int>>> Stars
        {
            get { return GetProperty<IList<IList<IList<int>>>>("Stars"); }
            set { SetProperty(value, "Stars"); }
        }

        [ParseFieldName("attempts")]
        public IList<IList<IList<int>>> Attempts
        {
            get { return GetProperty<IList<IList<IList<int>>>>("Attempts"); }
            set { SetProperty(value, "Attempts"); }
        }

        [ParseFieldName("gateTimer")]
        public DateTime GateTimer
        {
            get { return GetProperty<DateTime>("GateTimer"); }
            set { SetProperty(value, "GateTimer"); }
        }

        [ParseFieldName("roadblocksCompleted")]
        public int RoadblocksCompleted
        {
            get { return GetProperty<int>("RoadblocksCompleted"); }
            set { SetProperty(value, "RoadblocksCompleted"); }
        }

        [ParseFieldName("rbFriendIDs")]
        public IList<string> RbFriendIDs
        {
            get { return GetProperty<IList<string>>("RbFriendIDs"); }
            set { SetProperty(value, "RbFriendIDs"); }
        }

        [ParseFieldName("rbQuestCompletedTime")]
        public DateTime RbQuestCompletedTime
        {
            get { return GetProperty<DateTime>("RbQuestCompletedTime"); }
            set { SetProperty(value, "RbQuestCompletedTime"); }
        }

        [ParseFieldName("rbQuestsCompleted")]
        public int RbQuestsCompleted
        {
            get { return GetProperty<int>("RbQuestsCompleted"); }
            set { SetProperty(value, "RbQuestsCompleted"); }
        }

        [ParseFieldName("lastCompletedLevel")]
        public DateTime LastCompletedLevel
        {
            get { return GetProperty<DateTime>("LastCompletedLevel"); }
            set { SetProperty(value, "LastCompletedLevel"); }
        }

        [ParseFieldName("introducedAnimals")]
        public int IntroducedAnimals
        {
            get { return GetProperty<int>("IntroducedAnimals"); }
            set { SetProperty(value, "IntroducedAnimals"); }
        }

        [ParseFieldName("lastDailyChestIndex")]
        public int LastDailyChestIndex
        {
            get { return GetProperty<int>("LastDailyChestIndex"); }
            set { SetProperty(value, "LastDailyChestIndex"); }
        }

        /// <summary>
        /// Copies each local value onto this object through the property setters and returns this,
        /// so a fresh object can be filled and used in one expression; LastCompletedLevel is not
        /// assigned here and keeps whatever value it already holds.
        /// </summary>
        public GameState Populate(LocalData.GameState localGameState)
        {
            RevealLocationBooster = localGameState.RevealLocationBooster;
            Hints = localGameState.Hints;
            Lives = localGameState.Lives;
            MaxLives = localGameState.MaxLives;
            SpinTokens = localGameState.SpinTokens;
            MovesBoost = localGameState.MovesBoost;
            // Nested lists pass through CastNestedLists with the element type of the matching
            // property: float for Scores, int for Stars and Attempts.
            Scores = localGameState.Scores.CastNestedLists<float>();
            Stars = localGameState.Stars.CastNestedLists<int>();
            Attempts = localGameState.Attempts.CastNestedLists<int>();
            GateTimer = localGameState.GateTimer;
            RoadblocksCompleted = localGameState.RoadblocksCompleted;
            RbQuestsCompleted = localGameState.RbQuestsCompleted;
            // Copied into a new List, so later changes to the local friend list do not alter this
            // object's list.
            RbFriendIDs = new List<string>(localGameState.RbFriendIDs);
            RbQuestCompletedTime = localGameState.RbQuestCompletedTime;
            IntroducedAnimals = localGameState.IntroducedAnimals;
            LastDailyChestIndex = localGameState.LastDailyChestIndex;
            return this;
        }
    }

    /// <summary>
    /// Holds a list of raw byte arrays in a single field; nothing here interprets their contents.
    /// </summary>
    [ParseClassName("Messages")]
    public class Messages : ParseObject
    {
        [ParseFieldName("bytes")]
        public IList<byte[]> Bytes
        {
            get { return GetProperty<IList<byte[]>>("Bytes"); }
            set { SetProperty(value, "Bytes"); }
        }
    }
}
