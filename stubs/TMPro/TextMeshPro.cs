// Stand-in for TextMesh Pro (TMPro): the world-space text component (see TMP_Text).
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
