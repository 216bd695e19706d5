/*
 * Drives a progress bar along X or Y by tweening a marker transform between _BarMin and _BarMax
 * and resizing a reference Image and a fill transform to match. SetValue takes a fraction of the
 * min-to-max distance, and IncreaseBar converts a raw step into that fraction. In FadeInFadeOut
 * style, each SetValue zeroes the outline intensity of the Image's material and pulses it back up
 * and down. OnDestroy restores the intensity read in Awake. After each set, the listed objects are
 * switched off and on again.
 */
using UnityEngine;
using DG.Tweening;
public class SD_ProgressBar : MonoBehaviour {
	public enum BarLayout {Horizontal,Vertical};
	public enum FXBarStyle {AllwaysVisible,FadeInFadeOut};
	public BarLayout _BarLayoutMode;
	public FXBarStyle _FXBarStyle;

	[Header("FX GameObjects")]
	public Transform _BarMin;

	public Transform _BarMax;

	public Transform _RefValue;

	public Transform _BarFillStars;

	[Header("Reference Image Bar")]
	public GameObject _SpriteOutlineMaskGameObject;

	[Header("ReactivateObjects")]
	public GameObject[] _ReactivateObjects;
	private UnityEngine.UI.Image _image;
	/// <summary>
	/// Outline intensity read in Awake; it is the peak of each pulse and the value restored on
	/// destroy.
	/// </summary>
	private float _maxIntensity;

	[Header("Tween settings")]
	public float _easeTime=0.5f;
	public Ease _easeType=Ease.Linear;

	public float _easeTimeShader=0.5f;
	public Ease _easeTypeShader=Ease.Linear;
	private Vector3 _barFillStartsOriginalPos;

	private Material _originalMaterial;
	private RectTransform _RefBarImage;

	void Awake () {
		_RefBarImage=_SpriteOutlineMaskGameObject.GetComponent<RectTransform>();
		_image=_SpriteOutlineMaskGameObject.GetComponent<UnityEngine.UI.Image>();
		_originalMaterial=_image.material;
		// The Image's material must expose an _OutlineIntensity float.
		_maxIntensity=_originalMaterial.GetFloat("_OutlineIntensity");


		if(_BarFillStars!=null){
			_barFillStartsOriginalPos=_BarFillStars.transform.localPosition;
		}

		if(_FXBarStyle==FXBarStyle.FadeInFadeOut)
			hideFX();
	}
	void OnDestroy () {
	if(_FXBarStyle==FXBarStyle.FadeInFadeOut)
		_originalMaterial.SetFloat("_OutlineIntensity",_maxIntensity);
	}
	public void SetValue (float amount,bool immediate=false,bool showVfxOverride=true) {
		if(_FXBarStyle==FXBarStyle.FadeInFadeOut){
			hideFX();
			// Hidden here and shown again below only when showVfxOverride is set and the new
			// length is positive, so amount 0 leaves it hidden.
			_RefBarImage.gameObject.SetActive(false);
			ChangeProgressShaderIntensity( _maxIntensity);
		}
		// Converts the fraction to a length, e.g. min x -100 and max x 100 give 200, and amount
		// 0.25 gives 50.
		float newValue=amount*getMaxValue();
		if(showVfxOverride && newValue>0)
			_RefBarImage.gameObject.SetActive(true);

		float finalEaseTime=_easeTime;
		if(immediate)
			finalEaseTime=0f;


		if(_BarLayoutMode==BarLayout.Horizontal){
			// Scaled by the reference image's x scale, e.g. 50 at scale 0.5 becomes 25; the scaled
			// length drives the marker, fill and image size alike.
			newValue=newValue*_RefBarImage.localScale.x;
			_RefValue.DOLocalMove(
				new Vector3(_BarMin.transform.localPosition.x+newValue,
					_RefValue.transform.localPosition.y,
					_RefValue.transform.localPosition.z),finalEaseTime
			).SetEase(_easeType);


			_BarFillStars.DOLocalMoveX(
				_barFillStartsOriginalPos.x+newValue/2-newValue,
				finalEaseTime
			).SetEase(_easeType);

			_BarFillStars.DOScaleX(
				newValue,finalEaseTime
			).SetEase(_easeType);

			// Outside play mode the marker and image size are set directly, while the fill tweens
			// are still created.
			if(Application.isPlaying)
				_RefBarImage.DOSizeDelta(new Vector2(newValue,_RefBarImage.rect.height),finalEaseTime).SetEase(_easeType);
			else{
				_RefValue.transform.localPosition=new Vector3(_BarMin.transform.localPosition.x+newValue,
					_RefValue.transform.localPosition.y,
					_RefValue.transform.localPosition.z);
				_RefBarImage.sizeDelta=new Vector2(newValue,_RefBarImage.rect.height);
			}
			
		}else{

			newValue=newValue*_RefBarImage.localScale.y;

			_RefValue.DOLocalMove(
				new Vector3(_RefValue.transform.localPosition.x,
					_BarMin.transform.localPosition.y+newValue,
					_RefValue.transform.localPosition.z),finalEaseTime
			).SetEase(_easeType);


			_BarFillStars.DOLocalMoveY(
				_barFillStartsOriginalPos.y+newValue/2-newValue,
				finalEaseTime
			).SetEase(_easeType);

			_BarFillStars.DOScaleY(
				newValue,finalEaseTime
			).SetEase(_easeType);

			if(Application.isPlaying)
				_RefBarImage.DOSizeDelta(new Vector2(_RefBarImage.rect.width,newValue),finalEaseTime).SetEase(_easeType);
			else{
				_RefValue.transform.localPosition=new Vector3(_RefValue.transform.localPosition.x,
					_BarMin.transform.localPosition.y+newValue,
					_RefValue.transform.localPosition.z);
				_RefBarImage.sizeDelta=new Vector2(_RefBarImage.rect.width,newValue);
			}
			
		}

		ReactivateObjects();
	}
	void ReactivateObjects () {
		// Turning each object off then on reruns its disable and enable callbacks, replaying any
		// effect started on enable.
		foreach (GameObject g in _ReactivateObjects) {
			g.SetActive(false);
			g.SetActive(true);
		}
	}
	void hideFX () {
		
		if(_originalMaterial!=null)
			_originalMaterial.SetFloat("_OutlineIntensity",0f);
		foreach (GameObject g in _ReactivateObjects) {
			g.SetActive(false);
		}
	}
	float getPercentBar () {
		float minX,maxX,localX;
		if(_BarLayoutMode==BarLayout.Horizontal){
			minX=_BarMin.transform.localPosition.x;
			maxX=_BarMax.transform.localPosition.x;
			localX=_RefValue.transform.localPosition.x;
		}else{
			minX=_BarMin.transform.localPosition.y;
			maxX=_BarMax.transform.localPosition.y;
			localX=_RefValue.transform.localPosition.y;
		}
		// The result is not clamped; a marker past either end gives a value outside 0..1, and
		// equal min and max divide by zero.
		return (localX-minX)/(maxX-minX);
	}
	float getPercentBar (float value) {
		
		float minX,maxX;
		if(_BarLayoutMode==BarLayout.Horizontal){
			minX=_BarMin.transform.localPosition.x;
			maxX=_BarMax.transform.localPosition.x;
		}else{
			minX=_BarMin.transform.localPosition.y;
			maxX=_BarMax.transform.localPosition.y;
		}
		return (value-minX)/(maxX-minX);
	}
	float getMaxValue () {
		float bigger;
		if(_BarLayoutMode==BarLayout.Horizontal){
			bigger=_BarMax.transform.localPosition.x-_BarMin.transform.localPosition.x;
		}else{
			bigger=_BarMax.transform.localPosition.y-_BarMin.transform.localPosition.y;
		}
		return bigger;
	}
	public void IncreaseBar (float value) {
		float nextValue=0;
		if(_BarLayoutMode==BarLayout.Horizontal){
			nextValue=_RefValue.transform.localPosition.x+value;
		}else{
			nextValue=_RefValue.transform.localPosition.y+value;
		}
		// E.g. min -100, max 100, marker at 0 and value 50 give a next position of 50, a fraction
		// of (50+100)/200 = 0.75, clamped to 0..1.
		SetValue(Mathf.Clamp(getPercentBar(nextValue),0,1));
	}
	public void ResetBar () {
		// 0.01 rather than 0 keeps the new length positive (when max exceeds min), so the
		// reference image is shown.
		SetValue(0.01f,false,true);
	}
	public void ChangeProgressShaderIntensity (float value) {
		// Two Yoyo loops go to the value and back to the current intensity; after hideFX zeroes
		// it, this pulses 0 to max to 0.
		_originalMaterial.DOFloat (value, "_OutlineIntensity", _easeTimeShader).SetEase(_easeTypeShader).SetLoops (2,LoopType.Yoyo);
	}
}
