// Stand-in for the game's hero (the player character) and its state flags.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using GlobalEnums;
using UnityEngine;

public partial class HeroController : MonoBehaviour
{
    public static HeroController instance { get; private set; }

    public HeroControllerStates cState = new();

    public float RUN_SPEED = 8.3f;

    public Rigidbody2D Body => GetComponent<Rigidbody2D>();

    public PlayerData playerData => PlayerData.instance;

    public int damageMode;

    private void Awake()
    {
        instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public event Action OnDeath;

    public bool acceptingInput = true;

    public Rigidbody2D rb2d => GetComponent<Rigidbody2D>();

    /// <summary>A hit on the hero: health is taken when it can take damage, and the hero dies when none is left.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeDamage(GameObject go, CollisionSide damageSide, int damageAmount, HazardType hazardType, DamagePropertyFlags damagePropertyFlags = DamagePropertyFlags.None)
    {
        if (!CanTakeDamage()) return;
        playerData.TakeHealth(damageAmount, playerData.healthBlue > 0, false);
        if (playerData.health <= 0)
            OnDeath?.Invoke();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CanTakeDamage() => damageMode == 0;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetDamageMode(int invincibilityType)
    {
        damageMode = invincibilityType;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetDamageModeFSM(int invincibilityType)
    {
        damageMode = invincibilityType;
    }

    public void AddSilk(int amount, bool heroEffect)
    {
        playerData.silk = Math.Min(playerData.silk + amount, playerData.CurrentSilkMax);
    }

    public void TakeSilk(int amount)
    {
        playerData.silk -= amount;
    }

    /// <summary>Throws one of the tool's uses, when it has any left.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ThrowTool(ToolItem tool)
    {
        var data = playerData.Tools.GetData(tool.name);
        if (data.AmountLeft <= 0) return;
        data.AmountLeft--;
        playerData.Tools.SetData(tool.name, data);
    }

    /// <summary>The cocoon the hero left where it died is broken: nothing lies there any more.</summary>
    public void CocoonBroken() => playerData.HeroCorpseScene = "";

    /// <summary>There is no terrain here, so the point itself is the ground.</summary>
    public Vector2 FindGroundPoint(Vector2 startPoint) => startPoint;

    /// <summary>Puts the hero back at the spawn point.</summary>
    public IEnumerator Respawn(Transform spawnPoint)
    {
        transform.position = spawnPoint.position;
        yield break;
    }
}

public class HeroControllerStates
{
    public bool facingRight;
    public bool onGround;
    public bool transitioning;
    public bool wallSliding;
    public bool swimming;
}
