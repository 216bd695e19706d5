/*
 * Pops up a multiplier label with a bounce-in scale, an optional rise, an optional sound and timed
 * self-destruction. The label is shown either as text or by showing one of several named child
 * roots. AnimateX picks the path: it formats the label and uses the text box if one is assigned.
 * Otherwise it shows the child root whose name equals the label.
 */
using UnityEngine;
using Holoville.HOTween;
using DTParms = Holoville.HOTween.TweenParms;

public class WildsMultiplierAnimation : MonoBehaviour
{
    public bool _autoDestruct = true;
    public TextBoxProxy text;
    public Transform[] _animationRoots;
    public FCSoundClip _sound;
    [HideInInspector]
    public Transform _t;

    private void Awake()
    {
        _t = transform;
    }

    public void AnimateX(int multiplier, bool modifyPosition = true)
    {
        // A multiplier of 3 becomes "x3", which is also the root name AnimateByName looks for.
        var str = string.Format("x{0}", multiplier);
        if (text != null)
        {
            Animate(str, modifyPosition);
        }
        else
        {
            AnimateByName(str);
        }
    }

    public void Animate(string str, bool modifyPosition = true)
    {
        if (text != null)
        {
            text.gameObject.SetActive(true);
            text.text = str;
        }

        for (int k = 0; k < _animationRoots.Length; k++)
        {
            Transform item = _animationRoots[k];
            item.gameObject.SetActive(false);
        }

        HOTween.From(_t, 0.5f, new DTParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutBounce));

        // With movement, the object rises 50 units over 2 s after the 0.5 s scale-in and is
        // destroyed 0.2 s later, 2.7 s in total. Without movement, the same 2.7 s delay is applied
        // directly.
        if (modifyPosition)
        {
            HOTween.To(_t, 2f, new DTParms().Prop("localPosition", new Vector3(0f, 50f, 0f), true).Delay(0.5f).OnComplete(() =>{
                if (_autoDestruct)
                {
                    Destroy(gameObject, 0.2f);
                }
            }));
        }
        else if (_autoDestruct)
        {
            Destroy(gameObject, 2.7f);
        }

        if (_sound._audioClip != null)
        {
            AudioPlayer.instance.PlaySoundEffect(_sound);
        }
    }

    public void AnimateByName(string name)
    {
        if (text != null)
        {
            text.gameObject.SetActive(false);
        }

        Transform root = null;
        for (int k = 0; k < _animationRoots.Length; k++)
        {
            Transform item = _animationRoots[k];
            // If several roots share the name, the last one becomes root; roots that don't match
            // are hidden.
            if (item.name == name)
            {
                root = item;
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }

        if (root != null)
        {
            if (_sound._audioClip != null)
            {
                AudioPlayer.instance.PlaySoundEffect(_sound);
            }

            root.gameObject.SetActive(true);

            HOTween.From(root.transform, 0.5f, new DTParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutBounce));

            // The zero relative move only carries the timing, so destruction comes 2.7 s after the
            // start. Unlike Animate, this path ignores _autoDestruct.
            HOTween.To(root.transform, 2f, new DTParms().Prop("localPosition", new Vector3(0f, 0f, 0f), true).Delay(0.5f).OnComplete(() =>{ 
                Destroy(gameObject, 0.2f);
            }));

            HOTween.To(root, 0.5f, new DTParms().Prop("color", new Color(0f, 0f, 0f, 0f)).Delay(2f));
        }
    }
}
