/*
 * Three blur render modes, with Screen as the zero default.
 */
namespace SuperBlur
{
    public enum RenderMode { Screen = 0, UI = 1, OnlyUI = 2 };
}
