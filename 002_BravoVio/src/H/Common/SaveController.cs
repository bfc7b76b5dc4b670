/*
 * Loads and stores player data through HFramework.PlayerSave. The profile is read from a given
 * path and, for a guest with no name, filled with a random avatar and nickname and saved back. The
 * wallet is loaded with the economy config's template and installed as the framework's current
 * wallet, which GetGameWallet then returns. Statistics are written to the statistics path.
 */
using System;
using H.Framework;
using H.Framework.Config;
using H.Framework.PlayerSave;
using H.Internal;
using UnityEngine;

namespace H.Common {
    public class SaveController : MonoBehaviour, ISaveController {
        public PlayerProfileSave GetPlayerProfile(string savePath) {
            var dummy = ScriptableObject.CreateInstance<PlayerProfileSave>();
            // A new PlayerProfileSave instance is passed to GetSave together with the path.
            var playerProfileSave = HFramework.PlayerSave.GetSave(savePath, dummy);
            FillDefaultProfileValues(playerProfileSave);

            return playerProfileSave;
        }

        public void SetupGameWallet(string walletPath) {
            var gameWalletSaveDummy = HCommon.Config.GetGameConfig().EconomyConfig.GameWalletSave;
            var gameWallet = HFramework.PlayerSave.GetSave(walletPath, gameWalletSaveDummy);

            HFramework.Economy.SetupCurrentGameWallet(gameWallet);
        }

        public void ClearCachedSaves() {
            HCommon.Save.GetProfile();
        }

        /// <summary>
        /// The current user's profile, loaded through GetPlayerProfile.
        /// </summary>
        public PlayerProfileSave GetProfile() {
            return GetPlayerProfile(SavePathBuilder.BuildPath(HFramework.Auth.CurrentUser.UId));
        }

        /// <summary>
        /// Returns whatever SetupGameWallet last installed, so SetupGameWallet has to run first.
        /// </summary>
        public GameWalletSave GetGameWallet() {
            return HFramework.Economy.CurrentGameWallet;
        }

        public void SaveStatistics(StatisticsSaveData statistics) {
            HFramework.PlayerSave.SetSave(HInternal.Save.StatisticsPath, statistics);
        }

        private void FillDefaultProfileValues(PlayerProfileSave playerProfile) {
            // Signed-in profiles and profiles that already have a name are left as they are.
            if (playerProfile.IsSignedIn || !string.IsNullOrEmpty(playerProfile.displayName))
                return;

            // Random.Range with int bounds excludes the maximum, so with 8 avatars the stored
            // value is "0" to "7".
            playerProfile.ChangeAvatarUrl(UnityEngine.Random.Range(0, HInternal.Avatars.GetAvatarsCount()).ToString("0"));
            playerProfile.ChangeName(HInternal.Config.GetRandomNickname());
            // Writes to the current user's path, not to the path the profile was loaded from.
            HFramework.PlayerSave.SetSave(SavePathBuilder.BuildPath(HFramework.Auth.CurrentUser.UId), playerProfile);
        }
    }
}
