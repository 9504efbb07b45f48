using System.Collections.Generic;
using AlreNor.Hub;
using UnityEngine;

namespace AlreNor.Services
{
    /// <summary>
    /// Inits every hub page, then shows one at a time; the tab of the shown page is selected.
    /// </summary>
    public class HubPageController : MonoBehaviour
    {
        [SerializeField]
        private List<AbstractPage> Pages;
        [SerializeField]
        private List<HUBButton> Tabs;
        [SerializeField]
        private int StartPage;

        private int current = -1;

        void Start()
        {
            Pages.ForEach(page => page.Init(this));
            ShowPage(StartPage);
        }

        /// <summary>
        /// Called by the tab buttons: closes the shown page and displays the page at index.
        /// </summary>
        public void ShowPage(int index)
        {
            if (current >= 0)
            {
                Pages[current].OnClose();
            }
            current = index;
            for (int i = 0; i < Pages.Count; i++)
            {
                Pages[i].gameObject.SetActive(i == index);
                Tabs[i].SetValue(i == index);
            }
            Pages[index].OnDisplay();
        }
    }
}
