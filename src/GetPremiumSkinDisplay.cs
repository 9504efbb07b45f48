using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

/// <summary>
/// On a win, shows the premium skin offer every _modulo stages from stage _offset, hides it otherwise.
/// </summary>
public class GetPremiumSkinDisplay : MonoBehaviour
{
    [SerializeField] private MyStageController _myStageController;
    [SerializeField] private GameObject _premiumSkinButton;
    [SerializeField] private int _modulo = 3;
    [SerializeField] private int _offset = 2;

    public void Init()
    {
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("haveWin", gameObject, haveWin =>
        {
            if (haveWin) _premiumSkinButton.SetActive(_myStageController.IsStageModulo(_modulo, _offset));
        });
    }
}
