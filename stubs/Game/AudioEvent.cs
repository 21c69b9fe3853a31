// Stand-in for the game's sound effect description: a clip with its volume and pitch range, played
// once through a copy of an audio source.
using UnityEngine;

public struct AudioEvent
{
    public AudioClip Clip;
    public float Volume;
    public float PitchMin;
    public float PitchMax;

    public static AudioEvent Default => new() { Volume = 1f, PitchMin = 1f, PitchMax = 1f };

    public void SpawnAndPlayOneShot(AudioSource prefab, Vector3 position)
    {
        if (Clip == null || prefab == null) return;
        var source = Object.Instantiate(prefab, position, Quaternion.identity);
        source.clip = Clip;
        source.volume = Volume;
        source.Play();
    }
}
