/*
 * Shop shelf that shows skins of one level. GetProducts fetches the skin category, keeps the
 * products matching Lvl, and stores them in ShopProducts for other code to read. Callers set the
 * level with SetLvl before products load, and set the title and rewarded button through their own
 * setters.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
public class MyProductContainer : ShopShelfComponent
{
    [FormerlySerializedAs("_titleTMPro")]
    [SerializeField]
    private TMPro.TextMeshProUGUI _titleTmPro;
    
    [SerializeField]
    public int Lvl;
    [SerializeField]
    private GameObject _rewardedButtonObj;
    
    /// <summary>
    /// Looks the component up on each access, and needs _rewardedButtonObj to be assigned.
    /// </summary>
    public GetPremiumSkinButton RewardedButtonScript => _rewardedButtonObj.GetComponent<GetPremiumSkinButton>();

    public string AchievementText { get; set; }
    
    [HideInInspector]
    public List<ShopProduct> ShopProducts;
    
    public bool HaveRewardedButton;
    
    public void SetTitle(string newTitle)
    {
        _titleTmPro.SetText(newTitle);
    }
    
    public void SetRewardedButton(bool b)
    {
// With no button assigned, HaveRewardedButton keeps its previous value.
if(_rewardedButtonObj == null)
        return;
        _rewardedButtonObj.SetActive(b);
        HaveRewardedButton = b;
        _rewardedButtonObj.SetActive(false);
    }

    public void SetLvl(int newLvl)
    {
        Lvl = newLvl;
    }

    protected override IPromise<List<ShopProduct>> GetProducts()
    {
        var shopProductFilter = new List<ShopProduct>();
        return ShopController.GetCategory("skin")
            .Then(category =>
            {
                // Keeps only skins whose level equals Lvl, so SetLvl must run first.
                foreach (var product in category.Products.Values)
                    if (product.Level == Lvl)
                        shopProductFilter.Add(product);
                // Assigned only on success, so on failure ShopProducts is left unchanged.
                ShopProducts = shopProductFilter;

                
                return shopProductFilter;
            })
            .Catch(err =>
            {
                Debug.LogError("GetCategory error : " + err);
                // Resolves with the list built so far, which is empty if GetCategory rejected,
                // instead of passing the error on.
                return shopProductFilter;
            });
    }
}
