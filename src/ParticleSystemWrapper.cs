/*
 * Holds a reference to a ParticleSystem so that other components can reach it.
 */
using UnityEngine;
using Sirenix.OdinInspector;



public class ParticleSystemWrapper : MonoBehaviour
{
    public ParticleSystem _particles;
}
