/*
 * Lets the player respawn at the entrance of the last scene entered, or at a marker placed by
 * hand, instead of at the game's usual respawn point. When a scene finishes loading, the
 * FinishedEnteringScene prefix works out a standing position near the entry gate. It creates a
 * persistent RespawnMarker there named "scene|gate" and records it in the LastSceneName and
 * LastEntryGateName statics. The Die prefix copies those statics into the player's temporary
 * respawn fields. The map-zone respawn hook, self-kill and toggling clear them. Keys and
 * floating-window buttons create markers, kill the hero or toggle the feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using TeamCherry.Localization;
using TeamCherry.SharedUtils;
using UnityEngine;

namespace Silksong
{
    /// <summary>
    /// The plugin GUID is the same string used as the Harmony id in Awake.
    /// </summary>
    [BepInPlugin("silksong.mod.RebirthAnywhere", "RebirthAnywhere", "1.0.7")]
    public class RebirthAnywhere : BaseUnityPlugin
    {
        /// <summary>
        /// Shared logger, set in Awake; the static hooks log through it, so they assume Awake has
        /// already run.
        /// </summary>
        internal static ManualLogSource Log;

        /// <summary>
        /// Master switch, read by the Die and FinishedEnteringScene prefixes and by the F8 handler,
        /// and flipped by ToggleRespawn.
        /// </summary>
        private static ConfigEntry<bool> IsModFeatureEnabled;

        /// <summary>
        /// Scene of the respawn point to use at the next death; an empty string means none is set
        /// and the Die prefix leaves the game's values alone.
        /// </summary>
        private static string LastSceneName = "";

        /// <summary>
        /// Marker key for the next death, always "scene|suffix" when set; written together with
        /// LastSceneName and cleared together with it.
        /// </summary>
        private static string LastEntryGateName = "";

        /// <summary>
        /// Markers created so far, keyed by marker name, so a name is only ever turned into a
        /// GameObject once per session.
        /// </summary>
        private static Dictionary<string, GameObject> CustomSpawnPoints = [];

        /// <summary>
        /// Flags for finding the instance method HeroController.Respawn whatever its visibility.
        /// </summary>
        private const BindingFlags InstanceBindingFlags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
        /// <summary>
        /// Flags for finding the private static Respawn prefix and postfix on this class by name.
        /// </summary>
        const BindingFlags HookBindingFlags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;

        private void Awake()
        {
            // Assigned before anything else because every hook below logs through Log.
            Log = this.Logger;

            Log.LogInfo("Plugin RebirthAnywhere has been loaded!");
            // Binds the on/off setting, defaulting to true when it is not yet set.
            IsModFeatureEnabled = Config.Bind("General", // Config section
                "EnableModFeature", // Key of this config
                true, // Default value
                "Whether or not to enable the mod feature"); // Description

            var harmony = new Harmony("silksong.mod.RebirthAnywhere");
            Log.LogInfo($"Mod is {(IsModFeatureEnabled.Value ? "enabled" : "disabled")}, press F9 to toggle");
            // Applies only the methods carrying [HarmonyPatch] attributes; the Respawn prefix and
            // postfix have none, so they are patched separately on the next line.
            harmony.CreateClassProcessor(typeof(RebirthAnywhere)).Patch();
            // The prefix and postfix are looked up by string, so renaming either method makes
            // GetMethod return null here.
            Hook.Patch(typeof(HeroController).GetMethod(nameof(HeroController.Respawn), InstanceBindingFlags),
                typeof(RebirthAnywhere).GetMethod("HeroController_Respawn_Prefix", HookBindingFlags),
                typeof(RebirthAnywhere).GetMethod("HeroController_Respawn_Postfix", HookBindingFlags));
            // Runs SetupButtons one second later through Unity's Invoke, giving the floating
            // window time to exist; if it still isn't found then, no buttons are added and nothing
            // retries.
            Invoke(nameof(SetupButtons), 1f);
        }

        public void SetupButtons()
        {
            bool isChinese = Utility.IsChinese;
            // When no CircularFloatingWindow is in the scene this is null, and the method returns
            // without registering anything.
            var floatingWindow = UnityEngine.Object.FindFirstObjectByType<CircularFloatingWindow>();
            Debug.Log("floating window " + floatingWindow);
            if (!floatingWindow) return;
            // Read but not used when the buttons are built; each button calls its action directly.
            bool enabled = IsModFeatureEnabled.Value;
            //1.toggle respawn
            floatingWindow.RegisterButton(new CircularButtonItem(
                icon: null,
                text: isChinese ? "开关\n重生" : "Toggle\nRebirth",
                color: new Color(0.0f, 0.54f, 0.15f, 0.9f),
                action: ToggleRespawn
            ));
            //2.gen respawn entry
            floatingWindow.RegisterButton(new CircularButtonItem(
                icon: null,
                text: isChinese ? "生成\n重生点" : "Gen\nRespawn\nMarker",
                color: new Color(0.0f, 0.54f, 0.15f, 0.9f),
                action: GenRebirthPoint
            ));
            //3.kill self to rebirth
            floatingWindow.RegisterButton(new CircularButtonItem(
                icon: null,
                text: isChinese ? "重生" : "Rebirth",
                color: new Color(0.0f, 0.54f, 0.15f, 0.9f),
                action: KillSelf
            ));
        }
        /// <summary>
        /// Empties both names so the Die prefix skips its override at the next death.
        /// </summary>
        private static void ClearRespawnData()
        {
            LastSceneName = "";
            LastEntryGateName = "";
        }

        /// <summary>
        /// Runs before HeroController.Die and redirects the pending respawn to the stored marker.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.Die))]
        private static void HeroController_Die_Prefix(HeroController __instance, bool nonLethal, bool frostDeath)
        {
            Log.LogInfo("----------------------------------");
            Log.LogInfo($"Die method called with parameters - nonLethal: {nonLethal}, frostDeath: {frostDeath}");
            // Checked before the enabled flag, so with no stored point the method returns whether
            // the mod is on or off.
            if (String.IsNullOrEmpty(LastSceneName) || String.IsNullOrEmpty(LastEntryGateName))
            {
                Log.LogWarning("Last scene or entry gate name is null or empty, skipping respawn data update");
                return;
            }

            if (!IsModFeatureEnabled.Value)
            {
                Log.LogInfo("Mod feature is disabled, skipping respawn data update");
                return;
            }

            // Overwrites the game's temporary respawn type, scene and marker, so the marker key
            // written here must match the name of a marker created by CreateRespawnMarker.
            __instance.playerData.tempRespawnType = 0;
            __instance.playerData.tempRespawnScene = LastSceneName;
            __instance.playerData.tempRespawnMarker = LastEntryGateName;
        }

        /// <summary>
        /// When the game sets the current map zone as the respawn, the stored point is dropped so
        /// the game's own choice stands at the next death.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(GameManager), nameof(GameManager.SetCurrentMapZoneAsRespawn))]
        private static void GameManager_SetCurrentMapZoneAsRespawn_Prefix()
        {
            Log.LogInfo("----------------------------------");
            Log.LogInfo("SetCurrentMapZoneAsRespawn method called");
            ClearRespawnData();
        }


        /// <summary>
        /// Runs before the hero finishes entering a scene and records that scene's entrance as the
        /// next respawn point, unless an early check returns first.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.FinishedEnteringScene))]
        private static void HeroController_FinishedEnteringScene_Prefix(HeroController __instance, bool setHazardMarker,
            bool preventRunBob)
        {
            //当前可以重生点，场景
            Log.LogInfo("----------------------------------");
            Log.LogInfo(
                $"FinishedEnteringScene method called with parameters - setHazardMarker: {setHazardMarker}, preventRunBob: {preventRunBob}");
            if (!IsModFeatureEnabled.Value)
            {
                Log.LogInfo("Mod feature is disabled, skipping respawn data update");
                return;
            }

            // A hazard respawn re-enters the same scene, so the stored point is left unchanged.
            if (__instance.doingHazardRespawn)
            {
                Log.LogInfo("Player is doing hazard respawn, skipping respawn data update");
                return;
            }

            // LastSceneLoad supplies the scene name and entry gate name of the load that just
            // completed.
            var sceneLoadInfo = GameManager.instance.LastSceneLoad.SceneLoadInfo;
            if (sceneLoadInfo == null ||
                String.IsNullOrEmpty(sceneLoadInfo.EntryGateName) ||
                String.IsNullOrEmpty(sceneLoadInfo.SceneName))
            {
                Log.LogWarning(
                    "Scene load info is null or entry gate name or scene name is null or empty, skipping respawn data update");
                return;
            }

            Log.LogInfo($"Scene load info - Entry Gate: {sceneLoadInfo.EntryGateName}, Scene: {sceneLoadInfo.SceneName}");

            //1.先计算自动重生点（场景入口不合理位置如悬崖边缘，会使得进入存档后直接判定为进入危险区域而掉落造成死亡，没有自动重生点，无法重生）
            var pos = __instance.transform.position;
            // The hero's current position is the starting candidate for the marker position and is
            // adjusted below.
            Log.LogInfo($"Current respawn position: {pos}");

            var facingRight = __instance.cState.facingRight;
            Log.LogInfo($"Player facing right: {facingRight}");

            // Marker names made here always contain "|", so an entry gate name with one marks
            // arrival at such a marker; the stored point is kept and tools are refilled instead.
            bool isCustomRespawnPoint = sceneLoadInfo.EntryGateName.Contains("|");
            Log.LogInfo($"Is custom respawn point: {isCustomRespawnPoint}");
            if (isCustomRespawnPoint)
            {
                ToolItemManager.TryReplenishTools(true);
                Log.LogInfo($"Player respawned at a custom respawn point, Replenished tools");
                return;
            }

            SceneTeleportMap.SceneInfo teleportScene = null;
            // Entrances already listed as respawn points for this scene in SceneTeleportMap are
            // skipped; teleportScene keeps its lookup result for the log below even when the gate
            // is absent.
            if (SceneTeleportMap.GetTeleportMap().TryGetValue(sceneLoadInfo.SceneName,
                    out teleportScene) && teleportScene.RespawnPoints.Contains(sceneLoadInfo.EntryGateName))
            {
                Log.LogInfo(
                    $"Scene load info - Entry Gate: {sceneLoadInfo.EntryGateName}, Scene: {sceneLoadInfo.SceneName} is in the teleport map, skipping respawn data update");
                Log.LogInfo(
                    $"Teleport Scene: {sceneLoadInfo.SceneName}, Respawn Points: {String.Join(", ", teleportScene.RespawnPoints)}");
                return;
            }

            if (teleportScene != null)
            {
                Log.LogInfo(
                    $"Teleport Scene: {sceneLoadInfo.SceneName}, Respawn Points: {String.Join(", ", teleportScene.RespawnPoints)}");
            }

            // The gate is found by matching its GameObject name to the entry gate name; with no
            // match nothing is recorded.
            var gate = TransitionPoint.TransitionPoints.FirstOrDefault(p => p.gameObject.name == sceneLoadInfo.EntryGateName);
            if (gate == null)
            {
                Log.LogWarning("Scene entry gate is null");
                return;
            }

            var entryGatePosition = gate.GetGatePosition();
            var gatePos = gate.transform.position;
            var entryOffset = gate.entryOffset;
            Log.LogInfo(
                $"Scene entry gate direction: {entryGatePosition}, position: {gatePos}, offset: {entryOffset}");

            //传送点在地面两侧，水平偏移位置，防止重生在悬崖边界
            if ((entryGatePosition == GlobalEnums.GatePosition.left || entryGatePosition == GlobalEnums.GatePosition.right) &&
                Mathf.Abs(pos.x - gatePos.x - entryOffset.x) < 4f)
            {
                // Side gates place the hero close to the edge. If the hero is within 4 units of
                // gate plus offset, x is moved 2.7 units inward. For example, a left gate at x 10
                // with offset 1 and hero x 12 gives |12-10-1| = 1 < 4, so x becomes 10+1+2.7 =
                // 13.7; a right gate would give 8.3.
                pos.x = gatePos.x + entryOffset.x + HorizontalEntryGateOffset *
                    (entryGatePosition == GlobalEnums.GatePosition.left ? 1 : -1);
                Log.LogInfo($"Updated position with horizontal offset: {pos}");
            }

            // Heroes entering from the top are usually still in the air, so the marker is dropped
            // onto the ground below when it can be found.
            if (entryGatePosition == GlobalEnums.GatePosition.top)
            {
                if (TryFindGroundPoint(out var terrainPos, pos))
                {
                    pos = new Vector3(terrainPos.x, terrainPos.y, pos.z);
                    Log.LogInfo($"Updated position with ground point: {pos}");
                }
                else
                {
                    Log.LogWarning($"No ground point found, using free falling magic Z");
                    // With no ground found, z is set to FreeFallingMagicZ. CheckCustomWakeUp later
                    // recognises this value and lets the hero fall in at respawn.
                    pos.z = FreeFallingMagicZ;
                }
            }

            //2.更新最后场景和重生点（Die方法，SetCurrentMapZoneAsRespawn方法中调用）
            LastSceneName = sceneLoadInfo.SceneName;
            // The key joins scene and gate with "|", which is what the custom-point check and
            // CheckCustomWakeUp look for.
            LastEntryGateName = $"{sceneLoadInfo.SceneName}|{sceneLoadInfo.EntryGateName}";
            // Both names are updated even when the marker below already exists, so revisiting an
            // entrance reuses the marker made on the first visit.
            Log.LogInfo($"Updated last scene and entry gate - Scene: {LastSceneName}, Gate: {LastEntryGateName}");

            //3.创建重生点（RespawnMarker组件的Start方法中注册）
            if (!CreateRespawnMarker(false, pos, LastSceneName, LastEntryGateName, facingRight))
            {
                Log.LogWarning($"Respawn marker already exists for key: {LastEntryGateName}");
            }
        }

        /// <summary>
        /// Casts a ray straight down from startPos for at most 20 units and returns a point where
        /// the hero's collider would rest on the hit. On failure, groundPos is startPos and the
        /// result is false.
        /// </summary>
        private static bool TryFindGroundPoint(out Vector2 groundPos, Vector2 startPos)
        {
            // Layer mask passed to the raycast; only colliders on its layers can be hit.
            int mask = 139520;
            var hit = Physics2D.Raycast(startPos, Vector2.down, 20f, mask);
            if (hit.collider == null || hit.transform == null)
            {
                groundPos = startPos;
                Log.LogDebug("No ground hit, failed to find ground point");
                return false;
            }

            var hitTransform = hit.transform;
            var hitObject = hitTransform != null ? hitTransform.gameObject : null;
            int layer = hitObject != null ? hitObject.layer : 0;
            // Only a hit on layer 8 counts; the closest hit on any other layer ends the search
            // instead of looking further down.
            if (layer != 8)
            {
                Log.LogDebug(
                    $"Closest hit(x: {hit.point.x}, y: {hit.point.y}, layer: {layer}) is not terrain, failed to find ground point");
                groundPos = startPos;
                return false;
            }

            var hornCollider = HeroController.instance.col2d;
            float x = hit.point.x;
            float y = hit.point.y;

            var groundBounds = hornCollider.bounds;
            // Lifts the point by the collider's half-height minus its vertical offset plus 0.01.
            // For example, hit y 5, extents.y 0.6 and offset.y -0.1 give 5 + 0.6 + 0.1 + 0.01 =
            // 5.71.
            groundPos = new Vector2(x,
                y + groundBounds.extents.y - hornCollider.offset.y +
                0.01f);
            return true;
        }

        /// <summary>
        /// Inward shift applied to markers at left or right entry gates.
        /// </summary>
        private static float HorizontalEntryGateOffset = 2.7f;
        /// <summary>
        /// Sentinel z for markers that have no ground under them, compared with Mathf.Approximately
        /// in CheckCustomWakeUp.
        /// </summary>
        private static float FreeFallingMagicZ = 250904;
        /// <summary>
        /// Chooses the customWakeUp value to apply for one respawn. Markers without "|" or without
        /// the sentinel z keep their own value, and a value already true stays true. If the hero is
        /// on the ground the result is false. Otherwise the hero is put into a vertical scene entry
        /// and the result is true.
        /// </summary>
        private static bool CheckCustomWakeUp(RespawnMarker marker)
        {
            var name = marker.name;
            if (!name.Contains("|"))
            {
                Log.LogDebug("Marker name is not a custom respawn marker, skipping remaining checks");
                return marker.customWakeUp;
            }

            if (!Mathf.Approximately(marker.transform.position.z, FreeFallingMagicZ))
            {
                Log.LogDebug("Marker is not free falling, skipping remaining checks");
                return marker.customWakeUp;
            }

            if (marker.customWakeUp)
            {
                Log.LogDebug("Marker is already custom wake up, skipping remaining checks");
                return true;
            }

            var hero = HeroController.instance;
            if (hero.CheckTouchingGround())
            {
                Log.LogDebug("Player is touching ground, skipping remaining checks");
                return false;
            }

            Log.LogDebug("CheckCustomWakeUp method called");
            Log.LogDebug(
                $"Marker name: {name}, position: {marker.transform.position}");
            // These steps run before Respawn itself does: the hero regains control, leaves the
            // ground state, falls at the scene-entry speed with gravity on, and the HUD is shown.
            hero.RegainControl();
            hero.cState.onGround = false;
            hero.enteringVertically = true;
            hero.exitedSuperDashing = false;
            hero.exitedSprinting = false;
            hero.rb2d.linearVelocity = new Vector2(0, hero.SPEED_TO_ENTER_SCENE_DOWN);
            hero.AffectedByGravity(true);
            GameCameras.instance.HUDIn();
            return true;
        }

        /// <summary>
        /// Holds the marker changed by the Respawn prefix and its original customWakeUp, so the
        /// postfix can restore it; one pair of calls at a time shares it.
        /// </summary>
        private static (RespawnMarker Marker, bool CustomWakeUp) _respawnMarker;

        /// <summary>
        /// Prefix on HeroController.Respawn, installed by hand in Awake; it swaps in a per-respawn
        /// customWakeUp value on the target marker.
        /// </summary>
        private static void HeroController_Respawn_Prefix(HeroController self, Transform spawnPoint)
        {
            // An inactive spawn point is replaced by its "Alt Respawn Point" child when one
            // exists, so the marker checked is the one on that child.
            if (spawnPoint && !spawnPoint.gameObject.activeInHierarchy)
            {
                Transform transform = spawnPoint.Find("Alt Respawn Point");
                if (transform)
                {
                    spawnPoint = transform;
                }
            }

            var marker = spawnPoint?.GetComponent<RespawnMarker>();
            if (marker)
            {
                var customWakeUp = CheckCustomWakeUp(marker);
                // The original value is saved before the assignment below overwrites it, which the
                // postfix relies on.
                _respawnMarker = (marker, marker.customWakeUp);
                Log.LogInfo($"Respawn marker set to {_respawnMarker.CustomWakeUp}->{customWakeUp}");
                marker.customWakeUp = customWakeUp;
            }
        }

        /// <summary>
        /// Puts back the saved customWakeUp and clears the marker reference, so a later Respawn
        /// without a marker restores nothing.
        /// </summary>
        private static void HeroController_Respawn_Postfix()
        {
            if (_respawnMarker.Marker)
            {
                Log.LogInfo($"Respawn marker reset to {_respawnMarker.CustomWakeUp}");
                _respawnMarker.Marker.customWakeUp = _respawnMarker.CustomWakeUp;
                _respawnMarker.Marker = null;
            }
        }

        /// <summary>
        /// Creates a RespawnMarker GameObject at the given place and registers it under markerName.
        /// It returns false without changes when the name is already taken. manualCreate only
        /// selects the kind of feedback.
        /// </summary>
        public static bool CreateRespawnMarker(bool manualCreate, Vector3 position, string sceneName, string markerName,
            bool facingRight = true)
        {
            if (CustomSpawnPoints.ContainsKey(markerName))
            {
                Log.LogWarning($"Respawn marker already exists for key: {markerName}");
                return false;
            }

            Log.LogInfo($"Respawn marker not found for '{markerName}:{position}', creating new one");

            // Create new game object
            var go = new GameObject(markerName);
            // Markers are kept across scene loads, so one made in an earlier scene still exists
            // when the Die prefix points at it.
            UnityEngine.Object.DontDestroyOnLoad(go);

            // Set position and rotation
            go.transform.position = position;
            go.transform.rotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            var respawnMarker = go.AddComponent<RespawnMarker>();
            respawnMarker.respawnFacingRight = facingRight;
            // Only these three scenes get customWakeUp set at creation; elsewhere it starts false
            // and CheckCustomWakeUp may enable it per respawn.
            respawnMarker.customWakeUp = sceneName == "Memory_Coral_Tower" || sceneName == "Shellwood_11b_Memory" ||
                                         sceneName == "Memory_Ant_Queen";
            // Both overrides are created disabled with neutral values, so fade duration and map
            // zone are not overridden.
            respawnMarker.customFadeDuration = new OverrideFloat();
            respawnMarker.customFadeDuration.IsEnabled = false;
            respawnMarker.customFadeDuration.Value = 0f;
            respawnMarker.overrideMapZone = new OverrideMapZone();
            respawnMarker.overrideMapZone.IsEnabled = false;
            respawnMarker.overrideMapZone.Value = GlobalEnums.MapZone.NONE;

            // The name is registered in the dictionary and with SceneTeleportMap only after the
            // component is configured.
            CustomSpawnPoints[markerName] = go;
            SceneTeleportMap.AddRespawnPoint(sceneName, markerName);

            if (manualCreate)
            {
                DisplayModMessage(Utility.IsChinese ? $"创建重生位置：{markerName}" : $"Create respawn marker：{markerName}");
                UILog.Log($"Created respawn marker: {respawnMarker.gameObject.name}");
            }
            else
            {
                Log.LogInfo($"Created respawn marker: {respawnMarker.gameObject.name}");
            }

            return true;
        }

        /// <summary>
        /// Shows msg as a collectable-style popup, borrowing the icon of the "Citadel Seeker"
        /// quest; if that quest is not found, nothing is shown.
        /// </summary>
        private static void DisplayModMessage(string msg)
        {
            var quest = QuestManager.GetQuest("Citadel Seeker");
            if (!quest)
            {
                Log.LogWarning("First main quest is null");
                return;
            }

            CollectableUIMsg.Spawn(new UIMsgDisplay()
            {
                Name = msg,
                Icon = quest.GetPopupIcon(),
                IconScale = 1f,
                RepresentingObject = quest
            });
        }

        /// <summary>
        /// Polls input each frame, but only during normal play with the inventory closed and both
        /// game singletons present.
        /// </summary>
        private void Update()
        {
            var gm = GameManager.UnsafeInstance;
            if (gm == null)
            {
                return;
            }

            var heroController = HeroController.UnsafeInstance;
            if (heroController == null)
            {
                return;
            }

            //This line will check if the game state is default, such as not in settings, not in pause etc. Aka, the user has control of the hornet
            if (gm.GameState != GlobalEnums.GameState.PLAYING ||
                PlayerData.instance.isInventoryOpen)
            {
                return; // early so we dont get extra else's
            }

            // F8, or pressing joystick button 9 while holding button 8, places a marker when the
            // mod is on and the hero can interact; the return then skips the F10 and F9 checks for
            // that frame.
            if (Input.GetKeyDown(KeyCode.F8) ||
                (Input.GetKey(KeyCode.JoystickButton8) && Input.GetKeyDown(KeyCode.JoystickButton9)))
            {
                if (IsModFeatureEnabled.Value && heroController.CanInteract())
                {
                    GenRebirthPoint();
                    return;
                }
            }

            // F10 and F9 act on key release and are not gated by the enabled flag.
            if (Input.GetKeyUp(KeyCode.F10))
            {
                KillSelf();
            }

            if (Input.GetKeyUp(KeyCode.F9))
            {
                ToggleRespawn();
            }
        }

        /// <summary>
        /// Kills the hero to force a respawn, with the same play-state checks as Update because the
        /// floating-window button can call it directly.
        /// </summary>
        private void KillSelf()
        {
            var gm = GameManager.UnsafeInstance;
            if (gm == null)
            {
                return;
            }

            var heroController = HeroController.UnsafeInstance;
            if (heroController == null)
            {
                return;
            }

            //This line will check if the game state is default, such as not in settings, not in pause etc. Aka, the user has control of the hornet
            if (gm.GameState != GlobalEnums.GameState.PLAYING ||
                PlayerData.instance.isInventoryOpen)
            {
                return; // early so we dont get extra else's
            }

            // Clearing first means the Die prefix finds no stored point and leaves the game's
            // temporary respawn fields as they are.
            ClearRespawnData();
            Log.LogInfo("F10 pressed, calling DoSpecialDamage method");
            try
            {
                // Any exception from the damage call is caught and only its message is logged.
                heroController.DoSpecialDamage(1000, true, "DAMAGE", true, true, false);
                Log.LogInfo("DoSpecialDamage called successfully");
            }
            catch (Exception e)
            {
                Log.LogError($"Failed to call DoSpecialDamage: {e.Message}");
            }
        }

        /// <summary>
        /// Places a marker at the hero's current position and makes it the respawn point for the
        /// next death.
        /// </summary>
        private void GenRebirthPoint()
        {
            var gm = GameManager.UnsafeInstance;
            if (gm == null)
            {
                return;
            }

            var hero = HeroController.UnsafeInstance;
            if (!hero)
            {
                return;
            }

            //3.创建重生点（RespawnMarker组件的Start方法中注册）
            long tenSeconds = DateTime.Now.Ticks / TimeSpan.TicksPerSecond / 10;
            string gateName = $"{gm.sceneName}|{tenSeconds}";
            if (!CreateRespawnMarker(true, hero.transform.position, gm.sceneName,
                    gateName, hero.cState.facingRight))
            {
                Log.LogWarning($"Respawn marker already exists for key: {gateName}");
                return;
            }

            LastSceneName = gm.sceneName;
            // Because the name contains "|", arriving at this marker later takes the custom-point
            // branch of the scene-entry prefix.
            LastEntryGateName = gateName; //设置成自定义，触发自定义处理逻辑

            var heroAudio = hero.AudioCtrl;
            if (heroAudio != null)
            {
                heroAudio.PlaySound((GlobalEnums.HeroSounds)5);
            }

            Log.LogInfo($"updated last scene and entry gate - Scene: {LastSceneName}, Gate: {LastEntryGateName}");
        }

        /// <summary>
        /// Flips the enabled flag when the hero can interact, after clearing any stored point, then
        /// shows an on or off popup and plays a sound that differs by the new state.
        /// </summary>
        private void ToggleRespawn()
        {
            var heroController = HeroController.UnsafeInstance;
            if (!heroController)
            {
                return;
            }

            if (!heroController.CanInteract())
            {
                return;
            }

            ClearRespawnData();
            // Toggle the config value
            IsModFeatureEnabled.Value = !IsModFeatureEnabled.Value;
            Log.LogInfo($"Mod is {(IsModFeatureEnabled.Value ? "enabled" : "disabled")}");
            // The popup text comes from the MainMenu localisation sheet, using the MOH_ON or
            // MOH_OFF key.
            DisplayModMessage(new LocalisedString("MainMenu", IsModFeatureEnabled.Value ? "MOH_ON" : "MOH_OFF"));

            // Give audio feedback
            var heroAudio = heroController.AudioCtrl;
            if (heroAudio != null)
            {
                heroAudio.PlaySound(IsModFeatureEnabled.Value
                    ? (GlobalEnums.HeroSounds)5
                    : (GlobalEnums.HeroSounds)15);
            }
        }
    }
}
