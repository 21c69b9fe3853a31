// Stand-in for the game's needolin loop override: starts the loop clip it gets on the given source.
using System.Runtime.CompilerServices;
using UnityEngine;

public class OverrideNeedolinLoop : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void StartSyncedAudio(AudioSource targetSource, AudioClip defaultClip)
    {
        targetSource.clip = defaultClip;
        targetSource.Play();
    }
}
