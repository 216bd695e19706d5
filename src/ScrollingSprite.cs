/*
 * Scrolls a stack of sprite parts vertically in a loop, wrapping the position every sprite height,
 * with matching free-spins parts that can fade in over the normal ones. Setup must run before
 * scrolling because it reads the sprite height used as the wrap length. OnEnable runs Setup and
 * resets the position to the stored start.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using DG.Tweening;

public class ScrollingSprite : MonoBehaviour
{
    public SpriteRenderer[] _parts;
    public SpriteRenderer[] _partsFS;

    public enum ScrollDirection
    {
        Horizontal,
        Vertical
    }
    public ScrollDirection _scrollDirection;

    // Sprite dimensions of bg when scrolling in X side
    private float _spriteHeight;

    public float _targetHeight;
    public float _scrollSpeed;
    public float _pos;
    public float _startPos { get; private set; }

    void Awake()
    {
        _startPos = _pos;
    }

    void OnEnable()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        Setup();

        // Passing the start position minus the current one sets _pos back to _startPos before
        // layout; for example, _pos 340 and start 100 scroll by -240, leaving 100.
        ScrollBg(-_pos + _startPos);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        this.enabled = false;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        this.enabled = true;
    }

    public void ApplySkin(Sprite sprite, Sprite spriteFS)
    {
        var newColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        for (var i = 0; i < _parts.Length; ++i)
        {
            var part = _parts[i];

            part.gameObject.SetActive(true);
            part.sprite = sprite;

            if (i < _partsFS.Length)
            {
                var partFS = _partsFS[i];
                if (partFS != null)
                {
                    if (spriteFS == null)
                    {
                        partFS.gameObject.SetActive(false);
                    }
                    else
                    {
                        partFS.gameObject.SetActive(true);
                        partFS.sprite = spriteFS;
                        // Free-spins parts start fully transparent until SetFreeSpins fades them
                        // in.
                        partFS.color = newColor;
                    }
                }
            }
        }
    }

    public void SetFreeSpins(bool val, float animTime, int tweenId)
    {
        if (_partsFS != null)
        foreach (SpriteRenderer partFS in _partsFS)
        {
            partFS.DOFade(val ? 1 : 0, animTime).SetId(tweenId);
        }
    }

    public bool _isSetup { get; private set; }
    public void Setup()
    {
        _spriteHeight = _parts[0].sprite.rect.height;
        _isSetup = true;
    }

    public void ScrollBg(float scrollAmount)
    {
        // A disabled instance ignores scroll input and keeps its position.
        if (!this.enabled)
            return;
        scrollAmount = -scrollAmount;

        var move = scrollAmount;
        _pos -= move;
        // C# % keeps the sign of _pos: with height 200, a _pos of -250 gives -50, and adding the
        // half height gives 50.
        float loopedPos = _pos % _spriteHeight;
        //Add a half sprite height to move the zero position to the top of the first part.

     

        loopedPos += _spriteHeight / 2;
        if (_scrollDirection == ScrollDirection.Vertical)
        {
            // Update vertical position of bg parts
            for (var i = 0; i < _parts.Length; ++i)
            {
                var part = _parts[i];
                // Each part sits one sprite height below the previous one; with target 0, height
                // 200 and loopedPos 150, part 0 lands at 0 and part 1 at -200.
                part.transform.localPosition = new Vector3(0, Mathf.Floor(_targetHeight - (i * _spriteHeight) - loopedPos + _spriteHeight -50), 0);
            }
        }
    }
}
