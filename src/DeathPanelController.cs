using System.Collections;
using AlreNor.Services.DevTools.EventListener;
using TMPro;
using UnityEngine;

/// <summary>
/// The death panel: counts down in real time, then asks the stage controller to restart. Hiding it
/// (a revive) stops the countdown.
/// </summary>
public class DeathPanelController : MonoBehaviour
{
    [SerializeField] private int _countdownSeconds = 3;
    [SerializeField] private TextMeshProUGUI _countdownText;

    public void Init()
    {
        SetActive(false);
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public void StartDeathSequence()
    {
        SetActive(true);
        StartCoroutine(Countdown());
    }

    private IEnumerator Countdown()
    {
        for (int second = _countdownSeconds; second > 0; second--)
        {
            _countdownText.SetText(second.ToString());
            yield return new WaitForSecondsRealtime(1f);
        }
        EventListenerCenter.GetPool("stageController").SetValueAndForceNotify("timeToRestart", true);
    }
}
