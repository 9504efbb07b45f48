/*
 * Keeps one globally reachable popup manager that shows the new-skin popup and falls back to the
 * no-ads popup when that call returns false.
 */
using UnityEngine;


public class MyPopupManager : MonoBehaviour
{

#region PopupManager

public static MyPopupManager Instance;
public NewSkinPopupBehavior _NewSkinPopupBehavior;
public NoAdsPopupController _NoAdsPopupController;


#region Monobehaviour

void Awake() 
{
	// A later instance only logs a warning and is not stored in Instance, so the first one is
	// kept.
	if (Instance != null) {
		Debug.LogWarning(@"More than one instance of MyPopupManager found");
		return;
	}

	Instance = this;
}
#endregion Monobehaviour

public void GlobalDispPopup()
{
	bool lastPanelWasPlayed = _NewSkinPopupBehavior.DispPopup();
	if (!lastPanelWasPlayed)
	{
		_NoAdsPopupController.DispPopup();
	}
}

public void GlobalDispPopup(GameObject nextPannel)
{
	bool lastPanelWasPlayed = _NewSkinPopupBehavior.DispPopup(nextPannel);
	if (!lastPanelWasPlayed)
	{
		_NoAdsPopupController.DispPopup();
	}
}

#endregion PopupManager
}
