/*
 * Base for store entries bought with coins. Subclasses set _price and implement BuyItem and
 * RefreshUI. The base wires the buy button and refreshes the UI on enable, after any store
 * purchase, and on INVENTORY_CHANGE events whose first parameter is "coins". Buy subtracts coins
 * first; only on success does it grant the item, notify all entries and save. Otherwise it opens
 * the coin-pack popup with the price.
 */
using UnityEngine;
using UnityEngine.UI;
using PrideLin;

namespace UndeadCityRun
{
public abstract class UdStoreItemBase : MonoBehaviour, KoEventListener 
{
    [SerializeField] 
    protected Button _buyButton = null;

    protected int _price;
    protected bool _hasOverride = false;

    protected bool _interactibleOverride = true;

    public Button BuyButton { get { return _buyButton; } }

    protected abstract void BuyItem();
    protected abstract void RefreshUI();

    public void SetInteractible(bool _interactible)
    {
        _buyButton.interactable = _interactible;
        RefreshUI();
    }

    /// <summary>
    /// The override value is stored only when the override is enabled; otherwise the previous
    /// stored value is kept.
    /// </summary>
    public void SetInteractibleOverride(bool _hasOverride, bool _interactible)
    {
        _buyButton.interactable = _interactible;
        this._hasOverride = _hasOverride;

        if (_hasOverride)
        {
            _interactibleOverride = _interactible;
        }

        RefreshUI();
    }

    protected virtual void OnDestroy()
    {
        // OnBuyItem is static, so the handler must be removed or a destroyed entry would still be
        // called.
        UdStoreMenu.OnBuyItem -= RefreshUI;
        KoEvents.RemoveListener(this);
    }

	protected virtual void OnEnable()
    {
     	RefreshUI();
    }

    protected virtual void Awake()
    {
        UdStoreMenu.OnBuyItem += RefreshUI;
        _buyButton.onClick.AddListener(Buy);
        RefreshUI();
    }

    protected virtual void Start()
    {
        KoEvents.RegisterEventListener("INVENTORY_CHANGE", this, OnCoinCollected);
    }

    private void OnCoinCollected(EventParamsInfo epi)
    {
        string reward = epi.GetObjectAtIndex<string>(0);

        if (reward == "coins")
        {
            RefreshUI();
        }
    }

    protected virtual void Buy()
    {
        if(KoSingletonPrefab<UdPlayerData>.Instance.SubtactItem("coins", _price))
        {
            BuyItem();
            // Raises the static event, which refreshes every live entry, this one included.
            UdStoreMenu.OnBuyItem();
            UdSerializationManager.Get.Save();
        }
        else
        {
            EventParamsInfo epi = new EventParamsInfo(_price);
            // The price is passed to the popup as its event parameter.
            KoSingletonComponent<UdPopupManager>.Instance.ShowPopup("purchaseCoinPack", epi);
        }
    }
}
}
