// Stand-in for the TextMesh Pro UI text component.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
        public void SetText(string sourceText) => text = sourceText;
    }
}
