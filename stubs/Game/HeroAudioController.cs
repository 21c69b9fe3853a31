// Stand-in for the hero's sound player. No sounds ship here, so playing one does nothing.
using GlobalEnums;
using UnityEngine;

public class HeroAudioController : MonoBehaviour
{
    public void PlaySound(HeroSounds soundType)
    {
    }
}
