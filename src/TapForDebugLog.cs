/*
 * Counts taps on a UI element. After _targetTapCount taps, with no gap over two seconds, it sends
 * a log dump, greys the image and starts a debug console for admin users, then removes itself so
 * it fires only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapForDebugLog : MonoBehaviour 
{
    public int _targetTapCount;

    public Image _image;

    int _tapCount;

    float _lastClickTime;
    
    public void OnClick()
    {
        // A pause of more than two seconds restarts the count from zero before this tap is
        // counted.
        if (_lastClickTime + 2f < Time.time)
        {
            _tapCount = 0;
        }

        _lastClickTime = Time.time;


        _tapCount++;
        if (_tapCount >= _targetTapCount)
        {
            ZENLANIX.Debug.Log("Loading Screen Melronor Tap");

            ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);

            _image.color = Color.grey;

            if (DataPersister.IsAdmin)
            {
                Brain.instance.StartCoroutine(Brain.SetupCudlr(0f, Brain.instance.gameObject));
            }

            Destroy(this);
        }
    }
}
