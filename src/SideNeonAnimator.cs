/*
 * Pulses the alpha of an attached Image and/or SpriteRenderer endlessly between its starting alpha
 * and 0.6, taking one second each way. Objects named side-t or side-b pulse down to 0 instead.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SideNeonAnimator : MonoBehaviour
{
    public SideNeonAnimator()
    {
        
    }

    private const float Duration	= 1f;
    private const float FinalValue	= 0.6f;

    // Use this for initialization
    private void Start() 
	{
        float finalValue = FinalValue;
        // b and t can't change alpha (image are colorer by horizontal gradient)
        if(name == "side-t" || name == "side-b")
        {
            finalValue = 0f;
        } 

        Image imageComponent = GetComponent<Image>();
        if (imageComponent != null)
        {
            // SetLoops with -1 repeats forever, and Yoyo plays each cycle back in reverse, so the
            // alpha goes back and forth.
            imageComponent.DOFade(finalValue, Duration).SetLoops(-1, LoopType.Yoyo);
        }

        SpriteRenderer rendererComponent = GetComponent<SpriteRenderer>();
        if (rendererComponent != null)
        {
            rendererComponent.DOFade(finalValue, Duration).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
