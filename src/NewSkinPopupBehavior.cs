using System.Collections.Generic;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the skins unlocked during play, one at a time, before the panel that was asked for.
/// </summary>
public class NewSkinPopupBehavior : MonoBehaviour
{
    [SerializeField] private Text _skinName;
    [SerializeField] private Image _skinImage;

    private readonly Queue<ShopProduct> _skins = new Queue<ShopProduct>();
    private ShopProduct _shownSkin;
    private GameObject _nextPannel;

    public void Enqueue(ShopProduct skin)
    {
        _skins.Enqueue(skin);
    }

    /// <summary>
    /// Shows the first queued skin and returns true; with none queued, hides itself, activates
    /// nextPannel at once and returns false.
    /// </summary>
    public bool DispPopup(GameObject nextPannel = null)
    {
        _nextPannel = nextPannel;
        if (_skins.Count == 0)
        {
            gameObject.SetActive(false);
            if (nextPannel != null) nextPannel.SetActive(true);
            return false;
        }

        _shownSkin = _skins.Dequeue();
        _skinName.text = _shownSkin.Name;
        gameObject.SetActive(true);
        _shownSkin.GetIcon().Then(sprite => _skinImage.sprite = sprite).Catch(Debug.LogError);
        return true;
    }

    public void Close()
    {
        DispPopup(_nextPannel);
    }

    public void ShowInShop()
    {
        gameObject.SetActive(false);
        MyUIController.Instance.DispShopMenu(_shownSkin);
    }
}
