/*
 * Shows a skin offer that unlocks the skin after the player watches a rewarded ad. Start waits 0.1
 * real seconds and calls Init, looping while _isInit is false; Init finds the ads manager on the
 * GameController object and attaches the click handler. SetFromShopProduct sets the achievement
 * key and icon, then shows the button. A click hides the button, plays the ad, claims the
 * achievement and refreshes the shop; any failure shows the button again.
 */
using System.Collections;
using AlreNor.Services.MetaGame.Achievements;
using UnityEngine;
using UnityEngine.UI;

public class GetPremiumSkinButton : MonoBehaviour {
    public Image SkinImage;
    [HideInInspector] public string AchievementText;
    [SerializeField] Button _button;
    [SerializeField] bool _isPlayingRewarded;
    [SerializeField] MyAdsManager _myAdsManager;
    bool _isInit = false;

    void Start() {
        StartCoroutine(TryInitLoop());
    }

    IEnumerator TryInitLoop() {
        // Realtime wait ignores Time.timeScale; one instance is reused on every pass.
        WaitForSecondsRealtime wait = new WaitForSecondsRealtime(.1f);
        while (!_isInit) {
            yield return wait;
            Init();
        }
    }

    private void Init() {
        _myAdsManager = GameObject.Find("GameController").GetComponent<MyAdsManager>();

        _button = gameObject.GetComponent<Button>();
        _button.onClick.AddListener(() => {
            _isPlayingRewarded = true;
            // Hiding the button blocks a second click while the ad plays; the Catch shows it
            // again.
            gameObject.SetActive(false);

            _myAdsManager
              .StartRewarded()
              .Then(rewardedSeen => {
                  _isPlayingRewarded = false;

                  return AchievementsController
                    .SetUserValueAndClaim(AchievementText, 1)
                    .Then(rewards => {
                    // Only the first product in the claimed rewards is unlocked.
                    MyShopController.Instance.NewSkinUnlock(rewards.Products[0], true);
                    MyShopController.Instance.UpdateFromServer();

                    MyShopController.Instance.DrawAllShopProductComponent(false, true);
                });
            }).Catch(err => {
                Debug.LogError(err);
                _isPlayingRewarded = false;
                _button.interactable = true;
                gameObject.SetActive(true);
            });
        });

        _isInit = true;
    }

    public void SetFromShopProduct(AlreNor.Services.MetaGame.Shop.ShopProduct skin) {

        // A product id "skinA" gives the key "skinARewarded", which the click handler claims with
        // value 1.
        AchievementText = skin.ProductId + "Rewarded"; 

        skin.GetIcon()
          .Then(sprite => SkinImage.sprite = sprite)
          .Catch(err => Debug.LogError(err));
        gameObject.SetActive(true);
    }
}
