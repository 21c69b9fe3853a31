/*
 * Boots a BepInEx plugin that patches the game with Harmony and, once a save first loads, builds
 * two extra inventory pages named "BossRush" and "Bosses" by cloning existing HUD objects. The
 * Harmony patches check those page names to swap in their own item lists and to pass boss-journal
 * selections to BossesUIController. Other patches skip saving while a boss rush is active and
 * answer a reserved "Hacky" language key. Awake applies the patches and subscribes to GameLoaded,
 * which Patch_ReadyForRespawn raises; the handler then runs InitializeMenu as a coroutine guarded
 * by a static flag. Also here are a selectable with a Void variant, two boss-death notifiers that
 * rewrite PlayMaker state machines, and a silk-cap binding.
 */
using BepInEx;
using GlobalEnums;
using GlobalSettings;
using HarmonyLib;
using HutongGames.PlayMaker;
using PantheonOfPharloom.Actions;
using TeamCherry.Localization;
using TMProOld;
using UnityEngine;

using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using HutongGames.PlayMaker.Actions;

namespace PantheonOfPharloom
{
    /// <summary>
    /// The first argument is the plugin identifier; Awake reuses the same string as the Harmony
    /// instance id.
    /// </summary>
    [BepInPlugin("soltetro.pop", "Pantheon of Pharloom", "1.3.2")]
    public sealed class PantheonOfPharloom : BaseUnityPlugin
    {
        /// <summary>
        /// True from the moment the GameLoaded handler schedules InitializeMenu until the
        /// coroutine's last line, so a second GameLoaded in that window is ignored; once it is
        /// cleared, the next GameLoaded builds the menu again.
        /// </summary>
        private static bool _initializingMenu = false;
        public static UnityEngine.Logger Log;

        /// <summary>
        /// Set in Awake; Patch_ReadyForRespawn reaches GameLoaded through it, so it must be set
        /// before the first level loads.
        /// </summary>
        public static PantheonOfPharloom Instance { get; private set; }
        public static Dictionary<string, GameObject> PreloadedObjects { get; } = new();

        /// <summary>
        /// Raised by Patch_ReadyForRespawn only for the player's first level; Awake subscribes the
        /// menu-building handler.
        /// </summary>
        public event Action GameLoaded;

        private GameObject CreatePrefab(GameObject original)
        {
            GameObject newObject = Instantiate(original);
            DontDestroyOnLoad(newObject);
            newObject.SetActive(false);
            PopLogger.Log(string.Format("Created new game object: {0}", newObject));
            return newObject;
        }

        [HarmonyPatch(typeof(JournalItemManager), nameof(JournalItemManager.GetItems))]
        internal static class Patch_GetItems
        {
            /// <summary>
            /// Passes the list from Prefix to the Postfix of the same call. Prefix clears it first,
            /// so a list built for a "Bosses" call never carries over into a later call for another
            /// manager.
            /// </summary>
            private static List<EnemyJournalRecord> _replacement;

            private static bool Prefix(JournalItemManager __instance)
            {
                _replacement = null;

                // Matches the name InitializeMenu gives the cloned journal page; renaming either
                // side breaks this link.
                if (__instance.gameObject.name == "Bosses")
                {
                    List<EnemyJournalRecord> records = new List<EnemyJournalRecord>();
                    // Keeps only the records whose name is in BossRegistry.ValidRecords, in the
                    // order GetAllEnemies returns them.
                    IEnumerable<EnemyJournalRecord> enemies = EnemyJournalManager.GetAllEnemies().Where(x => BossRegistry.ValidRecords.Contains(x.name));
                    foreach (var e in enemies)
                    {
                        // With blackThreadWorld set, these two records become always unlocked; the
                        // flag is only ever set here, never cleared.
                        if (e.name == "Shakra" || e.name == "Blue Assistant")
                            if (PlayerData.instance.blackThreadWorld)
                                e.isAlwaysUnlocked = true;

                        records.Add(e);
                    }

                    _replacement = records;
                    return false; // skip original
                }

                return true; // run original for other inventories
            }

            /// <summary>
            /// Returning a value from a Harmony postfix replaces the method's result. When Prefix
            /// left _replacement null, the original's result passes through unchanged.
            /// </summary>
            private static List<EnemyJournalRecord> Postfix(List<EnemyJournalRecord> __result, JournalItemManager __instance)
            {
                return _replacement ?? __result;
            }
        }

        [HarmonyPatch(typeof(InventoryItemCollectableManager), nameof(InventoryItemCollectableManager.GetItems))]
        internal static class PatchInventory_GetItems
        {
            private static List<CollectableItem> _replacement;

            private static bool Prefix(InventoryItemCollectableManager __instance)
            {
                _replacement = null;

                // The cloned Inv page gets an empty item list, so none of the player's
                // collectables appear on it.
                if (__instance.gameObject.name == "BossRush")
                {
                    _replacement = new();
                    return false; // skip original
                }

                return true; // run original for other inventories
            }

            private static List<CollectableItem> Postfix(List<CollectableItem> __result, InventoryItemCollectableManager __instance)
            {
                return _replacement ?? __result;
            }
        }

        [HarmonyPatch(typeof(JournalItemManager), nameof(JournalItemManager.SetDisplay), new Type[] { typeof(InventoryItemSelectable) })]
        internal static class Patch_SetDisplay
        {
            // Called before the original method
            // Can skip original by returning false
            private static bool Prefix(JournalItemManager __instance, InventoryItemSelectable selectable)
            {

                // If either argument or the GameObject is missing, the original runs with nothing
                // else done.
                if (__instance == null || selectable == null)
                    return true;

                if (__instance.gameObject == null)
                    return true;

                if (__instance.gameObject.name == "Bosses")
                {
                    PopLogger.Log(selectable);
                    // The prefix still returns true for the Bosses page, so the game's own display
                    // logic runs after BossesUIController is notified; ?. skips the event when it
                    // has no subscribers.
                    __instance.gameObject.GetComponent<BossesUIController>().BossItemSelected?.Invoke(selectable);
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(GameManager), nameof(GameManager.ReadyForRespawn), new Type[] { typeof(bool) })]
        internal static class Patch_ReadyForRespawn
        {
            private static void Postfix(GameManager __instance, bool isFirstLevelForPlayer)
            {
                // Later respawns, where isFirstLevelForPlayer is false, do not raise GameLoaded.
                if (isFirstLevelForPlayer)
                {
                    PopLogger.Log("called game loaded....");
                    Instance.GameLoaded.Invoke();
                }
            }
        }

        [HarmonyPatch(typeof(GameManager), nameof(GameManager.SaveGame), new Type[]
        {
            typeof(int), typeof(Action<bool>), typeof(bool), typeof(AutoSaveName)
        })]
        internal static class Patch_SaveGame
        {
            // Saves are skipped while a boss rush runs, as PlayerData is patched then. The callback
            // is still told the save succeeded, so callers waiting on it don't stall.
            private static bool Prefix(GameManager __instance, int saveSlot, Action<bool> ogCallback, bool withAutoSave, AutoSaveName autoSaveName)
            {
                // With no controller yet, or one that is inactive, the game's save runs as usual.
                if (BossRushController.Instance == null || !BossRushController.Instance.IsActive)
                    return true;
                if (ogCallback != null)
                    ogCallback(true);

                return false;
            }
        }

        // lets us call language.get with some way to categorize our dialogue and prompts
        [HarmonyPatch(typeof(Language), nameof(Language.Get), new Type[] { typeof(string), typeof(string) })]
        internal static class Patch_Language_Get
        {
            // Only the reserved key "Hacky" skips the game's lookup; every other key goes through
            // normally.
            public static bool Prefix(string key, string sheetTitle)
            {
                return key != "Hacky";
            }

            public static string Postfix(string __result, string key, string sheetTitle)
            {
                // For "Hacky" the sheet title is the text itself, so Get("Hacky", "Hello") returns
                // "Hello"; the skipped original leaves __result at its default.
                if (key == "Hacky")
                    return sheetTitle;

                return __result;
            }
        }

        // lets us call language.has with our sheetName for bindoff
        [HarmonyPatch(typeof(Language), nameof(Language.Has), new Type[] { typeof(string), typeof(string) })]
        internal static class Patch_Language_Has
        {
            public static bool Prefix(string key, string sheetTitle)
            {
                return key != "Hacky";
            }

            public static bool Postfix(bool __result, string key, string sheetTitle)
            {
                // Reports "Hacky" as present in any sheet, so a caller that checks Has before Get
                // goes on to Get.
                return key == "Hacky" || __result;
            }
        }


        private void Awake()
        {
            // Assigned first so that the logging below and in the patches reaches BepInEx;
            // PopLogger drops messages while this is null.
            PopLogger.Logger = Logger;

            Harmony harmony = new Harmony("soltetro.pop");
            // Applies every [HarmonyPatch] class in this assembly, including the nested ones
            // above.
            harmony.PatchAll(typeof(PantheonOfPharloom).Assembly);
            Hooks.Initialize();
            
            // Set before any level can load, because Patch_ReadyForRespawn raises GameLoaded
            // through Instance.
            Instance = this;
            GameLoaded += () =>
            {
                if (!_initializingMenu)
                {
                    PopLogger.Log("trying to initialize menu....");

                    // The controller lives on GameManager's object and is added only once; later
                    // loads reuse it and reset it.
                    if (BossRushController.Instance == null)
                    {
                        GameManager.instance.gameObject.AddComponent<BossRushController>();
                    }

                    BossRushController.Instance.Reset(false);
                    _initializingMenu = true;
                    StartCoroutine(InitializeMenu());
                }
            };

            BossLists.Initialize();
        }
        /// <summary>
        /// Returns a new named GameObject with a ChildArranger at spacing 2.5; callers parent
        /// buttons under it and then arrange them.
        /// </summary>
        private GameObject CreateVerticalButtonGroup(string name)
        {
            // object(s) holding spacing/group behavior
            GameObject new_button_group = new(name);
            var group_behavior = new_button_group.AddComponent<ChildArranger>();
            group_behavior.spacing = 2.5f;

            return new_button_group;
        }

        private IEnumerator InitializeMenu()
        {
            PantheonOfPharloom._initializingMenu = true;
            yield return new WaitForEndOfFrame(); // wait until all transitions are done, incase we took too fast of a route to the menu.
            yield return new WaitForEndOfFrame();
            // create new menus / containers

            var container = GameObject.Find("_GameCameras/HudCamera/In-game/Inventory");
            // All lookups use fixed HUD paths; a path that is not found gives null, and the first
            // use of that object below throws.
            var journal = GameObject.Find("_GameCameras/HudCamera/In-game/Inventory/Journal");
            var inv_items = GameObject.Find("_GameCameras/HudCamera/In-game/Inventory/Inv");
            var border = GameObject.Find("_GameCameras/HudCamera/In-game/Inventory/Border");
            var template = GameObject.Find("_GameCameras/HudCamera/In-game/Inventory/Quests/Quest List/Main Quests Layout/Template Main Quest Item");

            // The Journal page is cloned for "Bosses" and the Inv page for "BossRush", both
            // parented to the Inventory container beside the originals.
            GameObject new_border = Instantiate(border, container.transform);
            GameObject bosses_inv = Instantiate(journal, container.transform);
            GameObject boss_rush_inv = Instantiate(inv_items, container.transform);

            var notes = bosses_inv.transform.Find("Notes Desc");
            // The challenge-button column is placed where the journal's notes panel sat, and that
            // panel is destroyed a few lines below.
            var buttonStorage = Instantiate(CreateVerticalButtonGroup("Challenge Buttons"), notes.transform.position, Quaternion.identity, bosses_inv.transform);

            GameObject new_button1 = CreateButtonFromQuest(template, "Challenge Button 1", "CHALLENGE", "", buttonStorage.transform);
            GameObject new_button2 = CreateButtonFromQuest(template, "Challenge Button 2", "CHALLENGE", "", buttonStorage.transform);


            // Disabled so its Update ignores Up and Down presses until something enables it.
            var selectButtons = buttonStorage.AddComponent<SelectableButtonList>();
            selectButtons.Buttons = new List<GameObject>() {
                new_button1, new_button2
            };
            selectButtons.enabled = false;

            // Run after both buttons are parented, so both of them get spaced.
            buttonStorage.GetComponent<ChildArranger>().ArrangeChildrenVertical();

            PopLogger.Log("GOT EHRE>....");
            // destroy notes
            Destroy(notes.gameObject);
            bosses_inv.transform.Find("Text Completion").gameObject.SetActive(false);
            // destroy displayed right
            Destroy(new_border.transform.Find("PaneListDisplay").gameObject);

            // button panel for bosses movements

            var actButtons = Instantiate(CreateVerticalButtonGroup("Act Buttons"), boss_rush_inv.transform.position + new Vector3(4, -2.5f), Quaternion.identity, boss_rush_inv.transform);

            // Each act button shows a number, a subtitle, a text colour and the icon of the named
            // quest's type.
            var r_act1 = CreateButtonFromQuest(template, "Act 1", "NO.I", "Judge", actButtons.transform, Colors.Pharloom, "Grand Gate Bellshrines");
            var r_act2 = CreateButtonFromQuest(template, "Act 2", "NO.II", "Sinner", actButtons.transform, Colors.Citadel, "Citadel Investigate");
            var r_act3 = CreateButtonFromQuest(template, "Act 3", "NO.III", "Void", actButtons.transform, Colors.Abyss, "Black Thread Pt6 Flower");
            var r_final = CreateButtonFromQuest(template, "Pharloom", "FINAL", "Silk & Song", actButtons.transform, Colors.Final, "Save the Fleas");

            // spool and flea
            var spoolGroup = boss_rush_inv.transform.Find("Inv_Items/Needle Shift/Spool Group").gameObject.GetComponent<InventoryItemParent>();
            var spoolPieces = boss_rush_inv.transform.Find("Inv_Items/Needle Shift/Spool Pieces").gameObject.GetComponent<InventoryItemSpoolPieces>();
            // act 1
            var P_act1 = r_act1.AddComponent<PantheonSelectable>();
            P_act1.displayName = "Symphony of the Judge";
            P_act1.description = "Face the Judge's harsh trial";
            P_act1.cursorGlow = Colors.Pharloom;

            var P_act2 = r_act2.AddComponent<PantheonSelectable>();
            P_act2.displayName = "Symphony of the Sinner";
            P_act2.description = "Walk the path of a Sinner";
            P_act2.cursorGlow = Colors.Citadel;

            var P_act3 = r_act3.AddComponent<PantheonSelectable>();
            P_act3.displayName = "Symphony of the Void";
            P_act3.description = "Face what the Void has claimed";
            P_act3.cursorGlow = Colors.Abyss;

            var P_final = r_final.AddComponent<PantheonSelectable>();
            P_final.displayName = "Symphony of Silk & Song";
            P_final.description = "The final trial. Sounds of every battle wovenn into one";
            P_final.cursorGlow = Colors.Final;

            // you can move around act 1,2,3 and final
            P_act1.Selectables = new InventoryItemSelectable[] { null, P_act2, spoolPieces, null };
            P_act2.Selectables = new InventoryItemSelectable[] { P_act1, P_act3, spoolPieces, null };
            P_act3.Selectables = new InventoryItemSelectable[] { P_act2, P_final, spoolGroup, null };
            P_final.Selectables = new InventoryItemSelectable[] { P_act3, null, spoolGroup, null };

            // Every fallback slot gets this empty list, so no fallback target is offered in any
            // direction.
            var emptySelectable = new InventoryItemSelectableDirectional.SelectableList()
            {
                Selectables = new List<InventoryItemSelectable>()
            };

            P_act1.FallbackSelectables = new InventoryItemSelectableDirectional.SelectableList[]
            {
                emptySelectable, emptySelectable, emptySelectable, emptySelectable
            };

            P_act2.FallbackSelectables = new InventoryItemSelectableDirectional.SelectableList[]
            {
                emptySelectable, emptySelectable, emptySelectable, emptySelectable
            };

            P_act3.FallbackSelectables = new InventoryItemSelectableDirectional.SelectableList[]
            {
                emptySelectable, emptySelectable, emptySelectable, emptySelectable
            };

            P_final.FallbackSelectables = new InventoryItemSelectableDirectional.SelectableList[]
            {
                emptySelectable, emptySelectable, emptySelectable, emptySelectable
            };

            // connections below

            spoolGroup.Selectables[3] = P_act1; // connect spool with first act
            spoolPieces.Selectables[3] = P_act1; // connect spool pieces with first act
            boss_rush_inv.GetComponent<InventoryItemCollectableManager>().rightMostSelectables[0] = P_final; // connect inventory item with last act

            // in the destroyed textbox menu we want to add our won message

            var memory_use = boss_rush_inv.transform.Find("Memory Use Msg").gameObject;
            // Both pages get their own copy of the memory-use overlay, carrying the boss-rush
            // message.
            CloneMemoryUseMsg(memory_use, boss_rush_inv);
            CloneMemoryUseMsg(memory_use, bosses_inv);

            AudioUtil.InitializeClips();
            SpriteUtil.InitializeSprites();

            boss_rush_inv.AddComponent<BossRushUIController>();
            boss_rush_inv.AddComponent<DisableInventory>();
            // The Harmony patches match on these names, so they must stay "BossRush" and "Bosses".
            boss_rush_inv.name = "BossRush"; // name the object
            bosses_inv.AddComponent<BossesUIController>();
            bosses_inv.AddComponent<DisableInventory>();
            bosses_inv.name = "Bosses";

            // for some odd problem we have to set all our game objects to false before adding the inventoryui for some reason
            var invui = container.AddComponent<InventoryUIController>();
            // The pages must be inactive before the controller is used, as the comment above
            // notes. Moving these below RegisterEntry breaks that order.
            bosses_inv.SetActive(false);
            boss_rush_inv.SetActive(false);

            invui.Border = new_border;
            // create our activator for enableing/ disabling inventory
            container.AddComponent<Activator>();

            // Taken from the cloned border, whose PaneListDisplay child was destroyed above.
            invui.ScreenPlane = new_border.transform.Find("Inventory ScreenPlane").gameObject;

            invui.RegisterEntry(InventoryType.BossRush, boss_rush_inv, true);

            invui.RegisterEntry(InventoryType.Bosses, bosses_inv, false);
            PopLogger.Log($"done new {container}, {journal}, {bosses_inv}, {new_border}, {invui.ScreenPlane}, {buttonStorage}");
            // Activator's callbacks are static, so a rebuilt menu replaces them; each call fetches
            // the controller from this container.
            Activator.OnActivate = _ =>
            {
                container.GetComponent<InventoryUIController>().EnableUI();
            };
            Activator.OnDeactivate = _ =>
            {
                container.GetComponent<InventoryUIController>().DisableUI();
            };
            // Cleared only after every step above has run, so a later GameLoaded can rebuild the
            // menu.
            PantheonOfPharloom._initializingMenu = false;
        }

        /// <summary>
        /// Turns a cloned main-quest row into a plain button. The quest components and sub-quest
        /// layout are stripped, the count icons and new-item orb are hidden, and the two text
        /// fields are reused for topText and bottomText.
        /// </summary>
        private GameObject CreateButtonFromQuest(GameObject quest_template, string name, string topText, string bottomText, Transform parent, Color? color = null, string overrideQuestName = null)
        {
            // utilize quest inventory item for a reusable inventory item
            GameObject new_button = Instantiate<GameObject>(quest_template, parent);
            new_button.name = name;
            Destroy(new_button.GetComponent<InventoryItemMainQuest>());
            Destroy(new_button.GetComponent<InventoryItemExtraDescription>());
            Destroy(new_button.transform.Find("Sub Quests Layout").gameObject);
            new_button.transform.Find("Main Quest/Group/Amount Icons").gameObject.SetActive(false);
            new_button.transform.Find("Main Quest/Group/New Item Orb").gameObject.SetActive(false);
            new_button.transform.Find("Main Quest/Group/Text Type").gameObject.GetComponent<TextMeshPro>().text = topText;
            // With a null colour, the template's text colour stays.
            if (color is not null)
                new_button.transform.Find("Main Quest/Group/Text Type").gameObject.GetComponent<TextMeshPro>().color = color.Value;

            if (overrideQuestName is not null)
            {
                // The named quest must be a BasicQuestBase or this cast throws; its quest type's
                // icon replaces the row's icon.
                var icon = ((BasicQuestBase)QuestManager.GetQuest(overrideQuestName)).QuestType.Icon;
                new_button.transform.Find("Main Quest/Group/Icon").GetComponent<SpriteRenderer>().sprite = icon;
            }
            new_button.transform.Find("Main Quest/Group/Text Name").gameObject.GetComponent<TextMeshPro>().text = bottomText;

            return new_button;
        }

        /// <summary>
        /// Clones the "Memory Use Msg" overlay under parent, renames it "Disabled Overlay" and
        /// gives it a fixed message.
        /// </summary>
        private void CloneMemoryUseMsg(GameObject memory_use, GameObject parent)
        {
            var overlay = Instantiate(memory_use, parent.transform);
            var text = overlay.transform.Find("Text");
            overlay.name = "Disabled Overlay";
            Destroy(text.GetComponent<SetTextMeshProGameText>());
            text.GetComponent<TextMeshPro>().text = "Cannot use this menu when boss rush is active.";
        }

        /// <summary>
        /// Inserts an InventoryToggleAction at index 0 of both pane-move states, so it runs before
        /// their existing actions; each logged count after an insert should be one higher than
        /// before it. Each call inserts again, as nothing checks for an earlier insert.
        /// </summary>
        public static void PatchInventoryProxy(InventoryUIController controller, PlayMakerFSM fsm)
        {
            var moveLeft = FsmUtil.GetState(fsm, "Move Pane L");
            PopLogger.Log(moveLeft.Actions.Length);
            FsmUtil.InsertAction(moveLeft, 0, new InventoryToggleAction(controller, InventoryToggleAction.MoveDirection.Left));
            PopLogger.Log(moveLeft.Actions.Length);

            var moveRight = FsmUtil.GetState(fsm, "Move Pane R");
            PopLogger.Log(moveRight.Actions.Length);
            FsmUtil.InsertAction(moveRight, 0, new InventoryToggleAction(controller, InventoryToggleAction.MoveDirection.Right));
            PopLogger.Log(moveRight.Actions.Length);
            PopLogger.Log("Patched Inventory Proxy");
        }
    }

    /// <summary>
    /// Inventory entry whose shown name gains a " (Void)" suffix while IsVoid is set. ToggleVoid
    /// flips the flag, so "Symphony of the Judge" reads "Symphony of the Judge (Void)" after one
    /// toggle and goes back to the plain name after two.
    /// </summary>
    public class PantheonSelectable : InventorySelectableWithName
    {
        public bool IsVoid { get; private set; }
        public override string DisplayName
        {
            get
            {
                if (IsVoid)
                    return displayName + " (Void)";
                else
                    return displayName;
            }
        }

        public void ToggleVoid()
        {
            IsVoid = !IsVoid;
        }
    }

    // used to call boss dead on shakra
    internal class ShakraDeadNotification : BossEncounterCompleteNotification
    {
        /// <summary>
        /// Hooks BossDead into the Mapper Spar NPC's Dialogue FSM; if the NPC or the FSM is
        /// missing, it logs an error and leaves everything as it is.
        /// </summary>
        void Start()
        {
            var mapperNpc = GameObjectUtil.FindGameObjectFromScene("Mapper Spar NPC");
            var dialogue = mapperNpc != null ? FSMUtility.LocateMyFSM(mapperNpc, "Dialogue") : null;
            if (dialogue == null)
            {
                PopLogger.LogError("couldnt find dialouge fsm for shakra");
                return;
            }

            var awayState = FsmUtil.GetState(dialogue, "Away");
            // Index Length - 1 places BossDead just before the Away state's last action; with 5
            // actions it goes in at index 4.
            FsmUtil.InsertMethod(awayState, awayState.Actions.Length - 1, BossDead);
            
            PopLogger.Log("Patched Unravelled");
        }
    }
    
    internal class PhantomDeadNotification : BossEncounterCompleteNotification
    {
        void Start()
        {
            // modify the boss's fsm to call boss dead after ko
            var boss = GameObject.Find("Boss Scene/Phantom");
            var fsm = boss != null ? FSMUtility.LocateMyFSM(boss, "Control") : null;
            if (fsm == null)
            {
                PopLogger.LogError("could not finnd phantom");
                return;
            }

            var state = FsmUtil.GetState(fsm, "Fade To Black");
            // The Wait fetched from Fade To Black gets a time of 0, so the state no longer pauses
            // there.
            FsmUtil.GetAction<Wait>(state).time = 0;
            var customState = FsmUtil.CreateState(fsm, "Custom Boss Dead");
            FsmUtil.InsertMethod(customState, 0, BossDead);
            state.Transitions = Array.Empty<FsmTransition>(); // remove all transitions we are now incharge of going out to what ever we need
            // FINISHED now leads only to the new state, which calls BossDead.
            FsmUtil.AddTransition(state, "FINISHED", "Custom Boss Dead");

            PopLogger.Log("patched fsm");
        }
    }

    /// <summary>
    /// Caps the player's max silk at the constructor's value while active, and puts the earlier max
    /// back on restore.
    /// </summary>
    public class SilkBindings : IBindings{
        public SilkBindings(int maxSilk) {
            _maxSilk = maxSilk;
        }
        public bool Active { get; private set; }
        private int _maxSilk;
        private int _prevSilk;


        /// <summary>
        /// Apply and restore both send the same silk-chunk event, after the cap is written or
        /// removed.
        /// </summary>
        private void ApplyUI()
        {
            EventRegister.SendEvent(EventRegisterEvents.RegeneratedSilkChunk);
        }

        private void RestoreUI()
        {
            EventRegister.SendEvent(EventRegisterEvents.RegeneratedSilkChunk);
        }
        public void ApplyBindings()
        {
            // Captured before the cap is written, so RestoreBindings needs an earlier
            // ApplyBindings; a second Apply with no Restore in between records the already capped
            // value.
            _prevSilk = PlayerData.instance.silkMax;
            PlayerData.instance.silkMax = _maxSilk;
            // Current silk is clamped to the cap: with a cap of 3 and silk at 7, silk becomes 3.
            // RestoreBindings restores only the max, so silk stays at 3.
            PlayerData.instance.silk = Mathf.Min(_maxSilk, PlayerData.instance.silk);
            ApplyUI();
            Active = true;
        }

        public void RestoreBindings()
        {
            PlayerData.instance.silkMax = _prevSilk;
            Active = false;
            RestoreUI();
        }
    }
}
