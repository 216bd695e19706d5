/*
 * Holds scene references for a scrollable zone map and drives parallax layers from scrolling.
 * OnScrollRectMoved turns the scroll rect's normalized position into a pixel offset and passes it
 * to every parallax object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ZoneMap : MonoBehaviour
{
    public RectTransform _rT;
    public Transform[] _eventPositions;
    public ScrollRect _scrollRect;
    public Transform _eventsRoot;
    public Transform _noQuestButtonPos;

    public Button _prevZoneButton;
    public Button _nextZoneButton;

    public Transform _prevZoneButtonParent;
    public Transform _nextZoneButtonParent;

    public UILobbyMapParallax[] _parallaxObjects;

    public DOTweenPath _nodePath;


    public HorizontalLayoutGroup _layoutGroup;

    public void OnScrollRectMoved(Vector2 normalizedPosition)
    {
        float zoneWidth = _scrollRect.content.sizeDelta.x;
        float screenWidth = Brain._screenWidth;
        // The width that overflows the screen is scaled by the horizontal scroll position. For
        // example, content 3000 wide, screen 1000 and x 0.5 give 1000.
        float leftMax = (zoneWidth - screenWidth) * normalizedPosition.x;

        for (int i = 0, n = _parallaxObjects.Length; i < n; i++)
        {
            _parallaxObjects[i].UpdatePosition(leftMax);
        }
    }
}
