/*
 * Base class for hub pages. Init stores the controller and then runs the AfterInit hook. The
 * display and close hooks do nothing unless a subclass overrides them.
 */
using AlreNor.Services;
using UnityEngine;

namespace AlreNor.Hub
{
    public abstract class AbstractPage : MonoBehaviour
    {
        [SerializeField]
        protected GameObject Loader;

        protected HubPageController pageController;
        public abstract string Name { get; }

        public void Init(HubPageController controller)
        {
            pageController = controller;
            AfterInit();
        }

        protected virtual void AfterInit()
        {

        }

        public virtual void OnDisplay()
        {

        }
        public virtual void OnClose()
        {

        }
    }
}
