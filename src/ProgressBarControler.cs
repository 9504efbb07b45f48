using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills a bar and a percentage label from player height divided by stage height.
/// </summary>
public class ProgressBarControler : MonoBehaviour
{

	public RectTransform _progressBarBack;
	public Image _progressIndicator;
	public TextMeshProUGUI _percentIndicator;

	public Transform _player;
	// Represents the back size of progress bar.
	private float _maxSize;
	/// <summary>
	/// Ratio of height to stage end, clamped at 0 but not at 1, so the fill and percent can go past
	/// full above the stage end.
	/// </summary>
	public float _unitProgressValue;

	// Represents the current height of player.
	private float _playerHeight;
    // Represents end height of the stage.
	private float _stageHeight = 400f;



	void Start()
	{
		_maxSize = _progressBarBack.sizeDelta.x;
	}

	void Update()
	{
        // Update player height.
		_playerHeight = _player.position.y;

		//Update progress    
		UpdateUnitProgressValue();

		// Displays the percent of progress.
		if (_percentIndicator != null)
		{
			_percentIndicator.SetText(string.Empty + GetPercentProgress() + "%");
		}

		_progressIndicator.fillAmount = _unitProgressValue;
	}

    
    /// <summary>
    /// The stage end is placed 4.15 units above the last pattern's position.
    /// </summary>
    public void UpdateStageHeightFromLastPattern(Transform lastPatternTransform)
    {
        _stageHeight = lastPatternTransform.position.y;
        _stageHeight += 4.15f; // empiric value
    }

    #region Indicator
    /// <summary>
    /// Gets the percent progress.
    /// </summary>
    /// <returns>The percent progress.</returns>
    public int GetPercentProgress()
	{
        // Floored, so 0.999 shows as 99%, and 100% only appears once the player actually reaches
        // the end.
        return Mathf.FloorToInt(_unitProgressValue * 100f);
	}

    #endregion

	/// <summary>
	/// Updates the progress value, never below 0.
	/// </summary>
	/// <returns>The unit progress value.</returns>
	private float UpdateUnitProgressValue()
	{
		// A stage height of 0 would divide by zero here.
		_unitProgressValue = _playerHeight / _stageHeight;
        _unitProgressValue = _unitProgressValue < 0f ? 0f : _unitProgressValue;
		return _unitProgressValue;
	}
}
