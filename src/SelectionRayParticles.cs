/*
 * Aims a ray effect from its parent's origin at a chosen prize and colours it from that prize.
 */
using UnityEngine;
using System;

public class SelectionRayParticles : MonoBehaviour
{
    public ParticleSystem _baseRay;
    public ParticleSystem _secondaryRay;
    public SpriteRenderer _baseRaySpite;

    const float ANGLE_ADJUSTMENT_FOR_RAY_WIDTH = 6f;
    const float ANGLE_ADJUSTMENT_FOR_PARTICLE_START_ROTATION = -90;

    private const float LENGTH_SCALE_MIN = 2f;
    private const float LENGTH_SCALE_MAX = 3f;

    public void SetUpSelectionRay(LightsSelectionPrize selectedPrize, float currentSpinSpeed, bool staticColors, bool leadingRay = false)
    {
        Vector3 selectionPrizePosition = selectedPrize.transform.parent.localPosition;
        // Distance of the prize's parent from the local origin; the sprite is stretched to 0.75 of
        // it in length and 0.5 of it in width.
        float distFromOrigin = (float)Math.Sqrt(Math.Pow(selectionPrizePosition.x, 2) + Math.Pow(selectionPrizePosition.y, 2));
        _baseRaySpite.transform.localScale = new Vector3(distFromOrigin * 0.75f, distFromOrigin * 0.5f, 1);
        // Asin only gives -90 to 90 degrees, so prizes on the left are mirrored: (-1, 1) gives 45,
        // then -45 - 180 = -225, the same direction as 135.
        float angle = (float)Math.Asin(selectionPrizePosition.y/distFromOrigin);
        angle *= Mathf.Rad2Deg;
        if(selectionPrizePosition.x < 0)
        {
            angle *= -1;
            angle -= 180;
        }

        transform.localRotation = Quaternion.Euler(transform.localRotation.x, transform.localRotation.y, angle);
        transform.position = selectedPrize.transform.position;

        if (!staticColors)
        {
            _baseRaySpite.color = selectedPrize._primaryRayColor;
        }

        // A leading ray overrides any colour with the prize's primary colour at 0.25 alpha.
        if(leadingRay)
        {
            _baseRaySpite.color = new Color(selectedPrize._primaryRayColor.r, selectedPrize._primaryRayColor.g, selectedPrize._primaryRayColor.b, 0.25f);
        }
    }
}
