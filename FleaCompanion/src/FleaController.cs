/*
 * Keeps a blank sprite trailing the hero on the side it is not facing. Visibility, gap and
 * catch-up speed come from three config entries. Init must run before the first frame with a hero,
 * because Update reads those entries without a null check. Update waits for
 * HeroController.instance, builds the sprite object once, applies ShowFlea, then eases the sprite
 * toward its target.
 */
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace FleaCompanion
{
    public class FleaController : MonoBehaviour
    {
        private ManualLogSource logger;
        private ConfigEntry<bool> showFlea;
        private ConfigEntry<float> followDistance;
        private ConfigEntry<float> followSpeed;
        private GameObject flea;
        private SpriteRenderer fleaRenderer;

        public void Init(ConfigFile config, ManualLogSource logger)
        {
            this.logger = logger;
            showFlea = config.Bind("General", "ShowFlea", true, "Show the flea companion.");
            followDistance = config.Bind("General", "FollowDistance", 1.5f, "How far behind the hero the flea keeps.");
            followSpeed = config.Bind("General", "FollowSpeed", 10f, "How fast the flea catches up, in units per second.");
            this.logger.LogInfo("[flea] Controller ready");
        }

        void Update()
        {
            HeroController hero = HeroController.instance;
            if (hero == null)
            {
                return;
            }

            // This is also true once Unity has destroyed the object, because Unity's equality
            // treats destroyed objects as null, so a lost flea is rebuilt at the hero.
            if (flea == null)
            {
                flea = new GameObject("flea_Companion");
                // A child of the persistent controller object, so it lives on across scene loads.
                flea.transform.SetParent(transform);
                flea.transform.position = hero.transform.position;
                fleaRenderer = flea.AddComponent<SpriteRenderer>();
                // Blank placeholder: there is no flea art.
                fleaRenderer.sprite = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
            }

            flea.SetActive(showFlea.Value);
            if (!showFlea.Value)
            {
                return;
            }

            bool facingRight = hero.cState.facingRight;
            // Behind means opposite the facing side: a hero at x 10 with FollowDistance 1.5 gives
            // x 8.5 facing right and 11.5 facing left, while y and z follow the hero.
            Vector3 target = hero.transform.position + new Vector3(facingRight ? -followDistance.Value : followDistance.Value, 0f, 0f);
            // MoveTowards never overshoots and moves at most speed times frame time, so 10 per
            // second at 1/60 s is about 0.17 units a frame.
            flea.transform.position = Vector3.MoveTowards(flea.transform.position, target, followSpeed.Value * Time.deltaTime);
            fleaRenderer.flipX = !facingRight;
        }
    }
}
