/*
 * Places a ball at this object's position just before that ball spawns. It finds the bonus game on
 * enable and subscribes to the spawn event of the ball picked by _ballId.
 */
using UnityEngine;

public class SuperMonkeyBallSpawner : MonoBehaviour {
  public int _ballId;
  SuperMonkeyBonus _bonus;
  
  void OnEnable() {
    if( _bonus == null ) {
      _bonus = transform.GetComponentInParent<SuperMonkeyBonus>();
    }
    if( _bonus == null ) {
      // Falls back to the first bonus found in the scene when no parent has one.
      _bonus = FindObjectsOfType<SuperMonkeyBonus>()[0];
    }
    
    // The subscription added here is removed in OnDisable, so a disabled spawner no longer moves
    // its ball.
    _bonus._balls[_ballId]._onBeforeSpawn += OnBallSpawn;
  }
  
  void OnDisable() {
    _bonus._balls[_ballId]._onBeforeSpawn -= OnBallSpawn;
  }

  void OnBallSpawn(SuperMonkeyBonusBall ball) {
    ball.transform.position = transform.position;
  }
}
