/*
 * Fills the starter-pack showcase popup from the data and store product kept by the base class.
 * Refresh translates title and description, loads background and character sprites, reads coin and
 * first-aid-kit amounts from the product's reward, and sets the cost button to a price or to
 * owned. Each view field is checked first, so any can be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Quavarel;
using Quavarel.Managers;
using PrideLin;
using EndlessEngine;
using UndeadCityRun;

public class UdStarterPackShowcaseEntry : UdBaseShowcaseEntry
{
    [SerializeField]
    protected Text titleLabel;

    [SerializeField]
    protected Text descriptionLabel;

    [SerializeField]
    protected Text coinCountLabel;

    [SerializeField]
    protected Text firstAidKitLabel;

    [SerializeField]
    protected Image showcaseImage;

    [SerializeField]
    protected Image backgroundImage;

    [SerializeField]
    protected UdCostComponent cost;

    public override void Refresh()
    {
        if (showcaseData != null)
        {
            if (titleLabel)
            {
                titleLabel.text = KoLocalizationManager.Instance.Translate(showcaseData.popupTitle);
            }

            if (descriptionLabel)
            {
                descriptionLabel.text = KoLocalizationManager.Instance.Translate(showcaseData.popupDescription);
            }

            if (backgroundImage)
            {
                // The sprite is replaced only when the atlas lookup returns one, so a missing name
                // keeps the previous image.
                Sprite backgroundSprite = KoAssetLoader.LoadSpriteFromAtlas("Art/Atlas/BackgroundAtlas", showcaseData.popupBackground);

                if (backgroundSprite)
                {
                    backgroundImage.sprite = backgroundSprite;
                }
            }

            if (showcaseImage)
            {
                Sprite characterSprite = KoAssetLoader.LoadSpriteFromAtlas("Art/Atlas/CharacterRenderAtlas", showcaseData.popupCharacter);

                if (characterSprite)
                {
                    showcaseImage.sprite = characterSprite;
                }
            }

            // Both amounts stay 0 when there is no product or its reward is not found.
            double coinCount = 0.0;
            double firstAidKitCount = 0.0;

            EsStoreProduct iapProduct = storeProduct;

            if (iapProduct != null)
            {
                EsReward reward = UdShopManager.GetReward(iapProduct.rewardId);

                if (reward != null)
                {
                    coinCount = UdShopManager.GetRewardItemValue(reward, "coins");
                    firstAidKitCount = UdShopManager.GetRewardItemValue(reward, "first aid kit");
                }

                if (cost)
                {
                    // A one-time product counts as bought once the player holds at least one item
                    // of its group; the cost then shows owned and its button is disabled.
                    if (iapProduct.oneTimePurchase &&
                        UdPlayerData.Instance.NumItem(iapProduct.group) > 0)
                    {
                        //Already purchased and its a one time purchase
                        cost.SetAsAlreadyOwned();

                        // Expects a Button on the same object as the cost component.
                        Button button = cost.GetComponent<Button>();
                        button.interactable = false;
                    }
                    else
                    {
                        cost.SetCost(iapProduct);
                    }
                }
            }
            else
            {
                // With no active product the popup also shows owned and blocks buying.
                if (cost)
                {
                    cost.SetAsAlreadyOwned();
                    Button button = cost.GetComponent<Button>();
                    button.interactable = false;
                }
            }

            if (coinCountLabel)
            {
                // The cast truncates, so a reward value of 1500.9 displays as 1500.
                coinCountLabel.text = KoLocalizationManager.Instance.Format((int)coinCount);
            }

            if (firstAidKitLabel)
            {
                firstAidKitLabel.text = KoLocalizationManager.Instance.Format((int)firstAidKitCount);
            }
        }
    }

    void OnDestroy()
    {
        // Lets listeners of "CLOSEPOPUP" react when this popup is destroyed.
        KoEvents.DispatchEvent("CLOSEPOPUP");
    }
}
