/*
 * Shows a popup for a shop skin: DispPopup activates the object, then fills the achievement
 * description and skin image when their promises resolve, logging any rejection. Clicking the
 * Button found in Start hides the popup again.
 */
using AlreNor.Services.ExternalServices.GameAnalytics;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using UnityEngine;
using UnityEngine.UI;


public class NewUniqueSkinPopup : MonoBehaviour
{
    private Button _button;
    [SerializeField] private Text _achievementDescription;
    [SerializeField] private Image _skinImage;

    private void Start () {
        _button = gameObject.GetComponent<Button>();
        
        _button.onClick.AddListener(() => {
            gameObject.SetActive(false);
        });
    }
    
    public void DispPopup(ShopProduct skin){
        gameObject.SetActive(true);
        skin.GetAchievementThresholds(false).Then(thresholds=> {
            foreach (var threshold in thresholds) {
                // Each remaining threshold overwrites the text, so the last one wins; with
                // thresholds A, skipped, B the description shown is B's, and an empty list leaves
                // the old text.
                if (threshold.Achievement.Id == "totalNbShopRewardedSeen") continue;
                _achievementDescription.text = threshold.Achievement.Description;
            }
        }).Catch(Debug.LogError);
        
        skin.GetIcon().Then(sprite => _skinImage.sprite = sprite ).Catch(err =>
        {
            Debug.LogError(err);
        });
    }
}
