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
}

public class HeroControllerStates
{
    public bool facingRight;
    public bool onGround;
    public bool transitioning;
    public bool wallSliding;
    public bool swimming;
}
