/*
 * Enables or disables the infinite-mode button from the saved high score each time the menu is
 * enabled, and skips the check once it has unlocked.
 */
using AlreNor.Services.CustomUserData;
using UnityEngine;

public class MainMenuBehavior : MonoBehaviour {
    bool _infiniteUnlock;
    [SerializeField] InfiniteModeButtonController _infiniteModeButton;
    ScoreSaveModule _scoreSave;

    private void Awake() {
        _scoreSave = UserDataSaver.AddModule<ScoreSaveModule>("score");
        _infiniteUnlock = false;
    }

    private void OnEnable() {
        if (_infiniteUnlock) {
            return;
        }
        var highScore = _scoreSave.Score;
        if (highScore < 9) {
            _infiniteModeButton.Disable();
        }
        else {
            // A score of exactly 9 calls Enable(true) and then Enable(false); higher scores get
            // only Enable(false).
            if (highScore == 9) {
                _infiniteModeButton.Enable(true);
            }

            _infiniteModeButton.Enable(false);
            _infiniteUnlock = true;
        }
    }

}
