/*
 * Turns the object by a fixed Euler step on every physics tick.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour {
  Transform _t;
  public Vector3 _rotation;

  void Start() {
    _t = transform;
  }

  void FixedUpdate() {
    _t.Rotate(_rotation);
  }
}
