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
        NON_HAZARD
    }

    public enum DamagePropertyFlags
    {
        None
    }
}
