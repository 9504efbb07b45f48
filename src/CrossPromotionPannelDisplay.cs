using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

/// <summary>
/// After a won stage, shows the cross-promotion panel every _modulo stages won this session from
/// _offset, hides it otherwise. It listens to "finish", which comes after the "haveWin" that counts the win.
/// </summary>
public class CrossPromotionPannelDisplay : MonoBehaviour
{
    [SerializeField] private MyStageController _myStageController;
    [SerializeField] private GameObject _crossPromotionPannel;
    [SerializeField] private int _modulo = 3;
    [SerializeField] private int _offset = 0;

    private void Awake()
    {
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("finish", gameObject, finished =>
        {
            _crossPromotionPannel.SetActive(_myStageController.IsStageSessionModulo(_modulo, _offset));
        });
    }
}
