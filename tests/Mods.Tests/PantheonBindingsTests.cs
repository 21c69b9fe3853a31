/*
 * Checks the Boss Rush toggles of the Pantheon mod. Each pane item pairs a toggle action, found by
 * type name in the mod's assembly, with a hidden bound_overlay child. A toggle runs as a coroutine
 * for half a second before PlayerData, tool counts, boss damage and the HUD are read back. The
 * first test applies every binding and lifts it again; the second cycles single flags, upgrade
 * counts and the cursed crest.
 */
using System.Collections;
using System.Linq;
using GlobalEnums;
using PantheonOfPharloom;
using UnityEngine;
using Xunit;

namespace Mods.Tests;

public class PantheonBindingsTests
{
    /// <summary>
    /// Walks the slash-separated path below parent, creating missing children, and returns the
    /// deepest one.
    /// </summary>
    private static Transform Child(Transform parent, string path)
    {
        foreach (var name in path.Split('/'))
            parent = parent.Find(name) ?? new GameObject(name) { transform = { parent = parent } }.transform;
        return parent;
    }

    /// <summary>A Boss Rush pane item with the plug-in's toggle action and its hidden bound overlay.</summary>
    private static MonoBehaviour Item(string action, GameObject go = null)
    {
        go ??= new GameObject(action);
        Child(go.transform, "bound_overlay").gameObject.SetActive(false);
        // Type names passed in must match class names in the assembly that defines Bindings.
        return (MonoBehaviour)go.AddComponent(typeof(Bindings).Assembly.GetType("PantheonOfPharloom." + action));
    }

    private static bool Bound(Component item) => item.transform.Find("bound_overlay").gameObject.activeSelf;

    private static void Run(MonoBehaviour item, string method = "Toggle")
    {
        // The named method returns an IEnumerator that runs as a coroutine on the item for 0.5 s
        // of engine time.
        item.StartCoroutine((IEnumerator)item.GetType().GetMethod(method).Invoke(item, null));
        Engine.Run(0.5f);
    }

    /// <summary>The tool manager with a Hunter crest holding a tool and a skill, a Witch crest and the cursed one.</summary>
    private static (ToolItem pin, ToolItem spear) Tools()
    {
        var manager = new GameObject("ToolItemManager").AddComponent<ToolItemManager>();
        var pin = new ToolItem { name = "Straight Pin", type = ToolItemType.Red };
        var spear = new ToolItem { name = "Silk Spear", type = ToolItemType.Skill };
        manager.toolItems = [pin, spear];
        GlobalSettings.Gameplay.CursedCrest = new ToolCrest { name = "Cursed" };
        manager.crestList = [new ToolCrest { name = "Hunter" }, new ToolCrest { name = "Witch" }, GlobalSettings.Gameplay.CursedCrest];
        // The empty string is an empty third Hunter slot.
        ToolItemManager.SetEquippedTools("Hunter", ["Straight Pin", "Silk Spear", ""]);
        ToolItemManager.SetEquippedTools("Witch", ["Silk Spear"]);
        PlayerData.instance.CurrentCrestID = "Hunter";
        return (pin, spear);
    }

    /// <summary>
    /// An empty slot gives an empty field between commas.
    /// </summary>
    private static string Slots(string crest) => string.Join(",", PlayerData.instance.ToolEquips.GetData(crest).Slots.Select(x => x.EquippedTool));

    [Fact]
    public void BindingsApplyOnTheFirstToggleAndLiftOnTheSecond()
    {
        TestGame.Start();
        var pd = PlayerData.instance;
        (pd.health, pd.maxHealth, pd.silk, pd.silkMax) = (7, 7, 12, 15);
        var hero = new GameObject("Hero").AddComponent<HeroController>();
        var cameras = new GameObject("_GameCameras").AddComponent<GameCameras>();
        cameras.hudCamera = new GameObject("HudCamera").AddComponent<Camera>();
        var hudChain = Child(cameras.hudCamera.transform, "In-game/Anchor TL/Hud Canvas Offset/Hud Canvas/Health/Health 1/bound_overlay").gameObject;
        hudChain.SetActive(false);
        var (pin, spear) = Tools();
        pd.Tools.SetData(pin.name, new ToolItemsData.Data { AmountLeft = 5 });
        pd.Tools.SetData(spear.name, new ToolItemsData.Data { AmountLeft = 5 });
        var boss = new GameObject("Boss").AddComponent<HealthManager>();
        boss.hp = 100;
        var hit = new HitInstance { IsHeroDamage = true, AttackType = AttackTypes.Nail, DamageDealt = 10 };
        var items = new[] { "ChangeNeedleToggleAction", "HealthToggleAction", "SilkToggleAction", "ToolsToggleAction", "SkillToggleAction" }.Select(x => Item(x)).ToArray();
        Engine.Frame();

        // Binding needle, health, silk and tools produces several effects. The 10-damage nail hit
        // takes only 6 (100 to 94). The pin is unequipped and keeps 5 uses while the spear drops
        // to 4. Health 7/7 becomes 4/4, silk 12/15 becomes 9/9, and the HUD chain shows.
        foreach (var item in items.Take(4)) Run(item);
        boss.Hit(hit);
        hero.ThrowTool(pin);
        hero.ThrowTool(spear);
        Assert.Equal((94, 5, 4), (boss.hp, pd.Tools.GetData(pin.name).AmountLeft, pd.Tools.GetData(spear.name).AmountLeft));
        Assert.Equal((4, 4, 9, 9), (pd.maxHealth, pd.health, pd.silkMax, pd.silk));
        Assert.True(hudChain.activeSelf);
        Assert.Equal((",Silk Spear,", "Silk Spear"), (Slots("Hunter"), Slots("Witch")));
        // The skill toggle then also removes the Silk Spear from both crests.
        Run(items[4]);
        Assert.Equal((",,", ""), (Slots("Hunter"), Slots("Witch")));
        Assert.All(items, x => Assert.True(Bound(x)));

        // The second round lifts the bindings: the hit deals its full 10 and the pin is spent
        // again. Maxima return to 7 and 15, while current health and silk stay at 4 and 9.
        foreach (var item in items.Take(4)) Run(item);
        boss.Hit(hit);
        hero.ThrowTool(pin);
        Assert.Equal((84, 4), (boss.hp, pd.Tools.GetData(pin.name).AmountLeft));
        Assert.Equal((7, 4, 15, 9), (pd.maxHealth, pd.health, pd.silkMax, pd.silk));
        Assert.False(hudChain.activeSelf);
        Assert.Equal(("Straight Pin,,", ""), (Slots("Hunter"), Slots("Witch")));
        // The pin returns with the tools toggle, the spear only with the skill toggle.
        Run(items[4]);
        Assert.Equal(("Straight Pin,Silk Spear,", "Silk Spear"), (Slots("Hunter"), Slots("Witch")));
        Assert.All(items, x => Assert.False(Bound(x)));
    }

    [Fact]
    public void TogglesCyclePlayerDataAndTheCurseSwapsTheCrest()
    {
        TestGame.Start();
        var pd = PlayerData.instance;
        Tools();
        var ability = Item("AbilityToggleAction");
        // These fields are set through reflection before the first frame, pointing the toggle at
        // pd.hasDash.
        ability.GetType().GetField("abilityBoolName").SetValue(ability, "hasDash");
        ability.GetType().GetField("sprite").SetValue(ability, ability.gameObject.AddComponent<SpriteRenderer>());
        var cloak = Item("ChangeCloakToggleAction");
        cloak.gameObject.AddComponent<InventoryItemCollectable>();
        var needle = Item("ChangeNeedleToggleAction");
        var nail = needle.gameObject.AddComponent<InventoryItemNail>();
        nail.displayStates = Enumerable.Range(0, 5).Select(i => new InventoryItemNail.DisplayState { DisplayObject = Child(needle.transform, "Nail " + i).gameObject }).ToArray();
        var pane = new GameObject("BossRush").AddComponent<InventoryItemCollectableManager>();
        Child(pane.transform, "Description Pane");
        var toolsGo = new GameObject("Toggle Tools") { transform = { parent = pane.transform } };
        var toolsItem = toolsGo.AddComponent<InventoryItemCollectable>();
        var tools = Item("ChangeToolsAction", toolsGo);
        toolsGo.AddComponent<InventoryItemExtraDescription>().extraDescPrefab = new GameObject("Extra Desc");
        var curse = Item("SetCursedAction");
        var curseIcon = Child(curse.transform, "Group/Parent/Icon/mandrake_icon(Clone)").gameObject.AddComponent<SpriteRenderer>();
        Engine.Frame();

        Run(ability);
        Assert.True(pd.hasDash);
        Run(ability);
        Assert.False(pd.hasDash);

        // Each press steps (hasBrolly, hasDoubleJump) through (true, false), (true, true) and back
        // to (false, false).
        var cloaks = Enumerable.Range(0, 3).Select(_ => { Run(cloak); return (pd.hasBrolly, pd.hasDoubleJump); });
        Assert.Equal([(true, false), (true, true), (false, false)], cloaks.ToArray());

        pd.nailUpgrades = 3;
        // Extra steps nailUpgrades from 3 to 4, then wraps to 0, leaving one nail display active,
        // the first one at the end.
        var nails = Enumerable.Range(0, 2).Select(_ => { Run(needle, "Extra"); return (pd.nailUpgrades, nail.displayStates.Count(x => x.DisplayObject.activeSelf)); });
        Assert.Equal([(4, 1), (0, 1)], nails.ToArray());
        Assert.True(nail.displayStates[0].DisplayObject.activeSelf);

        // With the tools item selected, Toggle steps ToolKitUpgrades 3 to 4 and wraps to 0, and
        // Extra raises ToolPouchUpgrades to 1.
        pane.SetSelected(toolsItem);
        pd.ToolKitUpgrades = 3;
        var kits = Enumerable.Range(0, 2).Select(_ => { Run(tools); return pd.ToolKitUpgrades; });
        Assert.Equal([4, 0], kits.ToArray());
        Run(tools, "Extra");
        Assert.Equal((0, 1), (pd.ToolKitUpgrades, pd.ToolPouchUpgrades));

        // The first run switches to the cursed crest with a white icon; the second returns to
        // Hunter with the icon in Colors.Disable.
        Run(curse);
        Assert.Equal(("Cursed", Color.white), (pd.CurrentCrestID, curseIcon.material.color));
        Run(curse);
        Assert.Equal(("Hunter", Colors.Disable), (pd.CurrentCrestID, curseIcon.material.color));
    }
}
