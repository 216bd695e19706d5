// Stand-in for Unity's UnityEngine.Animator: with no controller to run, it keeps the parameters and
// triggers it is given and the state it was told to play; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; internal set; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
		readonly HashSet<int> _triggers = new HashSet<int>();
		AnimatorStateInfo _state;

		public float speed { get; set; } = 1f;

		// Unity's hash of a state or parameter name: the CRC-32 of its characters.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return (int)~crc;
		}

		public void SetTrigger(string name) { _triggers.Add(StringToHash(name)); }
		public void ResetTrigger(string name) { _triggers.Remove(StringToHash(name)); }

		public void SetBool(string name, bool value) { _parameters[StringToHash(name)] = value; }
		public void SetInteger(string name, int value) { _parameters[StringToHash(name)] = value; }
		public void SetFloat(string name, float value) { _parameters[StringToHash(name)] = value; }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			_state = new AnimatorStateInfo { fullPathHash = stateNameHash };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return _state;
		}
	}
}
