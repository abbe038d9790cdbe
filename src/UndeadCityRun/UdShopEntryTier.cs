/*
 * Shop entry for upgradable items that shows the level as a row of tier images. Init reads the
 * level from player data; each purchase asks the store to buy and raises the shown level at once,
 * up to the tier count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UndeadCityRun {
    public class UdShopEntryTier : UdShopEntry {
        public List<Image> tiers = new List<Image>();

        public Color activeColor;
        public Color inactiveColor;

        int upgrades;

        public override void Init(EndlessEngine.EsStoreProduct product, Action<string> purchaseCallback) {
            base.Init(product, purchaseCallback);

            upgrades = GetUpgradeLevel();

            RefreshUI();
        }

        public override void Purchase() {
            if (upgrades < tiers.Count) {
                store.PurchaseProduct(id);
                // Raised without waiting for the purchase result.
                upgrades++;
                RefreshUI();
            }
        }

        void RefreshUI() {
            // The first upgrades images get the active color: with 4 tiers and level 2, images 0
            // and 1 are active.
            for (int i = 0; i < tiers.Count; i++) {
                if (i < upgrades) {
                    tiers[i].color = activeColor;
                }
                else {
                    tiers[i].color = inactiveColor;
                }
            }
        }

        int GetUpgradeLevel() {
            return UdPlayerData.Instance.GetItemUpgradeLevel(id);
        }

    }
}
