/*
 * Adjusts a ProCamera2D setup once at start, comparing the screen's aspect ratio with a serialized
 * reference ratio.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyCameraResizer : MonoBehaviour
{
	[SerializeField] private List<Camera> cam;
	[SerializeField] private List<RectTransform> inGameRectTransformElement;
	[SerializeField] private List<Transform> inGameTransformElement;
	[SerializeField] private Vector2 Ratio;
	[SerializeField] private float Coefficient = 1f;

	// Use this for initialization
	private void Start()
	{
		float wantedRatio = Ratio.x / Ratio.y;
		float currentRatio = (float) Screen.width / Screen.height;
		// Example: a reference of 9:16 gives 0.5625 and a 1080x2340 screen gives about 0.4615, so
		// the ratio is about 1.22. Narrower screens give values above 1.
		float ratio = wantedRatio / currentRatio;

		ratio *= Coefficient;


		Com.LuisPedroFonseca.ProCamera2D.ProCamera2D pc2d =
			gameObject.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();

		// The first camera target's offset is scaled for every ratio, even below 1. This needs a
		// ProCamera2D with at least one target on this object.
		pc2d.CameraTargets[0].TargetOffset *= ratio;

		// Only narrower screens narrow the horizontal boundaries and enlarge the orthographic
		// sizes, UI sizes and scales.
		if (ratio > 1)
		{
			var pcBoundaries = gameObject.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DNumericBoundaries>();

			pcBoundaries.LeftBoundary /= ratio;
			pcBoundaries.RightBoundary /= ratio;
			cam.ForEach(c => { c.orthographicSize *= ratio; });
			inGameRectTransformElement.ForEach(rt => { rt.sizeDelta *= ratio; });
			inGameTransformElement.ForEach(t => { t.localScale *= ratio; });
		}
	}
}
