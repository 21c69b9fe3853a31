// Stand-in for the game's hero (the player character) and its state flags.
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class HeroController : MonoBehaviour
{
    public static HeroController instance { get; private set; }

    public HeroControllerStates cState = new();

    public float RUN_SPEED = 8.3f;

    public Rigidbody2D Body => GetComponent<Rigidbody2D>();

    public PlayerData playerData => PlayerData.instance;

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

    public static HeroController UnsafeInstance => instance;

    public Rigidbody2D rb2d => GetComponent<Rigidbody2D>();

    public Collider2D col2d => GetComponent<Collider2D>();

    public HeroAudioController AudioCtrl => GetComponent<HeroAudioController>();

    public float SPEED_TO_ENTER_SCENE_DOWN = -20f;

    public float DEFAULT_GRAVITY = 1f;

    public bool acceptingInput = true;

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

    /// <summary>Takes the health; a hit that leaves none kills the hero.</summary>
    public void DoSpecialDamage(int damageAmount, bool deathOverride, string deathEventName, bool resetDeathCause, bool justTakeHealth, bool isFrostDamage)
    {
        playerData.TakeHealth(damageAmount, false, false);
        if (playerData.health <= 0)
            StartCoroutine(Die(false, isFrostDamage));
    }

    /// <summary>The hero loses control, then the game respawns it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator Die(bool nonLethal, bool frostDeath)
    {
        acceptingInput = false;
        yield return GameManager.instance.RespawnPlayer();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishedEnteringScene(bool setHazardMarker, bool preventRunBob)
    {
        cState.transitioning = false;
    }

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
