/*
 * Drives an animator from setGameMode events: STAGE and INFINITE each set their own trigger, and
 * any other mode throws. SetEventSystem is a coroutine that turns the serialized event system on
 * for a value of 1 and off for any other value.
 */
using System;
using System.Collections;
using AlreNor.Services.DevTools.Event;
using UnityEngine;

public class SetGameModeAnimController : MonoBehaviour {

    private Animator _thisAnimator;

    [SerializeField]
    private GameObject _eventSystem;

    void Start()
    {
        _thisAnimator = gameObject.GetComponent<Animator>();

        ListenerRef listenerRef = new ListenerRef();
        EventDispatcher.Listen<GameMode>(listenerRef, "setGameMode", delegate (GameMode newGameMode)
        {
            switch (newGameMode)
            {
                case GameMode.STAGE:
                    _thisAnimator.SetTrigger("toStageMode");
                    break;

                case GameMode.INFINITE:
                    _thisAnimator.SetTrigger("toInfiniteMode");
                    break;

                default:
                    throw new ArgumentOutOfRangeException("newGameMode", newGameMode, null);
            }
        });

    }
    
    public IEnumerator SetEventSystem(int value)
    {
        // The toggle happens on the first step, before the coroutine yields a frame.
        _eventSystem.SetActive(value == 1);
        yield return null;
    }
}
