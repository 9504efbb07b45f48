/*
 * Turns Lean Touch finger events into world positions and broadcasts them as "down", "hold" and
 * "up" values on the "finger" event pool, while counting taps that land on the UI and saving that
 * count. Start assigns the three callbacks with = rather than +=, so it replaces any handlers
 * already set on them. A finger that goes down over the UI only adds to the count and sends no
 * "down", but "hold" and "up" are still sent for it.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.CustomUserData;

public class MyTouchController : MonoBehaviour 
{
	// Singleton
	public static MyTouchController Instance;
	void Awake()
	{
		if (Instance != null)
		{
			Debug.LogWarning("More than one instance of MyTouchController found");
			// The first instance stays in Instance, but this one still runs its own Start and
			// reassigns the callbacks.
			return;
		}

		Instance = this;
	}

	public Camera Cam;

	#region UI Statistics
    public int TotalNbUiClick;

	void Start()
	{
        // The count starts at 0 when nothing has been saved yet.
        TotalNbUiClick = UserDataSaver.GetInt("totalNbUiClick", 0);

        Lean.Touch.LeanTouch.OnFingerDown = delegate (Lean.Touch.LeanFinger finger) {
            if (finger.IsOverGui)
            {
                IncrementTotalNbUiClick();
            } else {
                Vector2 pos = finger.GetWorldPosition (0.0f, Cam);
                FirstClick (pos);
            }
        };

        Lean.Touch.LeanTouch.OnFingerSet = delegate (Lean.Touch.LeanFinger finger) {
            Vector2 pos = finger.GetWorldPosition (0.0f, Cam);
            HoldClick (pos);
        };

        Lean.Touch.LeanTouch.OnFingerUp = delegate (Lean.Touch.LeanFinger finger) {
            Vector2 pos = finger.GetWorldPosition (0.0f, Cam);
            ReleaseClick (pos);
        };
	}

    int IncrementTotalNbUiClick()
    {
        TotalNbUiClick++;

        // Saved on every click, so the total persists across sessions.
        UserDataSaver.SetInt("totalNbUiClick", TotalNbUiClick);
        return TotalNbUiClick;
    }
	#endregion

	static void FirstClick(Vector2 _pos)
	{
        EventListenerCenter.GetPool("finger").SetValueAndForceNotify<Vector2>("down", _pos);
	}

	static void HoldClick(Vector2 _pos)
	{
        EventListenerCenter.GetPool("finger").SetValueAndForceNotify<Vector2>("hold", _pos);
	}

	static void ReleaseClick(Vector2 _pos)
	{
		EventListenerCenter.GetPool("finger").SetValueAndForceNotify<Vector2>("up", _pos);
	}
}
