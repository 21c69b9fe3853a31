/*
 * Binding that applies by removing Skill-typed tools through CrestUtil, keeping the returned
 * record, and enabling the tool-use hook; restoring puts them back from that record.
 */
using System.Collections.Generic;

namespace PantheonOfPharloom;

public class ToolBindings : IBindings
{
    private Dictionary<string, List<string>> _removedTools = [];

    public bool Active { get; private set; }

    public void ApplyBindings()
    {
        Active = true;
        // The record is replaced on each apply, so restore uses the latest removal.
        _removedTools = CrestUtil.RemoveAllTools(x => x == ToolItemType.Skill);
        Hooks.EnablePreventToolUse();
    }

    public void RestoreBindings()
    {
        Active = false;
        CrestUtil.RestoreAllTools(_removedTools, x => x == ToolItemType.Skill);
        Hooks.DisablePreventToolUse();
    }
}
