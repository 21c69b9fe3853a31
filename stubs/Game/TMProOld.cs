// Stand-in for the game's text components (TMProOld) and its component that fills a text with a
// localised string.
using TeamCherry.Localization;
using UnityEngine;

namespace TMProOld
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;

        public void SetText(string sourceText) => text = sourceText;
    }
}

public class SetTextMeshProGameText : MonoBehaviour
{
    public LocalisedString Text { get; set; }

    private void Start()
    {
        var textMesh = GetComponent<TMProOld.TextMeshPro>();
        if (textMesh != null) textMesh.text = Text;
    }
}
