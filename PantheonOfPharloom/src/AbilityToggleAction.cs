/*
 * Flips the PlayerData bool named by abilityBoolName on each toggle, plays an enable or disable
 * sound for the new state, shakes the object, and then tints its sprite white when the bool is on
 * or Colors.Disable when it is off. Start must run before Toggle so the audio source and sound
 * events exist, and Start also sets the first tint from the saved bool.
 */
using HutongGames.PlayMaker.Actions;
using System.Collections;
using System.Linq;
using UnityEngine;


namespace PantheonOfPharloom;

internal class AbilityToggleAction : ToggleAction
{
    public string abilityBoolName;
    public SpriteRenderer sprite;


    public override IEnumerator Toggle()
    {
        // enabled holds the new value: if the bool was false, enabled becomes true and the enable
        // sound plays.
        var enabled = !PlayerData.instance.GetBool(abilityBoolName);
        PlayerData.instance.SetBool(abilityBoolName, enabled);
    
        PopLogger.Log($"toggled {abilityBoolName} from {enabled} to {!enabled}");
        if (enabled)
        {
            PlaySound(_enableSound);
        }
        else
        {
            PlaySound(_disableSound);
        }
        // The tint changes only after the 0.1 s shake ends, because the coroutine waits on Shake.
        yield return AnimationUtil.Shake(gameObject, .1f, new Vector3(0.1f, 0, 0));
        SetSpriteColor(enabled);

        PopLogger.Log("returning hjere");

    }

    private void SetSpriteColor(bool enabled)
    {
        sprite.material.color = enabled ? Color.white : Colors.Disable;
    }

    private AudioEvent _enableSound;
    private AudioEvent _disableSound;
    private AudioSource _source;

    private void Start()
    {
       // The lookup is by exact name among all loaded objects; if nothing matches, _source stays
       // null and PlaySound does nothing.
       _source = Resources.FindObjectsOfTypeAll<AudioSource>().FirstOrDefault(x => x.name == @"Audio Player UI");
       var s = Resources.FindObjectsOfTypeAll<AudioClip>().FirstOrDefault(x => x.name == "ui_tool_equip");
       if (s != null)
       {
           _enableSound = new AudioEvent
           {
               Clip = s,
               Volume = 1f,
               PitchMin = 1.0f,
               PitchMax = 1.1f
           };
           _disableSound = new AudioEvent
           {
               Clip = s,
               Volume = 1,
               PitchMin = .9f,
               PitchMax = .8f
           };
       }
        // Without a PlayerData instance, the sprite keeps its current color until the first
        // toggle.
        if (PlayerData.instance != null)
        {
            SetSpriteColor(PlayerData.instance.GetBool(abilityBoolName));
        }
    }

    private void ResetShakePosition(Vector3 originalPos)
    {
        transform.localPosition = originalPos;
    }

    private void PlaySound(AudioEvent sound)
    {
        if (_source != null)
        {
            sound.SpawnAndPlayOneShot(_source, transform.position);
        }
    }
}
