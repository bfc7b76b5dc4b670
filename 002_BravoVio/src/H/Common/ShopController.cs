/*
 * Handles purchases and currency changes by passing them to HFramework.Economy or to the wallet
 * from HCommon.Save. Only soft currency is handled. Vanity purchases, adds and removes that change
 * soft currency then report the new balance through OnSoftCurrencyUpdate. Hard-currency and
 * soft-currency pack purchases go straight to the economy and raise no callback here.
 */
using System;
using H.Framework;
using H.Framework.Analytics;
using H.Framework.Config;
using H.Framework.PlayerSave;
using UnityEngine;
using UnityEngine.Events;

namespace H.Common {
    public class ShopController : MonoBehaviour, IShopController {
        /// <summary>
        /// Receives the new soft balance after each change this controller makes to it.
        /// </summary>
        public UnityAction<long> OnSoftCurrencyUpdate { get; set; }

        public void BuyItem(HardCurrencyShopItem item) {
            HFramework.Economy.BuyHardCurrency(item);
        }

        public long GetCurrency(CurrencyType type) {
            switch (type) {
                case CurrencyType.Soft:
                    return HCommon.Save.GetGameWallet().GameCurrency;
                default:
                    // Any type other than Soft throws.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public VanityShop GetVanityShop(string category) {
            return HFramework.Economy.GetVanityShopLists().Find(x => x.ItemsCategory == category);
        }

        public bool TryBuyItem(VanityShopItem item, string category) {
            // An item already owned counts as a success, with no charge and no callback.
            if (IsItemBought(item, category))
                return true;
            bool bought = HFramework.Economy.BuyVanityItem(item, category);
            if (bought)
                NotifySoftCurrencyUpdate(CurrencyType.Soft);
            return bought;
        }

        public bool TryBuyItem(SoftCurrencyShopItem item) {
            // Returns the economy's result without raising OnSoftCurrencyUpdate.
            return HFramework.Economy.BuySoftCurrency(item);
        }

        public bool TryAddCurrency(CurrencyType type, long amount) {
            return AddCurrency(type, amount);
        }

        public bool TryRemoveCurrency(CurrencyType type, long amount) {
            return RemoveCurrency(type, amount);
        }

        private bool IsItemBought(VanityShopItem itemToBuy, string category) {
            var gameWallet = HCommon.Save.GetGameWallet();
            var vanityItems = gameWallet.GetVanityItems(category);
            // A category with no stored list counts as owning nothing.
            if (vanityItems == null)
                return false;

            foreach (var buyed in vanityItems) {
                // Ownership is found by comparing each stored entry with the item's ID.
                if (buyed == itemToBuy.ID)
                    return true;
            }

            return false;
        }

        private bool AddCurrency(CurrencyType type, long amount) {
            BaseWallet wallet = GetWalletByType(type);
            wallet.AddCurrency(amount);
            NotifySoftCurrencyUpdate(type);
            // Always reports success; no upper limit is checked.
            return true;
        }

        private bool RemoveCurrency(CurrencyType type, long amount) {
            BaseWallet wallet = GetWalletByType(type);
            // Removal needs enough balance: 100 minus 150 returns false and leaves the wallet
            // unchanged, while 100 minus 100 leaves 0.
            if (wallet.currencyAmount >= amount) {
                wallet.RemoveCurrency(amount);
                NotifySoftCurrencyUpdate(type);
                return true;
            }

            return false;
        }

        private void NotifySoftCurrencyUpdate(CurrencyType type) {
            if (type == CurrencyType.Soft)
                OnSoftCurrencyUpdate?.Invoke(GetCurrency(type));
        }

        /// <summary>
        /// Returns the game wallet for Soft and null for any other type.
        /// </summary>
        private BaseWallet GetWalletByType(CurrencyType type) {
            switch (type) {
                case CurrencyType.Soft:
                    return HCommon.Save.GetGameWallet();
            }
            return null;
        }
    }
}
