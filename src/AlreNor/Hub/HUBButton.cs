/*
 * Colors a hub tab as selected or unselected. SetValue picks one of two serialized colors for the
 * background image. The icon and the label text share the same color pair.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Hub
{
    public class HUBButton : MonoBehaviour
    {
        [SerializeField]
        private Color ButtonSelect;
        [SerializeField]
        private Color ButtonUnSelect;

        [SerializeField]
        private Color IconSelect;
        [SerializeField]
        private Color IconUnSelect;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image button;
        [SerializeField]
        private Text text;

        public void SetValue(bool val)
        {
            // Each reference is optional, and a missing one is skipped instead of throwing.
            if (button != null)
                button.color = val ? ButtonSelect : ButtonUnSelect;
            if (icon != null)
                icon.color = val ? IconSelect : IconUnSelect;
            if (text != null)
                text.color = val ? IconSelect : IconUnSelect;
        }
    }
}
