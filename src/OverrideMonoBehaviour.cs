using UnityEngine;


/// <summary>
/// Generic class that enables loading behavior override data / scripts
/// </summary>
public class OverrideMonoBehaviour<T> : MonoBehaviour
{
	
}
