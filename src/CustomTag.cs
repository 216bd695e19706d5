/*
 * Unity component that gives its GameObject a primary and a secondary string tag.
 */
using UnityEngine;

public class CustomTag : MonoBehaviour
{
    public string _tag;
    public string _secondaryTag;
}
