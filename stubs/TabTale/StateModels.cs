// Stand-in for the TabTale framework: the state models that keep the player's data (currencies,
// top score, progress, levels, inventory, settings) in one JSON file under
// Application.persistentDataPath, read when the framework starts and written on every change; a new
// player starts from the "NewPlayerState" of the game's data file.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace TabTale
{
    public enum Currency
    {
        softCurrency,
        hardCurrency
    }

    public enum GameProgress
    {
        TOTAL_SCORE
    }

    public enum MatchStatus
    {
        None,
        Playing,
        Pause,
        Won
    }

    /// <summary>
    /// An owned item. inUse is the item's in-use mark.
    /// </summary>
    public class ItemData
    {
        public string id;
        public int quantity;
        public bool inUse;
    }

    public class LevelStateData
    {
        public string id;
        public int score;
        public List<GameElementData> progress = new List<GameElementData>();
    }

    /// <summary>
    /// The save file's contents.
    /// </summary>
    internal class SaveData
    {
        public int softCurrency;
        public int hardCurrency;
        public int topScore;
        public Dictionary<string, int> progress = new Dictionary<string, int>();
        public List<ItemData> inventory = new List<ItemData>();
        public List<SavedLevel> levels = new List<SavedLevel>();
        public bool soundOn = true;
        public bool musicOn = true;
    }

    internal class SavedLevel
    {
        public string id;
        public int score;
        public Dictionary<string, int> progress = new Dictionary<string, int>();
    }

    internal class SaveFile
    {
        internal readonly string FilePath;
        internal readonly SaveData Data;

        private SaveFile(string filePath, SaveData data)
        {
            FilePath = filePath;
            Data = data;
        }

        /// <summary>
        /// Reads the file, or starts from the game data's state for a new player when there is none yet.
        /// </summary>
        internal static SaveFile Load(string filePath, JsonData newPlayerState)
        {
            string json = File.Exists(filePath) ? File.ReadAllText(filePath) : newPlayerState.ToJson();
            return new SaveFile(filePath, JsonMapper.ToObject<SaveData>(json));
        }

        internal void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            JsonWriter writer = new JsonWriter();
            writer.PrettyPrint = true;
            JsonMapper.ToJson(Data, writer);
            File.WriteAllText(FilePath, writer.ToString());
        }
    }

    public class CurrencyStateModel
    {
        private readonly SaveFile save;

        internal CurrencyStateModel(SaveFile save)
        {
            this.save = save;
        }

        public int GetCurrencyAmount(Currency currency)
        {
            return currency == Currency.softCurrency ? save.Data.softCurrency : save.Data.hardCurrency;
        }

        public GameElementData GetCurrency(Currency currency)
        {
            return new GameElementData(GameElementType.Currency, currency.ToString(), GetCurrencyAmount(currency));
        }

        public void DecreaseCurrency(Currency currency, int amount)
        {
            Add(currency, -amount);
        }

        internal void Add(Currency currency, int amount)
        {
            if (currency == Currency.softCurrency)
            {
                save.Data.softCurrency += amount;
            }
            else
            {
                save.Data.hardCurrency += amount;
            }

            save.Write();
        }
    }

    public class ProgressStateModel
    {
        private readonly SaveFile save;

        internal ProgressStateModel(SaveFile save)
        {
            this.save = save;
        }

        public int GetTopScore()
        {
            return save.Data.topScore;
        }

        /// <summary>
        /// The progress value under the key, or null when there is none yet.
        /// </summary>
        public GameElementData GetProgress(string key)
        {
            int value;
            return save.Data.progress.TryGetValue(key, out value) ? new GameElementData(GameElementType.State, key, value) : null;
        }

        internal void OfferTopScore(int score)
        {
            if (score > save.Data.topScore)
            {
                save.Data.topScore = score;
                save.Write();
            }
        }

        internal void Increase(string key, int amount)
        {
            int value;
            save.Data.progress.TryGetValue(key, out value);
            save.Data.progress[key] = value + amount;
            save.Write();
        }
    }

    public class LevelStateModel
    {
        private readonly SaveFile save;

        internal LevelStateModel(SaveFile save)
        {
            this.save = save;
        }

        /// <summary>
        /// A copy of the level's saved state; a level never saved gives score 0 and no progress.
        /// </summary>
        public LevelStateData GetLevel(string id)
        {
            LevelStateData level = new LevelStateData();
            level.id = id;
            SavedLevel saved = save.Data.levels.Find(entry => entry.id == id);
            if (saved != null)
            {
                level.score = saved.score;
                foreach (KeyValuePair<string, int> progress in saved.progress)
                {
                    level.progress.Add(new GameElementData(GameElementType.State, progress.Key, progress.Value));
                }
            }

            return level;
        }

        public void SetLevel(LevelStateData level)
        {
            save.Data.levels.RemoveAll(entry => entry.id == level.id);
            SavedLevel saved = new SavedLevel();
            saved.id = level.id;
            saved.score = level.score;
            foreach (GameElementData progress in level.progress)
            {
                saved.progress[progress.key] = progress.value;
            }

            save.Data.levels.Add(saved);
            save.Write();
        }

        internal bool IsSaved(string id)
        {
            return save.Data.levels.Exists(entry => entry.id == id);
        }
    }

    public class MatchPlayerData
    {
        public MatchStatus matchStatus = MatchStatus.None;
    }

    /// <summary>
    /// The match in progress. Earnings go to the player's state at once; EndMatch records the
    /// level's best score and sends the level report to analytics.
    /// </summary>
    public class MatchStateModel
    {
        private readonly ProgressStateModel progressStateModel;
        private readonly Analytics.AnalyticsService analyticsService;
        private readonly GameDataFile data;
        private string level;
        private int score;

        internal MatchStateModel(CurrencyStateModel currencyStateModel, ProgressStateModel progressStateModel,
            LevelStateModel levelStateModel, Analytics.AnalyticsService analyticsService, GameDataFile data)
        {
            this.currencyStateModel = currencyStateModel;
            this.progressStateModel = progressStateModel;
            this.levelStateModel = levelStateModel;
            this.analyticsService = analyticsService;
            this.data = data;
            Player = new MatchPlayerData();
        }

        public MatchPlayerData Player { get; private set; }

        public CurrencyStateModel currencyStateModel { get; private set; }

        public LevelStateModel levelStateModel { get; private set; }

        public string GetLevel()
        {
            return level;
        }

        public void StartMatchInLevel(string levelId)
        {
            level = levelId;
            score = 0;
            Player.matchStatus = MatchStatus.Playing;
        }

        public void IncreaseCurrencyEarned(Currency currency, int amount)
        {
            currencyStateModel.Add(currency, amount);
        }

        public void IncreaseScore(int amount)
        {
            score += amount;
            progressStateModel.OfferTopScore(score);
        }

        public void IncreaseProgress(GameProgress progress, int amount)
        {
            progressStateModel.Increase(progress.ToString(), amount);
        }

        public void EndMatch(MatchStatus status)
        {
            Player.matchStatus = status;

            bool firstTime = !levelStateModel.IsSaved(level);
            LevelStateData levelState = levelStateModel.GetLevel(level);
            if (firstTime || score > levelState.score)
            {
                levelState.score = score;
                levelStateModel.SetLevel(levelState);
            }

            JsonData version = data.Section("configVersion");
            analyticsService.LevelReport(level, version != null ? (string)version : string.Empty, firstTime, score, status == MatchStatus.Won);
        }
    }

    public class InventoryStateModel
    {
        private readonly SaveFile save;

        internal InventoryStateModel(SaveFile save)
        {
            this.save = save;
        }

        /// <summary>
        /// The owned item with this id, or null when the player does not own it.
        /// </summary>
        public ItemData GetItem(string id)
        {
            return save.Data.inventory.Find(item => item.id == id);
        }

        public void SetItemInUse(string id)
        {
            SetInUse(id, true);
        }

        public void SetItemUnUsed(string id)
        {
            SetInUse(id, false);
        }

        public void SetQuantity(string id, int quantity)
        {
            Owned(id).quantity = quantity;
            save.Write();
        }

        internal void AddItem(string id, int quantity)
        {
            Owned(id).quantity += quantity;
            save.Write();
        }

        private void SetInUse(string id, bool inUse)
        {
            ItemData item = GetItem(id);
            if (item != null)
            {
                item.inUse = inUse;
                save.Write();
            }
        }

        private ItemData Owned(string id)
        {
            ItemData item = GetItem(id);
            if (item == null)
            {
                item = new ItemData();
                item.id = id;
                save.Data.inventory.Add(item);
            }

            return item;
        }
    }

    public class SettingsStateModel
    {
        private readonly SaveFile save;

        internal SettingsStateModel(SaveFile save)
        {
            this.save = save;
        }

        public bool SoundOn()
        {
            return save.Data.soundOn;
        }

        public bool MusicOn()
        {
            return save.Data.musicOn;
        }

        public void ToggleSound()
        {
            save.Data.soundOn = !save.Data.soundOn;
            save.Write();
        }

        public void ToggleMusic()
        {
            save.Data.musicOn = !save.Data.musicOn;
            save.Write();
        }
    }
}
