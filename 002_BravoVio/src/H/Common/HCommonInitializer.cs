using H.Framework;
using H.Framework.PlayerSave;
using UnityEngine;

namespace H.Common {
    /// <summary>
    /// The module's start: registers the controllers on its object, then, once every component has
    /// woken, starts the analytics, sets up the game wallet and raises OnAppInit.
    /// </summary>
    public class HCommonInitializer : MonoBehaviour {
        private void Awake() {
            HCommon.Register(GetComponent<SaveController>(), GetComponent<ShopController>(), GetComponent<SocialController>());
            DontDestroyOnLoad(gameObject);
        }

        private void Start() {
            HCommon.Analytics.Init(HCommon.Config.GetGameConfig());
            HCommon.Save.SetupGameWallet(SavePathBuilder.BuildPath(HFramework.Auth.CurrentUser.UId, "wallet"));
            HCommon.App.OnAppInit?.Invoke();
        }
    }
}
