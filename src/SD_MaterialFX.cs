/*
 * Animates one shader property on a private copy of the material of its Renderer or UI Image,
 * using DOTween. The property can be a float, a color, or texture tiling and offset. Init destroys
 * any previous copy, clones and reassigns the material, and caches the property's ID and original
 * value. SetValue applies the start value, then tweens toward the end value. For an Image,
 * UpdateImageMaterial runs on each tween update so the UI shows the changed material. Repeating
 * and hiding follow the same flag-and-coroutine scheme as the transform effect, and OnDestroy
 * releases the copied material.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
public class SD_MaterialFX : MonoBehaviour {
	public enum Mode {Float,Float4,TextureAnimation}
	public Mode _Mode;

	public enum HideMode {Hide,Destroy}
	public HideMode _HideMode;

	public enum OnDuplicate {Restart,Ignore}
	public OnDuplicate _OnDuplicate;

	public string _FXName="Fade In";
	public float _delayStartingTime=0;
	public int _nTimes=1;
	public string _propertyName="_Color";

	public float _startValue=0;
	public float _endValue=0;
	public float _randomFloatMin=0;
	public float _randomFloatMax=0;

	public bool _randomFloatEnabled=false;
	public bool _overrideStartValue=false;
	public bool _overrideEndValue=false;

	/// <summary>
	/// The per-instance copy made in Init; stays null when the object has neither a Renderer nor an
	/// Image.
	/// </summary>
	[HideInInspector]public Material _material;
	private int _propertyID;
	private float _originalValue;
	private Color _originalColor;
	private Vector2 _originalTextureOffset;
	private Vector2 _originalTextureTile=Vector2.one;
	public Vector2 _overrideTexture;
	public Vector2 _overrideTextureOffset=new Vector2(1f,0f);
	public Vector2 _overrideTextureOffsetTo=new Vector2(-1f,0f);
	public Vector2 _overrideTextureTile;
	public Vector2 _overrideTextureTileTo;

	public Color _startColor=Color.white;
	public Color _endColor=Color.white;

	public bool _TextureOffsetEnabled=true;
	public bool _TextureTileEnabled=false;

	public bool _playOnAwake=true;
	public float _playEvery=0f;
	public float _playEveryRandom=0f;
	private bool _isReadyForApply=false;

	private Tween _myTween;
	[Header("Tween settings")]
	public float _easeTime=0.5f;
	public Ease _easeType=Ease.Linear;
	public LoopType _loopType=LoopType.Yoyo;

	private Image _image;

	void Awake () {
		// Cleared so the OnDestroy call inside Init has nothing to destroy on first
		// initialization, even if a reference was serialized.
		_material=null;
		Init();
	}

	void OnEnable () {
		if(_playOnAwake)
			SetValue();
	}

	void OnDisable () {
		// A repeat wait cut short by deactivation is re-armed, so the periodic replay resumes on
		// reactivation.
		if(_material!=null)
			_isReadyForApply=true;
	}

	void Update () {
		if(_isReadyForApply){
			// With no repeat interval the first Update just clears the flag; only OnEnable plays
			// the effect again.
			if(_playEvery+_playEveryRandom<=0){
				_isReadyForApply=false;
				return;
			}
			StartCoroutine(WaitForNextApply());
		}
	}
	void OnDestroy () {
		if(_material!=null)
			Destroy(_material);
	}
	IEnumerator WaitForNextApply () {
		_isReadyForApply=false;
		SetValue();
		yield return new WaitForSeconds(_playEvery+Random.Range(0,_playEveryRandom));
		_isReadyForApply=true;
	}		
	public void Init () {

		// Releases the copy from any earlier Init so repeated calls do not leave orphaned
		// materials.
		OnDestroy();
		Renderer _myRenderer=gameObject.GetComponent<Renderer> ();
		if(_myRenderer==null){
			Image _myImage=gameObject.GetComponent<Image>();
			if(_myImage==null){
				ZENLANIX.Debug.LogWarning("BRINENOR MaterialFX in "+gameObject.name+" could not find a Renderer or and Image to do their magic.",this);
				return;
			}
			_image=_myImage;
			// Copying keeps the tweened values from affecting other objects that use the same
			// material.
			_material=new Material (_myImage.material);
			_myImage.material=_material;
		}else{

			_material=new Material (_myRenderer.sharedMaterial);
			_myRenderer.sharedMaterial=_material;
		}

		// The ID serves direct Get/Set calls, while the tweens and texture calls address the
		// property by _propertyName.
		_propertyID=Shader.PropertyToID(_propertyName);

		switch (_Mode) {
			case Mode.Float:
				_originalValue=_material.GetFloat (_propertyID);
				break;
			case Mode.Float4:
				_originalColor=_material.GetColor (_propertyID);
				break;
			case Mode.TextureAnimation:
				_originalTextureOffset=_material.GetTextureOffset(_propertyName);
				_originalTextureTile=_material.GetTextureScale(_propertyName);
				break;
			default:
				break;
		}
		_isReadyForApply=true;
	}
	public void Hide () {
		SetValue();
		StartCoroutine(WaitFXandHide(_easeTime));
	}
	IEnumerator WaitFXandHide (float seconds) {
		if(_loopType==LoopType.Yoyo)
			seconds=seconds*2;
		if(_nTimes>1)
			seconds=seconds*_nTimes;
		seconds+=_delayStartingTime;
		yield return new WaitForSeconds(seconds);
		if(_HideMode==HideMode.Hide)
			gameObject.SetActive(false);
		else
			Destroy(gameObject);
	}
	public void SetValue () {
		// Only an active, playing tween counts as a duplicate; Ignore returns without touching it,
		// Restart kills it and starts over.
		if(_myTween!=null && _myTween.IsActive()&& _myTween.IsPlaying()){
			switch (_OnDuplicate) {
				case OnDuplicate.Restart:
					_myTween.Kill();
					break;

				case OnDuplicate.Ignore:
					return;
				}
		}
		switch (_Mode) {
			case Mode.Float: 
				if(_overrideStartValue)
					_material.SetFloat (_propertyID, _startValue);
				else
					_material.SetFloat (_propertyID, _originalValue);

				UpdateImageMaterial();

				// When both overrides are set and equal, no tween is started; the start value has
				// still been applied.
				if(_overrideEndValue && _overrideStartValue && _endValue==_startValue)
					break;

				if(_overrideEndValue)
					ChangeMaterialParameter(_endValue);
				else
					ChangeMaterialParameter( _originalValue);

				break;

			case Mode.Float4: 
				if(_overrideStartValue)
					_material.SetColor (_propertyID, _startColor);
				else
					_material.SetColor (_propertyID, _originalColor);
				UpdateImageMaterial();

				if(_overrideEndValue && _overrideStartValue && _endColor==_startColor)
					break;


				if(_overrideEndValue)
					ChangeMaterialParameter(_endColor);
				else
					ChangeMaterialParameter( _originalColor);

				break;

			case Mode.TextureAnimation: 
				ChangeTextureUV();
				break;
				
			default:
				break;
		}
	}
	public void ChangeTextureUV () {

		int finalLoops=_nTimes;
		if(_loopType==LoopType.Yoyo){
			finalLoops=finalLoops*2;
		}
		// With tiling and offset both enabled, both tweens run but _myTween ends up holding the
		// offset one, so the duplicate check in SetValue sees only that tween.
		if(_TextureTileEnabled){
			_material.SetTextureScale(_propertyName, _overrideTextureTile);

			_myTween=_material.DOTiling (_overrideTextureTileTo, _propertyName, _easeTime).SetEase(_easeType).SetLoops (finalLoops,_loopType).SetDelay(_delayStartingTime);
			if(_image!=null)
				_myTween.OnUpdate (UpdateImageMaterial);
		}
		if(_TextureOffsetEnabled){
			_material.SetTextureOffset(_propertyName, _overrideTextureOffset);
		
			_myTween=_material.DOOffset (_overrideTextureOffsetTo, _propertyName, _easeTime).SetEase(_easeType).SetLoops (finalLoops,_loopType).SetDelay(_delayStartingTime);
			if(_image!=null)
				_myTween.OnUpdate (UpdateImageMaterial);
		}
	}
	public void ChangeMaterialParameter (float value) {

		int finalLoops=_nTimes;
		// Each Yoyo cycle is two DOTween loops, so _nTimes 3 becomes 6.
		if(_loopType==LoopType.Yoyo){
			finalLoops=finalLoops*2;
		}
		_myTween=_material.DOFloat (value, _propertyName, _easeTime).SetEase(_easeType).SetLoops (finalLoops,_loopType).SetDelay(_delayStartingTime);

		if(_image!=null)
			_myTween.OnUpdate (UpdateImageMaterial);
	}
	public void ChangeMaterialParameter (Color value) {

		int finalLoops=_nTimes;
		if(_loopType==LoopType.Yoyo){
			finalLoops=finalLoops*2;
		}
		_myTween=_material.DOColor (value, _propertyName, _easeTime).SetEase(_easeType).SetLoops (finalLoops,_loopType).SetDelay(_delayStartingTime);

		if(_image!=null)
			_myTween.OnUpdate (UpdateImageMaterial);
	}
	/// <summary>
	/// Marks the material dirty and toggles the Image's enabled state so the UI redraws with the
	/// material's current values.
	/// </summary>
	void UpdateImageMaterial () {
		if(_image!=null){
			_image.SetMaterialDirty();
			_image.enabled=false;
			_image.enabled=true;
		}
	}

}
