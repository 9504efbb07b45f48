using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.HubApps;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Hub
{
    /// <summary>
    /// One cell of the apps grid: the app's icon and name; a click opens its store link.
    /// </summary>
    public class AppLineBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Image Icon;
        [SerializeField]
        private Text AppName;
        [SerializeField]
        private Button Button;

        public void Init(HubApp app)
        {
            AppName.text = app.Name;
            Button.onClick.AddListener(() => Application.OpenURL(app.StoreURL));
            Media.GetSprite(app.IconURL).Then(sprite => Icon.sprite = sprite).Catch(Debug.LogError);
        }
    }
}
