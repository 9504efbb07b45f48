using System.Collections.Generic;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Template.Shop;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The skin shop: fills its shelves, redraws the slots and announces newly unlocked skins.
/// </summary>
public class MyShopController : MonoBehaviour
{
    public static MyShopController Instance;

    [HideInInspector] public bool IsChangingSkin;
    [HideInInspector] public List<MyCustomShopProductComponent> Slots = new List<MyCustomShopProductComponent>();

    [SerializeField] private List<MyProductContainer> _shelves = new List<MyProductContainer>();
    [SerializeField] private Text _achievementDescription;
    [SerializeField] private NewSkinPopupBehavior _newSkinPopupBehavior;
    [SerializeField] private NewUniqueSkinPopup _newUniqueSkinPopup;

    private void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        foreach (MyProductContainer shelf in _shelves)
        {
            // Only the legendary shelf offers its locked skins through a rewarded ad.
            shelf.SetRewardedButton(shelf.Lvl == ShopProduct.LEVELS.LEGENDARY);
            shelf.Init();
        }
    }

    /// <summary>
    /// With show, the unique-skin popup opens at once; otherwise the skin waits for the next menu.
    /// </summary>
    public void NewSkinUnlock(ShopProduct skin, bool show)
    {
        EventDispatcher.Trigger("newSkinUnlock", skin);
        if (show) _newUniqueSkinPopup.DispPopup(skin);
        else _newSkinPopupBehavior.Enqueue(skin);
    }

    public void UpdateFromServer()
    {
        Slots.ForEach(slot => slot.Draw());
    }

    public void DrawAllShopProductComponent(bool local = false, bool clearDescription = false)
    {
        Slots.ForEach(slot => slot.Draw(local));
        if (clearDescription) SetAchievementDescriptionText(string.Empty);
    }

    public void SetAchievementDescriptionText(string text)
    {
        _achievementDescription.text = text;
    }

    public void LocalActivateProduct(MyCustomShopProductComponent activated)
    {
        Slots.ForEach(slot => slot.LocalIsActivated = slot == activated);
        DrawAllShopProductComponent(true);
        activated.Activate();
    }
}
