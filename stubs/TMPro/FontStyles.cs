// Stand-in for TextMesh Pro (TMPro): the styles a text can be set in.
namespace TMPro
{
    [System.Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }
}
