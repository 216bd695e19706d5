/*
 * Init hooks the two buttons to the environment's close and overall camera views; each call adds
 * another pair of listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class PinballDebugUI : MonoBehaviour
{
	public Button						_closeLook;
	public Button						_ovarallLook;

	PinballEnvironment					_env;

	public void Init(PinballEnvironment env)
	{
		_env = env;
		
		_closeLook.onClick.AddListener(() => _env._cameras.LookClose());
		_ovarallLook.onClick.AddListener(() => _env._cameras.LookOverall());
	}
}
