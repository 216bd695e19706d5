/*
 * Forwards an animation event to the overview screen so its setup coroutine continues.
 */
using UnityEngine;

public class QuestOverviewScreenAnimHelper : MonoBehaviour
{
    public QuestOverviewScreen _overviewScreen;

    public void AnimStarted()
    {
        _overviewScreen.AnimStarted();
    }
}
