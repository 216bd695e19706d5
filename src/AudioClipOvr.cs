/*
 * Serializable override wrapper that lets an AudioClip replace a base audio setting.
 */
using UnityEngine;

[System.Serializable]
public class AudioClipOvr : OverrideField<AudioClip> 
{
    public AudioClipOvr() : base() { }
    public AudioClipOvr(AudioClip val) : base(val) { }
}
