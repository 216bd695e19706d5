using UnityEngine;

using DG.Tweening;

/// <summary>
/// Tooltip that scales in from zero and scales back out before being deactivated.
/// </summary>
public class SlotMachineToolTip : MonoBehaviour
{
           public bool _Shown { get; private set; }

           public Transform _t;

  	       public TextBoxProxy _text;

  	       /// <summary>
  	       /// Starts collapsed, so the first Show scales up from nothing.
  	       /// </summary>
  	       void Awake()
  	       {
  	                 _t.localScale = Vector3.zero;
  	       }

  	       public void Show(string value = "")
  	       {
                      // Repeated calls while shown are ignored, including their new text.
                      if (_Shown) return;

                      _t.DOKill();

  	                 gameObject.SetActive(true);

                      if (_text != null)
                      {
  	                       _text.text = value;
                      }

  	                 _t.DOScale(Vector3.one, 0.3f);
                      _Shown = true;
  	       }

  	       public void Hide()
  	       {
                      if (!_Shown) return;

                      // Cleared before the tween starts, so Show during the fade-out is accepted;
                      // Show kills the pending tween, so its OnComplete does not deactivate the
                      // object that was just reshown.
                      _Shown = false;

  	                 _t.DOScale(Vector3.zero, 0.3f)
                             .OnComplete(() => {
                                 gameObject.SetActive(false);
                             });
  	       }
}
