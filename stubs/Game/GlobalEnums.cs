// Stand-in for the game's GlobalEnums: the kinds of hit the hero's TakeDamage is given.
namespace GlobalEnums
{
    public enum CollisionSide
    {
        top,
        left,
        right,
        bottom,
        other
    }

    public enum HazardType
    {
        NON_HAZARD,
        ENEMY,
        SPIKES,
        ACID,
        LAVA,
        PIT,
        STEAM,
        HAZARD_PAIN,
        GHOST_HAZARD,
        HIT_INSTANCE,
        INSTANT_DEATH
    }

    [System.Flags]
    public enum DamagePropertyFlags
    {
        None = 0
    }
}
