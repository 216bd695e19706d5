/*
 * Moves a projectile along a curved 2D path to its target with an eased DOTween tween, then runs
 * the hit handling once.
 */
using UnityEngine;
using DG.Tweening;

public class CurvedProjectileAnimator : ProjectileAnimator
{
	private Sequence _seq = null;

	/// <summary>
	/// When true, the value from SetCurvePower replaces the random curve power that Animate would
	/// otherwise draw.
	/// </summary>
	private bool _curvePowerOvr = false;
	private float _curvePower = 0;

	public CurvedProjectileAnimator()
	{

	}


	/// <summary>
	/// Sets an override for the curve power.
	/// </summary>
	/// <param name="cp">Curve power as defined in DOTwenn.</param>
	public void SetCurvePower(float cp)
	{
		_curvePowerOvr = true;
		_curvePower = cp;
	}

	public override void Animate(Projectiles projectiles, Transform projT, Vector3 targetPos, Projectiles.ProjectileParams parms, System.Action onHit)
	{
		projectiles.AddNewParticle(projT.gameObject);
		// Example: with _curveVariation (0.5, 2) and no override, each call draws a power between
		// 0.5 and 2.
		var cp = _curvePowerOvr ? _curvePower : parms.GetRandomCurveVariation();
		// Both OnKill and OnComplete run this callback, so the flag limits set removal, onHit and
		// destruction to one run.
		bool ranOnComplete = false;
		var onComplete = new TweenCallback(() => 
		{
			if (ranOnComplete)
				return;
			ranOnComplete = true;
			projectiles.DoneWithParticle(projT.gameObject);

			if (onHit != null)
				onHit();
		
			if (parms._hasProjectileHelper)
			{
				var projHelper = projT.GetComponent<ProjectileHelper>();
				projHelper.OnHit();
			}
			if (parms._destroyOnHit)
				UnityEngine.Object.Destroy(projT.gameObject);

		});

		HelperMethods.DOCurvedMove2D(projT, targetPos, cp, parms._lifetime).SetEase(Ease.InOutQuad).OnKill(onComplete).OnComplete(onComplete);
	}
}
