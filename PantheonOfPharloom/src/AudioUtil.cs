/*
 * Holds shared UI AudioEvents that InitializeClips fills from loaded clips whose names contain
 * "ui", and PlayUI plays any of them through the global default UI audio source at a transform's
 * position. InitializeClips must run after those clips are loaded, and an event whose clip is not
 * found keeps whatever value it had before.
 */
using System.Linq;
using UnityEngine;

namespace PantheonOfPharloom;

public static class AudioUtil
{
    public static AudioEvent UIConfirm;
    public static AudioEvent UISimpleToggle;
    public static AudioEvent UICursed;
    public static AudioEvent UIUncursed;
    public static AudioEvent UIChangePane;
    public static AudioEvent UIBarbedBraceletEquip;
    public static AudioEvent UIBarbedBraceletUnequip;

    public static void PlayUI(this AudioEvent audioEvent, Transform transform)
    {
        audioEvent.SpawnAndPlayOneShot(GlobalSettings.Audio.DefaultUIAudioSourcePrefab, transform.position);
    }

    public static void InitializeClips()
    {
        // Clips are keyed by their exact name, so each LoadClip call has to give the full clip
        // name.
        var all_clips = Resources.FindObjectsOfTypeAll<AudioClip>().Where(x => x.name.ToLower().Contains("ui")).ToDistinctDictionary(x=>x.name);
        LoadClip("ui_button_confirm", ref UIConfirm);
        LoadClip("ui_simple_toggle", ref UISimpleToggle);
        LoadClip("ui_hud_change_cursed_spool", ref UICursed);
        // Cursed and Uncursed share one clip, and Uncursed differs only by its lower pitch range
        // of 0.88 to 0.95.
        LoadClip("ui_hud_change_cursed_spool", ref UIUncursed, pitchMin:.88f, pitchMax:.95f);
        LoadClip("ui_change_pane", ref UIChangePane);
        LoadClip("ui_hud_barbed_bracelet_equip", ref UIBarbedBraceletEquip, pitchMax:.7f, pitchMin:.7f);
        LoadClip("ui_hud_barbed_bracelet_unequip_pt_1", ref UIBarbedBraceletUnequip, pitchMax:.6f, pitchMin:.6f);
        return;
        
        void LoadClip(string name, ref AudioEvent evnt, float pitchMin = 1f, float pitchMax = 1f, float volume = 1f)
        {
            if (all_clips.TryGetValue(name, out var clip))
            {
                // Each found clip gets a fresh event built from AudioEvent.Default, so settings
                // from an earlier call do not carry over.
                evnt = AudioEvent.Default;
                evnt.PitchMin = pitchMin;
                evnt.PitchMax = pitchMax;
                evnt.Volume = volume;
                evnt.Clip = clip;
            }

        }
        

    }
}
