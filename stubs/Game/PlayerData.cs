// Stand-in for the game's save data of the player: plain fields.
public class PlayerData
{
    public static PlayerData instance { get; set; } = new();
}
