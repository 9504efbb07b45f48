/*
 * Applies a color theme to the main background, the four parallax layers and two materials,
 * choosing the theme from the stage index. Init reads the theme count and applies the theme for
 * the starting stage. It then subscribes to the "stageIndex" event of the "stage" pool, so each
 * new stage re-applies the theme until this object is destroyed.
 */
using UnityEngine;
using AlreNor.Services.DevTools.EventListener;

public class MyColorSchemeController : MonoBehaviour
{
	public ColorThemeLister _colorThemeListers;

	private int _nbColorTheme;
	private int _currentStageIndex;
	private int _currentThemeIndex;

	public GameObject _mainBackground;
	public GameObject _paralaxElement1;
	public GameObject _paralaxElement2;
	public GameObject _paralaxElement3;
	public GameObject _paralaxElement4;
	public Material _color1;
	public Material _color2;


	public void Init(int currentStage)
	{
		_nbColorTheme = _colorThemeListers._colorThemes.Count;
		SetCurrentStageIndex(currentStage);
		SetColorScheme(_currentThemeIndex);
		EventListenerCenter.GetPool("stage").SubscribeUntilDestroy("stageIndex", gameObject, (int _newStageIndex) =>
		{
    		SetCurrentStageIndex(_newStageIndex);
    		SetColorScheme( _currentThemeIndex);
   		});
	}

	public void SetColorScheme(int index)
	{
		_mainBackground.GetComponent<SpriteRenderer>().sprite = _colorThemeListers._colorThemes[index]._backgroundSprite;
		_paralaxElement1.GetComponent<SpriteRenderer>().sprite = _colorThemeListers._colorThemes[index]._paralaxElement1;
		_paralaxElement2.GetComponent<SpriteRenderer>().sprite = _colorThemeListers._colorThemes[index]._paralaxElement2;
		_paralaxElement3.GetComponent<SpriteRenderer>().sprite = _colorThemeListers._colorThemes[index]._paralaxElement3;
		_paralaxElement4.GetComponent<SpriteRenderer>().sprite = _colorThemeListers._colorThemes[index]._paralaxElement4;
		_color1.color = _colorThemeListers._colorThemes[index]._spikesColor;
		_color2.color = _colorThemeListers._colorThemes[index]._bumpersColor;
	}

	void SetCurrentStageIndex(int _newStageIndex)
	{
		_currentStageIndex = _newStageIndex;

		// Each theme spans ten stages, offset by one, and the themes cycle. Stages 0–8 give theme
		// 0 and stages 9–18 give theme 1. With 3 themes, stage 29 gives 30 / 10 % 3 = 0.
		_currentThemeIndex = (((_newStageIndex + 1) / 10) % _nbColorTheme);

	}


}
