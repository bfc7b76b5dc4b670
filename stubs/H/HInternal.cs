// Stand-in for the publisher framework's internal module (H.Internal): avatars, nicknames and the
// profile statistics save.
using H.Common;
using H.Framework;
using H.Framework.Config;
using H.Framework.PlayerSave;

namespace H.Internal {
    public static class HInternal {
        public static class Avatars {
            public static int GetAvatarsCount() {
                return HFramework.Config.GetConfig<GameConfig>().Avatars.Count;
            }
        }

        public static class Config {
            public static string GetRandomNickname() {
                var nicknames = HFramework.Config.GetConfig<GameConfig>().Nicknames;
                return nicknames[UnityEngine.Random.Range(0, nicknames.Count)];
            }
        }

        public static class Save {
            private static StatisticsSaveData statistics;
            private static string statisticsFile;

            public static string StatisticsPath => SavePathBuilder.BuildPath(HFramework.Auth.CurrentUser.UId, "statistics");

            /// <summary>Read once through PlayerSave for each save folder.</summary>
            public static StatisticsSaveData GetProfileStatisticsSave() {
                string file = UnityEngine.Application.persistentDataPath + "/" + StatisticsPath;
                if (statistics == null || statisticsFile != file) {
                    statistics = HFramework.PlayerSave.GetSave(StatisticsPath, new StatisticsSaveData());
                    statisticsFile = file;
                }
                return statistics;
            }
        }
    }
}
