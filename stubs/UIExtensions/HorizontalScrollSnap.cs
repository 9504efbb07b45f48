// Stand-in for the UI extensions' horizontal scroll snap: a row of screens showing one page at a time.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        /// <summary>Holds the screens, one child per page.</summary>
        public RectTransform _screensContainer;

        public int CurrentPage { get; private set; }

        /// <summary>Shows the page of that index; an index with no screen is ignored.</summary>
        public void GoToScreen(int screenIndex)
        {
            if (screenIndex >= 0 && screenIndex < _screensContainer.childCount) CurrentPage = screenIndex;
        }
    }
}
