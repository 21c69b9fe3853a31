// Stand-in for the game's hero (the player character) and its state flags.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using GlobalEnums;
using UnityEngine;

public partial class HeroController : MonoBehaviour
{
    public static HeroController instance { get; private set; }

    public static HeroController UnsafeInstance => instance;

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

    public Collider2D col2d => GetComponent<Collider2D>();

    public HeroAudioController AudioCtrl => GetComponent<HeroAudioController>();

    public float SPEED_TO_ENTER_SCENE_DOWN = -20f;

    public float DEFAULT_GRAVITY = 1f;

    public bool doingHazardRespawn;

    public bool enteringVertically;

    public bool exitedSuperDashing;

    public bool exitedSprinting;

    public bool CanInteract() => acceptingInput && cState.onGround;

    /// <summary>Terrain (layer 8) right under the bottom of the hero's collider.</summary>
    public bool CheckTouchingGround()
    {
        var bounds = col2d.bounds;
        return Physics2D.Raycast(new Vector2(bounds.center.x, bounds.min.y), Vector2.down, 0.1f, 1 << 8).collider != null;
    }

    public void RegainControl() => acceptingInput = true;

    public void AffectedByGravity(bool gravityApplies) => rb2d.gravityScale = gravityApplies ? DEFAULT_GRAVITY : 0f;

    /// <summary>A hit on the hero: health is taken when it can take damage, and the hero dies when none is left.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeDamage(GameObject go, CollisionSide damageSide, int damageAmount, HazardType hazardType, DamagePropertyFlags damagePropertyFlags = DamagePropertyFlags.None)
    {
        if (!CanTakeDamage()) return;
        playerData.TakeHealth(damageAmount, playerData.healthBlue > 0, false);
        if (playerData.health <= 0)
            StartCoroutine(Die(false, false));
    }

    /// <summary>Takes the health; a hit that leaves none kills the hero.</summary>
    public void DoSpecialDamage(int damageAmount, bool deathOverride, string deathEventName, bool resetDeathCause, bool justTakeHealth, bool isFrostDamage)
    {
        playerData.TakeHealth(damageAmount, false, false);
        if (playerData.health <= 0)
            StartCoroutine(Die(false, isFrostDamage));
    }

    /// <summary>The hero dies and loses control, then the game respawns it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator Die(bool nonLethal, bool frostDeath)
    {
        OnDeath?.Invoke();
        acceptingInput = false;
        yield return GameManager.instance.RespawnPlayer();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishedEnteringScene(bool setHazardMarker, bool preventRunBob)
    {
        cState.transitioning = false;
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

    /// <summary>The hero comes back at the marker; after a frame, unless the marker says it wakes up its own
    /// way, it lies still for a second, then takes control.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator Respawn(Transform spawnPoint)
    {
        var marker = spawnPoint.GetComponent<RespawnMarker>();
        transform.position = spawnPoint.position;
        cState.facingRight = marker.respawnFacingRight;
        yield return null;
        if (!marker.customWakeUp)
        {
            rb2d.linearVelocity = Vector2.zero;
            yield return new WaitForSeconds(1f);
            RegainControl();
        }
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
