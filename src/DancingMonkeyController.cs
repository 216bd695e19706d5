/*
 * Forwards outro and cheer requests to every spine controller in _spineAnimations, in array order;
 * an empty array does nothing.
 */
using UnityEngine;

public class DancingMonkeyController : MonoBehaviour
{
    public DancingMonkeySpineController[] _spineAnimations;

    private void PlayOutro()
    {
        for (int i = 0, n = _spineAnimations.Length; i < n; ++i)
        {
            _spineAnimations[i].PlayOutro();
        }
    }

    private void PlayCheerAnimation()
    {
        for (int i = 0, n = _spineAnimations.Length; i < n; ++i)
        {
            _spineAnimations[i].PlayCheer();
        }
    }
}
