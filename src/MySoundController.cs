using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

/// <summary>
/// Mutes or unmutes the game, keeps the choice in PlayerPrefs and notifies "sound" "isMuted".
/// </summary>
public class MySoundController : MonoBehaviour
{
    private const string MutedKey = "isMuted";
    private bool _isMuted;

    public void Init()
    {
        Apply(PlayerPrefs.GetInt(MutedKey, 0) == 1);
    }

    public void Toggle()
    {
        Apply(!_isMuted);
        PlayerPrefs.SetInt(MutedKey, _isMuted ? 1 : 0);
        PlayerPrefs.Save();
    }

    private void Apply(bool muted)
    {
        _isMuted = muted;
        AudioListener.volume = muted ? 0f : 1f;
        EventListenerCenter.GetPool("sound").SetValueAndForceNotify("isMuted", muted);
    }
}
