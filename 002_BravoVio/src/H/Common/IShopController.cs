using H.Framework;
using UnityEngine.Events;

namespace H.Common {
    public interface IShopController {
        UnityAction<long> OnSoftCurrencyUpdate { get; set; }
        void BuyItem(HardCurrencyShopItem item);
        long GetCurrency(CurrencyType type);
        VanityShop GetVanityShop(string category);
        bool TryBuyItem(VanityShopItem item, string category);
        bool TryBuyItem(SoftCurrencyShopItem item);
        bool TryAddCurrency(CurrencyType type, long amount);
        bool TryRemoveCurrency(CurrencyType type, long amount);
    }
}
