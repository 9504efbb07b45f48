/*
 * Asset for one visual theme: a background, four parallax sprites, spike and bumper colors, and a
 * display name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Theme", menuName = "User/Colors/ColorTheme")]
public class ColorTheme : ScriptableObject
{
    public Sprite _backgroundSprite;
    public Sprite _paralaxElement1;
    public Sprite _paralaxElement2;
    public Sprite _paralaxElement3;
    public Sprite _paralaxElement4;
    public Color _spikesColor;
    public Color _bumpersColor;

    public string _name = "New Theme";
}
