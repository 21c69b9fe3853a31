using System.Collections.Generic;
using System.Linq;

namespace PantheonOfPharloom;

/// <summary>
/// What a rush can use up: health, silk, rosaries, shards and tool amounts, recorded before the
/// rush and put back after it.
/// </summary>
public class HeroItemsState
{
    private int _health;
    private int _healthBlue;
    private int _silk;
    private int _rosaries;
    private int _shards;
    private Dictionary<string, ToolItemsData.Data> _tools;

    public static HeroItemsState Record(HeroController hero)
    {
        var data = hero.playerData;
        return new HeroItemsState
        {
            _health = data.health,
            _healthBlue = data.healthBlue,
            _silk = data.silk,
            _rosaries = data.geo,
            _shards = data.ShellShards,
            _tools = data.Tools.GetValidNames().ToDictionary(x => x, x => data.Tools.GetData(x))
        };
    }

    public void Apply(HeroController hero)
    {
        var data = hero.playerData;
        data.health = _health;
        data.healthBlue = _healthBlue;
        data.silk = _silk;
        data.geo = _rosaries;
        data.ShellShards = _shards;
        foreach (var tool in _tools)
            data.Tools.SetData(tool.Key, tool.Value);
    }
}
