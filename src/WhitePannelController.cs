/*
 * Init registers a handler for the player pool's "die" event, which lasts until this object is
 * destroyed.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

public class WhitePannelController : MonoBehaviour
{
    public void Init()
    {
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("die", gameObject,
                        _playerIsDie =>
                        {
                        });
    }
}
