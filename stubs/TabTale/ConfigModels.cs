// Stand-in for the TabTale framework: the config models that read the game's data file (items,
// in-app purchases, general parameters, leaderboards) and the data types they hand out.
using System.Collections.Generic;
using LitJson;

namespace TabTale
{
    public enum GameElementType
    {
        Currency,
        State
    }

    /// <summary>
    /// One keyed amount: a cost in a currency, or a progress value.
    /// </summary>
    public class GameElementData
    {
        public GameElementType type;
        public string key;
        public int value;

        public GameElementData(GameElementType type, string key, int value)
        {
            this.type = type;
            this.key = key;
            this.value = value;
        }
    }

    public class AssetData
    {
        public string id;
        public string value;
    }

    public class PropertyData
    {
        public string id;
    }

    public class ItemConfigData
    {
        public string id;
        public string name;
        public string iapConfigId;
        public int quantity;
        public List<AssetData> assets = new List<AssetData>();
        public List<GameElementData> costs = new List<GameElementData>();
        public List<PropertyData> properties = new List<PropertyData>();
    }

    /// <summary>
    /// The items of the data file's "ItemConfigModel" list.
    /// </summary>
    public class ItemConfigModel : IConfigSection
    {
        private readonly List<ItemConfigData> items = new List<ItemConfigData>();

        void IConfigSection.Read(JsonData section)
        {
            for (int i = 0; section != null && i < section.Count; i++)
            {
                JsonData entry = section[i];
                ItemConfigData item = new ItemConfigData();
                item.id = (string)entry["id"];
                item.name = (string)entry["name"];
                item.iapConfigId = entry.Keys.Contains("iapConfigId") ? (string)entry["iapConfigId"] : string.Empty;
                item.quantity = entry.Keys.Contains("quantity") ? (int)entry["quantity"] : 1;

                JsonData assets = entry.Keys.Contains("assets") ? entry["assets"] : null;
                for (int a = 0; assets != null && a < assets.Count; a++)
                {
                    AssetData asset = new AssetData();
                    asset.id = (string)assets[a]["id"];
                    asset.value = (string)assets[a]["value"];
                    item.assets.Add(asset);
                }

                JsonData costs = entry.Keys.Contains("costs") ? entry["costs"] : null;
                for (int c = 0; costs != null && c < costs.Count; c++)
                {
                    GameElementType type = (string)costs[c]["type"] == "State" ? GameElementType.State : GameElementType.Currency;
                    item.costs.Add(new GameElementData(type, (string)costs[c]["key"], (int)costs[c]["value"]));
                }

                JsonData properties = entry.Keys.Contains("properties") ? entry["properties"] : null;
                for (int p = 0; properties != null && p < properties.Count; p++)
                {
                    PropertyData property = new PropertyData();
                    property.id = (string)properties[p];
                    item.properties.Add(property);
                }

                items.Add(item);
            }
        }

        /// <summary>
        /// The item with this id, or null.
        /// </summary>
        public ItemConfigData GetItem(string id)
        {
            return items.Find(item => item.id == id);
        }

        public ItemConfigData GetConfig(string id)
        {
            return GetItem(id);
        }

        public ItemConfigData GetItemByIapConfigId(string iapConfigId)
        {
            return items.Find(item => item.iapConfigId == iapConfigId);
        }
    }

    public class IAPConfigData
    {
        /// <summary>
        /// The config id items refer to.
        /// </summary>
        public string id;

        /// <summary>
        /// The store's product id.
        /// </summary>
        public string iapId;
    }

    /// <summary>
    /// The in-app purchases of the data file's "IAPConfigModel" list.
    /// </summary>
    public class IAPConfigModel : IConfigSection
    {
        private readonly List<IAPConfigData> iaps = new List<IAPConfigData>();

        void IConfigSection.Read(JsonData section)
        {
            for (int i = 0; section != null && i < section.Count; i++)
            {
                IAPConfigData iap = new IAPConfigData();
                iap.id = (string)section[i]["id"];
                iap.iapId = (string)section[i]["iapId"];
                iaps.Add(iap);
            }
        }

        /// <summary>
        /// The store id for an IAP config id, or null when there is none.
        /// </summary>
        public string GetIAPId(string iapConfigId)
        {
            IAPConfigData iap = iaps.Find(entry => entry.id == iapConfigId);
            return iap != null ? iap.iapId : null;
        }

        public IAPConfigData GetIAPByInAppId(string storeId)
        {
            return iaps.Find(entry => entry.iapId == storeId);
        }
    }

    /// <summary>
    /// The named integers of the data file's "GeneralParameterConfigModel" object.
    /// </summary>
    public class GeneralParameterConfigModel : IConfigSection
    {
        private readonly Dictionary<string, int> values = new Dictionary<string, int>();

        void IConfigSection.Read(JsonData section)
        {
            if (section == null)
            {
                return;
            }

            foreach (string key in section.Keys)
            {
                values[key] = (int)section[key];
            }
        }

        public int GetInt(string key, int defaultValue)
        {
            int value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}

namespace TabTale.LeaderboardCore
{
    /// <summary>
    /// The leaderboard ids of the data file's "LeaderboardConfigModel" list. The game injects it
    /// and reads nothing from it.
    /// </summary>
    public class LeaderboardConfigModel : IConfigSection
    {
        private readonly List<string> leaderboardIds = new List<string>();

        public IList<string> LeaderboardIds
        {
            get { return leaderboardIds.AsReadOnly(); }
        }

        void IConfigSection.Read(JsonData section)
        {
            for (int i = 0; section != null && i < section.Count; i++)
            {
                leaderboardIds.Add((string)section[i]);
            }
        }
    }
}
