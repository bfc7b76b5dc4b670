using System.Collections.Generic;
using System.Linq;
using H.Common.Analytics;
using H.Framework;
using H.Framework.Config;
using H.Internal;
using UnityEngine;
using UnityEngine.Events;

namespace H.Common {
    /// <summary>
    /// The module's entry points. Shop, Save and Social are the controllers the start component found
    /// on its object.
    /// </summary>
    public static class HCommon {
        public static IShopController Shop { get; private set; }
        public static ISaveController Save { get; private set; }
        public static ISocialController Social { get; private set; }

        internal static void Register(ISaveController save, IShopController shop, ISocialController social) {
            Save = save;
            Shop = shop;
            Social = social;
        }

        public static class Config {
            public static GameConfig GetGameConfig() {
                return HFramework.Config.GetConfig<GameConfig>();
            }
        }

        public static class App {
            public static UnityAction OnAppInit;
        }

        public static class Analytics {
            private static dorrania.Analytics hbi;

            /// <summary>One analytics SDK instance serves the HBI target for the app's lifetime.</summary>
            internal static void Init(GameConfig config) {
                if (hbi == null) {
                    hbi = new dorrania.Analytics(config.AnalyticsProject, config.AnalyticsSku);
                }
            }

            /// <summary>
            /// The profile statistics are added to the event's parameters before it goes to each target.
            /// </summary>
            public static void LogCustomEvent(CustomEventData data) {
                var parameters = new Dictionary<string, object>(data.Parameters);
                foreach (var param in HInternal.Save.GetProfileStatisticsSave().BuildParametersDictionary()) {
                    parameters[param.Key] = param.Value;
                }

                if ((data.Targets & AnalyticsTarget.HBI) != 0) {
                    var hbiParameters = new Dictionary<string, object>(parameters) {
                        { AnalyticsConst.PARAM_EVENT_NAME, data.Name },
                        { AnalyticsConst.PARAM_CATEGORY, data.Category },
                        { AnalyticsConst.PARAM_SUB_CATEGORY, data.SubCategory },
                        { AnalyticsConst.PARAM_LABEL, data.Label }
                    };
                    hbi.LogEvent(hbiParameters);
                }

                if ((data.Targets & AnalyticsTarget.AppsFlyer) != 0) {
                    H.Framework.Analytics.AnalyticsService.LogEvent(nameof(AnalyticsTarget.AppsFlyer), data.Name, parameters);
                }

                if ((data.Targets & AnalyticsTarget.Firebase) != 0) {
                    H.Framework.Analytics.AnalyticsService.LogEvent(nameof(AnalyticsTarget.Firebase), data.Name, parameters);
                }
            }
        }

        public static class Audio {
            private static GameObject player;

            /// <summary>
            /// Plays the clip on a free audio source of the module's audio object and returns that source.
            /// </summary>
            public static AudioSource PlaySFX(AudioClip clip, float volume) {
                if (player == null) {
                    player = new GameObject("HCommon.Audio");
                    Object.DontDestroyOnLoad(player);
                }

                var source = player.GetComponents<AudioSource>().FirstOrDefault(s => !s.isPlaying) ?? player.AddComponent<AudioSource>();
                source.clip = clip;
                source.volume = volume;
                source.pitch = 1f;
                source.Play();
                return source;
            }
        }
    }
}
