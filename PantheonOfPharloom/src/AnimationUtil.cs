/*
 * Coroutine helpers built on iTween that pass ignoretimescale, so the motion runs even when
 * Time.timeScale is zero.
 */
using System.Collections;
using UnityEngine;

namespace PantheonOfPharloom;

public static class AnimationUtil
{
    public static IEnumerator TweenHorizontal(GameObject old, GameObject current, bool toRight, float time = 0.2f, float offsetPos = 30f, Vector3? center_pos = null)
    {
        center_pos ??= Vector3.zero;
        yield return null;
        // toRight flips the sign, so with an offset of 30 and toRight true, old slides to x = -30
        // while current starts at x = 30 and slides to center_pos.
        offsetPos *= toRight ? -1f : 1f;
        iTween.MoveTo(old, iTween.Hash(
            "position", new Vector3(offsetPos, 0, 0),
            "time", time,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutSine,
            "ignoretimescale", true));
        current.transform.localPosition = new Vector3(-offsetPos, 0, 0);
        iTween.MoveTo(current, iTween.Hash(
            "position", center_pos,
            "time", time,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutSine,
            "ignoretimescale", true));
        // Once the tween time has passed, old is snapped back to center_pos so it sits in place
        // for its next use.
        yield return new WaitForSecondsRealtime(time);
        old.transform.localPosition = center_pos.Value;
        PopLogger.Log("tween done");
    }

    /// <summary>
    /// Shake waits for the same duration, so a caller that yields on it resumes only after the
    /// shake ends.
    /// </summary>
    public static IEnumerator Shake(GameObject gameObject, float duration, Vector3 amount)
    {
        iTween.ShakePosition(gameObject, iTween.Hash(
            "amount", amount,
            "time", duration,
            "ignoretimescale", true));
        yield return new WaitForSecondsRealtime(duration);
    }
}
