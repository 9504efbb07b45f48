using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button that switches to infinite mode: locked until the main menu unlocks it.
/// </summary>
public class InfiniteModeButtonController : MonoBehaviour
{
    [SerializeField] private Button _button;
    [SerializeField] private GameObject _lock;
    [SerializeField] private Animator _animator;

    public void Disable()
    {
        _button.interactable = false;
        _lock.SetActive(true);
    }

    public void Enable(bool playUnlockAnimation)
    {
        _button.interactable = true;
        _lock.SetActive(false);
        if (playUnlockAnimation) _animator.SetTrigger("unlock");
    }
}
