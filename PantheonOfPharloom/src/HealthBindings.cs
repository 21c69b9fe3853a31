using UnityEngine;

namespace PantheonOfPharloom;

public class HealthBindings : IBindings
{
    public HealthBindings(int maxHealth)
    {
        _maxHealth = maxHealth;
    }

    public bool Active { get; private set; }
    private int _maxHealth;
    private int _prevHealth;

    /// <summary>
    /// Shows or hides the chains that BossRushUIController puts over the HUD's health masks.
    /// </summary>
    private static void SetHudOverlays(bool active)
    {
        foreach (Transform mask in Bindings.HudCanvas.Find("Health"))
        {
            var overlay = mask.Find("bound_overlay");
            if (overlay != null)
                overlay.gameObject.SetActive(active);
        }
    }

    public void ApplyBindings()
    {
        // The earlier max is saved so RestoreBindings can put it back, and health is clamped to
        // the new max.
        _prevHealth = PlayerData.instance.maxHealth;
        PlayerData.instance.maxHealth = _maxHealth;
        PlayerData.instance.health = Mathf.Min(_maxHealth, PlayerData.instance.health);
        SetHudOverlays(true);
        Active = true;
    }

    public void RestoreBindings()
    {
        PlayerData.instance.maxHealth = _prevHealth;
        SetHudOverlays(false);
        Active = false;
    }
}
