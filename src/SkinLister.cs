using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skin list with a lazily built lookup keyed by Id.
/// </summary>
[CreateAssetMenu(fileName = "SkinLister", menuName = "User/Skins/SkinLister")]
public class SkinLister : ScriptableObject {

	#region Properties

	public List<Skin> Skins = new List<Skin>();

	//use to fast load by UID
	[HideInInspector]
	public Dictionary<string, Skin> SkinsDict;
	#endregion

	/// <summary>
	/// Init dictionary for fastest build
	/// </summary>
	public void InitDictionary()
	{
		// Built only once, so skins added to the list later are not in the lookup.
		if (SkinsDict != null)
			return;
		
		this.SkinsDict = new Dictionary<string, Skin>();
		foreach (Skin aSkin in Skins)
		{
			// Add throws on a duplicate or null Id.
			this.SkinsDict.Add(aSkin.Id, aSkin);
		}
	}
}
