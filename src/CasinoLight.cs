/*
 * Set shows or hides the _on sprite and applies alpha to it even while hidden; _off is left
 * unchanged.
 */
using UnityEngine;
using ZENLANIX;

public class CasinoLight : MonoBehaviour
{
  public tk2dSprite _on;
  public tk2dSprite _off;

  //==========================================================================
  public void Set(bool status, float alpha = 1.0f)
  {
    _on.gameObject.SetActive(status);
    Color c = _on.color;
    c.a = alpha;
    _on.color = c;
  } // Set
} // CasinoLight
