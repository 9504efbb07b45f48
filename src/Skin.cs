using UnityEngine;

/// <summary>
/// Skin asset; Id is the key used by SkinLister's dictionary.
/// </summary>
[CreateAssetMenu(fileName = "Skin", menuName = "User/Skins/Skin")]
public class Skin : ScriptableObject
{
	#region Properties

	/// <summary>
	/// Skin's name.
	/// </summary>
	public string Name;

	/// <summary>
	/// Skin's ID.
	/// </summary>
	public string Id;

	/// <summary>
	/// Player's skin.
	/// </summary>
	public Sprite Sprite;

	/// <summary>
	/// Skin's trail.
	/// </summary>
	public GameObject Trail;

	#endregion
}
