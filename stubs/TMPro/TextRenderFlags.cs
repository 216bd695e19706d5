// Stand-in for TextMesh Pro (TMPro): whether a text component draws its own mesh.
namespace TMPro
{
    public enum TextRenderFlags
    {
        DontRender = 0,
        Render = 255
    }
}
