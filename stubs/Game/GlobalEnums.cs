// Stand-in for the game's GlobalEnums namespace: the enums the plug-ins name.
namespace GlobalEnums
{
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

    public enum MapZone
    {
        NONE
    }

    /// <summary>The hero's sounds; the plug-ins name them by number.</summary>
    public enum HeroSounds
    {
    }
}
