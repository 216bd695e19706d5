/*
 * One border instance registers itself statically so any code can start or stop all its bubble
 * emitters. Awake starts with them stopped.
 */
using UnityEngine;

public class MermaidRichesBorder : MonoBehaviour
{
    static MermaidRichesBorder _instance;

    [SerializeField]
    ParticleSystem[] _bubbleEmitters;

    private void Awake()
    {
        _instance = this;

        EmitBubbles(false);
    }

    /// <summary>
    /// This needs an instance's Awake to have run. The most recently awakened instance is used.
    /// </summary>
    public static void EmitBubbles(bool emit)
    {
        for (int i = 0; i < _instance._bubbleEmitters.Length; i++)
        {
            if (emit)
            {
                _instance._bubbleEmitters[i].Play();
            }
            else
            {
                _instance._bubbleEmitters[i].Stop();
            }
        }
    }
}
