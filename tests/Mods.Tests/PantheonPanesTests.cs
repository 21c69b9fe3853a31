/*
 * Tests the plug-in's inventory panes and helpers, each on a new game. The tests cover saving and
 * text lookups, which items the journal and inventory managers list in each pane, the floating
 * button that opens and closes the Boss Rush pane, switching panes through the proxy FSM states,
 * and the challenge button list. StartWithHud and BuildHud make the game's HUD objects at the
 * paths the plug-in uses, through At, which reuses objects that already lie along a path and makes
 * the missing ones. The FSMs are given only the names, states and variables that the tests and the
 * plug-in's patch touch.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using HutongGames.PlayMaker;
using PantheonOfPharloom;
using TeamCherry.Localization;
using TeamCherry.NestedFadeGroup;
using TMProOld;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Mods.Tests;

public class PantheonPanesTests
{
    /// <summary>
    /// The root of the inventory below the HUD camera, under which BuildHud makes the panes and
    /// where the tests find the inventory controller.
    /// </summary>
    private const string Inventory = "_GameCameras/HudCamera/In-game/Inventory";

    [Fact]
    public void SavingOutsideARushIsWrittenAndHackyTextPassesThrough()
    {
        TestGame.Start();
        var manager = new GameObject("_GameManager").AddComponent<GameManager>();
        bool? saved = null;
        manager.SaveGame(0, ok => saved = ok);
        // The Menu sheet holds only "Ok", so "Cancel" below is a missing key.
        Language.Sheets["Menu"] = new() { ["Ok"] = "OK" };

        Assert.DoesNotContain("[Error", TestGame.Log);
        Assert.True(saved);
        // Outside a rush the save is really written, once.
        Assert.Equal(1, manager.savesWritten);
        // No Hacky sheet is set, yet the key comes back as its own text and counts as present.
        Assert.Equal("Boss Rush", Language.Get("Hacky", "Boss Rush"));
        Assert.True(Language.Has("Hacky", "Boss Rush"));
        Assert.Equal("OK", Language.Get("Ok", "Menu"));
        // A missing key in a real sheet gives an empty string and counts as absent.
        Assert.Equal("", Language.Get("Cancel", "Menu"));
        Assert.False(Language.Has("Cancel", "Menu"));
    }

    [Fact]
    public void TheBossesPaneListsOnlyRegisteredBossesAndTheBossRushPaneNothing()
    {
        TestGame.Start();
        PlayerData.instance.blackThreadWorld = true;
        var journal = new GameObject("Journal").AddComponent<EnemyJournalManager>();
        foreach (var name in new[] { "Mossbone Mother", "Pilgrim", "Shakra", "Lace" })
            journal.records.Add(Record(name));
        // Only Pilgrim has a kill.
        journal.records[1].kills = 1;
        var items = new GameObject("Items").AddComponent<CollectableItemManager>();
        var rosary = ScriptableObject.CreateInstance<CollectableItemBasic>();
        rosary.collected = true;
        items.masterList.Add(rosary);

        // Which items are listed depends on the name of the object the manager sits on: the Bosses
        // pane lists the three boss records and leaves Pilgrim out, kill or not.
        Assert.Equal(["Mossbone Mother", "Shakra", "Lace"], new GameObject("Bosses").AddComponent<JournalItemManager>().GetItems().Select(x => x.name));
        // Listing the boss pane marks Shakra as always unlocked, but not Lace.
        Assert.True(journal.records[2].isAlwaysUnlocked);
        Assert.False(journal.records[3].isAlwaysUnlocked);
        // The journal lists Pilgrim for its kill and Shakra for being always unlocked, while
        // Mossbone Mother and Lace, with no kill, are left out.
        Assert.Equal(["Pilgrim", "Shakra"], new GameObject("Journal").AddComponent<JournalItemManager>().GetItems().Select(x => x.name));
        // The BossRush pane lists no items, while the Inv pane still lists the collected rosary.
        Assert.Empty(new GameObject("BossRush").AddComponent<InventoryItemCollectableManager>().GetItems());
        Assert.Equal([rosary], new GameObject("Inv").AddComponent<InventoryItemCollectableManager>().GetItems());
    }

    [Fact]
    public void TheFloatingButtonIsRegisteredOnceAndOpensAndClosesTheBossRushPane()
    {
        var manager = StartWithHud();
        // The plug-in registers its button once per process; an earlier game of this process may have done it.
        typeof(InventoryUIController).Assembly.GetType("PantheonOfPharloom.Activator").GetField("_setupButtons", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // The first respawn makes the plug-in set up the button and the panes on the current HUD.
        manager.ReadyForRespawn(true);
        Engine.Run(0.1f);
        Object.Destroy(GameObject.Find("_GameCameras"));
        BuildHud();
        // The HUD is destroyed and rebuilt, and a second respawn must not add a second button, as
        // the Single below checks.
        manager.ReadyForRespawn(true);
        Engine.Run(0.1f);

        Assert.DoesNotContain("[Error", TestGame.Log);
        var window = Object.FindFirstObjectByType<CircularFloatingWindow>();
        var button = Assert.Single(window.Buttons);
        Assert.Equal(new Rect(0, 0, 4, 4), button.Icon.rect);
        var ui = GameObject.Find(Inventory).GetComponent<InventoryUIController>();
        var pane = ui.ActiveInventory.Root;
        PlayerData.instance.isInventoryOpen = true;
        // With the inventory already open, the button leaves the Boss Rush pane inactive.
        button.Action();
        Assert.False(pane.activeSelf);

        PlayerData.instance.isInventoryOpen = false;
        button.Action();
        // With the inventory closed, the button opens the Boss Rush pane, marks the inventory
        // open, freezes the screen plane's camera and shows the pane name.
        Assert.True(pane.activeSelf);
        Assert.True(PlayerData.instance.isInventoryOpen);
        Assert.True(ui.ScreenPlane.GetComponent<DisplayFrozenCamera>().IsFrozen);
        Assert.Equal("Boss Rush", ui.Border.transform.Find("Pane Name").GetComponent<TextMeshPro>().text);
        // A second press closes everything it opened.
        button.Action();
        Assert.False(pane.activeSelf);
        Assert.False(PlayerData.instance.isInventoryOpen);
        Assert.False(ui.ScreenPlane.GetComponent<DisplayFrozenCamera>().IsFrozen);
    }

    [Fact]
    public void TheMovePaneStatesSwitchBetweenThePanes()
    {
        StartWithHud().ReadyForRespawn(true);
        Engine.Run(0.1f);
        var ui = GameObject.Find(Inventory).GetComponent<InventoryUIController>();
        var bossRush = ui.ActiveInventory.Root;
        // The Bosses pane sits beside the Boss Rush pane under the same parent.
        var bosses = bossRush.transform.parent.Find("Bosses").gameObject;
        // The panes' own controllers need the panes' items, which this HUD lacks; their Start patches the
        // proxies as done here.
        bossRush.GetComponent<BossRushUIController>().enabled = bosses.GetComponent<BossesUIController>().enabled = false;
        foreach (var pane in new[] { bossRush, bosses })
            PantheonOfPharloom.PantheonOfPharloom.PatchInventoryProxy(ui, FSMUtility.LocateMyFSM(pane, "Inventory Proxy"));
        var name = ui.Border.transform.Find("Pane Name").GetComponent<TextMeshPro>();

        // Move Pane R from Boss Rush makes Bosses the active pane and renames the border's title.
        FSMUtility.LocateMyFSM(bossRush, "Inventory Proxy").SetState("Move Pane R");
        Engine.Run(0.5f);
        Assert.Equal(InventoryType.Bosses, ui.ActiveInventory.Type);
        Assert.True(bosses.activeSelf);
        Assert.False(bossRush.activeSelf);
        Assert.Equal("Bosses", name.text);
        // The entered pane's selection starts from its left side.
        Assert.Equal(InventoryItemManager.SelectedActionType.Left, FSMUtility.LocateMyFSM(bosses, "Inventory Proxy").FsmVariables.FindFsmEnum("Start Selection").Value);

        FSMUtility.LocateMyFSM(bosses, "Inventory Proxy").SetState("Move Pane L");
        Engine.Run(0.5f);
        Assert.Equal(InventoryType.BossRush, ui.ActiveInventory.Type);
        Assert.True(bossRush.activeSelf);
        Assert.False(bosses.activeSelf);
        Assert.Equal("Boss Rush", name.text);
        Assert.DoesNotContain("[Error", TestGame.Log);
    }

    [Fact]
    public void TheChallengeButtonListSkipsInactiveButtonsAndStopsWhenNoneIsActive()
    {
        TestGame.Start();
        var list = new GameObject("Challenge Buttons").AddComponent<SelectableButtonList>();
        list.InventoryCursor = new GameObject("Cursor").AddComponent<InventoryCursor>();
        list.Buttons = Enumerable.Range(0, 3).Select(i => new GameObject("Challenge Button " + i)).ToList();
        list.Buttons.ForEach(x => x.SetActive(false));

        // Run on a task with a one-second wait, Next and Previous must return when every button is
        // inactive instead of searching without end.
        Assert.True(Task.Run(list.Next).Wait(1000));
        Assert.True(Task.Run(list.Previous).Wait(1000));
        // -1 means no button is selected.
        Assert.Equal(-1, list.SelectedIndex);
        list.Buttons.ForEach(x => x.SetActive(true));
        list.Previous();
        // From -1, Previous wraps to the last index, 2.
        Assert.Equal(2, list.SelectedIndex);
        list.Buttons[0].SetActive(false);
        list.Next();
        // From 2, Next wraps past the inactive button 0 to button 1, and the cursor moves to it.
        Assert.Equal((1, list.Buttons[1].transform), (list.SelectedIndex, list.InventoryCursor.currentTarget));
    }

    private static EnemyJournalRecord Record(string name)
    {
        var record = ScriptableObject.CreateInstance<EnemyJournalRecord>();
        record.name = name;
        return record;
    }

    /// <summary>A new game with the game's part: the game manager and the HUD objects the plug-in clones and
    /// drives, at their paths, with the quests whose icons it borrows.</summary>
    private static GameManager StartWithHud()
    {
        TestGame.Start();
        var manager = new GameObject("_GameManager").AddComponent<GameManager>();
        BuildHud();
        return manager;
    }

    private static void BuildHud()
    {
        // The GameCameras component is given the HUD camera made at the child path.
        At("_GameCameras", typeof(GameCameras)).GetComponent<GameCameras>().hudCamera = At("_GameCameras/HudCamera", typeof(Camera)).GetComponent<Camera>();
        Fsm(At("_GameCameras/HudCamera/In-game/Anchor TL/Hud Canvas Offset/Hud Canvas"), "Slide Out");
        foreach (var pane in new[] { "Journal", "Inv" })
        {
            Fsm(At(Inventory + "/" + pane), pane == "Inv" ? "UI Inventory" : "UI Journal");
            // Each of the Journal and Inv panes gets its UI FSM and an "Inventory Proxy" FSM whose
            // only states are the two pane moves and whose only enum is "Start Selection".
            var proxy = Fsm(At(Inventory + "/" + pane), "Inventory Proxy");
            proxy.Fsm.States = new[] { "Move Pane L", "Move Pane R" }.Select(s => new FsmState(proxy.Fsm) { Name = s }).ToArray();
            proxy.FsmVariables.EnumVariables = [new FsmEnum { Name = "Start Selection" }];
        }
        At(Inventory + "/Journal/Notes Desc");
        At(Inventory + "/Journal/Text Completion");
        // A one-slot array whose only entry is null.
        At(Inventory + "/Inv", typeof(InventoryItemCollectableManager)).GetComponent<InventoryItemCollectableManager>().rightMostSelectables = new InventoryItemSelectable[1];
        At(Inventory + "/Inv/Inv_Items/Needle Shift/Spool Group", typeof(InventoryItemParent));
        At(Inventory + "/Inv/Inv_Items/Needle Shift/Spool Pieces", typeof(InventoryItemSpoolPieces));
        At(Inventory + "/Inv/Memory Use Msg/Text", typeof(TextMeshPro), typeof(SetTextMeshProGameText));
        At(Inventory + "/Border", typeof(NestedFadeGroupBase));
        At(Inventory + "/Border/PaneListDisplay");
        At(Inventory + "/Border/Pane Name", typeof(TextMeshPro));
        At(Inventory + "/Border/Inventory ScreenPlane", typeof(DisplayFrozenCamera));
        // The quest list's item template, with the children and text, icon and orb objects that
        // the plug-in looks for below it.
        const string quest = Inventory + "/Quests/Quest List/Main Quests Layout/Template Main Quest Item";
        At(quest, typeof(InventoryItemMainQuest), typeof(InventoryItemExtraDescription));
        At(quest + "/Sub Quests Layout");
        At(quest + "/Main Quest/Group/Amount Icons");
        At(quest + "/Main Quest/Group/New Item Orb");
        At(quest + "/Main Quest/Group/Text Type", typeof(TextMeshPro));
        At(quest + "/Main Quest/Group/Text Name", typeof(TextMeshPro));
        At(quest + "/Main Quest/Group/Icon", typeof(SpriteRenderer));
        foreach (var name in new[] { "Grand Gate Bellshrines", "Citadel Investigate", "Black Thread Pt6 Flower", "Save the Fleas" })
        {
            var q = ScriptableObject.CreateInstance<FullQuestBase>();
            q.name = name;
            q.QuestType = ScriptableObject.CreateInstance<QuestType>();
        }
    }

    /// <summary>The object at that path, made with its parents where missing, given those components.</summary>
    private static GameObject At(string path, params Type[] components)
    {
        Transform at = null;
        foreach (var name in path.Split('/'))
            at = (at == null ? GameObject.Find(name)?.transform : at.Find(name)) ?? new GameObject(name) { transform = { parent = at } }.transform;
        foreach (var type in components)
            at.gameObject.AddComponent(type);
        return at.gameObject;
    }

    private static PlayMakerFSM Fsm(GameObject go, string name)
    {
        // Every call adds a new FSM, so one object can hold several, told apart by FsmName.
        var fsm = go.AddComponent<PlayMakerFSM>();
        fsm.FsmName = name;
        return fsm;
    }
}
