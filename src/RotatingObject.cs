using UnityEngine;

/// <summary>
/// Turned by RotatingObjectsManager while enabled; Speed 1 is 24 degrees per second.
/// </summary>
public class RotatingObject : MonoBehaviour
{
    public float Speed = 1f;

    private void OnEnable()
    {
        RotatingObjectsManager.RotatingObjects.Add(this);
    }

    private void OnDisable()
    {
        RotatingObjectsManager.RotatingObjects.Remove(this);
    }
}
