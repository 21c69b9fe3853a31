/*
 * Holds the fixed table of boss refights, each BossInfo pairing a journal record name with
 * encounters that name a scene and entry gate, hooks that rewrite PlayerData, quest data and
 * per-scene saved values, and an optional health-scaling delegate. The static constructor builds
 * the list once and indexes it by boss name and by encounter name. Scaling multiplies a
 * HealthManager's hp by the ratio of Palesteel damage to a chosen tier's damage, and
 * ScaleTransitionHP applies that same ratio to phase-threshold ints inside a boss FSM so phases
 * keep their place relative to the larger health pool. Saved values are stashed through CacheStack
 * or CacheUtils in BeforeEnter and written back in OnExit, so each encounter's two hooks have to
 * stay paired. HasSecondEncounter and GetMultipleEncounterInfo report which bosses have a second
 * fight and whether each version has been beaten.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HutongGames.PlayMaker.Actions;
using HutongGames.PlayMaker;

namespace PantheonOfPharloom
{
    /// <summary>
    /// Registry of refightable bosses. Each BossInfo groups one journal record with one or more
    /// encounters. An encounter holds its scene, its entry gate, the save-state edits made before
    /// and after the fight, and the health scaling to apply.
    /// </summary>
    public static class BossRegistry
    {
        /// <summary>
        /// Nail tiers in ascending damage order. Palesteel is the reference that every other tier
        /// scales up to.
        /// </summary>
        private enum NailType
        {
            /// <summary>
            /// Each member needs its own arm in GetNailDamage, which maps tiers to damage
            /// explicitly and not through the enum's numeric value, so reordering these members
            /// changes no result. A member added without an arm reaches the throwing default case
            /// the first time anything is scaled to it.
            /// </summary>
            Old,
            Sharpened,
            Shining,
            Hivesteel,
            /// <summary>
            /// Palesteel is read only as the numerator in GetMultiplier. Scaling to it gives a
            /// ratio of exactly 1, and no ScaleTransitionHP call or cached delegate here uses it.
            /// </summary>
            Palesteel
        }

        /// <summary>
        /// Filled once by the static constructor. ValidRecords and AllEncounter query it on every
        /// access, but the two dictionaries below are snapshots taken at construction, so entries
        /// added or removed later show up in the first two and never in the dictionaries.
        /// </summary>
        public static List<BossInfo> BossInfos;
        /// <summary>
        /// Keyed by BossInfo.Name. Every entry in this table uses the same string for Name and
        /// JournalRecordName, so a journal record name also works as a key here, but only while the
        /// two strings stay equal.
        /// </summary>
        public static Dictionary<string, BossInfo> BossInfoByName;
        /// <summary>
        /// Keyed by Encounter.Name across all bosses. For example, "Moss Mother 2" resolves to the
        /// Weave_03 fight that belongs to the "Mossbone Mother" boss.
        /// </summary>
        public static Dictionary<string, Encounter> EncounterByName;
        /// <summary>
        /// Cached delegates so that encounters share one instance per tier instead of allocating a
        /// new lambda each time.
        /// </summary>
        private static Action<HealthManager> ScaleToOldNail = (hm) => ScaleToNail(hm, NailType.Old);
        /// <summary>
        /// Static field initializers run before the static constructor body, so these fields are
        /// already non-null when the table below reads them into ScaleHealth. No Palesteel delegate
        /// exists, because its ratio of 1 would leave health unchanged.
        /// </summary>
        private static Action<HealthManager> ScaleToSharpenedNail = (hm) => ScaleToNail(hm, NailType.Sharpened);
        private static Action<HealthManager> ScaleToShiningNail = (hm) => ScaleToNail(hm, NailType.Shining);
        private static Action<HealthManager> ScaleToHivesteelNail = (hm) => ScaleToNail(hm, NailType.Hivesteel);
        /// <summary>
        /// Recomputed on every access, so it always reflects the current contents of BossInfos.
        /// </summary>
        public static HashSet<string> ValidRecords => BossInfos.Select(x => x.JournalRecordName).ToHashSet();
        /// <summary>
        /// Builds a new flattened list on every access, with encounters in registry order.
        /// </summary>
        public static List<Encounter> AllEncounter => BossInfos.SelectMany(x => x.Encounters).ToList();

        /// <summary>
        /// Runs once, on first use of any BossRegistry member. BossInfos has to be assigned before
        /// EncounterByName is built, because AllEncounter reads BossInfos to flatten the
        /// encounters.
        /// </summary>
        static BossRegistry()
        {
            // List order is the order that AllEncounter yields, so it is also the order in which
            // EncounterByName is filled. Each BossInfo carries one or more Encounter entries.
            BossInfos = new List<BossInfo>
            {
                new BossInfo
                {
                    // One of the five bosses that HasSecondEncounter lists. Its first encounter is
                    // the Tut_03 fight and its second is the Weave_03 fight.
                    Name = "Mossbone Mother",
                    JournalRecordName = "Mossbone Mother",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Loads with the Dream visualization and scales with the Old tier, a
                            // ratio of 21 / 5 = 4.2, so 100 hp becomes 420. The earlier flag
                            // values are not cached, so OnExit leaves both flags true whatever
                            // they held before the refight.
                            Name = "Moss Mother",
                            SceneInfo = new GameManager.SceneLoadInfo(){ SceneName = "Tut_03", EntryGateName = "right1", Visualization = GameManager.SceneLoadVisualizations.Dream },
                            BeforeEnter = () => {
                                // Both flags are cleared so the scene spawns the fight as if it
                                // were unseen and unbeaten. OnExit sets them back to true.
                                PlayerData.instance.defeatedMossMother = false;
                                PlayerData.instance.encounteredMossMother = false;
                            },
                            AfterEnter = () => {
                                // The wave object is switched on by hand after load so the boss
                                // under it, which BossPathFromRoot points to, is present.
                                GameObject waves = GameObjectUtil.FindGameObjectFromScene("Black Thread States/Normal World/Battle Scene/Wave 1");
                                // If the path finds nothing, nothing is activated and nothing is
                                // logged. The single BossPathFromRoot entry below lies under this
                                // same Wave 1 object.
                                if (waves != null) waves.SetActive(true);
                            },
                            OnExit = () => {
                                PlayerData.instance.encounteredMossMother = true;
                                PlayerData.instance.defeatedMossMother = true;
                            },
                            BossPathFromRoot = new string[]{ "Black Thread States/Normal World/Battle Scene/Wave 1/Mossbone Mother" },
                            ScaleHealth = ScaleToOldNail
                        },
                        new Encounter
                        {
                            Name = "Moss Mother 2",
                            SceneInfo = new GameManager.SceneLoadInfo(){ SceneName = "Weave_03", EntryGateName = "right1" },
                            BeforeEnter = () => {
                                // Clears the scene's saved "Boss Scene" flag so the arena loads in
                                // its pre-fight state. If there is no saved entry, nothing
                                // changes.
                                if (SceneData.instance.persistentBools.scenes.TryGetValue("Weave_03", out var map) && map.TryGetValue("Boss Scene", out var data))
                                {
                                    // The old value is pushed only when the saved entry exists,
                                    // and OnExit pops only under the same lookup. One push is
                                    // therefore matched by one pop as long as the entry is present
                                    // both times.
                                    CacheStack<bool>.Cache(data.Value);
                                    // Stays false for the whole fight. OnExit writes back the
                                    // popped value, not a fixed true.
                                    data.Value = false;
                                }
                            },
                            AfterEnter = () => ScaleTransitionHP("Mossbone Mother A", "Control", NailType.Sharpened, "HP P2", "HP Call Buddy", "HP Half"),
                            OnExit = () => {
                                // The AfterEnter just above scales "HP P2", "HP Call Buddy" and
                                // "HP Half" on the "Mossbone Mother A" Control FSM at the
                                // Sharpened ratio 21 / 9 ≈ 2.333. A "HP Half" of 50 would become
                                // ceil(116.7) = 117.
                                if (SceneData.instance.persistentBools.scenes.TryGetValue("Weave_03", out var map) && map.TryGetValue("Boss Scene", out var data))
                                    data.Value = CacheStack<bool>.Get();
                            },
                            CustomSpawnPoint = new Vector2(15, 21),
                            ScaleHealth = ScaleToSharpenedNail
                        },
                    }
                },
                new BossInfo
                {
                    Name = "Skull King",
                    JournalRecordName = "Skull King",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Changes no save state on entry or exit. Only the load into Bone_15
                            // at left1 and Shining-tier scaling (21 / 13 ≈ 1.615) apply, so a 500
                            // hp boss would become ceil(807.7) = 808.
                            Name = "Skull Tyrant",
                            SceneInfo = new GameManager.SceneLoadInfo(){ SceneName = "Bone_15", EntryGateName = "left1" },
                            BeforeEnter = () => {},
                            OnExit = () => {},
                            BossPathFromRoot = new string[]{ "Boss Scene/Skull King" },
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Bone Flyer Giant",
                    JournalRecordName = "Bone Flyer Giant",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Shares defeatedBoneFlyerGiant with the Void encounter further down.
                            // GetMultipleEncounterInfo reports that flag as the first result for
                            // this boss, so after either refight it reads true.
                            Name = "Savage Beastfly",
                            SceneInfo = new GameManager.SceneLoadInfo(){ SceneName = "Ant_19", EntryGateName = "left1", Visualization = GameManager.SceneLoadVisualizations.Default },
                            BeforeEnter = () => {
                                // Cleared without caching, so the earlier value is lost. OnExit
                                // sets it to true again.
                                PlayerData.instance.defeatedBoneFlyerGiant = false;
                            },
                            OnExit = () => PlayerData.instance.defeatedBoneFlyerGiant = true,
                            BossPathFromRoot = new string[]{ "Boss Control/Boss Scene/Bone Flyer Giant" },
                            CustomSpawnPoint = new Vector2(63f, 34.6f),
                            ScaleHealth = ScaleToHivesteelNail
                        },
                        new Encounter
                        {
                            Name = "Savage Beastfly 2",
                            SceneInfo = new GameManager.SceneLoadInfo(){ SceneName = "Bone_East_08", EntryGateName = "right1" },
                            BeforeEnter = () => {
                                // The fight is gated on this quest being accepted, so it is marked
                                // accepted before loading; OnExit puts the player's own state back.
                                CacheStack<QuestCompletionData.Completion>.Cache(PlayerData.instance.QuestCompletionData.GetData("Beastfly Hunt"));
                                PlayerData.instance.QuestCompletionData.SetData("Beastfly Hunt", QuestCompletionData.Accepted);
                                // The two bools are cached before being overwritten, and
                                // CacheUtils.Restore in OnExit puts them back. Caching has to
                                // happen before the assignments below.
                                CacheUtils.CachePlayerDataBools("defeatedBoneFlyerGiantGolemScene", "defeatedSongGolem");
                                PlayerData.instance.defeatedBoneFlyerGiantGolemScene = false;
                                // During this fight Song Golem counts as beaten and the Beastfly
                                // golem-scene flag counts as unbeaten. Both return to their cached
                                // values through CacheUtils.Restore in OnExit.
                                PlayerData.instance.defeatedSongGolem = true;
                            },
                            OnExit = () => {
                                // The two stores are separate. CacheUtils.Restore handles the
                                // PlayerData bools cached in BeforeEnter, and the quest completion
                                // comes back from CacheStack on the next statement.
                                CacheUtils.Restore();
                                PlayerData.instance.QuestCompletionData.SetData("Beastfly Hunt", CacheStack<QuestCompletionData.Completion>.Get());
                            },
                            BossPathFromRoot = new string[]{ "Boss Scene Beastfly/Beastfly States/Active/Bone Flyer Giant" },
                            CustomSpawnPoint = new Vector2(82f, 8),
                            ScaleHealth = ScaleToHivesteelNail
                        },
                        new Encounter
                        {
                            Name = "Savage Beastfly (Void)",
                            SceneInfo = new GameManager.SceneLoadInfo(){ SceneName = "Ant_19", EntryGateName = "left1", Visualization = GameManager.SceneLoadVisualizations.Default },
                            BeforeEnter = () => {
                                // Only blackThreadWorld is cached. defeatedBoneFlyerGiant is
                                // forced back to true in OnExit instead, so its prior value is not
                                // kept.
                                CacheUtils.CachePlayerDataBools("blackThreadWorld");
                                // Unlike the first Beastfly encounter, this one sets
                                // blackThreadWorld and assigns no ScaleHealth delegate. It uses
                                // the same Ant_19 scene, left1 gate and spawn point as that
                                // encounter.
                                PlayerData.instance.defeatedBoneFlyerGiant = false;
                                PlayerData.instance.blackThreadWorld = true;

                            },
                            OnExit = () => {
                                // Restore runs before the forced write, so the write is the value
                                // that remains.
                                CacheUtils.Restore();
                                PlayerData.instance.defeatedBoneFlyerGiant = true;
                            },
                            BossPathFromRoot = new string[]{ "Boss Control/Boss Scene/Bone Flyer Giant" },
                            CustomSpawnPoint = new Vector2(63f, 34.6f)
                        },
                        new Encounter
                        {
                            Name = "Savage Beastfly 2 (Void)",
                            SceneInfo = new GameManager.SceneLoadInfo(){ SceneName = "Bone_East_08", EntryGateName = "right1" },
                            BeforeEnter = () => {
                                // Uses the same quest handling on the same "Beastfly Hunt" key as
                                // "Savage Beastfly 2". The two differ only in blackThreadWorld and
                                // in using the Shining tier instead of Hivesteel.
                                CacheStack<QuestCompletionData.Completion>.Cache(PlayerData.instance.QuestCompletionData.GetData("Beastfly Hunt"));
                                PlayerData.instance.QuestCompletionData.SetData("Beastfly Hunt", QuestCompletionData.Accepted);
                                // Caches all three bools that are overwritten next. Each
                                // CachePlayerDataBools call needs its own Restore in OnExit.
                                CacheUtils.CachePlayerDataBools("defeatedBoneFlyerGiantGolemScene", "defeatedSongGolem", "blackThreadWorld");
                                // All three writes follow the single CachePlayerDataBools call
                                // above, so the one Restore in OnExit brings back all three.
                                PlayerData.instance.defeatedBoneFlyerGiantGolemScene = false;
                                PlayerData.instance.defeatedSongGolem = true;
                                PlayerData.instance.blackThreadWorld = true;
                            },
                            OnExit = () => {
                                // Mirrors "Savage Beastfly 2": the bools come back first through
                                // CacheUtils.Restore, then the quest completion from CacheStack.
                                CacheUtils.Restore();
                                PlayerData.instance.QuestCompletionData.SetData("Beastfly Hunt", CacheStack<QuestCompletionData.Completion>.Get());
                            },
                            BossPathFromRoot = new string[]{ "Boss Scene Beastfly/Beastfly States/Active/Bone Flyer Giant" },
                            CustomSpawnPoint = new Vector2(82f, 8f),
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Bone Beast",
                    JournalRecordName = "Bone Beast",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Initializer order is only assignment order. AfterEnter appearing
                            // before BeforeEnter here says nothing about when each hook is
                            // invoked. "P2 HP" uses the Sharpened ratio, like ScaleHealth, so 80
                            // would become ceil(186.7) = 187.
                            Name = "Bell Beast",
                            SceneInfo = new GameManager.SceneLoadInfo(){ SceneName = "Bone_05", EntryGateName = "left1", Visualization = GameManager.SceneLoadVisualizations.Dream },
                            AfterEnter = () => ScaleTransitionHP("Boss Scene/Bone Beast", "Control", NailType.Sharpened, "P2 HP"),
                            BeforeEnter = () => {
                                // Only the defeated flag is reset. Neither flag is cached, and
                                // OnExit sets defeated back to true.
                                PlayerData.instance.defeatedBellBeast = false;
                                // Encountered is set to true while defeated is cleared, so the
                                // fight is ready without a first-meeting intro.
                                PlayerData.instance.encounteredBellBeast = true;
                            },
                            OnExit = () => {
                                PlayerData.instance.defeatedBellBeast = true;
                            },
                            BossPathFromRoot = new string[]{ "Boss Scene/Bone Beast" },
                            CustomSpawnPoint = new Vector2(83f, 4),
                            ScaleHealth = ScaleToSharpenedNail
                        }
                    }
                },

                new BossInfo
                {
                    Name = "Dock Guard Thrower",
                    JournalRecordName = "Dock Guard Thrower",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Two boss paths are listed, one per fighter, and SpecialDeath is set.
                            // The thresholds "P2 HP" to "P4 HP" live on the Slasher's Control FSM
                            // and use the Hivesteel ratio 21 / 17 ≈ 1.235, so 300 becomes
                            // ceil(370.6) = 371.
                            Name = "Signis & Gron",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Dock_09", EntryGateName = "right1" },
                            BeforeEnter = () => {},
                            AfterEnter = () => {
                                // The phase thresholds are scaled only when the Slasher exists in
                                // the loaded scene.
                                if (GameObjectUtil.FindGameObjectFromScene("Boss Scene/Dock Guard Slasher") is not null)
                                    ScaleTransitionHP("Boss Scene/Dock Guard Slasher", "Control", NailType.Hivesteel, "P2 HP", "P3 HP", "P4 HP");
                            },
                            OnExit = () => {},
                            BossPathFromRoot = new string[]{ "Boss Scene/Dock Guard Slasher", "Boss Scene/Dock Guard Thrower" },
                            SpecialDeath = true,
                            CustomSpawnPoint = new Vector2(40f, 8),
                            ScaleHealth = ScaleToHivesteelNail
                        },
                    }
                },
                new BossInfo
                {
                    Name = "Song Golem",
                    JournalRecordName = "Song Golem",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Uses the same Bone_East_08 scene and right1 gate as "Savage Beastfly
                            // 2", but edits no save state and sets no ScaleHealth.
                            // BossPathFromRoot points at the head object deep inside the golem
                            // hierarchy.
                            Name = "Fourth Chorus",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Bone_East_08", EntryGateName = "right1" },
                            BeforeEnter = () => {},
                            OnExit = () => {},
                            BossPathFromRoot = new string[]{ "Boss Scene/song_golem/Song_Butt/SG_waist/Torso/SG_head" },
                            SpecialDeath = true
                        },
                    }
                },
                new BossInfo
                {
                    Name = "Bone Hunter Trapper",
                    JournalRecordName = "Bone Hunter Trapper",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Gives no BossPathFromRoot or ScaleHealth. encounteredAntTrapper is
                            // set to true, and the empty OnExit leaves it that way.
                            Name = "Gurr",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Bone_East_18b", EntryGateName = "top1" },
                            BeforeEnter = () => PlayerData.instance.encounteredAntTrapper = true,
                            OnExit = () => { },
                        },
                    }
                },
                new BossInfo
                {
                    Name = "Hunter Queen",
                    JournalRecordName = "Hunter Queen",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Enters a memory scene through door_wakeInMemory, the same gate name
                            // used by the Nyleth and Khann encounters, with the Dream
                            // visualization.
                            Name = "Kramelita",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Memory_Ant_Queen", EntryGateName = "door_wakeInMemory", Visualization = GameManager.SceneLoadVisualizations.Dream },
                            BeforeEnter = () => {
                                // Cleared without caching. OnExit sets it back to true, so the
                                // saved flag ends true either way.
                                PlayerData.instance.defeatedAntQueen = false;
                            },
                            OnExit = () => {
                                PlayerData.instance.defeatedAntQueen = true;
                            }
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Vampire Gnat",
                    JournalRecordName = "Vampire Gnat",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Sets PreventCameraFadeOut on the load info, as Lost Lace does.
                            // Greymoor_08 is also the Shakra scene, which is entered through left2
                            // instead of top1.
                            Name = "Moorwing",
                            SceneInfo = new GameManager.SceneLoadInfo(){ SceneName = "Greymoor_08", EntryGateName = "top1", Visualization = GameManager.SceneLoadVisualizations.Default, PreventCameraFadeOut = true },
                            BeforeEnter = () => {
                                PlayerData.instance.defeatedVampireGnatBoss = false;
                            },
                            AfterEnter = () => {
                                // "P2 HP" is scaled at the same Sharpened ratio as ScaleHealth, so
                                // the second phase still begins at about the same fraction of the
                                // boss's health.
                                ScaleTransitionHP("Vampire Gnat Scene/Vampire Gnat", "Control", NailType.Sharpened, "P2 HP");
                            },
                            OnExit = () => {
                                PlayerData.instance.defeatedVampireGnatBoss = true;
                            },
                            BossPathFromRoot = new string[]{ "Vampire Gnat Scene/Vampire Gnat" },
                            ScaleHealth = ScaleToSharpenedNail
                        },
                    }
                },
                new BossInfo
                {
                    Name = "Wisp Pyre Effigy",
                    JournalRecordName  = "Wisp Pyre Effigy",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Sets TransitionDelay to 0 and a spawn point, with no boss path, no
                            // threshold scaling and no ScaleHealth.
                            Name = "Father of Flame",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Belltown_08", EntryGateName = "right1" },
                            BeforeEnter = () => {},
                            OnExit = () => {},
                            TransitionDelay = 0,
                            CustomSpawnPoint = new Vector2(67, 12)
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Crawfather",
                    JournalRecordName = "Crawfather",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Writes only encounteredCrowCourt, and the empty OnExit leaves it
                            // true.
                            Name = "Crawfather",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Room_CrowCourt_02", EntryGateName = "top1" },
                            BeforeEnter = () => PlayerData.instance.encounteredCrowCourt = true,
                            OnExit = () => { }
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Roachkeeper Chef",
                    JournalRecordName = "Roachkeeper Chef",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Assigns Shining-tier ScaleHealth without any BossPathFromRoot or
                            // threshold scaling.
                            Name = "Chef Lugoli",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Dust_Chef", EntryGateName = "left1" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Swamp Shaman",
                    JournalRecordName = "Swamp Shaman",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // SpecialDeath is set together with a custom spawn point, and no
                            // health scaling is used.
                            Name = "Groal",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Shadow_18", EntryGateName = "right1" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            SpecialDeath = true,
                            CustomSpawnPoint = new Vector2(55f, 12f)
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Splinter Queen",
                    JournalRecordName = "Splinter Queen",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Scales both the HealthManager, through ScaleHealth, and three FSM
                            // thresholds at the same Sharpened ratio.
                            Name = "Sister Splinter",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Shellwood_18", EntryGateName = "right1" },
                            BeforeEnter = () => {},
                            AfterEnter = () => {
                                // "HP" itself is among the scaled ints, so the Control FSM's own
                                // HP value is raised alongside the HealthManager value that
                                // ScaleHealth changes. These are separate numbers and each is
                                // multiplied once.
                                ScaleTransitionHP("Boss Scene Parent/Boss Scene/Splinter Queen", "Control", NailType.Sharpened, "HP", "P2 HP", "P3 HP");
                            },
                            OnExit = () => {},
                            BossPathFromRoot = new string[]{ "Boss Scene Parent/Boss Scene/Splinter Queen" },
                            ScaleHealth = ScaleToSharpenedNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Seth",
                    JournalRecordName = "Seth",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Edits no save state. Only the right1 gate and a spawn point at (121,
                            // 7) shape this load.
                            Name = "Seth",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Shellwood_22", EntryGateName = "right1" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            CustomSpawnPoint = new Vector2(121, 7)
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Flower Queen",
                    JournalRecordName = "Flower Queen",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Uses a high spawn point at y = 110, with no boss path or scaling.
                            Name = "Nyleth",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Shellwood_11b_Memory", EntryGateName = "door_wakeInMemory" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            CustomSpawnPoint = new Vector2(18, 110)
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Last Judge",
                    JournalRecordName = "Last Judge",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Sets six shrine flags, the two Last Judge flags and one scene bool
                            // before load. Only the scene bool is cached and restored, so the
                            // PlayerData writes remain after the refight.
                            Name = "Last Judge",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Coral_Judge_Arena", EntryGateName = "left1" },
                            AfterEnter = () => {
                                // Scales with the Shining ratio 21 / 13 ≈ 1.615, matching
                                // ScaleHealth, so an "HP P2" of 400 becomes ceil(646.2) = 647.
                                ScaleTransitionHP("Boss Scene/Last Judge", "Control", NailType.Shining, "HP", "HP P2", "HP P3");
                            },
                            BeforeEnter = () => {
                                // All shrine flags are set so that the arena's fight conditions
                                // hold regardless of the player's progress.
                                GameManager.instance.playerData.bellShrineBellhart = true;
                                GameManager.instance.playerData.bellShrineEnclave = true;
                                GameManager.instance.playerData.bellShrineGreymoor = true;
                                GameManager.instance.playerData.bellShrineShellwood = true;
                                GameManager.instance.playerData.bellShrineWilds = true;
                                GameManager.instance.playerData.bellShrineBoneForest = true;
                                GameManager.instance.playerData.encounteredLastJudge = true;
                                GameManager.instance.playerData.defeatedLastJudge = false; 
                                // Clears the saved "Last Judge" state so the boss is not treated
                                // as already beaten on load; OnExit puts it back.
                                if (SceneData.instance.persistentBools.scenes.TryGetValue("Coral_Judge_Arena", out var map) && map.TryGetValue("Last Judge", out var data))
                                {
                                    // Uses the same push-then-clear pattern as Weave_03. The push
                                    // happens only when a "Last Judge" entry exists in the saved
                                    // bools of "Coral_Judge_Arena", and OnExit pops under the same
                                    // lookup.
                                    CacheStack<bool>.Cache(data.Value);
                                    data.Value = false;
                                }
                            },
                            OnExit = () => {
                                if (SceneData.instance.persistentBools.scenes.TryGetValue("Coral_Judge_Arena", out var map) && map.TryGetValue("Last Judge", out var data))
                                    data.Value = CacheStack<bool>.Get();
                            },
                            BossPathFromRoot = new string[]{ "Boss Scene/Last Judge" },
                            TransitionDelay = 0,
                            CustomSpawnPoint = new Vector2(25, 25),
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Coral Conch Driller Giant",
                    JournalRecordName = "Coral Conch Driller Giant",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // The first encounter is the Coral_11 fight and the second is the
                            // Coral_27 one. For this boss, GetMultipleEncounterInfo reads
                            // defeatedCoralDrillerSolo as its first result and
                            // defeatedCoralDrillers as its second.
                            Name = "Double Conchfly",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Coral_11", EntryGateName = "left1" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            TransitionDelay = 0,
                            CustomSpawnPoint = new Vector2(60, 15),
                            ScaleHealth = ScaleToShiningNail
                        },
                        new Encounter
                        {
                            Name = "Single Conchfly",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Coral_27", EntryGateName = "left1" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            CustomSpawnPoint = new Vector2(20, 34),
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Coral Warrior Grey",
                    JournalRecordName = "Coral Warrior Grey",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Has no spawn point, boss path or scaling. The fight loads through
                            // right1 of Coral_39 with empty hooks.
                            Name = "Watcher",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Coral_39", EntryGateName = "right1" },
                            BeforeEnter = () => { },
                            OnExit = () => { }
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Coral King",
                    JournalRecordName = "Coral King",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // SpecialDeath is set, and the spawn point is placed high at y = 360,
                            // with no scaling.
                            Name = "Khann",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Memory_Coral_Tower", EntryGateName = "door_wakeInMemory" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            SpecialDeath = true,
                            CustomSpawnPoint = new Vector2(35, 360), 
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Song Knight",
                    JournalRecordName = "Song Knight",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Uses Shining scaling and a spawn point, with no boss path or
                            // threshold scaling.
                            Name = "Second Sentinel",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Hang_17b", EntryGateName = "left1" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            CustomSpawnPoint = new Vector2(32, 5),
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Conductor Boss",
                    JournalRecordName = "Conductor Boss",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // BeforeEnter sets collectedWardBossKey to true, and the empty OnExit
                            // leaves it set.
                            Name = "Unravelled",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Ward_02", EntryGateName = "right1" },
                            BeforeEnter = () => {
                                GameManager.instance.playerData.collectedWardBossKey = true;
                            },
                            OnExit = () => { },
                            TransitionDelay = 0,
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Clockwork Dancer",
                    JournalRecordName = "Clockwork Dancer",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Four phase thresholds are scaled at the Sharpened ratio, like
                            // ScaleHealth, so a "Phase 2 HP" of 70 would become ceil(163.3) = 164.
                            Name = "Cogwork Dancers",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Cog_Dancers", EntryGateName = "left1" },
                            BeforeEnter = () => { },
                            AfterEnter = () => {
                                // The dancers share a controller object, so the thresholds live on
                                // "Dancer Control" and not on a boss path.
                                ScaleTransitionHP("Dancer Control", "Control", NailType.Sharpened, 
                                    "Phase 1 HP", "Phase 2 HP", "Phase 3 HP", "Phase 4 HP");
                            },
                            OnExit = () => { },
                            TransitionDelay = 0,
                            ScaleHealth = ScaleToSharpenedNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Trobbio",
                    JournalRecordName = "Trobbio",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Sets encounteredTrobbio, scales one threshold and the HealthManager
                            // at the Shining tier, and marks the fight with SpecialDeath.
                            Name = "Trobbio",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Library_13", EntryGateName = "left1" },
                            AfterEnter = () => {
                                // A "P2 HP" of 250 would become ceil(250 × 1.615) = ceil(403.8) =
                                // 404.
                                ScaleTransitionHP("Grand Stage Scene/Boss Scene Trobbio/Trobbio", "Control", NailType.Shining, "P2 HP");
                            },
                            BeforeEnter = () => {
                                PlayerData.instance.encounteredTrobbio = true;
                            },
                            OnExit = () => { },
                            BossPathFromRoot = new string[]{ "Grand Stage Scene/Boss Scene Trobbio/Trobbio" },
                            SpecialDeath = true,
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Tormented Trobbio",
                    JournalRecordName = "Tormented Trobbio",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Uses the same Library_13 scene and left1 gate as Trobbio. This
                            // version sets blackThreadWorld, wakes the "Boss Scene
                            // TormentedTrobbio" object whose child is the boss path below, and has
                            // no ScaleHealth.
                            Name = "Tormented Trobbio",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Library_13", EntryGateName = "left1" },
                            BeforeEnter = () => {
                                PlayerData.instance.blackThreadWorld = true;
                                // The boss scene object starts inactive and is switched on in
                                // AfterEnter.
                                PlayerData.instance.encounteredTormentedTrobbio = true;
                            },
                            AfterEnter = () => {
                                // gameobject should be inactive pre trob, need to wake
                                if (GameObjectUtil.FindGameObjectFromScene("Grand Stage Scene/Boss Scene TormentedTrobbio") is GameObject o)
                                    o.SetActive(true);
                            },
                            OnExit = () => { },
                            BossPathFromRoot = new string[]{ "Grand Stage Scene/Boss Scene TormentedTrobbio/Tormented Trobbio" },
                            CustomSpawnPoint = new Vector2(64, 15),
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Slab Fly Broodmother",
                    JournalRecordName = "Slab Fly Broodmother",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Sets only a spawn point at (60, 6), with empty hooks and no scaling.
                            Name = "Broodmother",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Slab_16b", EntryGateName = "left1" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            CustomSpawnPoint = new Vector2(60, 6)
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Cloverstag White",
                    JournalRecordName = "Cloverstag White",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Has no spawn point, boss path or scaling, only the Clover_19 scene
                            // and its left1 gate.
                            Name = "Palestag",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Clover_19", EntryGateName = "left1" },
                            BeforeEnter = () => { },
                            OnExit = () => { }
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Clover Dancer",
                    JournalRecordName = "Clover Dancer",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // The saved bool key "Dancer A" in Clover_10 matches the last segment
                            // of BossPathFromRoot. It is pushed and cleared on entry and popped
                            // back on exit.
                            Name = "Clover Dancer",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Clover_10", EntryGateName = "left1" },
                            BeforeEnter = () => {
                                // Clears the saved dancer state so the fight spawns again.
                                if (SceneData.instance.persistentBools.scenes.TryGetValue("Clover_10", out var map) && map.TryGetValue("Dancer A", out var data))
                                {
                                    // Same guarded push as the other persistent-bool encounters.
                                    // OnExit's pop is guarded by the same two lookups.
                                    CacheStack<bool>.Cache(data.Value);
                                    data.Value = false;
                                }
                            },
                            OnExit = () => {
                                if (SceneData.instance.persistentBools.scenes.TryGetValue("Clover_10", out var map) && map.TryGetValue("Dancer A", out var data))
                                    data.Value = CacheStack<bool>.Get();
                            },
                            TransitionDelay = 0,
                            BossPathFromRoot = new string[]{ "Boss Scene/Dancer Control/Dancer A" },
                            CustomSpawnPoint = new Vector2(93, 38),
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Giant Centipede",
                    JournalRecordName = "Giant Centipede",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Lists two boss paths, the butt and the head, with TransitionDelay 0
                            // and no scaling.
                            Name = "Bell Eater",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Bellway_Centipede_Arena", EntryGateName = "top1" },
                            BeforeEnter = () => { },
                            OnExit = () => { },
                            BossPathFromRoot = new string[]{ "Boss Scene/Giant Centipede Butt", "Boss Scene/Giant Centipede Head" },
                            TransitionDelay = 0,
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Pinstress Boss",
                    JournalRecordName = "Pinstress Boss",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Combines a quest override on "Pinstress Battle", a cached
                            // blackThreadWorld and an FSM rewrite in AfterEnter. TransitionDelay
                            // is 2.
                            Name = "Pinstress",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Peak_07", EntryGateName = "top2" },
                            BeforeEnter = () => {
                                // The previous completion is pushed before Accepted is written, so
                                // OnExit can pop it back.
                                CacheStack<QuestCompletionData.Completion>.Cache(PlayerData.instance.QuestCompletionData.GetData("Pinstress Battle"));
                                PlayerData.instance.QuestCompletionData.SetData("Pinstress Battle", QuestCompletionData.Accepted);
                                // Caching comes before the write below, so Restore in OnExit
                                // brings back the player's own value.
                                CacheUtils.CachePlayerDataBools("blackThreadWorld");
                                PlayerData.instance.blackThreadWorld = true;
                            },
                            AfterEnter = () => {
                                // Resolves the NPC child under "Pinstress Boss", whose "NPC
                                // Control" FSM holds the "Wake 3" state rewritten below.
                                GameObject npc_go = GameObjectUtil.FindGameObjectFromScene("Pinstress Control/Pinstress Scene/Pinstress Boss/NPC");
                                // If the NPC or its FSM is missing, a null is passed to GetState.
                                var existing = FsmUtil.GetState(npc_go != null ? npc_go.LocateMyFSM("NPC Control") : null, "Wake 3");
                                // The existing transitions of "Wake 3" are removed so that
                                // "FINISHED" leads only to "Battle Start".
                                existing.Transitions = Array.Empty<FsmTransition>();
                                FsmUtil.AddTransition(existing, "FINISHED", "Battle Start"); // THIS IS VERY IMPORTANT!! if you dont include this transition it will set you as not being in the battle and red marks and shard clauses will dissapear
                            },
                            OnExit = () => {
                                // Restore brings back blackThreadWorld. The quest completion is
                                // popped from CacheStack on the next statement.
                                CacheUtils.Restore();
                                PlayerData.instance.QuestCompletionData.SetData("Pinstress Battle", CacheStack<QuestCompletionData.Completion>.Get());
                            },
                            SpecialDeath = true,
                            TransitionDelay = 2
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Spinner Boss",
                    JournalRecordName = "Spinner Boss",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Combines PlayerData edits, a saved int reset, threshold scaling in
                            // two FSMs, and a Respawn coroutine in AfterExit.
                            Name = "Widow",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Belltown_Shrine", EntryGateName = "top1" },
                            BeforeEnter = () => {
                                // encounteredSpinner and bellShrineBellhart are written without
                                // caching. OnExit puts back only the sequence counter.
                                PlayerData.instance.encounteredSpinner = true;
                                PlayerData.instance.bellShrineBellhart = false;
                                // The bell shrine sequence counter is reset to 0 together with the
                                // bool above, so the shrine runs its sequence from the start; OnExit
                                // puts the counter back.
                                if (SceneData.instance.persistentInts.scenes.TryGetValue("Belltown_Shrine", out var map) && map.TryGetValue("Bellshrine Sequence Bellhart", out var data))
                                {
                                    // Cached through CacheStack<int>, a different type argument
                                    // from the bool caches used elsewhere, and popped in OnExit
                                    // under the same lookup.
                                    CacheStack<int>.Cache(data.Value);
                                    data.Value = 0;
                                }
                            },
                            AfterEnter = () => {
                                // The same string as BossPathFromRoot below. Both name one object
                                // and have to be changed together.
                                string boss_path = "Black Thread States Thread Only Variant/Normal World/Boss Scene/Spinner Boss";
                                // The same boss has thresholds in two FSMs. "P3 HP" is scaled
                                // separately in each, because they are separate variables.
                                ScaleTransitionHP(boss_path, "Control", NailType.Old, "P2 HP", "P3 HP");
                                // With the Old ratio 4.2, a "P3 HP" of 33 in this FSM becomes
                                // ceil(138.6) = 139.
                                ScaleTransitionHP(boss_path, "Fake Death", NailType.Old, "P3 HP");
                            },
                            AfterExit = () => {
                                // restore player to original positon, but there's a chance they won't be in the same position as they died
                                GameManager.instance.StartCoroutine(HeroController.instance.Respawn(HeroController.instance.transform));
                            },
                            OnExit = () => {
                                if (SceneData.instance.persistentInts.scenes.TryGetValue("Belltown_Shrine", out var map) && map.TryGetValue("Bellshrine Sequence Bellhart", out var data))
                                    data.Value = CacheStack<int>.Get();
                            },
                            BossPathFromRoot = new string[]{ "Black Thread States Thread Only Variant/Normal World/Boss Scene/Spinner Boss" },
                            TransitionDelay = 0,
                            CustomSpawnPoint = new Vector2(49, 28),
                            ScaleHealth = ScaleToOldNail
                        },
                    }
                },
                new BossInfo
                {
                    Name = "First Weaver",
                    JournalRecordName = "First Weaver",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Scales four Control ints and the HealthManager at the Shining tier,
                            // with TransitionDelay 0 and a spawn point.
                            Name = "First Sinner",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Slab_10b", EntryGateName = "left1" },
                            BeforeEnter = () => { },
                            AfterEnter = () => {
                                // "Max HP" and "HP" are scaled along with the phase ints, so a
                                // "Max HP" of 600 becomes ceil(969.2) = 970.
                                ScaleTransitionHP("Boss Scene/First Weaver", "Control", NailType.Shining, "HP", "Can Bind HP", "P2 HP", "Max HP");
                            },
                            OnExit = () => { },
                            CustomSpawnPoint = new Vector2(38, 10),
                            TransitionDelay = 0,
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Phantom",
                    JournalRecordName = "Phantom",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Sets encounteredPhantom and, in AfterExit, restarts the hero through
                            // HeroController.Respawn at its current transform. OnExit itself only
                            // logs.
                            Name = "Phantom",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Organ_01", EntryGateName = "left1" },
                            BeforeEnter = () => {
                                PlayerData.instance.encounteredPhantom = true;
                            },
                            OnExit = () => {
                                PopLogger.Log("repatched time scale");
                            },
                            AfterExit = () => {
                                // Respawn runs as a coroutine on GameManager and uses the hero's
                                // current transform.
                                GameManager.instance.StartCoroutine(HeroController.instance.Respawn(HeroController.instance.transform));
                            },
                            BossPathFromRoot = new string[]{ "Boss Scene/Phantom" },
                            TransitionDelay = 0,
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Lace",
                    JournalRecordName = "Lace",
                    Encounters = new List<Encounter>
                    {
                        new Encounter 
                        {
                            // Resets four Lace flags before load without caching them, and OnExit
                            // sets only defeatedLace1 back to true. GetMultipleEncounterInfo reads
                            // defeatedLace1 as its first result for "Lace".
                            Name = "Fire Lace",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Bone_East_12", EntryGateName = "bot1", Visualization = GameManager.SceneLoadVisualizations.Dream },
                            BeforeEnter = () => {
                                PlayerData.instance.defeatedLace1 = false;
                                PlayerData.instance.encounteredLace1 = true;
                                PlayerData.instance.encounteredLace1Grotto = false;
                                PlayerData.instance.encounteredLaceBlastedBridge = false;
                            },
                            AfterEnter = () => {
                                // "Rage HP" uses the Old ratio 4.2, matching ScaleHealth, so 41
                                // would become ceil(172.2) = 173.
                                ScaleTransitionHP("Boss Scene/Lace Boss1", "Control", NailType.Old, "Rage HP");
                            },
                            OnExit = () => {
                                PlayerData.instance.defeatedLace1 = true;
                            },
                            BossPathFromRoot = new string[]{ "Boss Scene/Lace Boss1" },
                            CustomSpawnPoint = new Vector2(86, 8),
                            ScaleHealth = ScaleToOldNail
                        },
                        new Encounter 
                        {
                            Name = "Flower Lace",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Song_Tower_01", EntryGateName = "door_cutsceneEndLaceTower" },
                            AfterEnter = () => {
                                // "P2 HP" and "P3 HP" are raised at the Shining ratio before the
                                // refight event below is sent.
                                ScaleTransitionHP("Boss Scene/Lace Boss2 New", "Control", NailType.Shining, "P2 HP", "P3 HP");
                                // This uses only GameObject.Find, so it relies on the boss being
                                // active at this point.
                                GameObject boss_go = GameObject.Find("Boss Scene/Lace Boss2 New");
                                // LocateMyFSM is called only when GameObject.Find returned an
                                // object.
                                PlayMakerFSM fsm = boss_go is not null ? boss_go.LocateMyFSM("Control") : null;
                                // A missing boss or FSM skips the event without logging anything.
                                if (fsm is not null)
                                {
                                    // This event starts the refight directly, since SkipTeleport
                                    // leaves the player where the cutscene gate put them.
                                    fsm.SendEvent("BATTLE START REFIGHT");
                                }
                            },
                            BeforeEnter = () => {
                                // Sets encounteredLaceTower. GetMultipleEncounterInfo's second
                                // result for "Lace" reads defeatedLaceTower, which neither hook of
                                // this encounter writes.
                                PlayerData.instance.encounteredLaceTower = true;
                            },
                            OnExit = () => { },
                            SkipTeleport = true,
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Silk Boss",
                    JournalRecordName = "Silk Boss",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Scales six phase thresholds held on the "Phase Control" FSM of a
                            // top-level "Silk Boss" object. AfterExit also resets HUD and
                            // invincibility state.
                            Name = "Grandmother",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Cradle_03", EntryGateName = "right2" },
                            BeforeEnter = () => { },
                            AfterEnter = () => {
                                // At the Shining ratio, a "P1 HP" of 700 becomes ceil(1130.8) =
                                // 1131.
                                ScaleTransitionHP("Silk Boss", "Phase Control", NailType.Shining, 
                                    "P1 HP", "P2 HP", "P3 HP", "P4 HP", "P5 HP", "P6 HP");
                            },
                            OnExit = () => {
                                // Zeroes leftover momentum before leaving the arena.
                                HeroController.instance.rb2d.linearVelocity = Vector2.zero;
                            },
                            AfterExit = () => {
                                // Slides the HUD back in and clears invincibility left on by the
                                // fight.
                                Bindings.HudCanvas.gameObject.LocateMyFSM("Slide Out").SendEvent("IN");
                                PlayerData.instance.isInvincible = false;
                                PopLogger.Log("did grandmother changes");
                            },
                            TransitionDelay = 0,
                            CustomSpawnPoint = new Vector2(38, 134),
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Lost Lace",
                    JournalRecordName = "Lost Lace",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Hides "Hornet Dummy" twice: once in OnExit and again 0.1 s later in
                            // AfterExit.
                            Name = "Lost Lace",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Abyss_Cocoon", EntryGateName = "door_entry", Visualization = GameManager.SceneLoadVisualizations.Default, PreventCameraFadeOut = true },
                            BeforeEnter = () => {
                                PlayerData.instance.EncounteredLostLace = true;
                            },
                            OnExit = () => {
                                // GameObject.Find returns only active objects, so this finds the
                                // dummy only while it is active. A null result leaves nothing to
                                // do.
                                GameObject dummy = GameObject.Find("Hornet Dummy");
                                if (dummy is not null)
                                    dummy.SetActive(false);
                            },
                            AfterExit = () => {
                                // not sure why we have to delay this
                                CoroutineUtil.WaitAndExecute(0.1f, () => {
                                    // Repeats the same lookup after the 0.1 s wait. If the dummy
                                    // is already inactive, Find returns null and nothing happens.
                                    GameObject dummy = GameObject.Find("Hornet Dummy");
                                    if (dummy is not null)
                                        dummy.SetActive(false);
                                });
                            },
                            TransitionDelay = 0,
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Shakra",
                    JournalRecordName = "Shakra",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Sets two mapper flags and forces "Shakra Final Quest" to Completed.
                            // AfterEnter then calls the NPC and waits for it to reach Idle before
                            // starting the battle.
                            Name = "Shakra",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Greymoor_08", EntryGateName = "left2" },
                            BeforeEnter = () => {
                                // The two mapper flags are not cached and stay set after exit.
                                PlayerData.instance.mapperMentorConvo = true;
                                PlayerData.instance.mapperSparIntro = true;
                                QuestCompletionData.Completion previous = PlayerData.instance.QuestCompletionData.GetData("Shakra Final Quest");
                                // The prior quest completion is pushed onto CacheStack. OnExit
                                // pops it, so every Cache call needs exactly one Get.
                                CacheStack<QuestCompletionData.Completion>.Cache(previous);
                                // Writes Completed here, not the Accepted value used for the
                                // Beastfly and Pinstress quests.
                                PlayerData.instance.QuestCompletionData.SetData("Shakra Final Quest", QuestCompletionData.Completed);
                            },
                            AfterEnter = () => {
                                // player should not start battle until the NPC walks over - 
                                // we can ignore this, but in vanilla the battle doesnt play if you start over him so we want to emulate that to make you walk over
                                PlayMakerFSM fsm = null;
                                // The local iterator closes over fsm, which is still null when it
                                // is declared. walk_over assigns fsm before starting the
                                // coroutine, so the WaitUntil lambda reads a set value.
                                IEnumerator send_event()
                                {
                                    PopLogger.Log("waiting for state....");
                                    // Waits for the NPC to reach "Idle" plus one frame before
                                    // forcing "Start Battle", so the state change is not
                                    // overridden by the walk.
                                    yield return new WaitUntil(() => fsm.ActiveStateName == "Idle");
                                    yield return new WaitForEndOfFrame();
                                    fsm.SetState("Start Battle");
                                }
                                // Sends "MAPPER CALL" first and then looks up the NPC, so the
                                // event goes out even when the lookup fails.
                                void walk_over()
                                {
                                    EventRegister.SendEvent("MAPPER CALL");
                                    GameObject mapper_go = GameObjectUtil.FindGameObjectFromScene("Mapper Spar NPC");
                                    // The "Dialogue" FSM of "Mapper Spar NPC" is the one polled
                                    // for "Idle" and then forced into "Start Battle".
                                    fsm = mapper_go is not null ? mapper_go.LocateMyFSM("Dialogue") : null;
                                    // If the NPC or its dialogue FSM is missing, the battle is
                                    // never forced and the method returns.
                                    if (fsm is null)
                                    {
                                        PopLogger.Log("start was null");
                                        return;
                                    }
                                    // The coroutine is hosted on GameManager, not on a scene
                                    // object.
                                    GameManager.instance.StartCoroutine(send_event());
                                }
                                walk_over();
                            },
                            OnExit = () => {
                                QuestCompletionData.Completion restored = CacheStack<QuestCompletionData.Completion>.Get();
                                PlayerData.instance.QuestCompletionData.SetData("Shakra Final Quest", restored);
                            },
                            TransitionDelay = 0,
                            SpecialDeath = true,
                            ScaleHealth = ScaleToShiningNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Zap Core Enemy",
                    JournalRecordName = "Zap Core Enemy",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // Assigns neither BeforeEnter nor OnExit, unlike most entries here,
                            // which use empty lambdas. SpecialDeath and Hivesteel scaling are its
                            // only settings besides the scene.
                            Name = "Voltvyrm",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Coral_29", EntryGateName = "left1" },
                            SpecialDeath = true,
                            ScaleHealth = ScaleToHivesteelNail
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Garmond",
                    JournalRecordName = "Garmond",
                    Encounters = new List<Encounter>
                    {
                        new Encounter
                        {
                            // AfterEnter starts GarmondSpecialBattle on GameManager, and
                            // garmondInLibrary is set with no restore. GetMultipleEncounterInfo
                            // always reports true as the first result for "Garmond".
                            Name = "Garmond and Zaza",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Library_09", EntryGateName = "left1", },
                            AfterEnter = () => GameManager.instance.StartCoroutine(GarmondSpecialBattle()),
                            BeforeEnter = () => {
                                GameManager.instance.playerData.garmondInLibrary = true;
                            },
                            SpecialDeath = true,
                            TransitionDelay = 2,
                            ScaleHealth = ScaleToShiningNail
                        },
                        new Encounter 
                        {
                            Name = "Lost Garmond",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Coral_33", EntryGateName = "right1" },
                            BeforeEnter = () => {
                                // Uses the same cache, write and Restore sequence for
                                // blackThreadWorld as Pinstress, without any quest data.
                                CacheUtils.CachePlayerDataBools("blackThreadWorld");
                                PlayerData.instance.blackThreadWorld = true;
                            },
                            OnExit = () => { 
                                CacheUtils.Restore();
                            },
                            CustomSpawnPoint = new Vector2(41, 62),
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Bench",
                    JournalRecordName = "Bench",
                    Encounters = new List<Encounter>
                    {
                        new Encounter 
                        {
                            // Turns on five furnishing flags and has no OnExit, so the flags
                            // remain set after the encounter.
                            Name = "Bench",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Belltown_Room_Spare", EntryGateName = "left1" },
                            BeforeEnter = () => {
                                PlayerData.instance.BelltownFurnishingDesk = true;
                                PlayerData.instance.BelltownFurnishingFairyLights = true;
                                PlayerData.instance.BelltownFurnishingGramaphone = true;
                                PlayerData.instance.BelltownFurnishingSpa = true;
                                PlayerData.instance.BelltownFurnishingSpaAvailable = true;
                            },
                            TransitionDelay = 0,
                        }
                    }
                },
                new BossInfo
                {
                    Name = "Blue Assistant",
                    JournalRecordName = "Blue Assistant",
                    Encounters = new List<Encounter>
                    {
                        new Encounter 
                        {
                            // TransitionDelay is 3, the largest value in this table. Both a
                            // PlayerData bool cache and a persistent scene bool are used.
                            Name = "Zango",
                            SceneInfo = new GameManager.SceneLoadInfo() { SceneName = "Crawl_10", EntryGateName = "right1" },
                            BeforeEnter = () => {
                                // Caches both bools, although only blackThreadWorld is written
                                // here.
                                CacheUtils.CachePlayerDataBools("BlueScientistDead", "blackThreadWorld");
                                PlayerData.instance.blackThreadWorld = true;
                                // patch persistentbool so he doesnt spawn in
                                if (SceneData.instance.persistentBools.scenes.TryGetValue("Crawl_10", out var map) && map.TryGetValue("Blue Assistant", out var data))
                                {
                                    // Pushed and cleared only when the "Blue Assistant" entry
                                    // exists in Crawl_10's saved bools. OnExit pops under the same
                                    // lookup.
                                    CacheStack<bool>.Cache(data.Value);
                                    data.Value = false;
                                }
                            },
                            OnExit = () => {
                                CacheUtils.Restore(); // probably will never matter bc of scene transition
                                if (SceneData.instance.persistentBools.scenes.TryGetValue("Crawl_10", out var map) && map.TryGetValue("Blue Assistant", out var data))
                                    data.Value = CacheStack<bool>.Get();
                            },
                            TransitionDelay = 3,
                            CustomSpawnPoint = new Vector2(32, 8),
                        }
                    }
                }
            };

            // ToDictionary throws on a duplicate key, so every BossInfo Name must be unique or the
            // static constructor fails and the whole class becomes unusable.
            BossInfoByName = BossInfos.ToDictionary(x => x.Name, x => x);
            // Encounter names must be unique across all bosses, not only within one boss, for the
            // same reason. Reusing a boss's name for its encounter, as with "Crawfather" or
            // "Seth", is allowed because the two dictionaries are separate.
            EncounterByName = AllEncounter.ToDictionary(x => x.Name, x => x);
        }

        /// <summary>
        /// Damage per tier. Only the ratios to Palesteel matter for scaling. The default arm throws
        /// for any value outside the enum.
        /// </summary>
        private static float GetNailDamage(NailType type) =>
            type switch 
            {
                NailType.Old => 5,
                NailType.Sharpened => 9,
                NailType.Shining => 13,
                NailType.Hivesteel => 17,
                NailType.Palesteel => 21,
                _ => throw new ArgumentOutOfRangeException(nameof(type))
            };

        /// <summary>
        /// Returns Palesteel damage divided by the given tier's damage, never below 1. Nothing is
        /// cached, so ScaleTransitionHP recomputes the same value for each variable.
        /// </summary>
        private static float GetMultiplier(NailType type)
        {
            float palesteel_damage = GetNailDamage(NailType.Palesteel); 
            // Ratio of the Palesteel damage to the chosen nail's damage, floored at 1 so health is
            // never reduced. For example, Old gives 21 / 5 = 4.2, Sharpened 21 / 9 ≈ 2.33, Shining
            // 21 / 13 ≈ 1.62, Hivesteel 21 / 17 ≈ 1.24, and Palesteel gives exactly 1.
            return Mathf.Max(1, palesteel_damage / GetNailDamage(type));    // % damage to scale by - can only be >= 1, so for palesteel, we just set it to 1
        }

        /// <summary>
        /// Changes hp in place, so applying it twice to one HealthManager compounds the result:
        /// with Old, 100 becomes 420 and then ceil(1764) = 1764. It is reached through the four
        /// cached delegates.
        /// </summary>
        private static void ScaleToNail(HealthManager hm, NailType type)
        {
            // Rounds up, so a boss never ends with less than the scaled value. For example, 100 hp
            // tuned for the Sharpened nail becomes ceil(2.333 × 100) = 234.
            hm.hp = Mathf.CeilToInt(GetMultiplier(type) * hm.hp);
            // initHp is set to the scaled value so that anything reading the starting health sees
            // the new total and not the pre-scale one.
            hm.initHp = hm.hp;
            // Logs the GameObject and its new hp once per scaling.
            PopLogger.Log($"Scaled health for {hm.gameObject} to {hm.hp}");
        }

        /// <summary>
        /// Multiplies the HP-threshold ints held in a boss FSM by the tier ratio. This complements
        /// ScaleHealth, which changes only the HealthManager. A missing boss or FSM is logged and
        /// the method returns without scaling anything.
        /// </summary>
        private static void ScaleTransitionHP(string boss_path, string fsm_name, NailType type, params string[] variables)
        {
            // Tries GameObject.Find first and falls back to FindGameObjectFromScene when Find
            // returns null.
            GameObject boss = GameObject.Find(boss_path) ?? GameObjectUtil.FindGameObjectFromScene(boss_path);
            // If both lookups fail, every listed variable stays at its unscaled value.
            if (boss is null)
            {
                PopLogger.Log("Could not find boss to scale HP");
                return;
            }
            // The FSM is picked by name on the found object, such as "Control", "Fake Death" or
            // "Phase Control".
            PlayMakerFSM fsm = boss.LocateMyFSM(fsm_name);
            if (fsm is null)
            {
                PopLogger.Log("could not find fsm for scaling");
                return;
            }

            // An empty variables array scales nothing but still reaches the closing log.
            foreach (string variable in variables)
            {
                // A name not found on this FSM is logged and skipped, so one wrong variable name
                // does not stop the rest from being scaled.
                FsmInt hp = fsm.FsmVariables.GetFsmInt(variable);
                if (hp is null)
                {
                    PopLogger.Log("Could not find fsm int: " + variable);
                    continue;
                }
                // Each listed FSM int is multiplied by the same ratio as the boss's own health.
                // This keeps phase thresholds in proportion to the scaled health: with Old, a
                // threshold of 50 becomes ceil(50 × 4.2) = 210. Skipping this would let phases
                // trigger at their unscaled health values, far too early.
                hp.Value = Mathf.CeilToInt(hp.Value * GetMultiplier(type));
                PopLogger.Log($"Setting {variable} to {hp.Value}");
            }
            // Logged once per call after the loop, including when some variables were skipped.
            PopLogger.Log($"Patched transition hps for {boss}");
        }

        /// <summary>
        /// Names here must match both the BossInfo Name values and the arms of
        /// GetMultipleEncounterInfo. A name missing from either one falls through to false.
        /// </summary>
        internal static bool HasSecondEncounter(string name) =>
            name switch 
            {
                "Mossbone Mother" => true,
                "Lace" => true,
                "Coral Conch Driller Giant" => true,
                "Garmond" => true,
                "Bone Flyer Giant" => true,
                _ => false
            };

        /// <summary>
        /// Returns whether the first and second versions of a fight are beaten. An arm hard-wired
        /// to true treats that version as always available. Null PlayerData yields (false, false)
        /// instead of throwing.
        /// </summary>
        internal static (bool normal, bool special) GetMultipleEncounterInfo(string name)
        {
            // The null check comes first, so no switch arm reads PlayerData.instance while it is
            // null.
            if (PlayerData.instance is null)
            {
                PopLogger.LogError("player data instance was null while looking up " + name);
                return (false, false);
            }
            // An unknown name, including any boss not listed in HasSecondEncounter, yields (false,
            // false).
            return name switch
            {
                "Mossbone Mother" => (PlayerData.instance.defeatedMossMother, true),
                "Lace" => (PlayerData.instance.defeatedLace1, PlayerData.instance.defeatedLaceTower),
                "Coral Conch Driller Giant" => (PlayerData.instance.defeatedCoralDrillerSolo, PlayerData.instance.defeatedCoralDrillers),
                "Garmond" => (true, PlayerData.instance.garmondBlackThreadDefeated),
                "Bone Flyer Giant" => (PlayerData.instance.defeatedBoneFlyerGiant, PlayerData.instance.defeatedBoneFlyerGiantGolemScene),
                _ => (false, false)
            };
        }

        /// <summary>
        /// Waits until the NPC object becomes active, then forces its dialogue FSM straight into
        /// "Battle Start". If the object is not found, the coroutine ends without starting the
        /// battle.
        /// </summary>
        internal static IEnumerator GarmondSpecialBattle()
        {
            // Looks up the Library_09 NPC under the Black Thread States hierarchy once. A later
            // change in the scene does not repeat this lookup.
            GameObject go = GameObjectUtil.FindGameObjectFromScene(
                "Black Thread States/Normal World/Scene Control/Garmond Scene/Garmond Fighter/Citadel Library NPC"
            );
            if (go == null)
            {
                PopLogger.Log("garmond go was null");
                yield break;
            }
            // Changing the FSM state before the object is active would have no effect, so the wait
            // comes first.
            yield return new WaitUntil(() => go.activeSelf);
            // The wait above has no timeout and polls each frame until activeSelf, the object's
            // own flag regardless of its parents, becomes true.
            PlayMakerFSM fsm = go.LocateMyFSM("Dialogue");
            // Jumps straight to "Battle Start", bypassing whatever dialogue states would otherwise
            // come first.
            fsm.SetState("Battle Start");
            PopLogger.Log("set fsm to start battle");
        }
    }
}
