/*
 * Button handler that loads one of two serialized hub scenes asynchronously, chosen by an
 * inspector setting.
 */
using AlreNor.Tools.Unity;
using UnityEngine;

namespace AlreNor.Hub
{
    public class HubAccessBehaviour : MonoBehaviour
    {
        [SerializeField]
        private SceneField Landscape;
        [SerializeField]
        private SceneField Portrait;

        [SerializeField]
        private HUB_CHOOSED _choosenHub;

        public void ClickOnButton()
        {

            // Portrait is the default, so any choice other than LANDSCAPE loads it.
            string destination = Portrait;
            if (_choosenHub == HUB_CHOOSED.LANDSCAPE)
            {
                destination = Landscape;
            }
            ASceneController.LoadSceneAsync(destination);

        }
    }
}
