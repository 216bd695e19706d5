// Stand-in for TextMesh Pro (TMPro): the UI text component (see TMP_Text).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
