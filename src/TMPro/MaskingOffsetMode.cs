/*
 * Masking offset modes: Percentage is 0 and Pixel is 1.
 */
using UnityEngine;


namespace TMPro
{
    public enum MaskingOffsetMode
    {
        Percentage = 0,
        Pixel = 1
    }
}
