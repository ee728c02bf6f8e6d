/*
 * Plays effects as one-shots on one AudioSource and a looping footstep clip on a second, both
 * added in Start, so calls must wait until Start has run; the SE setting is read on each play, not
 * cached.
 */
using UnityEngine;

/// <summary>
/// Sound effects, silent while the SE setting is off.
/// </summary>
public class SE : MonoBehaviour
{
    public static SE se;

    AudioSource source;
    AudioSource footstep;

    void Awake()
    {
        se = this;
    }

    void Start()
    {
        source = gameObject.AddComponent<AudioSource>();
        footstep = gameObject.AddComponent<AudioSource>();
        footstep.loop = true;
        footstep.clip = Assets.assets.footstepSE;
    }

    public void Play(AudioClip clip, float volume, float pitch)
    {
        if (!User.user.se) return;

        source.pitch = pitch;
        source.PlayOneShot(clip, volume);
    }

    public void PlayFootStep()
    {
        if (!User.user.se || footstep.isPlaying) return;

        footstep.Play();
    }

    public void StopFootStep()
    {
        footstep.Stop();
    }
}
