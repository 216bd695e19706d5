/*
 * Replaces a texture property on each listed material when the component wakes, and puts the
 * earlier texture back when it is destroyed.
 */
using UnityEngine;

using System;

public class MaterialMachineSwap : MonoBehaviour
{
   [Serializable]
   public class SwapInfo
   {
      public Material _mat;
      public string _prop = "_MainTex";
      public Texture2D _newTexture;
      private Texture2D _original;

      /// <summary>
      /// Stores the texture currently on _prop before replacing it; Restore writes back whatever
      /// this stored, so it relies on Swap having run first.
      /// </summary>
      public void Swap() {
         _original = (Texture2D)_mat.GetTexture(_prop);
         _mat.SetTexture(_prop, _newTexture);
      }

      public void Restore() {
         _mat.SetTexture(_prop, _original);
      }
   }

   public SwapInfo[] _swaps;

	void Awake () {
	   //Swaps are applied on Awake.
	   for (int i = 0; i < _swaps.Length; i++) {
         _swaps[i].Swap();
	   }
	}

	void OnDestroy() {
	   //Swaps are restored on Destroy.
	   for (int i = 0; i < _swaps.Length; i++) {
         _swaps[i].Restore();
	   }
	}
}
