/*
 * Keeps a rewarded-ad button disabled, with a loading indicator, until the ads service reports a
 * rewarded ad ready. Each enable and each click restart that wait. For types other than INFINITE
 * and NONE, a click also dispatches rewardedPlayed with the type.
 */
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.ExternalServices.Ads;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(NeedConnectionButton))]
public class RewardedButton : MonoBehaviour
{
	public REWARDEDTYPE RewardedType;
	private Button _button;
	private NeedConnectionButton _needConnectionButton;

	public bool IsEnable;
	public bool IsDisable;
	[SerializeField] private GameObject _loadingGameObject;
	// Use this for initialization
	void Awake()
	{
		_button = this.gameObject.GetComponent<Button>();
		_needConnectionButton = this.gameObject.GetComponent<NeedConnectionButton>();
		// RequireComponent normally supplies the Button, so this only adds one if it is missing.
		if (_button == null)
		{
			_button = this.gameObject.AddComponent<Button>();
		}


		// The type is read once here, so changing it later does not add or remove the dispatch.
		// This listener is added before OnEnable's, so the event fires before Init disables the
		// button.
		if (RewardedType != REWARDEDTYPE.INFINITE && RewardedType != REWARDEDTYPE.NONE)
		{
			_button.onClick.AddListener(() =>
			{
				EventDispatcher.Trigger("rewardedPlayed", RewardedType);
			});
		}
	}

	void OnEnable()
	{
		Init();
		// Removed first so that repeated enables keep a single listener.
		_button.onClick.RemoveListener(Init);
		_button.onClick.AddListener(Init);
	}

	public void Init()
	{
		Disable();
		// A coroutine cannot start on an inactive object, so the button then stays disabled until
		// the next enable.
		if (gameObject.activeSelf)
		{
			StartCoroutine(EnableIfRewardedReady());
		}
	}

	private void Enable()
	{
		_needConnectionButton.ForceDisable = false;
		IsEnable = true;
		IsDisable = false;
		_button.interactable = true;
		_loadingGameObject.SetActive(false);
	}

	private void Disable()
	{
		_needConnectionButton.ForceDisable = true;
		IsEnable = false;
		IsDisable = true;
		_button.interactable = false;
		_loadingGameObject.SetActive(true);
	}


	private IEnumerator EnableIfRewardedReady()
	{
		bool rewardedReady = false;
		// Real-time waiting keeps polling while timeScale is 0.
		WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.2f);
		while (!rewardedReady)
		{
			// With no ads instance yet, the loop simply keeps waiting.
			if (AdsCenter.Instance != null)
			{
				rewardedReady = AdsCenter.Instance.IsRewardedReady;
			}

			yield return wait;
		}

		Enable();
	}
}
