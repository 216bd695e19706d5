using UnityEngine;

/// <summary>
/// Dims the slot machine's bet buttons while they can't be used and brings them back; the slot
/// machine uses it instead of greying the max bet button when the theme has one.
/// </summary>
public class CustomButtonDimBehaviour : MonoBehaviour
{
	public static CustomButtonDimBehaviour _instance;

	public tk2dFcButtonWrapper[] _buttons;
	public GameObject[] _dimObjects;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// True makes every button usable and hides the dim objects; false dims them.
	/// </summary>
	public void SetAll(bool normal)
	{
		foreach (tk2dFcButtonWrapper button in _buttons)
		{
			if (button != null)
			{
				button.Interactable = normal;
			}
		}
		foreach (GameObject dim in _dimObjects)
		{
			if (dim != null)
			{
				dim.SetActive(!normal);
			}
		}
	}
}
