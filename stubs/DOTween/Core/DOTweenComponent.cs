// Stand-in for DOTween (DG.Tweening.Core): the hidden updater, a component on its own object that
// advances every tween each frame. It is made again when needed after the engine destroyed it.
using System.Collections;
using UnityEngine;

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		static DOTweenComponent instance;
		static bool made;

		internal static DOTweenComponent Ensure()
		{
			if (instance == null)
			{
				// Destroyed with everything else: the tweens of that world go with it.
				if (made) DOTween.Clear();
				GameObject go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<DOTweenComponent>();
				made = true;
			}
			return instance;
		}

		void Update()
		{
			if (instance != this) return;
			DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
		}

		internal static YieldInstruction WaitFor(Tween t)
		{
			return Ensure().StartCoroutine(WaitForCompletion(t));
		}

		static IEnumerator WaitForCompletion(Tween t)
		{
			while (t.active && !t.isComplete)
			{
				yield return null;
			}
		}
	}
}
