/*
 * Shows the soft currency icon and balance. Start hides both when the economy config has no icon.
 * Otherwise it sets the sprite, and with autoUpdate it paints the current balance and follows the
 * shop's update callback until destroyed.
 */
using H.Framework;
using H.Framework.Config;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace H.Common {
    public class DorraniaSoftCurrencyCounter : MonoBehaviour {
        [SerializeField]
        private bool autoUpdate;

        [SerializeField]
        private Image icon;
        public Image Icon {
            get {
                return icon;
            }
        }

        [SerializeField]
        private Text field;
        public Text Field {
            get {
                return field;
            }
        }

        /// <summary>
        /// Stays false unless DisableSoftCurrencyCounter has run, either from Start or from
        /// outside.
        /// </summary>
        private bool isDisabled;
        public bool IsDisabled {
            get {
                return isDisabled;
            }
        }

        private void Start() {
            if (HCommon.Config.GetGameConfig().EconomyConfig.SoftCurrencyIcon == null) {
                DisableSoftCurrencyCounter();
                return;
            }

            icon.sprite = HCommon.Config.GetGameConfig().EconomyConfig.SoftCurrencyIcon;

            if (!autoUpdate)
                return;

            // Paints the balance once before subscribing, because the callback only fires on later
            // changes.
            OnSoftCurrencyUpdate(HCommon.Shop.GetCurrency(CurrencyType.Soft));
            HCommon.Shop.OnSoftCurrencyUpdate += OnSoftCurrencyUpdate;
        }

        private void OnSoftCurrencyUpdate(long currAmount) {
            // Format "0" prints a whole number without separators, e.g. 1500 shows as "1500".
            field.text = currAmount.ToString("0");
        }

        public void DisableSoftCurrencyCounter() {
            icon.gameObject.SetActive(false);
            field.gameObject.SetActive(false);
            isDisabled = true;
        }

        private void OnDestroy() {
            // Skips unsubscribing while the game is quitting.
            if (GameController.IsQuitting) {
                return;
            }

            HCommon.Shop.OnSoftCurrencyUpdate -= OnSoftCurrencyUpdate;
        }
    }
}
