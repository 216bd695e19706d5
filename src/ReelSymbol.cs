/*
 * Holds one symbol slot on a reel: its reel and slot ids, the sprite data it shows, tall-symbol
 * placement, mask ids and size, plus virtual hooks that subclasses override for drawing and
 * animation. Init parents it and sets its reel id and size, UpdateSymbolIds re-indexes it,
 * SetSpriteData assigns what it shows, and ClearData resets the per-spin state. MoveToPosition
 * records the world position that RestorePosition later returns to. Each instance subscribes to
 * the slot machine's before-disable event, where it stops its coroutines and so cancels any
 * pending payline highlight.
 */
using DG.Tweening.Core;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Diagnostics;

public class ReelSymbol : MonoBehaviour
{
    /// <summary>
    /// Root that ShowSymbol and HideSymbol toggle and that GetPosition reads.
    /// </summary>
    [SerializeField]
    protected Transform _symbolRoot;
    [SerializeField]
    private int _uniqueMaskId;

    [SerializeField]
    private int _uniqueMaskMask;

	public int _SymbolId { get; protected set; }

    public int _SymbolVisibleId { get;  protected set; }

    public int _ReelId { get;   protected set; }

	public Transform _SymbolRoot { get { return _symbolRoot; } }

    /// <summary>
    /// Builds a new SymbolPosition from the reel id and visible id on every read.
    /// </summary>
    public SymbolPosition _VisibleSymbolPosition { get { return new SymbolPosition(_ReelId, _SymbolVisibleId); } }

    public ReelSymbol2D _AttachedTallSymbolOwner { get; protected set; }

    public SymbolAnimation _AttachedTallSymbol { get; protected set; }

    /// <summary>
    /// ClearData resets this to -1, and resets _TallPosX and _TallSymbolHeight to 0.
    /// </summary>
    public int _TallPos { get;  protected set; }

    public int _TallPosX { get;  protected set; }

    public int _TallSymbolHeight { get;  protected set; }

    public int _UniqueMaskId
                 {
                     get {
                             return _uniqueMaskId;
                         }

                     protected set {
                                       _uniqueMaskId = value;
                                   }
                 }
    public int _UniqueMaskMask
                  {
                      get {
                              return _uniqueMaskMask;
                          }

                      protected set {
                                        _uniqueMaskMask = value;
                                    }
                  }

    public string _CustomSizedSymbolId { get; protected set; }

    public SymbolValue _SymbolValue { get; protected set; }

    public SymbolSpriteData _SpriteData { get { return __SpriteData; }  protected set { __SpriteData = value; } }

    private SymbolSpriteData __SpriteData = null;

    public virtual void HideSymbol()
    {
		_SymbolRoot.gameObject.SetActive(false);
    }

    public virtual void ShowSymbol()
	{
		_SymbolRoot.gameObject.SetActive(true);
    }


	/// <summary>
	/// Flag for subclasses. SetIgnoreAnimation sets it, and ClearData resets it to false.
	/// </summary>
	protected bool _ignoreAnimation = false;

	/// <summary>
	/// World position captured by MoveToPosition before its z lift. Before any move it holds the
	/// default zero vector.
	/// </summary>
	private Vector3 _originalPos;
	
    public float _SymbolWidth { get; private set; }

    public float _SymbolHeight { get; private set; }

    public int _reelStripPosition { get; private set; }

    public int _bigSymbolId { get; private set; }

	public bool _ignoreDarken { get;  private set; }

	public void SetIgnoreAnimation(bool value)
	{
		_ignoreAnimation = value;
	}

	public void SetIgnoreDarken(bool value)
	{
		_ignoreDarken = value;
	}

    public void SetNewCustomSizeSymbolId(string newName)
    {
        _CustomSizedSymbolId = newName;
    }

    /// <summary>
    /// The base version ignores includeOffset.
    /// </summary>
    public virtual Vector3 GetPosition(bool includeOffset = false)
    {
        return _SymbolRoot.position;
    }

	public bool SymbolDataValueEquals(SymbolValue symbolValue)
	{
		// False when there is no sprite data, so a cleared symbol does not match even
		// SymbolValue.None.
		return _SpriteData != null && _SpriteData._symbolValue == symbolValue;
	}

	protected virtual void Awake()
	{
		// Reads SlotMachine.instance directly, so the slot machine instance must exist before any
		// symbol wakes.
		SlotMachine.instance.OnBeforeDisable += OnLeaveSlotMachine;
    }

	protected virtual void OnDestroy()
	{
		SlotMachine.instance.OnBeforeDisable -= OnLeaveSlotMachine;
	}

    public virtual void Init(int reelId, Transform parent, float width, float height, bool overlappingMasks)
    {
        _ReelId = reelId;

		_SymbolWidth = width;
		_SymbolHeight = height;

        transform.SetParent(parent, false);
        gameObject.layer = LayerMask.NameToLayer(Layers.symbols);
    }

    public void UpdateSymbolIds(int symbolId, int symbolVisibleId)
    {
        _SymbolId = symbolId;
        _SymbolVisibleId = symbolVisibleId;
    }

    public virtual void SetVfx(ReelSpinVFXConfiguration vfxConfig)
    {
    }

    public virtual void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
    {
        _SpriteData = data;
        // Null data maps to SymbolValue.None. In that case the strip position and big symbol id
        // keep their previous values.
        _SymbolValue = data == null ? SymbolValue.None : data._symbolValue;
        _CustomSizedSymbolId = customSizedSymbolId;
        if(data != null)
        {
	        _reelStripPosition = data._reelStripPosition;
			_bigSymbolId = data._bigSymbolId;
        }
    }

    public virtual void ClearData()
    {
        // Leaves _SymbolValue and _CustomSizedSymbolId unchanged.
        _TallPos = -1;
        _TallPosX = 0;
        _TallSymbolHeight = 0;
        _SpriteData = null;
        _ignoreAnimation = false;
        _ignoreDarken = false;
    }

    public virtual void UpdatePosition(float yPos, float z)
    {
           // yPos counts downward, so 2.5 gives a local position of (0, -2.5, z). x is always 0.
           transform.localPosition = new Vector3(0, -yPos, z);
    }

    public virtual void PlaySymbolAnim(SymbolHighlight symbolHighlight, PaylineController.PaylineAnimationState state, float animTime = 0f, bool showFrame = true)
    {
    }

    public void PaylineHighlight(float delay)
    {
        StartCoroutine(PaylineHighlightCor(delay));
    }

    private IEnumerator PaylineHighlightCor(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The symbol may have been destroyed during the delay. Unity's overloaded comparison
        // treats a destroyed object as null.
        if(this == null || gameObject == null)
        {
            yield break;
        }

        var fxPaylinePrefab = SlotMachine.instance._themeConfig._fxPaylinePrefab;
        if(fxPaylinePrefab != null)
        {
            var fx = Instantiate(fxPaylinePrefab);
            if(fx != null)
            {
                // The effect is placed at the symbol's world position but is not parented to it.
                fx.transform.position = transform.position;
            }
        }
    }


    public virtual void OnSymbolStopped(bool visible)
    {
    }

    public virtual void PlayExpandableSymbolAnim(int expSymbolPos, float animTime)
    {
    }

    public void MoveToPosition(float zMod, Vector3 finalPos, float duration, System.Action callback, string newLayer = "")
    {
		if(!string.IsNullOrEmpty(newLayer))
		{
			HelperMethods.ChangeLayer(gameObject, newLayer);
		}
        _originalPos = transform.position;
        var intermediatePos = _originalPos;
        intermediatePos.z += zMod;
        // The target takes the lifted z, so the tween moves only in x and y. For example, z 0 with
        // zMod -1 puts both the start and the target at z -1.
        finalPos.z = intermediatePos.z;
        finalPos.z = intermediatePos.z;
        transform.position = intermediatePos;
        // The callback runs when the tween completes, and a null callback is allowed.
        DOTween.To(() => transform.position, (pos) => transform.position = pos, finalPos, duration).OnComplete(() =>
        {
			if(callback != null)
			{
            	callback();
			}
        });
    }

    public void RestorePosition(bool animated = false, float duration = 0.25f, string newLayer = "", string newSortingLayer = "")
    {
        // The immediate path changes layers only when newLayer is non-empty. The animated path
        // applies the layer and sorting layer in its completion handler regardless.
        if(!animated)
        {
			if(!string.IsNullOrEmpty(newLayer))
			{
				HelperMethods.ChangeLayer(gameObject, newLayer);
				if(_AttachedTallSymbol != null)
				{
					HelperMethods.ChangeLayer(_AttachedTallSymbol.gameObject, newLayer);
				}
				UITools.SetSortingLayer(newSortingLayer, gameObject);
			}
            transform.position = _originalPos;
            return;
        }
        DOTween.To(() => transform.position, (pos) => transform.position = pos, _originalPos, duration).OnComplete(() =>
        {
			HelperMethods.ChangeLayer(gameObject, newLayer);
			if(_AttachedTallSymbol != null)
			{
				HelperMethods.ChangeLayer(_AttachedTallSymbol.gameObject, newLayer);
			}
            transform.position = _originalPos;
			UITools.SetSortingLayer(newSortingLayer, gameObject);
        });
    }
	
	public void OnLeaveSlotMachine()
	{
		// Stops every coroutine on this behaviour, including a PaylineHighlightCor that is still
		// waiting.
		StopAllCoroutines();
	}

    /// <summary>
    /// Calls to this method are removed unless UNITY_EDITOR is defined.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void UpdateSpriteName()
    {
        gameObject.name = this.ToString();
    }
}
