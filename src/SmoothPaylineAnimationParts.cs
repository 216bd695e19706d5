/*
 * Switches between an "in" and an "out" object through FCUtils.SafeSetStatus. MakeIn and MakeOut
 * each activate one object and deactivate the other, while Hide deactivates both.
 */
using UnityEngine;

public class SmoothPaylineAnimationParts : MonoBehaviour
{
           [SerializeField]
           private GameObject _in;

           [SerializeField]
           private GameObject _out;

           public void MakeIn()
           {
             FCUtils.SafeSetStatus(_in, true);
             FCUtils.SafeSetStatus(_out, false);
           }

           public void MakeOut()
           {
             FCUtils.SafeSetStatus(_out, true);
             FCUtils.SafeSetStatus(_in, false);
           }

           public void Hide()
           {
             FCUtils.SafeSetStatus(_out, false);
             FCUtils.SafeSetStatus(_in, false);
           }
}
