using UnityEngine;

[System.Serializable]
public class LobbyConfig
{
    /// <summary>
    /// Used whenever no custom prefix is set, giving for example "lobbycard-" plus the lowercased
    /// theme id.
    /// </summary>
    public const string DEFAULT_LOBBY_CARD_RESOURCE_PREFIX = "lobbycard-";

    public bool _disableCardsAnimationRotations = false;

    public bool _useYPos = false;
    public float _yPos = 0;
    public bool _useTabletYPos = false;
    public float _tabletYPos = 0;
    public bool _useHeight = false;
    public float _height = 600;
    public bool _useTabletHeight = false;
    public float _tabletHeight = 400;

    public bool _useCustomCellSize = false;
    public Vector2 _customCellSize = new Vector2(0, 0);

    public bool _useCustomScale = false;
    public bool _useCustomScaleTablet = false;
    public Vector3 _customScale = Vector3.one;
    public Vector3 _customScaleTablet = Vector3.one;
    public bool _useCustomPadding = false;
    public RectOffset _customPadding = null;

    /// <summary>
    /// Negative x spacing makes neighbouring cards overlap by 13 units.
    /// </summary>
    public Vector2 _spacing = new Vector2(-13, 0);
    public Vector2 _spacingTablet = new Vector2(-13, 0);
    public bool _useCustomSpacingTablet = false;

    public int _itemsPerColumn = 1;

    /// <summary>
    /// Phone and tablet rotation counts differ, so pick the field that matches the device.
    /// </summary>
    public int _cardsPerAnimationRotation = 4;
    public int _cardsPerAnimationTabletRotation = 3;
    public int _cardAnimationLoopNumber = 3;
    public float _cardAnimationTime = 2;

    public bool _hasPromo = true;

    public bool _animatedCards = true;

    public Vector2 _tagPos = new Vector2(0, 0);          // TAG DEV
    public Vector2 _secondaryTagPos = new Vector2(0, 0); // SECONDARY TAG DEV

    public Vector2 _animationTriggerPhonePosition;
    public float _animationTriggerPhoneWidth;

    public Vector2 _animationTriggerTabletPosition;
    public float _animationTriggerTabletWidth;

    public string _lobbyCardResourcePrefix;

    public LobbyMovementSettings _lobbyMovementSettingsPhone;
    public LobbyMovementSettings _lobbyMovementSettingsTablet;

    public bool _noSlideInOnLoad = false;

    public GameObject _tagsProvider;

    public Vector2 _masteryStarsPos;

    public bool _usingUguiTags;

    /// <summary>
    /// This method determines which resource should be used for the given theme.
    /// </summary>
    public string GetLobbyCardResourceName(string themeId, GameSettings gs = null)
    {
        string resourcePrefix = null;

        // ignore the "is game settings ready" check if gs is passed in
        if (GameSettings.instance != null || gs != null)
        {
            // does this lobbyconfig specify a custom resource prefix?
            if (_lobbyCardResourcePrefix.IsNotEmpty())
            {
                resourcePrefix = _lobbyCardResourcePrefix;
            }
            // no, so use the default
            else
            {
                resourcePrefix = DEFAULT_LOBBY_CARD_RESOURCE_PREFIX;
            }
        }
        // just ensure everything works no matter what by always returning a valid prefix
        else
        {
            resourcePrefix = DEFAULT_LOBBY_CARD_RESOURCE_PREFIX;
        }

        // For example, prefix "lobbycard-" and theme "Gold" give "lobbycard-gold".
        string fullResourceName = string.Format("{0}{1}", resourcePrefix, themeId.ToLowerInvariant());

        return fullResourceName;
    }
}
