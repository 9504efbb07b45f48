/*
 * Marks the player dead when this renderer is no longer seen by any camera, unless the player has
 * already won.
 */
using UnityEngine;

public class PlayerSpriteLimit : MonoBehaviour
{
    private PlayerController _player;
    private void OnBecameInvisible()
    {
        // The parent controller is looked up lazily and cached.
        if (_player == null)
        {
            _player = gameObject.GetComponentInParent<PlayerController>();
        }

        if ((_player != null) && !_player.HaveWin)
        {
            _player.SetIsDie(true);
        }
    }
}
