/*
 * Shows or hides the shop, and can open it on the page that matches a product's level.
 */
using AlreNor.Services;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class ShopMenuController : MonoBehaviour
{
    [SerializeField]
    private HorizontalScrollSnap _horizontalScrollSnap;

    public void Disp()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Disp(ShopProduct sp)
    {
        gameObject.SetActive(true);
        FindPageFromShopProductLevel(sp.Level);
    }

    /// <summary>
    /// Moves the snap through the pages in order and stops at the first container whose Lvl
    /// matches. For level 3 on page 2, it goes to screens 0, 1 and 2. With no match, it ends on the
    /// last page.
    /// </summary>
    private void FindPageFromShopProductLevel(int spLevel)
    {
        RectTransform container = _horizontalScrollSnap._screensContainer;
        for (int page = 0; page < container.transform.childCount; ++page)
        {
            _horizontalScrollSnap.GoToScreen(page);
            // Every page child must carry a MyProductContainer.
            MyProductContainer productContainer = container.transform.GetChild(page).GetComponent<MyProductContainer>();
            if (productContainer.Lvl == spLevel)
                return;
        }
    }

}
