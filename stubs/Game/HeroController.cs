// Stand-in for the game's hero (the player character) and its state flags.
using System.Runtime.CompilerServices;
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

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeDamage(GameObject go, GlobalEnums.CollisionSide damageSide, int damageAmount, GlobalEnums.HazardType hazardType, GlobalEnums.DamagePropertyFlags damagePropertyFlags)
    {
        if (CanTakeDamage()) playerData.TakeHealth(damageAmount, playerData.healthBlue > 0, false);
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
        playerData.silk = System.Math.Min(playerData.silk + amount, playerData.CurrentSilkMax);
    }

    public void TakeSilk(int amount)
    {
        playerData.silk -= amount;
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
