// Stand-in for the game's silk spool (the hero's silk meter): what a silk take is for.
public class SilkSpool
{
    public enum SilkTakeSource
    {
        Normal,
        NEEDOLIN
    }
}
