// Stand-in for the game's region that plays the needolin performance's music layer while the hero performs.
using System.Runtime.CompilerServices;
using UnityEngine;

public class HeroPerformanceRegion : MonoBehaviour
{
    [SerializeField]
    private AudioSource amplifyAudioSource;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetIsPerforming(bool isPerforming)
    {
        if (isPerforming)
            amplifyAudioSource.Play();
        else
            amplifyAudioSource.Stop();
    }
}
