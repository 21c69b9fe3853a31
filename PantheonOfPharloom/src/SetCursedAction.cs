/*
 * Toggles the player between the cursed crest and their restored crest, playing a matching sound,
 * then shaking the object and tinting a mandrake icon white when cursed or Colors.Disable
 * otherwise.
 */
using System.Collections;
using UnityEngine;

namespace PantheonOfPharloom
{
    internal class SetCursedAction : ToggleAction
    {
        private SpriteRenderer _sprite;
        private bool IsCursed => PlayerData.instance.CurrentCrestID == GlobalSettings.Gameplay.CursedCrest.name;

        public override IEnumerator Toggle()
        {
            if (IsCursed)
            {
                CrestUtil.Restore();
                AudioUtil.PlayUI(AudioUtil.UIUncursed, transform);
            }
            else
            {
                CrestUtil.Cursed();
                AudioUtil.PlayUI(AudioUtil.UICursed, transform);
            }

            PopLogger.Log("before set color");
            yield return AnimationUtil.Shake(gameObject, 0.1f, new Vector3(.3f, 0, 0));
            // IsCursed is read again after the shake, so the tint follows the crest that is
            // current once CrestUtil has run.
            _sprite.material.color = IsCursed ? Color.white : Colors.Disable;
            PopLogger.Log(string.Format("set color to {0}", _sprite.material.color));
        }

        private void Start()
        {
            // set our color tint to mandrake
            _sprite = transform.Find("Group/Parent/Icon/mandrake_icon(Clone)").GetComponent<SpriteRenderer>();
            // Sets the starting tint; Toggle uses the _sprite found here, so Toggle must not run
            // before Start.
            _sprite.material.color = IsCursed ? Color.white : Colors.Disable;
        }
    }
}
