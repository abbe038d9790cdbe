/*
 * Contract for a shop entry bound to a store product and a purchase callback.
 */
using EndlessEngine;
using System;

namespace UndeadCityRun
{
    public interface IShopEnty
    {
        void Init(EsStoreProduct product, Action<string> purchaseCallback);

        void CleanUp();

        void Purchase();

        void Refresh();
    }
}
