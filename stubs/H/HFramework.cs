// Stand-in for the publisher framework's modules (H.Framework): sign-in, economy, saves, scenes and
// configs. Sign-in and store purchases are services that are not rebuilt: the Facebook stand-in's
// account signs in, and the billing stand-in never charges (every store purchase answers unpaid).
using System.Collections.Generic;
using System.IO;
using H.Framework.Config;
using H.Framework.PlayerSave;
using UnityEngine;
using UnityEngine.Events;

namespace H.Framework {
    public static class HFramework {
        public static class Auth {
            private static readonly HashSet<string> signedInBefore = new HashSet<string>();

            public class User {
                public string UId;
            }

            public static User CurrentUser { get; } = new User { UId = "local" };
            public static bool IsFBAuthenticated => Facebook.Unity.FB.IsLoggedIn;
            public static UnityAction<bool> SignInFBHandler;
            public static UnityAction SignOutHandler;

            public static void SignInFacebook() {
                if (Facebook.Unity.FB.LogIn())
                    SignInFBHandler?.Invoke(signedInBefore.Add(Facebook.Unity.FB.User.Id));
            }

            public static void SignOut() {
                Facebook.Unity.FB.LogOut();
                SignOutHandler?.Invoke();
            }
        }

        public static class Economy {
            public static GameWalletSave CurrentGameWallet { get; private set; }

            public static void SetupCurrentGameWallet(GameWalletSave wallet) {
                CurrentGameWallet = wallet;
            }

            public static List<VanityShop> GetVanityShopLists() {
                return Config.GetConfig<GameConfig>().EconomyConfig.VanityShops;
            }

            /// <summary>Pays the price from the soft wallet and records the item; false when the balance is short.</summary>
            public static bool BuyVanityItem(VanityShopItem item, string category) {
                if (CurrentGameWallet.currencyAmount < item.Price)
                    return false;
                CurrentGameWallet.AddVanityItem(category, item.ID);
                CurrentGameWallet.RemoveCurrency(item.Price);
                return true;
            }

            public static bool BuySoftCurrency(SoftCurrencyShopItem item) {
                return false;
            }

            public static bool BuyHardCurrency(HardCurrencyShopItem item) {
                return false;
            }
        }

        /// <summary>JSON files under Application.persistentDataPath, written as the engine serializes.</summary>
        public static class PlayerSave {
            private static readonly Dictionary<object, string> paths = new Dictionary<object, string>();

            private static string FilePath(string path) {
                return Path.Combine(Application.persistentDataPath, path + ".json");
            }

            public static T GetSave<T>(string path, T dummy) where T : class {
                var data = dummy;
                if (File.Exists(FilePath(path))) {
                    data = dummy is ScriptableObject ? (T)(object)ScriptableObject.CreateInstance(dummy.GetType()) : (T)System.Activator.CreateInstance(dummy.GetType(), true);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(FilePath(path)), data);
                }
                paths[data] = path;
                return data;
            }

            public static void SetSave(string path, object data) {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath(path)));
                File.WriteAllText(FilePath(path), JsonUtility.ToJson(data));
                paths[data] = path;
            }

            /// <summary>Writes the data again where it was read from or last saved.</summary>
            internal static void Save(object data) {
                if (paths.TryGetValue(data, out var path))
                    SetSave(path, data);
            }
        }

        public static class Scenes {
            public static void LoadScene(string sceneName) {
                UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
            }
        }

        /// <summary>The framework's config assets, handed in by the host as the engine would load them.</summary>
        public static class Config {
            private static readonly List<ScriptableObject> configs = new List<ScriptableObject>();

            public static void AddConfig(ScriptableObject config) {
                configs.RemoveAll(c => c.GetType() == config.GetType());
                configs.Add(config);
            }

            public static T GetConfig<T>() where T : ScriptableObject {
                return (T)configs.Find(c => c is T);
            }
        }
    }

    public static class GameController {
        public static bool IsQuitting { get; internal set; }
    }
}

namespace H.Framework.Utils {
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
        private static T instance;

        public static T Instance {
            get {
                if (instance == null) {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }
}

namespace H.Framework.Analytics {
    /// <summary>The framework's analytics providers (AppsFlyer, Firebase): only logs what it gets.</summary>
    public static class AnalyticsService {
        public static void LogEvent(string provider, string eventName, Dictionary<string, object> parameters) {
            var values = new List<string>();
            foreach (var pair in parameters)
                values.Add(pair.Key + "=" + pair.Value);
            Debug.Log("[" + provider + "] " + eventName + " " + string.Join(", ", values));
        }
    }
}
