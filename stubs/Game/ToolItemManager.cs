// Stand-in for the game's tools: each has an amount left that a replenish fills back to its max.
using System.Linq;

public class ToolItem
{
    public string name;

    public int AmountLeft;

    public int MaxAmount;
}

public static class ToolItemManager
{
    /// <summary>Whether a tool was short; with doReplenish every tool is filled.</summary>
    public static bool TryReplenishTools(bool doReplenish)
    {
        var tools = PlayerData.instance.Tools;
        var anyShort = tools.Any(t => t.AmountLeft < t.MaxAmount);
        if (doReplenish)
            foreach (var tool in tools)
                tool.AmountLeft = tool.MaxAmount;
        return anyShort;
    }
}
