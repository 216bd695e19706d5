/*
 * Three blur kernel sizes, with Small as the zero default.
 */
namespace SuperBlur
{
    public enum BlurKernelSize { Small = 0, Medium = 1, Big = 2 };
}
