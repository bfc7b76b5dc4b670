using System;
using System.IO;
using System.Linq;
using BravoVio.StackEyes.Gameconfig;
using BravoVio.StackEyes.Gameplay.Game.Player;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Common;
using H.Framework;
using H.Framework.Ads;
using H.Framework.Config;
using H.Framework.PlayerSave;
using UnityEngine;
using UnityEngine.UI;

namespace StackEyes.Example {
    /// <summary>
    /// The program's start as the engine gives it: the configs, the startup scene and the game
    /// scene, the frames, the player's taps and the contacts. All game decisions are the game's.
    /// </summary>
    public static class Program {
        private const float FrameTime = 1 / 60f;

        public static GameConfig Configure() {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "stackeyes-example-" + Guid.NewGuid());
            var config = ScriptableObject.CreateInstance<GameConfig>();
            config.StartupSceneName = "Game";
            config.AnalyticsProject = "stackeyes";
            config.AnalyticsSku = "com.bravovio.stackeyes";
            config.Avatars.Add(GameScene.BlankSprite("avatar"));
            config.Nicknames.Add("Player");
            config.EconomyConfig = ScriptableObject.CreateInstance<EconomyConfig>();
            config.EconomyConfig.SoftCurrencyIcon = GameScene.BlankSprite("coin");
            config.EconomyConfig.GameWalletSave = ScriptableObject.CreateInstance<GameWalletSave>();
            var custom = ScriptableObject.CreateInstance<StackEyesCustomConfig>();
            custom.AllowSoftFall = custom.AllowStrongFall = true;
            config.CustomConfig = custom;
            var ads = ScriptableObject.CreateInstance<AdsConfig>();
            ads.AdMobAdsConfig.AppId = "example-app";
            ads.AdMobAdsConfig.InterstitialAdId = ads.AdMobAdsConfig.DeathAdId = ads.AdMobAdsConfig.RewardedAdId = "example-unit";
            HFramework.Config.AddConfig(config);
            HFramework.Config.AddConfig(ads);
            return config;
        }

        /// <summary>The startup scene: the H.Common object, kept across loads, with its soft currency counter.</summary>
        public static DorraniaSoftCurrencyCounter BuildStartupScene() {
            var app = new GameObject("HCommon");
            app.SetActive(false);
            app.AddComponent<SaveController>();
            app.AddComponent<ShopController>();
            app.AddComponent<SocialController>();
            app.AddComponent<AdMobAdsService>();
            app.AddComponent<HCommonInitializer>();
            app.AddComponent<StartupSceneLoader>();
            var counter = new GameObject("SoftCurrencyCounter");
            counter.transform.SetParent(app.transform);
            var icon = new GameObject("Icon").AddComponent<Image>();
            var field = new GameObject("Field").AddComponent<Text>();
            icon.transform.SetParent(counter.transform);
            field.transform.SetParent(counter.transform);
            var softCurrencyCounter = counter.AddComponent<DorraniaSoftCurrencyCounter>().Set("autoUpdate", true).Set("icon", icon).Set("field", field);
            app.SetActive(true);
            return softCurrencyCounter;
        }

        public static void Main() {
            UnityEngine.Random.InitState(7);
            Configure();
            GameScene scene = null;
            Host.RegisterScene("Game", () => scene = GameScene.Build());
            Host.SceneLoaded += name => Print("scene loaded: " + name);
            HCommon.App.OnAppInit += () => Print("app initialised");
            var counter = BuildStartupScene();
            AudioSource.Played += source => Print($"sound {source.clip?.name} volume {source.volume:0.00} pitch {source.pitch:0.00}");
            Host.Frames(2, FrameTime);
            Watch(scene, counter);
            Play(scene);
            Print("round over: score " + scene.Score.Score + ", coins " + counter.Field.text);
        }

        private static void Print(string line) {
            Console.WriteLine("[game] " + line);
        }

        private static void Watch(GameScene scene, DorraniaSoftCurrencyCounter counter) {
            scene.Jump.OnStateChanged += state => Print("jump state: " + state);
            scene.Spawn.OnStoneCreated += stone => Print($"stone spawned at x {stone.transform.position.x:0.00}, height {scene.Height.Height:0.00}");
            scene.Spawn.OnObstacleCreated += obstacle => Print("obstacle spawned: " + obstacle.name);
            scene.Gameplay.OnCorrectStackUp += () => Print($"stack-up: correct, height {scene.Height.Height:0.00}");
            scene.Gameplay.OnPerfectStackUp += () => Print($"stack-up: perfect, height {scene.Height.Height:0.00}");
            scene.Gameplay.OnWrongStackUp += () => Print($"stack-up: wrong, height {scene.Height.Height:0.00}");
            scene.Score.OnScoreUpdated += () => Print($"score {scene.Score.Score}, multiplier {scene.Score.Multiplier}");
            scene.JumpOver.OnJumpedOver += () => Print("jumped over an obstacle");
            scene.Gameplay.OnCurrencyCollected += () => Print("coin collected, counter " + counter.Field.text);
            scene.Player.OnStateChanged += state => Print("player: " + state);
        }

        /// <summary>
        /// The player taps so that a stone comes to rest under them near the middle and a ball
        /// passes under them, until a coin has been collected and an obstacle jumped over; then
        /// the next stone that is not fragile is let through and the round ends.
        /// </summary>
        private static void Play(GameScene scene) {
            var contacts = new Contacts(scene);
            int stackUps = 0, coins = 0, jumpsOver = 0;
            scene.Gameplay.OnCorrectStackUp += () => stackUps++;
            scene.Gameplay.OnPerfectStackUp += () => stackUps++;
            scene.Gameplay.OnCurrencyCollected += () => coins++;
            scene.JumpOver.OnJumpedOver += () => jumpsOver++;
            Obstacle piece = scene.Stack.GetCurrentStone();
            scene.Spawn.OnStoneCreated += stone => piece = stone;
            scene.Spawn.OnObstacleCreated += obstacle => piece = obstacle;
            float deathTime = float.MaxValue;
            while (Time.time < Math.Min(deathTime + 2, 120)) {
                bool stone = piece is Stone;
                bool letThrough = stackUps >= 4 && coins > 0 && jumpsOver > 0 && stone && piece.GetComponent<FragileStone>() == null;
                if (scene.Jump.State == JumpController.StateEnum.Standing && !letThrough && TimeToTap(piece, stone ? 1.12f : 0.62f, stackUps == 1 ? 0.4f : 0))
                    Input.Press();
                Host.Frame(FrameTime);
                Input.Release();
                contacts.Update();
                if (scene.Player.Dead && deathTime == float.MaxValue)
                    deathTime = Time.time;
            }
        }

        /// <summary>True when the piece, coming towards the middle, reaches aimX after about airTime.</summary>
        private static bool TimeToTap(Obstacle piece, float airTime, float aimX) {
            if (piece.Dead || piece.Velocity.x == 0 || piece is Stone stone && stone.StackedUp)
                return false;
            float time = (aimX - piece.transform.position.x) / piece.Velocity.x;
            return time > airTime - FrameTime && time <= airTime;
        }
    }
}
