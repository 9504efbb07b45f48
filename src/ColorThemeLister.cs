/*
 * Asset that holds an editable list of color themes, empty when created.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ColorThemeLister", menuName = "User/Colors/ColorThemeLister")]
public class ColorThemeLister : ScriptableObject {

    #region Properties

    public List<ColorTheme> _colorThemes = new List<ColorTheme>();

    #endregion
}
