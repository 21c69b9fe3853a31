// Stand-in for the game's crest tools: whether the player has one equipped.
public class ToolItem
{
    public bool IsEquipped { get; set; }
}
