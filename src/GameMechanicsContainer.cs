/*
 * Exposes the most recently awakened container through a static instance.
 */
using UnityEngine;

public class GameMechanicsContainer : MonoBehaviour
{
    public static GameMechanicsContainer instance;

    void Awake()
    {
        instance = this;
    }
}
