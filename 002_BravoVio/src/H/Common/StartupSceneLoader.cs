/*
 * Waits for app initialisation, loads the configured startup scene, and then removes this
 * component.
 */
using H.Framework;
using UnityEngine;
using UnityEngine.Events;

namespace H.Common {
    public class StartupSceneLoader : MonoBehaviour {
        void Awake() {
            HCommon.App.OnAppInit += OnAppInit;
        }

        private void OnAppInit() {
            // Unsubscribes first so a later OnAppInit cannot reach the destroyed component.
            HCommon.App.OnAppInit -= OnAppInit;
            var gameConfig = HCommon.Config.GetGameConfig();
            HFramework.Scenes.LoadScene(gameConfig.StartupSceneName);
            Destroy(this);
        }
    }
}
