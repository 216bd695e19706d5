/*
 * Stores layout settings for a bottom message bar, its texts and an auto-spin label, and removes
 * itself from its GameObject as soon as it wakes.
 */
using UnityEngine;

public class IphoneXSlotMachineBottomMessageBar : MonoBehaviour
{
    [Header("Message Bar")]
    public RectTransform _t;
    public float _messageBarHeight;

    [Header("Texts")]
    public RectTransform _texts;
    public float _textsYOffset;
    public Vector3 _textsScale;

    [Header("Auto-Spin Label")]
    public RectTransform _autoSpin;
    public float _autoSpinXOffset;

    void Awake()
    {
        Destroy(this);
    }
}
