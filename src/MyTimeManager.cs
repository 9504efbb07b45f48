/*
 * Keeps a requested game speed separate from the speed actually applied, so a pause can drop
 * Unity's time scale to zero and unpausing restores whatever speed was last requested, even if
 * slow motion was started during the pause. SetFinalTimeScale is the one place that writes
 * Time.timeScale, and it scales the physics step along with it.
 */
using UnityEngine;

public class MyTimeManager : MonoBehaviour
{
    [HideInInspector]
    public bool _isPaused;
    public float _normalTimeScale = 1f;
    public float _slowmotionTimeScale = 0.08f;

    [HideInInspector]
    public float _desireGameTimeScale = 1;
    [HideInInspector]
    public float _finalTimeScale = 1;

    public void SetDesireGameTimeScale(float _newTimeScale)
    {
        _desireGameTimeScale = _newTimeScale;

        // While paused, the request is only stored; UnsetPause applies it later.
        if (_isPaused == false)
        {
            SetFinalTimeScale(_desireGameTimeScale);
        }
    }

    public void SetFinalTimeScale(float _newTimeScale)
    {
        _finalTimeScale = _newTimeScale;

        Time.timeScale = _finalTimeScale;
        // The fixed step is 0.02 s times the scale, so slow motion at 0.08 gives a 0.0016 s step
        // and physics keeps the same number of steps per second of game time.
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
    }

    public void SetPause()
    {
        _isPaused = true;
        SetFinalTimeScale(0);
    }

    public void UnsetPause()
    {
        _isPaused = false;

        SetFinalTimeScale(_desireGameTimeScale);
    }

    public void StartSlowmotion()
    {
        SetDesireGameTimeScale(_slowmotionTimeScale);
    }

    public void StartNormalTime()
    {
        SetDesireGameTimeScale(_normalTimeScale);
    }
}
