/*
 * Swaps the player's sprite and trail for a skin chosen by id, looked up in a dictionary built
 * from the skin lister. Init must run before SetSkin, because SetSkin indexes the dictionary that
 * Init fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSkinController : MonoBehaviour
{
    public static PlayerSkinController Instance;

    [SerializeField]
    private SkinLister _skinLister;

    [SerializeField]
    private SpriteRenderer _playerSprite;

    [SerializeField]
    private GameObject _playerTrail;
    private PlayerController _playerController;

    private readonly Dictionary<string, Skin> _skins = new Dictionary<string, Skin>();

    public string EquipedSkinId = string.Empty;

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.LogWarning("More than one instance of PlayerSkinController found");
            // A later instance only logs; Instance keeps pointing at the first one and the extra
            // object is not destroyed.
            return;
        }
        Instance = this;
    }

    public void Init()
    {
        _playerController = gameObject.GetComponent<PlayerController>();
        // Dictionary.Add throws on a duplicate id, so lister ids must be unique and a second Init
        // call throws.
        _skinLister.Skins.ForEach(skin => { _skins.Add(skin.Id, skin); });
    }

    public void SetSkin(string skinId)
    {
        // An unknown id throws KeyNotFoundException here, before the old trail is destroyed.
        _playerSprite.sprite = _skins[skinId].Sprite;
        Destroy(_playerTrail);
        _playerTrail = Instantiate(_skins[skinId].Trail);
        // Passing false keeps the trail prefab's local offset relative to the sprite.
        _playerTrail.transform.SetParent(_playerSprite.transform, false);
        EquipedSkinId = skinId;
    }
}
