/*
 * Fills the hub's apps page. A sequence first waits for the feature image to finish loading and
 * then fetches the other apps. It creates one line per app under the grid, grows the grid to fit
 * the rows, shows the list and hides the loader. If the fetch fails, the error is only logged and
 * the loader stays visible.
 */
using System.Collections;
using AlreNor.Services.DevTools.Sequence;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Services.MetaGame.HubApps;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Hub
{
    public class AppsPage : AbstractPage
    {
        [SerializeField]
        private AppLineBehaviour AppIconPrefab;
        [SerializeField]
        private RectTransform AppList;

        [SerializeField]
        private GameObject AppContainer;
        [SerializeField]
        private CrossPromotionMediasView FeatureImage;

        public override string Name { get { return "Apps"; } }

        protected override void AfterInit()
        {
			Sequence.Create().AddAction(WaitForFeature()).AddAction(() =>
			{
				Canvas.ForceUpdateCanvases();
				GlobalAppManager.GetOtherApps(string.Empty).ThenInMainThread(list=>
				{
					foreach (var item in list)
					{
						// The position passed to Instantiate is world zero, not the parent's
						// origin, so the local position and rotation are reset after parenting.
						var app = Instantiate(AppIconPrefab, Vector3.zero, Quaternion.identity, AppList);
						app.Init(item);
						app.transform.localPosition = Vector3.zero;
						app.transform.localRotation = Quaternion.identity;
					}
					var gridLay = AppList.GetComponent<UnityEngine.UI.GridLayoutGroup>();
					Vector2 gridSize = AppList.sizeDelta;
					// The grid has three per row, so 7 apps need CeilToInt(7 / 3.0) = 3 rows.
					var linecount = Mathf.CeilToInt(list.Count / 3.0f);
					// Each row adds one cell and one spacing, minus one trailing spacing, plus the
					// top padding. With a cell of 200, spacing of 20 and padding of 10, three rows
					// add 3 * 220 - 20 + 10 = 650.
					gridSize.y += (gridLay.cellSize.y + gridLay.spacing.y) * linecount - gridLay.spacing.y + gridLay.padding.top;
					AppList.sizeDelta = gridSize;
					AppContainer.SetActive(true);

					Canvas.ForceUpdateCanvases();
					Loader.SetActive(false);
				}).Catch(err =>
				{
					Debug.LogError(err);
				});
			}).Run();
        }

		IEnumerator WaitForFeature()
		{
			var wait = new WaitForSeconds(0.1f);
			// Polls every 0.1 s. The apps are not fetched until IsLoading turns false.
			while (FeatureImage.IsLoading)
			{
				yield return wait;
			}
		}
	}
}
