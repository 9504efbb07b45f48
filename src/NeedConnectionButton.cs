using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps its button interactable only while it is not forced off and the device is online.
/// </summary>
[RequireComponent(typeof(Button))]
public class NeedConnectionButton : MonoBehaviour
{
    public bool ForceDisable;

    private Button _button;

    private void Update()
    {
        if (_button == null) _button = GetComponent<Button>();
        _button.interactable = !ForceDisable && Application.internetReachability != NetworkReachability.NotReachable;
    }
}
