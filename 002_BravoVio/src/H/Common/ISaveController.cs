using H.Framework.PlayerSave;

namespace H.Common {
    public interface ISaveController {
        PlayerProfileSave GetPlayerProfile(string savePath);
        void SetupGameWallet(string walletPath);
        void ClearCachedSaves();
        PlayerProfileSave GetProfile();
        GameWalletSave GetGameWallet();
        void SaveStatistics(StatisticsSaveData statistics);
    }
}
