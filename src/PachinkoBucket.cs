/*
 * A pachinko bucket, also active in edit mode, that holds and awards a coin value. Start sets the
 * z positions of its "front" and "num coins" children. SpewCoins, which the ball calls in lights
 * mode, awards _coinValueAfterMultiplier: HIGH buckets explode the spew pile toward the credit
 * balance and add the coins, other buckets add them and run a spew loop from the bucket.
 * SetCoinValue and SetCoinValueString set the awarded amount and its label separately.
 * PlayHueShiftEffect animates both hue layers when a ball lands.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[ExecuteInEditMode]
public class PachinkoBucket : PachinkoPegGroupObject
{
	#region Public Members

    /// <summary>
    /// Values double as indices into a three-clip bucket sound array in PachinkoBall.
    /// </summary>
    public enum BucketValue
    {
        LOW = 0,
        MEDIUM = 1,
        HIGH = 2
    }
	
	public float _coinValue;
    public BucketValue _bucketValue;
    public tk2dSprite _top;
    public tk2dSprite _bottom;
    public tk2dFcHueShift _frontHue;
    public tk2dFcHueShift _backHue;

    public SD_MaterialFX[] _animatedMaterials;

    [HideInInspector]
    public ObscuredDouble _coinValueAfterMultiplier;

    public TextBoxProxy _coinValueText; // top part of the bucket

    // Prefab used when a ball falls into the bucket
    public GameObject _ballInBucketParticlePrefab;

    // Bucket tint color
    public Color _bucketTintColor;

	#endregion

    #region Methods

    public override void Awake()
	{
        base.Awake();
	}

    void Start()
    {
        Transform front = _t.FindChild("front");
        Transform num = _t.FindChild("num coins");

        // Front sits at z -190, or -191 when there is no "num coins" child; that child is placed
        // at -200.
        float new_front_z = -190;

        // Without a "front" child nothing is repositioned, not even "num coins".
        if (front == null)
        {
            return;
        }

        if (num == null)
        {
            new_front_z = -191;
        }

        Vector3 pos = front.localPosition;
        pos.z = new_front_z;
        front.localPosition = pos;
        
        if (num != null)
        {
            pos = num.localPosition;
            pos.z = -200;
            num.localPosition = pos;
        }
    }

	public void SpewCoins()
	{
        PachinkoGame game = PachinkoGame.instance;

        // PACHBONUSREQ.3.7 Award coins
        if (_bucketValue == BucketValue.HIGH)   // award through game's spew system
        {
            /////////////////////////////////////////
            // PACHBONUSREQ.3.7 Award coins
            SpewManager.instance._pile.SetTarget(game._totalCoinsCreditBalance._coinTarget.position);
            SpewManager.instance._pile.Explode(1f, transform.position, "FSW", int.MaxValue);	
			PachinkoGame.instance.AddCoins(_coinValueAfterMultiplier, true);
        }
		else
		{
            // Both branches add the same _coinValueAfterMultiplier; they differ in the spew effect
            // and in AddCoins' second argument.
            PachinkoGame.instance.AddCoins(_coinValueAfterMultiplier, false);
            SpewManager.instance.SpewCoinsLoop(0.5f, transform,  Vector3.zero, game._totalCoinsCreditBalance,
													Vector3.zero, _coinValueAfterMultiplier);
		}
	}

    public void SetCoinValue(double val)
    {
        _coinValueAfterMultiplier = val;
    }

    public void SetCoinValueString(string val)
    {
        if (_coinValueText != null)
        {
            _coinValueText.text = val;
        }
    }


    // Called from ball when it enters the bucket.
    internal void PlayHueShiftEffect()
    {
        // Both hue components must be assigned; with only one, neither animates.
        if (_backHue != null && _frontHue != null)
        {
            _backHue.Animate(1f);
            _frontHue.Animate(1f);
        }
    }

    #endregion
}
