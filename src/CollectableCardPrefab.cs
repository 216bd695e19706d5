/*
 * Fills one card tile from a CollectableCard model: name, rarity-based backgrounds, glares and
 * stars, the owned count and an optional new tag. Awake must run before Set, because Set relies on
 * the image downloader that Awake finds or adds. Owned or forced-active cards download their
 * artwork and show a spinner until the download's load callback fires. Other cards show an
 * inactive placeholder and inactive name and star sprites instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectableCardPrefab : MonoBehaviour
{
    [Header("UI")]
    public CanvasGroup _canvasGroup;
    public GameObject _countRoot;
    public TextBoxProxy _countText;
    public TextBoxProxy _nameText;
    public Image _nameBg;
    public Image[] _bgImages;
    public Image[] _stars;
    public RawImage _cardImage;
    public GameObject _cardLoadingSpinner;
    public GameObject _inactiveCardImage;
    public GameObject[] _glares;
    public GameObject _newTag;

    [Header("Alternate Sprites")]
    public Sprite[] _backgroundSprites;
    public Sprite _nameBgSprite;
    public Sprite[] _nameBackgroundInactiveSprites;
    public Sprite _inactiveStarSprite;
    public Sprite[] _starSprites;

    [Header("Animator")]
    public Animator _animator;

    [HideInInspector]
    public Transform _t;

    FCQuadSpriteDownload _cardImageDownload;
    CollectableCard _card;

    /// <summary>
    /// Uses a downloader found on this object or its children. If there is none, it adds one to
    /// this object, points it at _cardImage and turns off aspect-ratio preservation so the art
    /// fills the image.
    /// </summary>
    void Awake()
    {
        _t = transform;
        //grab FCQuadSpriteDownload component or add one
        _cardImageDownload = GetComponentInChildren<FCQuadSpriteDownload>();
        if (_cardImageDownload == null)
        {
            _cardImageDownload = gameObject.AddComponent<FCQuadSpriteDownload>();
            _cardImageDownload._image = _cardImage;
            _cardImageDownload._preserveAspectRatio = false;
        }
    }

    public void Set(CollectableCard card, int count, bool forceActive, bool isNew)
    {
        _card = card;
        _nameText.text = card._name;
        // _displayRarity indexes _backgroundSprites and _starSprites directly, so each array needs
        // an entry for every rarity that is displayed.
        var rarityIndex = card._displayRarity;

        // Stars use the inactive sprite only when the card is unowned and not forced active.
        SetStars(card._stars, rarityIndex, count == 0 && !forceActive);

        for (int i = 0, end = _bgImages.Length; i < end; i++)
        {
            _bgImages[i].sprite = _backgroundSprites[rarityIndex];
        }

        // Glares are optional. A null array skips this step, and a shorter one shows no glare.
        if (_glares != null)
        {
            for (int i = 0; i < _glares.Length; i++)
            {
                _glares[i].SetActive(i == rarityIndex);
            }
        }

        // The art stays hidden until the download's OnLoad handler turns it back on, so a reused
        // tile never shows the previous card's art.
        _cardImage.gameObject.SetActive(false);

        if (count > 0 || forceActive)
        {
            _nameBg.sprite = _nameBgSprite;
            _inactiveCardImage.SetActive(false);
            _cardLoadingSpinner.SetActive(true);
            _cardImageDownload.OnLoad += () =>
            {
                _cardLoadingSpinner.SetActive(false);
                _cardImage.gameObject.SetActive(true);
            };
            _cardImageDownload.DownloadAndReplaceInternalTextureCacheToDisk(card.FullFileName, DownloadRequestSource.CollectibleCards);
        }
        else
        {
            _inactiveCardImage.SetActive(true);
            // A rarity above 0 takes element 0 and rarity 0 takes element 1, so this array needs
            // at least two entries.
            _nameBg.sprite = rarityIndex > 0 ? _nameBackgroundInactiveSprites[0] : _nameBackgroundInactiveSprites[1];
        }

        // The badge depends on count alone, so a forced-active card with zero owned shows its art
        // but no count badge.
        if (count > 0)
        {
            _countRoot.SetActive(true);
            SetCountText(count);
        }
        else
        {
            _countRoot.SetActive(false);
        }

        if (_newTag != null)
        {
            _newTag.SetActive(isNew);
        }
    }

    /// <summary>
    /// Shows the first count star images, all with one sprite, and hides the rest. A count of 3
    /// with five stars shows three; a count at or above _stars.Length shows them all, and zero or a
    /// negative count hides them all.
    /// </summary>
    private void SetStars(int count, int rarityIndex, bool inactive)
    {
        Sprite sprite = null;
        if (inactive)
        {
            sprite = _inactiveStarSprite;
        }
        else
        {
            sprite = _starSprites[rarityIndex];
        }

        for (int i = 0; i < _stars.Length; i++)
        {
            if (i < count)
            {
                _stars[i].gameObject.SetActive(true);
                _stars[i].sprite = sprite;
            }
            else
            {
                _stars[i].gameObject.SetActive(false);
            }
        }
    }

    public void SetCountText(int count)
    {
        // For example, a count of 3 shows "x3".
        _countText.text = "x" + count;
    }
}
