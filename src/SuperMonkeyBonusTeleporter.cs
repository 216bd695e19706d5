/*
 * A trigger zone that parks any entering ball at its start point and relaunches it after a second;
 * colliders without a ball component are ignored.
 */
using UnityEngine;

public class SuperMonkeyBonusTeleporter : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        SuperMonkeyBonusBall ball = other.gameObject.GetComponent<SuperMonkeyBonusBall>();
        if(ball != null)
        {
            ball.TeleportToTop();
        }
    }
}
