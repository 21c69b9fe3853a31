// Stand-in for the game's GlobalEnums namespace: the enum values the plug-ins name.
namespace GlobalEnums
{
    public enum HeroActionButton
    {
        JUMP,
        DASH,
        LEFT_MOUSE_BUTTON,
        RIGHT_MOUSE_BUTTON
    }

    public enum AutoSaveName
    {
        NONE
    }

    public enum AttackTypes
    {
        Nail,
        Generic
    }

    public enum GameState
    {
        PLAYING,
        PAUSED
    }

    public enum GatePosition
    {
        top,
        right,
        left,
        bottom,
        door,
        unknown
    }

    /// <summary>
    /// Only NONE is defined in this stub, while the game's own enum also lists its map zones.
    /// </summary>
    public enum MapZone
    {
        NONE
    }

    /// <summary>The hero's sounds; the plug-ins name them by number.</summary>
    public enum HeroSounds
    {
    }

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
