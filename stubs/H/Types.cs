// Stand-in for the publisher framework's config, save, economy and ads types (H.Framework.*).
using System;
using System.Collections.Generic;
using H.Common.Ads;
using H.Framework.Ads.AdMob;
using H.Framework.PlayerSave;
using UnityEngine;
using UnityEngine.Events;

namespace H.Framework.Config {
    public class GameConfig : ScriptableObject {
        public string StartupSceneName;
        public string AnalyticsProject;
        public string AnalyticsSku;
        public EconomyConfig EconomyConfig;
        public ScriptableObject CustomConfig;
        public List<Sprite> Avatars = new List<Sprite>();
        public List<string> Nicknames = new List<string>();
    }

    public class EconomyConfig : ScriptableObject {
        public Sprite SoftCurrencyIcon;
        public GameWalletSave GameWalletSave;
        public List<VanityShop> VanityShops = new List<VanityShop>();
    }
}

namespace H.Framework.PlayerSave {
    public class PlayerProfileSave : ScriptableObject {
        public string displayName;
        public string avatarUrl;
        public bool isSignedIn;

        public bool IsSignedIn => isSignedIn;

        public void ChangeAvatarUrl(string url) {
            avatarUrl = url;
        }

        public void ChangeName(string newName) {
            displayName = newName;
        }
    }

    public static class SavePathBuilder {
        public static string BuildPath(string uid, string save = "profile") {
            return "users/" + uid + "/" + save;
        }
    }

    [Serializable]
    public class VanityCategory {
        public string category;
        public List<string> items = new List<string>();
    }

    /// <summary>The soft currency wallet and the vanity items bought, per category.</summary>
    public class GameWalletSave : BaseWallet {
        public List<VanityCategory> vanityItems = new List<VanityCategory>();

        public long GameCurrency => currencyAmount;

        public List<string> GetVanityItems(string category) {
            return vanityItems.Find(v => v.category == category)?.items;
        }

        internal void AddVanityItem(string category, string id) {
            if (GetVanityItems(category) == null)
                vanityItems.Add(new VanityCategory { category = category });
            GetVanityItems(category).Add(id);
        }
    }
}

namespace H.Framework {
    public enum CurrencyType { Soft, Hard }

    /// <summary>Saved again through PlayerSave after each change.</summary>
    public class BaseWallet : ScriptableObject {
        public long currencyAmount;

        public void AddCurrency(long amount) {
            currencyAmount += amount;
            HFramework.PlayerSave.Save(this);
        }

        public void RemoveCurrency(long amount) {
            currencyAmount -= amount;
            HFramework.PlayerSave.Save(this);
        }
    }

    [Serializable]
    public class VanityShop {
        public string ItemsCategory;
        public List<VanityShopItem> Items = new List<VanityShopItem>();
    }

    [Serializable]
    public class VanityShopItem {
        public string ID;
        public long Price;
    }

    [Serializable]
    public class SoftCurrencyShopItem {
        public string ID;
    }

    [Serializable]
    public class HardCurrencyShopItem {
        public string ID;
    }
}

namespace H.Framework.Ads {
    public interface IAdsService {
        UnityAction<AdsResult, string> OnAdFinish { get; set; }
        string AdsProvider { get; }
        bool IsPlayingAd { get; }
        bool IsAdReady(AdType type);
        void ShowAd(AdType type);
    }

    public class AdsConfig : ScriptableObject {
        public AdMobAdsConfig AdMobAdsConfig = new AdMobAdsConfig();
    }
}

namespace H.Framework.Ads.AdMob {
    [Serializable]
    public class AdMobAdsConfig {
        public string AppId;
        public string InterstitialAdId;
        public string DeathAdId;
        public string RewardedAdId;
    }
}
