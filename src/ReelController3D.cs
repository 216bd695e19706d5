/*
 * Drives a slot reel drawn as a 3D drum: symbols are placed around a circle by angle, the drum
 * mesh turns with the spin, and the reel's bulb, glow and overglow lights are tinted and pulsed
 * through tweened material colors. Start clones the light and anticipation materials so each reel
 * owns its copies, and OnDestroy destroys them. SetReelVFX sorts a list of spin effect
 * configurations into reel, symbol and machine effects. It then pushes any changed effect to the
 * symbols, to UpdateReelVfx and to the UI lights manager. UpdateReelVfx sets rainbow shader
 * parameters, derives the light colors and restarts a looping tween that evaluates a light curve
 * while the lights are on.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using System.Collections.Generic;

public sealed class ReelController3D : ReelController 
{

	#region Variables

	[SerializeField] private Transform _drum;
	[SerializeField] private MeshRenderer _drumMeshRenderer;
	[SerializeField] private List <MeshRenderer> _tbGlow;
	[SerializeField] private List <MeshRenderer> _tbBulbs;
	[SerializeField] private List <SpriteRenderer> _tbOverGlow;
	/// <summary>
	/// Anchors moved along local z in Init by an amount that depends on the reel's distance from
	/// the middle reel, scaled by _shiftMod.
	/// </summary>
	[SerializeField] private Transform[] _tbBulbShiftTransform;
	[SerializeField] private float _shiftMod;

	[SerializeField] private MeshRenderer _anticipationDivider;
	[SerializeField] private MeshRenderer _anticipationLights;
	private Material _anticipationDividerMaterial;
	private Material _anticipationLightsMaterial;

	private ReelSpinVFXConfiguration _symbolVfx;
	private ReelSpinVFXConfiguration _reelVfx;
	/// <summary>
	/// Static, so the machine effect is shared by every ReelController3D; one reel setting it
	/// changes what the others compare against in SetReelVFX.
	/// </summary>
	private static ReelSpinVFXConfiguration _machineVfx;

	private Material _tbGlowMaterial;
	private Material _tbBulbsMaterial;
	private Material _tbOverGlowMaterial;

	/// <summary>
	/// Light state shared by TurnOn, TurnOff and the pulse tween; the tween writes colors only
	/// while _isOn is true.
	/// </summary>
	private Coroutine _blinkCor;
	private bool _blinkLow;
	private Color _bulbColor;
	private Color _glowColor;
	private Color _overglowColor;
	private bool _isOn;

	/// <summary>
	/// Holds the single pulse tween so UpdateReelVfx can kill it before starting a new one.
	/// </summary>
	private Tweener _tbLightsTweener;
	[SerializeField] private AnimationCurve _tbLightPulse;
	private AnimationCurve _reelVfxCurve;
    

    [SerializeField] private float _radius;
	[SerializeField] private float _zOffset;
	
	#endregion

	#region Implemented_methods
    protected override void Start()
    {
		base.Start();

		// Each light group gets one material cloned from its first renderer, so this reel's color
		// changes do not reach other reels that share the source asset; an empty list or missing
		// material falls back to a new Diffuse material.
		if (_tbBulbs.Count > 0 && _tbBulbs[0].sharedMaterial != null)
		{
			_tbBulbsMaterial = new Material(_tbBulbs[0].sharedMaterial);
		}else
		{
			_tbBulbsMaterial = new Material(Shader.Find("Diffuse"));
		}

		if (_tbGlow.Count > 0 && _tbGlow[0].sharedMaterial != null)
		{
			_tbGlowMaterial = new Material(_tbGlow[0].sharedMaterial);
		}else
		{
			_tbGlowMaterial = new Material(Shader.Find("Diffuse"));
		}

		if (_tbOverGlow.Count > 0 && _tbOverGlow[0].sharedMaterial != null)
		{
			_tbOverGlowMaterial = new Material(_tbOverGlow[0].sharedMaterial);
		}else
		{
			_tbOverGlowMaterial = new Material(Shader.Find("Diffuse"));
		}

		if(_anticipationDivider != null && _anticipationDivider.sharedMaterial != null) {
			_anticipationDividerMaterial = new Material(_anticipationDivider.sharedMaterial);
		}

		if(_anticipationLights != null && _anticipationLights.sharedMaterial != null) {
			_anticipationLightsMaterial = new Material(_anticipationLights.sharedMaterial);
		}

		// Every renderer in a group points at the same clone, so one SetColor call tints the whole
		// group.
		_tbBulbs.ForEach(mr => mr.sharedMaterial = _tbBulbsMaterial);
		_tbGlow.ForEach(mr => mr.sharedMaterial = _tbGlowMaterial);
		_tbOverGlow.ForEach(sr => sr.sharedMaterial = _tbOverGlowMaterial);

		if(_anticipationDivider != null) {
			_anticipationDivider.sharedMaterial = _anticipationDividerMaterial;
		}

		if(_anticipationLights != null) {
			_anticipationLights.sharedMaterial = _anticipationLightsMaterial;
		}
		
		_reelVfxCurve = _tbLightPulse; //Map vfx
	}
    
    
    public override void SetReelBackground(Texture texture, Vector2 scale, Vector2 offset)
    {
	    base.SetReelBackground(texture, scale, offset);
	    // Renderer.material returns an instance owned by this renderer, so the texture, scale and
	    // offset changes stay on this drum.
	    Material backgroundMaterial = _drumMeshRenderer.material;
	    backgroundMaterial.mainTexture       = texture;
	    backgroundMaterial.mainTextureScale  = scale;
	    backgroundMaterial.mainTextureOffset = offset;
    }

    
    public override void Init(int id, ReelsConfig reelsConfig, Transform parent, float reelWidth, float reelPadding)
    { 
	    base.Init(id, reelsConfig, parent, reelWidth, reelPadding);

	    // With 5 reels midReel is 2, so reel 0 shifts by -2 * _shiftMod, reel 2 stays put and reel
	    // 4 shifts by +2 * _shiftMod.
	    int midReel = reelsConfig._NumReels / 2;
	    foreach (var anchor in _tbBulbShiftTransform) 
		    anchor.localPosition += new Vector3(0, 0,(_reelId - midReel) * _shiftMod);
    }
    
    public override void OnMachineLoad(SlotMachineThemeConfig themeConfig)
    {
	    base.OnMachineLoad(themeConfig);

	    // Forced so the default effects are applied to symbols, lights and machine even when the
	    // references have not changed.
	    SetReelVFX(_defaultVfx,true);

	    for(int i = 0; i < _numSymbolsVisible; ++i)
		{
			if (_symbolsVisible[i] as ReelSymbol3D is var symbol && symbol != null)
				if (symbol._SpriteData != null)
					symbol.TurnOn(false);
		}
	}
    #endregion
    protected override ReelSymbol SetupSymbol(SlotMachineThemeConfig themeConfig, float symbolWidth, float symbolHeight, bool overlappingMasks)
    {
	    ReelSymbol reelSymbol = base.SetupSymbol(themeConfig, symbolWidth, symbolHeight, overlappingMasks);
	    (reelSymbol as ReelSymbol3D).SetHighlightAlpha(themeConfig._3dSymbolHighlightAlpha);
	    return reelSymbol;
    }
    
    #region Overridden_methods
    protected override ReelSymbol CycleSymbol(SymbolSpriteData data)
    {
	    var sym = base.CycleSymbol(data);
	    data = sym._SpriteData;
	    // Symbols cycled in during a spin take on the current symbol effect.
	    sym.SetVfx(_symbolVfx);
	    _lastSymbol = sym;

	    return sym;
    }

    protected override void UpdateSymbolPosition(ReelSymbol symbol, float posMod)
    {
	    base.UpdateSymbolPosition(symbol, posMod);
	    var sym = symbol as ReelSymbol3D;

	    // Angle of the symbol on the drum; with ReelPosition 30, _symbolDistance 20 and posMod 1
	    // it is 30 - 20 - 10 = 0.
	    float angle = ReelPosition - posMod * _symbolDistance - _symbolDistanceHalf;
	    sym.SetRotation( angle, _radius, _zOffset);

	    // Blur is on only while the reel speed is at or above _blurredSymbolSpeed.
	    sym.SetBlur(_reelSpeed < _blurredSymbolSpeed ? 0 : 1);
    }

    protected override void FinishDrag()
    {
	    base.FinishDrag();
	    // Ending a drag clears blur on every symbol, since UpdateSymbolPosition may have left it
	    // set at drag speed.
	    for (int i = 0 , len = _symbols.Length; i < len; i++)
	    {
		    (_symbols[i] as ReelSymbol3D).SetBlur(0f);
	    }
    }
    
    protected override void OnDestroy()
    {
	    base.OnDestroy();
	    if (_tbGlowMaterial != null) Destroy(_tbGlowMaterial);
	    if (_tbBulbsMaterial != null) Destroy(_tbBulbsMaterial);
	    if (_tbOverGlowMaterial != null) Destroy(_tbOverGlowMaterial);
	    if (_anticipationDividerMaterial != null) Destroy(_anticipationDividerMaterial);
	    if (_anticipationLightsMaterial != null) Destroy(_anticipationLightsMaterial);
    }

    protected override void UpdateReelBackground(float distance)
    {
	    base.UpdateReelBackground(distance);
	    // The drum mesh turns by the same distance the reel position moves, keeping the background
	    // in step with the symbols.
	    _drum.Rotate(new Vector3(0, 0, distance));
    }
    
    public override void SetReelVFX(List<ReelSpinVFXConfiguration> vfx)
    {
	    base.SetReelVFX(vfx);
	    SetReelVFX(vfx, false);
    }

    public void SetReelVFX(List<ReelSpinVFXConfiguration> vfx, bool forceUpdate)
    {
	    // Snapshots of the current effects, compared after mapping to decide which visuals need
	    // refreshing.
	    var oldReelVfx = _reelVfx;
	    var oldSymbolVfx = _symbolVfx;
	    var oldMachineVfx = _machineVfx;

	    #region VFX_mapping
	    
	    for (int i = 0; i < vfx.Count; i++)
	    {
		    if (vfx[i] == null)
		    {
			    Debug.LogError("What the hell! Reel VFX null in "+_reelId);
			    continue;
		    }

		    //Animation or VFX
		    if (vfx[i].HasReelVFX) continue;

		    //Special behaviour
		    if (vfx[i]._type == ReelSpinVFXConfiguration.ReelSpinVfxType.LaughingHead && UiManagerLights.instance != null)
		    {
			    UiManagerLights.instance.PlayLaughingHeadAnimation();
			    continue;
		    }

			//Reel Animation
			if (vfx[i]._type == ReelSpinVFXConfiguration.ReelSpinVfxType.ReelAnimation && UiManagerLights.instance != null)
		    {
				UiManagerLights.instance.PlayReelAnimation(_reelId);
				continue;
		    }

		    if (vfx[i]._type == ReelSpinVFXConfiguration.ReelSpinVfxType.None)
			    continue;
		    
		    // An entry can set several slots at once, and a later entry in the list overwrites an
		    // earlier one for the same slot.
		    if (vfx[i]._reelEffect) _reelVfx = vfx[i];
		    
		    if (vfx[i]._symbolEffect) _symbolVfx = vfx[i];

		    if (vfx[i]._machineEffect) _machineVfx = vfx[i];
	    }

	    #endregion

	    #region Visual_change
	    //Symbols lost their special behaviour
		if (forceUpdate || oldSymbolVfx != _symbolVfx)
		{
			// Only active symbols are given the new symbol effect.
			for (int i = 0; i < _numTotalSymbols; i++)
		    {
			    if (_symbols[i].gameObject.activeSelf)
				    _symbols[i].SetVfx(_symbolVfx);
		    }
		}

		if (forceUpdate || (oldReelVfx != _reelVfx && _reelVfx._type != ReelSpinVFXConfiguration.ReelSpinVfxType.None))
		    UpdateReelVfx();
		
		if (forceUpdate || (oldMachineVfx != _machineVfx && _machineVfx._type != ReelSpinVFXConfiguration.ReelSpinVfxType.None))
		{
			if (UiManagerLights.instance != null)
				UiManagerLights.instance.SetMachineVfx(_machineVfx);
		}

		#endregion

		// With this flag, visible symbols are turned on, hidden ones off, and the reel speed is
		// zeroed.
		if (_symbolVfx != null && _symbolVfx._turnOnLandedSymbolsOnBlockStart)
		{
			for(int i = 0; i < _numTotalSymbols; ++i)
			{
				if (_symbols[i] as ReelSymbol3D is var symbol)
				{
					if (IsSymbolAtIndexVisible(i))
						symbol.TurnOn(false);
					else
						symbol.TurnOff(false);
				}
			}
			_reelSpeed = 0f;
		}
    }
    
    private void UpdateReelVfx()
    {
	    // Killing the old tween keeps only one tween writing the light colors.
	    if (_tbLightsTweener != null)		    
		    _tbLightsTweener.Kill();	    					

	    // Lights fall back to white when there is no reel effect or it does not use a color.
	    Color glow = _reelVfx != null && _reelVfx.UsesColor ? _reelVfx.GetColor() : Color.white;
	    var reelVfxType = _reelVfx != null ? _reelVfx._type : ReelSpinVFXConfiguration.ReelSpinVfxType.None;
	    if (reelVfxType == ReelSpinVFXConfiguration.ReelSpinVfxType.Rainbow)
	    {
		    //Rainbow
		    if (UiManagerLights.instance != null)
		    {
			    // ThemeSpin selects the reel rainbow texture; any other rainbow type uses the
			    // general rainbow texture. A missing texture leaves the previous one bound.
			    Texture2D rainbow = _reelVfx._rainbowType == ReelSpinVFXConfiguration.RainbowType.ThemeSpin
				    ? UiManagerLights.instance._reelsRainbow
				    : UiManagerLights.instance._rainbowTexture;

			    if (rainbow != null)
			    {
				    _tbGlowMaterial.SetTexture("_Rainbow", rainbow);
				    _tbBulbsMaterial.SetTexture("_Rainbow", rainbow);
				    _tbOverGlowMaterial.SetTexture("_Rainbow", rainbow);

			    }
		    }

		    _tbGlowMaterial.SetFloat("_RainbowMode", 1f);
		    _tbBulbsMaterial.SetFloat("_RainbowMode", 1f);
		    _tbOverGlowMaterial.SetFloat("_RainbowMode", 1f);

		    _tbGlowMaterial.SetFloat("_RainbowStart", _reelVfx._rainbowStart);
		    _tbBulbsMaterial.SetFloat("_RainbowStart", _reelVfx._rainbowStart);
		    _tbOverGlowMaterial.SetFloat("_RainbowStart", _reelVfx._rainbowStart);

		    _tbGlowMaterial.SetFloat("_RainbowSpeed", _reelVfx._rainbowSpeed);
		    _tbBulbsMaterial.SetFloat("_RainbowSpeed", _reelVfx._rainbowSpeed);
		    _tbOverGlowMaterial.SetFloat("_RainbowSpeed", _reelVfx._rainbowSpeed);
	    }
	    else
	    {
		    //Not rainbow
		    _tbGlowMaterial.SetFloat("_RainbowMode", 0f);
		    _tbBulbsMaterial.SetFloat("_RainbowMode", 0f);
		    _tbOverGlowMaterial.SetFloat("_RainbowMode", 0f);
	    }

	    // Anticipation materials copy the rainbow values just written to the glow material, so
	    // they match the lights; either material may be absent.
	    if(_reelVfx != null && _reelVfx._anticipationOn) {
			_anticipationDividerMaterial?.SetFloat("_RainbowMode", _tbGlowMaterial.GetFloat("_RainbowMode"));
			_anticipationLightsMaterial?.SetFloat("_RainbowMode", _tbGlowMaterial.GetFloat("_RainbowMode"));

			_anticipationDividerMaterial?.SetFloat("_RainbowStart", _tbGlowMaterial.GetFloat("_RainbowStart"));
			_anticipationLightsMaterial?.SetFloat("_RainbowStart", _tbGlowMaterial.GetFloat("_RainbowStart"));

			_anticipationDividerMaterial?.SetFloat("_RainbowSpeed", _tbGlowMaterial.GetFloat("_RainbowSpeed"));
			_anticipationLightsMaterial?.SetFloat("_RainbowSpeed", _tbGlowMaterial.GetFloat("_RainbowSpeed"));

			_anticipationEffect.SetActive(true);
		} else {
			_anticipationEffect.SetActive(false);
		}

	    #region TB


	    _glowColor = glow;
	    _overglowColor = glow;

	    //Hack to brighten lights
	    Color brightColor = glow;
	    // Each nonzero channel gains 0.5 and zero channels stay zero, so glow (0.2, 0, 0.8) gives
	    // bulbs (0.7, 0, 1.3).
	    if (brightColor.r > 0)
		    brightColor.r += 0.5f;
	    if (brightColor.g > 0)
		    brightColor.g += 0.5f;
	    if (brightColor.b > 0)
		    brightColor.b += 0.5f;

	    _bulbColor = brightColor;

	    // Shows the new colors at once and stops any blink coroutine before the pulse tween takes
	    // over.
	    TurnOn();
	    if (_blinkCor != null)
	    {
		    StopCoroutine(_blinkCor);
		    _blinkCor = null;
	    }


	    LoopType lType = LoopType.Yoyo;
	    float timeIni = 0, timeFin = -1;
	    // Blinking uses the effect's own curve and loop type, and reads _rainbowStart as the start
	    // delay and _rainbowSpeed as the loop duration.
	    if (reelVfxType == ReelSpinVFXConfiguration.ReelSpinVfxType.Blinking)
	    {
		    _reelVfxCurve = _reelVfx._curve;
		    lType = _reelVfx._loopType;
		    timeIni = _reelVfx._rainbowStart;
		    timeFin = _reelVfx._rainbowSpeed;
	    }
	    else
	    {
		    _reelVfxCurve = _tbLightPulse;
	    }

	    // An empty curve starts no tween, so the lights keep the steady colors TurnOn just set.
	    if (_reelVfxCurve.length > 0)
	    {
		    // The tween runs time from 0 to the curve's last key time; when timeFin is still -1
		    // the duration equals that time, so the curve plays at real speed, looping forever.
		    float ti = _reelVfxCurve.keys[_reelVfxCurve.length - 1].time;
		    if (timeFin == -1) timeFin = ti;
		    _tbLightsTweener = DOTween.To(() => 0, time =>
		    {
			    if (_isOn)
			    {
				    float light = _reelVfxCurve.Evaluate(time);
				    _tbGlowMaterial.SetColor("_Color", glow * light);
				    _tbBulbsMaterial.SetColor("_Color", brightColor * light);
				    _tbOverGlowMaterial.SetColor("_Color", glow * light);
			    }
		    }, ti, timeFin).SetLoops(-1, lType).SetDelay(timeIni);
	    }

	    #endregion
    }

    private void TurnOff()
    {
	    // Stores the current colors so a later TurnOn restores them, then dims bulbs to gray and
	    // glows to black.
	    _bulbColor = _tbBulbsMaterial.GetColor("_Color");
	    _glowColor = _tbGlowMaterial.GetColor("_Color");
	    _overglowColor = _tbOverGlowMaterial.GetColor("_Color");

	    _tbBulbsMaterial.SetColor("_Color", Color.gray);
	    _tbGlowMaterial.SetColor("_Color", Color.black);
	    _tbOverGlowMaterial.SetColor("_Color", Color.black);

		_anticipationEffect.SetActive(false);

		_isOn = false;
    }

    private void TurnOn()
    {
	    // Restores the stored colors; anticipation materials are tinted with the glow color only
	    // while the reel effect has anticipation on.
	    _tbBulbsMaterial.SetColor("_Color", _bulbColor);
	    _tbGlowMaterial.SetColor("_Color", _glowColor);
	    _tbOverGlowMaterial.SetColor("_Color", _overglowColor);

	    if(_reelVfx != null && _reelVfx._anticipationOn) {
			_anticipationDividerMaterial?.SetColor("_Color", _glowColor);
			_anticipationLightsMaterial?.SetColor("_Color", _glowColor);
		}

		_isOn = true;
    }

    #endregion
}
