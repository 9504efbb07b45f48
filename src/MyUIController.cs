/*
 * Singleton MonoBehaviour that decides which menus and panels are visible, driven by game events
 * and by public calls from buttons and other controllers. Awake registers listeners on the
 * EventDispatcher and on the "sound", "player" and "stage" listener pools. Those events show the
 * end-stage menu, switch between the in-game UI and the main menu, run the death sequence and
 * refresh the level and score texts. Most screen changes first call DisableAllMenu, so only the
 * target screen stays visible. The _isInShop flag decides what Escape does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.MetaGame.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MyUIController : MonoBehaviour
{
    public static string CUSTOM_EVENT_NAME = "";

    /// <summary>
    /// Set by the first Awake. Any later instance logs a warning, leaves this unchanged and
    /// registers no listeners.
    /// </summary>
    [HideInInspector] public static MyUIController Instance;

    public GameObject _mainMenu;
    public GameObject _endStageMenu;
    public GameObject _pauseMenu;
    public ShopMenuController _shopMenuController;
    public GameObject _newSkinPopup;
    public GameObject _newUniqueSkinPopup;
    public DeathPanelController _deathMenuController;
    public GameObject _inGameUI;

    public MyStageController _myStageController;
    public MyTimeManager _myTimeManager;
    public PlayerController _playerController;
    public GameObject _tuto;
    public GameObject _globalLoadingPanel;
    public GameObject _androidQuitGamePanel;

    public List<TextMeshProUGUI> _levelText;
    public List<TextMeshProUGUI> _infiniteScoreText;
    /// <summary>
    /// Shown or hidden opposite to _soundButtonOff by the sound pool's "isMuted" event.
    /// </summary>
    public List<GameObject> _soundButtonOn;
    public List<GameObject> _soundButtonOff;
    public List<GameObject> _stageModeElement;
    public List<GameObject> _infiniteModeElement;

    /// <summary>
    /// Passed as the owner to every EventDispatcher.Listen call in this class.
    /// </summary>
    private ListenerRef _listenerRef;

    /// <summary>
    /// Id returned by the "setDashVector" listener in StartStage, kept so that listener can remove
    /// itself.
    /// </summary>
    private int _setDashVectorEventDispatcherId;
    private ScoreSaveModule _scoreSave;
    /// <summary>
    /// True while the shop is open, so Escape returns home instead of toggling the quit panel.
    /// DispShopMenu sets it, while GoHome and DispEndStageMenu clear it.
    /// </summary>
    private bool _isInShop;
    /// <summary>
    /// Kept so a new DispGlobalLoading call can cancel the previous timeout.
    /// </summary>
    private Coroutine _globalLoadingTimeoutCoroutine;

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while a level is actually in play, meaning it is running and the
            // player has neither won nor died.
            if (_playerController.IsRuningLevel && !_playerController.HaveWin && !_playerController.IsDie)
            {
                return;
            }

            if (_isInShop)
            {
                GoHome();
            }
            else
            {
                SwitchAndroidQuitGamePannel();
            }
        }
    }

    private void SwitchAndroidQuitGamePannel()
    {
        // Flips the panel's current active state, so each Escape press opens or closes it.
        _androidQuitGamePanel.SetActive(!_androidQuitGamePanel.active);
    }

    private void DispElementFromGameMode(GameMode newGameMode)
    {
        // Shows the chosen mode's elements and hides the other mode's elements. Any value other
        // than STAGE or INFINITE throws.
        switch (newGameMode)
        {
            case GameMode.STAGE:
                _stageModeElement.ForEach(obj => { obj.SetActive(true); });
                _infiniteModeElement.ForEach(obj => { obj.SetActive(false); });
                break;
            case GameMode.INFINITE:
                _stageModeElement.ForEach(obj => { obj.SetActive(false); });
                _infiniteModeElement.ForEach(obj => { obj.SetActive(true); });
                break;
            default: throw new ArgumentOutOfRangeException(nameof(newGameMode), newGameMode, null);
        }
    }

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.LogWarning("More than one instance of MyUIController found");
            return;
        }

        Instance = this;
        _listenerRef = new ListenerRef();

        // GoHome reads the best "infinite" score from this module to decide whether to show the
        // tutorial.
        _scoreSave = UserDataSaver.AddModule<ScoreSaveModule>("score");

        EventDispatcher.Listen<GameMode>(_listenerRef, "setGameMode", DispElementFromGameMode);
        EventDispatcher.Listen<int>(_listenerRef, "newCurrentInfiniteScore", UpdateInfiniteScoreTexts);
        EventListenerCenter.GetPool("sound").SubscribeUntilDestroy<bool>("isMuted", gameObject, isMuted =>
        {
            if (isMuted)
            {
                _soundButtonOn.ForEach(sb => { sb.SetActive(false); });
                _soundButtonOff.ForEach(sb => { sb.SetActive(true); });
            }
            else
            {
                _soundButtonOn.ForEach(sb => { sb.SetActive(true); });
                _soundButtonOff.ForEach(sb => { sb.SetActive(false); });
            }
        });
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("finish", gameObject, finished =>
        {
            DispEndStageMenu();
        });
        // Starting a level shows the in-game UI and counts one more game. Leaving it returns to
        // the main menu.
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("isRunningLevel", gameObject,
            playerIsRunningLevel =>
            {
                if (playerIsRunningLevel)
                {
                    PlayerStartStage();
                    _myStageController.IncrementTotalNbGame();
                }
                else
                {
                    ActiveMainMenu();
                }
            }
        );
        EventListenerCenter.GetPool("stage").SubscribeUntilDestroy<int>("stageIndex", gameObject, UpdateLevelTexts);
        // Death hides the in-game UI and starts the death sequence. Reviving closes the death
        // panel and brings the in-game UI back.
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("die", gameObject, playerIsDie =>
        {
            if (playerIsDie)
            {
                _deathMenuController.StartDeathSequence();
                _inGameUI.SetActive(false);
            }
            else
            {
                _deathMenuController.SetActive(false);
                _inGameUI.SetActive(true);
            }
        });
    }


    public void StartStage()
    {
        DisableAllMenu();

        //attend que le joueur ait mis le doit sur le personnage
        _setDashVectorEventDispatcherId =
            EventDispatcher.Listen<Vector2>(_listenerRef, "setDashVector", dashVector =>
            {
                // Small drags of magnitude 1 or less are ignored. The first larger drag starts the
                // stage and removes this listener by its stored id, so the stage starts only once.
                if (dashVector.magnitude <= 1) return;
                PlayerStartStage();

                EventDispatcher.Unlisten("setDashVector", _setDashVectorEventDispatcherId);
            });
    }

    public void UpdateLevelTexts(int stageIndex)
    {
        // Integer division rounds the goal up to the next multiple of ten, e.g. stageIndex 0 gives
        // "Level 1 / 10", stageIndex 9 gives "Level 10 / 10" and stageIndex 14 gives "Level 15 / 20".
        _levelText.ForEach(lt => { lt.SetText("Level " + (stageIndex + 1) + " / " + ((stageIndex / 10 + 1) * 10)); });
    }

    public void UpdateInfiniteScoreTexts(int score)
    {
        // Concatenating with "" turns the int into its decimal text.
        _infiniteScoreText.ForEach(ist => { ist.SetText("" + score); });
    }

    public void PlayerStartStage()
    {
        _mainMenu.SetActive(false);
        _inGameUI.SetActive(true);
        UpdateLevelTexts(_myStageController.CurrentStage);
    }

    private void DispEndStageMenu()
    {
        _endStageMenu.SetActive(true);
        _inGameUI.SetActive(false);
        // Clears the shop flag so Escape on the end-stage screen toggles the quit panel rather
        // than going home.
        _isInShop = false;
    }

    public void Init()
    {
        // Init brings the UI to its home state: it unpauses time, refreshes the level text, shows
        // the main menu and hides every other screen.
        HideGlobalLoading();

        _myTimeManager.UnsetPause();
        UpdateLevelTexts(_myStageController.CurrentStage);
        ActiveMainMenu();
        _endStageMenu.SetActive(false);
        _pauseMenu.SetActive(false);
        _shopMenuController.Hide();
        _newUniqueSkinPopup.SetActive(false);
        _deathMenuController.SetActive(false);
        _inGameUI.SetActive(false);
    }

    #region GlobalLoading

    public void DispGlobalLoading()
    {
        // Stops the earlier timeout so it cannot hide the panel this call shows before a full 10
        // seconds have passed.
        if (_globalLoadingTimeoutCoroutine != null)
        {
            StopCoroutine(_globalLoadingTimeoutCoroutine);
        }
        _globalLoadingPanel.SetActive(true);
        _globalLoadingTimeoutCoroutine = StartCoroutine(GlobalLoadingTimeout());
    }

    IEnumerator GlobalLoadingTimeout()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the 10 seconds elapse even if time is
        // scaled.
        yield return new WaitForSecondsRealtime(10);
        HideGlobalLoading();
    }

    public void HideGlobalLoading()
    {
        _globalLoadingPanel.SetActive(false);
    }

    #endregion


    public void DispShopMenu()
    {
        DisableAllMenu();

        _shopMenuController.Disp();
        _tuto.SetActive(false);
        _isInShop = true;
    }

    /// <summary>
    /// Same as the parameterless overload, but passes the product on to the shop controller.
    /// </summary>
    public void DispShopMenu(ShopProduct sp)
    {
        DisableAllMenu();

        _shopMenuController.Disp(sp);
        _tuto.SetActive(false);
        _isInShop = true;
    }


    /// <summary>
    /// Hides every menu and the in-game UI. The tutorial, the loading panel, the unique-skin popup
    /// and the quit panel are left as they are.
    /// </summary>
    private void DisableAllMenu()
    {
        _mainMenu.SetActive(false);
        _newSkinPopup.SetActive(false);
        _endStageMenu.SetActive(false);
        _pauseMenu.SetActive(false);
        _shopMenuController.Hide();
        _deathMenuController.SetActive(false);
        _inGameUI.SetActive(false);
    }


    /// <summary>
    /// Pausing swaps the in-game UI for the pause menu, and resuming swaps it back.
    /// </summary>
    public void SetPause(bool _isPaused)
    {
        if (_isPaused)
        {
            _myTimeManager.SetPause();
            _pauseMenu.SetActive(true);
            _inGameUI.SetActive(false);
        }
        else
        {
            _myTimeManager.UnsetPause();
            _pauseMenu.SetActive(false);
            _inGameUI.SetActive(true);
        }
    }

    public void GoHome()
    {
        var bestScore = _scoreSave.GetBestScore("infinite");
        // The tutorial shows only while the best infinite score is 8 or less. For example, a best
        // score of 8 shows it and 9 hides it.
        _tuto.SetActive(bestScore <= 8);
        
        _myTimeManager.UnsetPause();
        _myStageController.Restart();

        DisableAllMenu();
        ActiveMainMenu();
        _isInShop = false;
    }

    private void ActiveMainMenu()
    {
        DisableAllMenu();
        // The main menu is shown through the popup manager, after every other menu has been
        // hidden.
        MyPopupManager.Instance.GlobalDispPopup(_mainMenu);
    }
}
