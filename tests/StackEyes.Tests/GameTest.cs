using System;
using System.Collections.Generic;
using System.IO;
using H.Common;
using H.Framework;
using H.Framework.Ads;
using H.Framework.Config;
using H.Framework.PlayerSave;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StackEyes.Tests {
    /// <summary>A fresh engine player, save folder and configs, as the host would give them.</summary>
    public abstract class GameTest : IDisposable {
        protected readonly GameConfig config = ScriptableObject.CreateInstance<GameConfig>();
        protected readonly List<string> logs = new List<string>();
        private readonly string saveFolder = Path.Combine(Path.GetTempPath(), "stackeyes-tests-" + Guid.NewGuid());

        protected GameTest() {
            Host.Reset();
            Application.persistentDataPath = saveFolder;
            config.StartupSceneName = "Game";
            config.AnalyticsProject = "stackeyes";
            config.AnalyticsSku = "com.test.stackeyes";
            config.Avatars.AddRange(new[] { new Sprite(), new Sprite(), new Sprite() });
            config.Nicknames.AddRange(new[] { "Rocky", "Pebble" });
            config.EconomyConfig = ScriptableObject.CreateInstance<EconomyConfig>();
            config.EconomyConfig.GameWalletSave = ScriptableObject.CreateInstance<GameWalletSave>();
            HFramework.Config.AddConfig(config);
            HFramework.Config.AddConfig(ScriptableObject.CreateInstance<AdsConfig>());
            Host.RegisterScene("Game", () => new GameObject("Game scene"));
            Application.logMessageReceived += OnLog;
        }

        public virtual void Dispose() {
            Application.logMessageReceived -= OnLog;
            if (Directory.Exists(saveFolder))
                Directory.Delete(saveFolder, true);
        }

        private void OnLog(string condition, string stackTrace, LogType type) {
            logs.Add(condition);
        }

        /// <summary>The startup scene's H.Common object, started; the frame after it opens the game scene.</summary>
        protected GameObject StartApp() {
            var app = new GameObject("HCommon");
            app.AddComponent<SaveController>();
            app.AddComponent<ShopController>();
            app.AddComponent<SocialController>();
            app.AddComponent<HCommonInitializer>();
            app.AddComponent<StartupSceneLoader>();
            Host.Frames(2);
            return app;
        }
    }
}
