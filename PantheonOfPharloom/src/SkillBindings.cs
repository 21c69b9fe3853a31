using System.Collections.Generic;

namespace PantheonOfPharloom;

public class SkillBindings : IBindings
{
    private Dictionary<string, List<string>> _removedTools = [];

    public bool Active { get; private set; }

    public void ApplyBindings()
    {
        Active = true;
        // Every tool but the skills is skipped, so only the skills leave their slots.
        _removedTools = CrestUtil.RemoveAllTools(x => x != ToolItemType.Skill);
    }

    public void RestoreBindings()
    {
        Active = false;
        CrestUtil.RestoreAllTools(_removedTools, x => x != ToolItemType.Skill);
    }
}
