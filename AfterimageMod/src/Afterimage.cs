/*
 * A pooled sprite copy that snapshots another sprite's frame, scale and position, fades its color
 * from a start to an end color over a given lifetime, then deactivates itself so it can be reused.
 * Awake creates or finds the sprite before Init fills it.
 */
using System;
using UnityEngine;

namespace AfterimageMod;

public class Afterimage : MonoBehaviour
{
    /// <summary>
    /// Places the copy at a slightly different depth than the source sprite.
    /// </summary>
    private static readonly Vector3 PositionOffset = new(0, 0, 0.001f);

    private tk2dSprite _sprite;

    private float _lifeTime;

    private Color _startColor;

    private Color _endColor;

    private float _timer;

    public void Awake()
    {
        _sprite = gameObject.GetComponent<tk2dSprite>() ?? gameObject.AddComponent<tk2dSprite>();
    }

    public void Init(tk2dSprite source, bool facingRight, float lifeTime, Color startColor, Color endColor)
    {
        _lifeTime = lifeTime;
        _startColor = startColor;
        _endColor = endColor;
        _sprite.SetSprite(source.Collection, source.spriteId);
        _sprite.scale = source.scale;
        _sprite.FlipX = facingRight;
        transform.position = source.transform.position + PositionOffset;

        _timer = 0;
        _sprite.color = startColor;

        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (gameObject.activeSelf)
        {
            _timer += Time.deltaTime;
            // Clamped so the lerp never overshoots; e.g. lifetime 0.5 with 0.6 s elapsed gives 1,
            // the end color, and deactivation.
            var progress = Math.Min(_timer / _lifeTime, 1);

            _sprite.color = Color.Lerp(_startColor, _endColor, progress);

            if (progress >= 1)
                gameObject.SetActive(false);
        }
    }
}
