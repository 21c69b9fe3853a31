/*
 * Scrolls a sprite material's texture vertically by unscaled time × scrollSpeed × direction, so it
 * keeps moving when the time scale is zero; the horizontal offset read in Start stays fixed.
 */
using UnityEngine;

namespace PantheonOfPharloom
{
    public class ScrollTexture : MonoBehaviour
    {
        public float scrollSpeed = 0.2f;
        public int direction = -1;
        private SpriteRenderer rend;
        private float offsetX;

        void Start()
        {
            rend = GetComponent<SpriteRenderer>();
            offsetX = rend.material.mainTextureOffset.x;
        }

        void Update()
        {
            float offsetY = Time.unscaledTime * scrollSpeed;
            rend.material.mainTextureOffset = new Vector2(offsetX, offsetY * direction);
        }
    }
}
