/*
 * Loads the scene at build index _levelToLoad asynchronously on start, and each frame copies the
 * load progress into the slider.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SceneLoadingController : MonoBehaviour
{
    public Slider _progressBar;

    public int _levelToLoad = 1;

    AsyncOperation _asyncOp;

    void Start()
    {
        StartCoroutine(LoadALevel(_levelToLoad));
    }

    void Update()
    {
        if (_progressBar != null && _asyncOp != null)
        {
            _progressBar.value = _asyncOp.progress;
        }
    }

    IEnumerator LoadALevel(int levelIndex)
    {
        // Waits until the end of the current frame, so that frame renders before the load begins.
        yield return new WaitForEndOfFrame();
        {
            _asyncOp = Application.LoadLevelAsync(levelIndex);
            yield return _asyncOp;
        }
    
    }
}
