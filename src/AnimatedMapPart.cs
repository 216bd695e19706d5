/*
 * Keeps a static registry of every awakened part, each with its Spine skeletons and their starting
 * animation names. Any instance with _controlAll set picks a random part within an x range on a
 * shared countdown and replays its animations. It then waits the longer of the played length plus
 * half a second and a random delay before the next pick.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimatedMapPart : MonoBehaviour
{
	private static List<AnimatedMapPart> _allAnimatedParts = new List<AnimatedMapPart>();

	private List<string> _startAnim = new List<string>();

	private SkeletonAnimation[] _anim;

	public bool _controlAll = false;

	public bool _isSmallAnimation = false;

	private static float _timeSinceLastPlay;

	public Transform t { get; private set; }

	private void Awake()
	{
		t = transform;

		_allAnimatedParts.Add(this);

		_anim = GetComponentsInChildren<SkeletonAnimation>();
		foreach (SkeletonAnimation a in _anim)
		{
			string n = a.AnimationName;
			_startAnim.Add(n);
		}
	}

	void Update()
	{
		if (_controlAll)
		{
			_timeSinceLastPlay -= Time.deltaTime;

			bool animateClose = false;

			float playTime = 0;
			if (_timeSinceLastPlay <= 0)
			{
				int i = 0;
				while (i < 30)
				{
					// Null entries are removed when picked and don't use up an attempt; only
					// off-range picks count, so the loop stops after 30 misses or one play.
					int playedObject = UnityEngine.Random.Range(0, _allAnimatedParts.Count);
					if (_allAnimatedParts[playedObject] == null)
					{
						_allAnimatedParts.RemoveAt(playedObject);
					}
					else
					{
						if (_allAnimatedParts[playedObject].t.position.x <= -200 || _allAnimatedParts[playedObject].t.position.x >= 1000)
						{
							i++;
							continue;
						}

						playTime = _allAnimatedParts[playedObject].Play();
						break;
					}
				}
  
				float animationDelay = 0;
				if (animateClose)
				{
					animationDelay = UnityEngine.Random.Range(2, 3);
				} else
				{
					// The integer overload excludes its maximum, so this gives 2 to 6 whole
					// seconds.
					animationDelay = UnityEngine.Random.Range(2, 7);
				}
				// For example, a 1.2 s play with a 4 s delay waits 4 s, and an 8 s play waits 8.5
				// s.
				_timeSinceLastPlay = Mathf.Max(playTime + 0.5f, animationDelay);
			}
		}
	}

	public float Play()
	{
		float playTime = 0;
		for (int i = 0; i < _anim.Length; ++i)
		{
			SkeletonAnimation a = _anim[i];
			if (a != null && a.state != null)
			{
				// A running track is rewound to its start; otherwise the stored starting animation
				// is queued, and the longest duration across the skeletons is returned.
				Spine.TrackEntry old = a.state.GetCurrent(0);
				if (old != null)
				{
					old.Time = 0;

					playTime = Mathf.Max(playTime, old.animation.duration);
				}
				else if (!string.IsNullOrEmpty(_startAnim[i]))
				{
					Spine.TrackEntry f = a.state.AddAnimation(0, _startAnim[i], false, 0);

					playTime = Mathf.Max(playTime, f.animation.duration);
				}
			}
		}
		return playTime;
	}

}
