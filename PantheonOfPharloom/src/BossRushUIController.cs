/*
 * Reworks an inventory pane into a boss-rush control menu, then turns button presses on its
 * entries into actions. Start runs once. It finds existing entries (the needle, the needle-shift
 * pieces, the spool abilities and the act buttons) and gives each a ToggleAction subclass and
 * button prompts. It also adds cloned or newly built entries, hangs hidden crossed-chain overlays
 * on them and rewires directional navigation between them. Update then reads Jump and Dash. When
 * the selected entry has a ToggleAction, Jump runs its Toggle and Dash runs its Extra as a
 * coroutine, and input stays locked until that coroutine ends and the item display is refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GlobalEnums;
using TeamCherry.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using TeamCherry.NestedFadeGroup;
using UObject = UnityEngine.Object;
namespace PantheonOfPharloom;

public class BossRushUIController : MonoBehaviour
{
    /// <summary>
    /// Located in Start on this object by the FSM name "Inventory Proxy", then passed to
    /// PantheonOfPharloom.PatchInventoryProxy together with the parent's InventoryUIController.
    /// </summary>
    public PlayMakerFSM InventoryProxyFSM;
    /// <summary>
    /// Assigned only at the end of Start and null before then, which is why OnEnable checks it.
    /// </summary>
    private InventoryCursor Cursor;

    /// <summary>
    /// Both are found under Inv_Items in Start, and each is deactivated while it is patched and
    /// reactivated afterwards.
    /// </summary>
    GameObject Needle;
    GameObject NeedleShift;
    /// <summary>
    /// Holds "Act Buttons(Clone)"; each of its children becomes a pantheon challenge entry.
    /// </summary>
    private GameObject _actButtonsParent;

    private void CreateBoundOverlay(Transform parent){
    }

    /// <summary>
    /// Depth-first: sets obj, then recurses into every child, so a whole built hierarchy ends up on
    /// one render layer.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }
    /// <summary>
    /// Cleared when an action coroutine starts and set again only by UIUpdateWrapper, so only one
    /// action runs at a time and presses made in between are dropped.
    /// </summary>
    private bool acceptInput = true;
    /// <summary>
    /// Assigned in Start from this object's components. Unity runs Start before the first Update,
    /// so Update can use it.
    /// </summary>
    private InventoryItemCollectableManager Manager = null!;
    /// <summary>
    /// Yields the wrapped action coroutine until it finishes, then redraws the currently selected
    /// entry and reopens input. If the wrapped routine never ends, input stays locked.
    /// </summary>
    private IEnumerator UIUpdateWrapper(IEnumerator other){
        yield return other;
        Manager.SetDisplay(Manager.CurrentSelected);
        acceptInput = true;
    }
    private InventoryItemCollectable CreateCollectableItemStatesClone(string orig_name, string new_name, Transform parent, string display_name = null, string description = null, bool addExtraDesc = true){
        // This is a direct cast, so an item of another type throws InvalidCastException.
        // Instantiate makes a separate asset copy, so editing its states below leaves the game's
        // own item unchanged.
        CollectableItemStates preCloneItem = (CollectableItemStates) CollectableItemManager.GetItemByName(orig_name);
        CollectableItemStates cloned = UnityEngine.Object.Instantiate(preCloneItem);

        // The visible entry is a copy of the manager's template parented under parent; it receives
        // the cloned data at the end.
        InventoryItemCollectable actualClone = UnityEngine.Object.Instantiate(Manager.templateItem, parent);
        actualClone.name = new_name;
        
        // Names and descriptions are rewritten on every state, and only when display_name is
        // given; a description passed on its own is not applied.
        if(display_name != null && cloned.states != null){
            for(int i = 0; i < cloned.states.Length; i++){
                if(display_name != null){
                    cloned.states[i].DisplayName = new LocalisedString(display_name, "Hacky");
                }
                
                if(description != null){
                cloned.states[i].Description = new LocalisedString(description, "Hacky");
                }
            }
        }
        
        //extra desc
        if(addExtraDesc && cloned.ExtraDescriptionSection != null){
            // Duplicates the section so the clone does not share the original's. The entry's own
            // InventoryItemExtraDescription is then pointed at that copy. Start passes false for
            // BindTools; the spool-group clones keep the default true.
            cloned.extraDescriptionSection = GameObject.Instantiate(cloned.ExtraDescriptionSection);
            PopLogger.Log(actualClone.extraDesc);
            PopLogger.Log(cloned.ExtraDescriptionSection);
            actualClone.extraDesc = actualClone.gameObject.GetComponent<InventoryItemExtraDescription>();
            actualClone.extraDesc.ExtraDescPrefab = cloned.ExtraDescriptionSection;
        }

        actualClone.Item = cloned;
        return actualClone;
    }
    /// <summary>
    /// Builds a fresh CollectableItemBasic instead of copying the original. It takes over only the
    /// icon, name, description and custom display, and it has no use responses. A non-null
    /// displayname or description replaces the copied text.
    /// </summary>
    private InventoryItemCollectable CreateCursedInventoryItem(string origName, string newName, string displayname, string description, Transform parent){
        var orig = CollectableItemManager.GetItemByName(origName);
        CollectableItemBasic cloned = ScriptableObject.CreateInstance<CollectableItemBasic>();
        
        cloned.name = newName;
        cloned.icon = orig.GetIcon();
        cloned.displayName = new LocalisedString(orig.GetDisplayName(), "Hacky");
        cloned.description = new LocalisedString(orig.GetDescription(), "Hacky");

        cloned.useResponses = Array.Empty<CollectableItem.UseResponse>();
        cloned.customInventoryDisplay = orig.customInventoryDisplay;
        
        if(displayname != null){
            cloned.displayName = new LocalisedString(displayname, "Hacky");
        }

        if(description != null){
            cloned.description = new LocalisedString(description, "Hacky");
        }

        PopLogger.Log($"Cloned new item {cloned}");
        InventoryItemCollectable actualClone = UnityEngine.Object.Instantiate(Manager.templateItem, parent);
        actualClone.name = newName;
        actualClone.Item = cloned;
        return actualClone;
    }
    /// <summary>
    /// Jump wins when both buttons are pressed in the same frame, because Dash is only checked in
    /// the else branch. Nothing happens if the selected entry has no ToggleAction.
    /// </summary>
    private void Update(){
        if(!acceptInput || !BossRushController.Instance.AllowUI){
            return;
        }

        if(GameManager.instance.inputHandler.inputActions.Jump.WasPressed){
            if(Manager.CurrentSelected.TryGetComponent<ToggleAction>(out ToggleAction toggle)){
                // An entry whose action closes the UI shuts it first and clears MenuSubmit's input
                // state, so the same press is not read again as a menu confirm.
                if(toggle.CloseUI){
                    gameObject.transform.parent.gameObject.GetComponent<InventoryUIController>().DisableUI();
                    GameManager.instance.inputHandler.inputActions.MenuSubmit.ClearInputState();
                }
                acceptInput = false;
                // The coroutine runs on GameManager rather than on this component. Unity stops
                // coroutines owned by a deactivated object, so this keeps the action running even
                // when the UI was just closed.
                GameManager.instance.StartCoroutine(UIUpdateWrapper(toggle.Toggle()));
            }
        }else if(GameManager.instance.inputHandler.inputActions.Dash.WasPressed){
            if(Manager.CurrentSelected.TryGetComponent<ToggleAction>(out ToggleAction action)){
                acceptInput = false;
                GameManager.instance.StartCoroutine(UIUpdateWrapper(action.Extra()));
            }
        }
    }
    /// <summary>
    /// With replace true, every existing plain and combo prompt on target is removed first. With
    /// false, the new prompt is added beside them, which is how an entry gets a second button: on
    /// Needle, Dash "Toggle" replaces and Jump "Bind" is appended. Destroy only takes effect at the
    /// end of the frame.
    /// </summary>
    private void AddPromptButtons(GameObject target, InventoryItemButtonPromptDisplayList display, HeroActionButton button, string responseText, string useText = null, bool replace = true){
        if(replace){
            foreach(var o in target.GetComponents<InventoryItemButtonPrompt>()){
                Destroy(o);
            }
            foreach(var o in target.GetComponents<InventoryItemComboButtonPrompt>()){
                Destroy(o);
            }
        }

        InventoryItemButtonPrompt prompt = target.AddComponent<InventoryItemButtonPrompt>();
        prompt.hasSeenPdBool = "";//idk ocd so this basically prevent the game from removeing the prompt when used
        prompt.appearCondition = new PlayerDataTest();
        prompt.data = new InventoryItemButtonPromptData {
              Action = button
            , ResponseText = new LocalisedString(responseText, "Hacky")
            , IsMenuButton = false
        };

        if(useText != null){
            prompt.data.UseText = new LocalisedString(useText, "Hacky");
        }
        
        
        // The prompt is shown in the shared list that Start finds under "Button Prompts".
        prompt.display = display;
    }
    
    private GameObject CreateBoundOverlay()
    {
        GameObject container = new GameObject("bound_overlay");
        // First throws InvalidOperationException when no loaded sprite has that name.
        Sprite elevatorSprite = Resources.FindObjectsOfTypeAll<Sprite>().First(x => x.name == "elev_chain");
        SpriteRenderer renderer = container.AddComponent<SpriteRenderer>();
        renderer.sprite = elevatorSprite;
        return container;
    }
    /// <summary>
    /// Makes one tiled chain strip under parent with the scroll shader, length units long and
    /// turned rotation degrees about Z; color is applied only when one is passed.
    /// </summary>
    private GameObject CreateBoundChain(Transform parent, float length, float rotation, string sortingLayer = "Inventory", int sortingOrder = 10, Color? color = null)
    {
        GameObject chain = new ("chain_overlay", typeof(SpriteRenderer))
        {
            transform =
            {
                position = parent.position,
                parent = parent,
            }
        };
        chain.name = "chain";
        chain.transform.SetScale2D(new Vector2(1,1));
        
        SpriteRenderer chainRenderer = chain.GetComponent<SpriteRenderer>();
        // First throws InvalidOperationException if no loaded shader has this name.
        chainRenderer.material = new Material(Resources.FindObjectsOfTypeAll<Shader>().First(x => x.name == "Custom/ScrollTexture"));
        chainRenderer.sprite = SpriteUtil.ChainSprite;
        
        chainRenderer.sortingOrder = sortingOrder;
        chainRenderer.drawMode = SpriteDrawMode.Tiled;
        chainRenderer.sortingLayerName = sortingLayer;
        // The width is the sprite's own width in world units (rect pixels / pixelsPerUnit; for
        // example, 32 px at 64 ppu gives 0.5). In Tiled mode only the height grows, so the chain
        // image repeats along the length.
        Rect rect = chainRenderer.sprite.rect;
        float spriteWidthInUnits = rect.width / chainRenderer.sprite.pixelsPerUnit;
        chainRenderer.size = new Vector2(spriteWidthInUnits, length);
        
        chain.AddComponent<ScrollTexture>();

        if (color != null)
        {
            chainRenderer.color = (Color)color;
        }
        chainRenderer.material.SetFloat("_SpeedX", 0);
        chain.transform.localRotation = Quaternion.Euler(0,0,rotation); //for some reason if this is done before the drawMode doesn't work

        chain.SetActive(true);
        return chain;
    }
    /// <summary>
    /// Draws an X as two chains of equal length at +angle and -angle degrees under a new container,
    /// with color defaulting to white. The container is returned inactive on the UI layer, so it
    /// stays hidden until something activates it. Start scales each one to half size.
    /// </summary>
    private GameObject CreateBoundOverlay(Transform parent, float angle, float length, string sortingLayer = "Inventory", int sortingOrder = 10, Color? color = null)
    {
        GameObject container = new GameObject("bound_overlay");
        container.transform.position = parent.position;
        container.transform.parent = parent;

        GameObject cornerA = CreateBoundChain(container.transform, length, angle,sortingLayer,sortingOrder,color ?? Color.white);
        GameObject cornerB = CreateBoundChain(container.transform, length, -angle,sortingLayer,sortingOrder,color ?? Color.white);
        
        cornerA.transform.SetScale2D(new Vector2(1,1));
        cornerB.transform.SetScale2D(new Vector2(1,1));

        
        container.SetActive(false);
        
        SetLayerRecursively(container, LayerMask.NameToLayer("UI"));
        return container;
    }

    /// <summary>
    /// Adds a red X overlay (30°, length 2, "Over" sorting layer, half scale, hidden) to each child
    /// of the HUD's Health object that has a "health_display" FSM.
    /// </summary>
    private void CreateHudBoundOverlay(){
        Transform hudCanvas = Bindings.HudCanvas;
        GameObject healthObj = hudCanvas.Find("Health").gameObject;
        PopLogger.Log($"Found health {healthObj}");
        // Evaluated lazily. Children without that FSM yield null and are skipped in the loop.
        IEnumerable<PlayMakerFSM?> healthDisplays = Enumerable.Range(0, healthObj.transform.childCount).Select(i => FSMUtility.LocateMyFSM(healthObj.transform.GetChild(i).gameObject, "health_display"));
        foreach(var healthDisplay in healthDisplays){
            if(healthDisplay != null){
                GameObject mask = healthDisplay.gameObject;
                GameObject overlay = CreateBoundOverlay(mask.transform, 30, 2, "Over", 10, Color.red);
                overlay.SetActive(false);
                overlay.transform.SetScale2D(new Vector2(0.5f, 0.5f));
            }
        }
    }

    /// <summary>
    /// Builds the "Skill" entry from scratch: a named selectable showing the needle-throw sprite on
    /// the Inventory sorting layer, with a collider for picking.
    /// </summary>
    private GameObject CreateSkillSelectable(Transform parent){
        GameObject container = new GameObject("Skill Selectable", typeof(InventorySelectableWithName));
        container.transform.parent = parent;

        InventorySelectableWithName coll = container.GetComponent<InventorySelectableWithName>();
        coll.cursorGlow = Color.white;
        coll.name = "Skill";
        coll.displayName = "Skill";
        coll.description = "Bind skills.";

        SpriteRenderer rend = container.AddComponent<SpriteRenderer>();
        SetLayerRecursively(container, LayerMask.NameToLayer("UI"));
        rend.sortingLayerName = "Inventory";
        rend.sprite = Resources.FindObjectsOfTypeAll<Sprite>().First(x => x.name == "S_needle_throw");

        BoxCollider2D col = container.AddComponent<BoxCollider2D>();
        // Adds 0.5 units in x and y to the sprite's bounds, so the pick area is slightly larger
        // than the picture.
        col.size = rend.sprite.bounds.size + new Vector3(0.5f, 0.5f);

        return container;
    }

    /// <summary>
    /// Everything is found by child path. Transform.Find returns null for a missing path, so
    /// reading .gameObject on a missing child throws and stops the rest of this setup.
    /// </summary>
    private void Start(){
        Manager = gameObject.GetComponent<InventoryItemCollectableManager>();

        Transform textComp = transform.Find("Text Completion");
        if(textComp != null){
            GameObject.Destroy(textComp.gameObject);
        }
        InventoryItemButtonPromptDisplayList display = gameObject.transform.Find("Button Prompts").gameObject.GetComponent<InventoryItemButtonPromptDisplayList>();
        // Moves the prompt list down one unit.
        display.transform.position = display.transform.position - new Vector3(0, 1, 0);

        

        // Components added while Needle is inactive get their Awake and OnEnable calls when it is
        // reactivated below.
        Needle = transform.Find("Inv_Items/Needle").gameObject;
        Needle.SetActive(false);
        Needle.AddComponent<ChangeNeedleToggleAction>();
        AddPromptButtons(Needle, display, HeroActionButton.DASH, "Toggle");
        AddPromptButtons(Needle, display, HeroActionButton.JUMP, "Bind", null, false);
        
        Needle.SetActive(true);
        
        CreateBoundOverlay(Needle.transform, 7.5f, 15, "Inventory", 10).transform.SetScale2D(new Vector2(0.5f, 0.5f));
        PopLogger.Log($"Patched needle {Needle}");
        

        NeedleShift = transform.Find("Inv_Items/Needle Shift").gameObject;
        NeedleShift.SetActive(false);
        
        UObject.Destroy(NeedleShift.transform.Find("Shards").gameObject); // no upgrading -> no shards used
        UObject.Destroy(NeedleShift.transform.Find("Geo").gameObject); //no geo on needle shift(?)

        // Heart and spool pieces keep their existing prompts and gain a "Bind" prompt, a hidden X
        // overlay and their own ToggleAction.
        var HeartPieces = NeedleShift.transform.Find("Heart Pieces").gameObject;
        AddPromptButtons(HeartPieces, display, HeroActionButton.JUMP, "Bind", null, false);
        CreateBoundOverlay(HeartPieces.transform, 30, 5.7f).transform.SetScale2D(new Vector2(0.5f, 0.5f));
        HeartPieces.AddComponent<HealthToggleAction>();
        
        var SilkPieces = NeedleShift.transform.Find("Spool Pieces").gameObject;
        AddPromptButtons(SilkPieces, display, HeroActionButton.JUMP, "Bind", null, false);
        CreateBoundOverlay(SilkPieces.transform, 30, 4.5f).transform.SetScale2D(new Vector2(0.5f, 0.5f));
        SilkPieces.AddComponent<SilkToggleAction>();

        CreateHudBoundOverlay();
        

        // Placed under the spool pieces' parent, 3 units below them, with no extra description.
        // Clearing the test groups leaves states[1] with no conditions to check.
        var BindTools = CreateCollectableItemStatesClone("Tool Pouch&Kit Inv", "Bind Tools and Skills", SilkPieces.transform.parent, "Tools and Skills", "Bind tools and skills", false);
        var bindToolsStates = BindTools.Item as CollectableItemStates;
        bindToolsStates.states[1].Test.TestGroups = Array.Empty<PlayerDataTest.TestGroup>();
        BindTools.transform.position = SilkPieces.transform.position - new Vector3(0, 3, 0);
        BindTools.buttonPromptDisplay = null;
        BindTools.gameObject.SetActive(true);

        AddPromptButtons(BindTools.gameObject, display, HeroActionButton.JUMP, "Bind");

        CreateBoundOverlay(BindTools.transform, 30, 3.6f).transform.SetScale2D(new Vector2(0.5f, 0.5f));
        BindTools.gameObject.AddComponent<ToolsToggleAction>();

        var bindToolsSelectable = BindTools.GetComponent<InventoryItemSelectableDirectional>();
        var spoolPiecesSelectable = SilkPieces.GetComponent<InventoryItemSelectableDirectional>();
        
        // Navigation rule: in Selectables, index 0 is the opposite of 1 and 2 is the opposite of
        // 3, as the reciprocal links show. Select/ToArray makes a new array, so editing BindTools'
        // links leaves the spool pieces' array untouched.
        bindToolsSelectable.Selectables = spoolPiecesSelectable.Selectables.Select(x => x).ToArray();
        bindToolsSelectable.Selectables[0] = spoolPiecesSelectable;
        spoolPiecesSelectable.Selectables[1] = bindToolsSelectable;
        
        InventoryItemSelectableDirectional heartPiecesSelectable = HeartPieces.GetComponent<InventoryItemSelectableDirectional>();


        // Parented beside heart pieces, then scaled 1.2 and placed 3 units below them.
        GameObject skillSelectable = CreateSkillSelectable(HeartPieces.transform.parent);
        AddPromptButtons(skillSelectable, display, button:HeroActionButton.JUMP, responseText:"Bind", null);

        CreateBoundOverlay(skillSelectable.transform, 45, 3.6f).transform.SetScale2D(new Vector2(0.5f, 0.5f));
        skillSelectable.AddComponent<SkillToggleAction>();
        
        skillSelectable.transform.SetScale2D(new Vector2(1.2f, 1.2f));
        
        skillSelectable.transform.position = HeartPieces.transform.position - new Vector3(0, 3, 0);
        
        InventorySelectableWithName skillSelectableComp = skillSelectable.GetComponent<InventorySelectableWithName>();
        
        // Skill links: 0 is heart pieces, 1 is the spool group, 2 is Needle and 3 is BindTools.
        // Heart pieces, BindTools and the spool group point back to it, but Needle does not.
        skillSelectableComp.Selectables[2] = Needle.GetComponent<InventoryItemSelectableDirectional>();
        skillSelectableComp.Selectables[3] = bindToolsSelectable;

        skillSelectableComp.Selectables[0] = heartPiecesSelectable;
        heartPiecesSelectable.Selectables[1] = skillSelectableComp;
        bindToolsSelectable.Selectables[2] = skillSelectableComp;

        // Maps each child name under "Spool Group/Radial Layout" to the PlayerData bool that its
        // AbilityToggleAction switches.
        var abilityPairs = new Dictionary<string, string>{
            {"Sprint", "hasDash"},
            {"Harpoon Dash", "hasHarpoonDash"},
            {"Eva Heal", "HasBoundCrestUpgrader"},
            {"Super Jump", "hasSuperJump"},
            {"Wall Jump", "hasWalljump"},
            {"Needolin", "hasNeedolin"},
            {"Toggle Cloak", "hasDoubleJump"},
        };
        
        var spoolGroup = NeedleShift.transform.Find("Spool Group/Radial Layout")?.gameObject;
        
        Destroy(spoolGroup.GetComponent<PlayerDataTestResponse>());
        var spoolSelectable = spoolGroup.transform.parent.GetComponent<InventoryItemSelectableDirectional>();
        
        
            spoolSelectable.Selectables[0] = skillSelectableComp;
            skillSelectableComp.Selectables[1] = spoolSelectable;
        
        
        // Read now because its position is reused for the curse entry before it is destroyed.
        var old_spool = NeedleShift.transform.Find("Spool Group/Spool");
        
        
        
        if(spoolGroup != null){
            //one ability per spool
          
            spoolGroup.transform.parent.transform.position -= new Vector3(0, 2.8f, 0);

            PopLogger.Log("Found spool_group");
            foreach(var pair in abilityPairs){
                string childName = pair.Key;
                string boolName = pair.Value;
                // A name with no matching child is skipped.
                Transform t = spoolGroup.transform.Find(childName);
                var abilityChild = t != null ? t.gameObject : null;
                

                if(abilityChild != null){
                    if(childName == "Eva Heal"){
                        Destroy(abilityChild);
                    }
                    abilityChild.SetActive(true);

                    PopLogger.Log($"Found {abilityChild}");
                    
                    // Each found child gets a toggle bound to its sprite and bool, and its prompts
                    // are replaced by a single Jump "Toggle".
                    var toggle = abilityChild.AddComponent<AbilityToggleAction>();
                    toggle.sprite = abilityChild.GetComponent<SpriteRenderer>();
                    toggle.abilityBoolName = boolName;

                    AddPromptButtons(abilityChild, display, HeroActionButton.JUMP, "Toggle");
                }
            }

            // Parented under the radial layout, so UpdatePositions below places it in the ring
            // along with the ability children.
            var cloakBind = CreateCollectableItemStatesClone("Dresses", "Toggle Cloak", spoolGroup.transform, display_name:null, description:null);
            
            cloakBind.buttonPromptDisplay = null;

            cloakBind.transform.SetScale2D(new Vector2(0.75f, 0.75f));
            cloakBind.gameObject.SetActive(true);
            cloakBind.gameObject.AddComponent<ChangeCloakToggleAction>();
            AddPromptButtons(cloakBind.gameObject, display, HeroActionButton.JUMP, "Toggle");

            const string TOGGLE_TOOLS_NAME = "Toggle Tools";

            // Same pattern as the cloak entry, with Dash "Toggle Capacity" replacing the prompts
            // and Jump "Toggle Damage" appended.
            var toolBind = CreateCollectableItemStatesClone("Tool Pouch&Kit Inv", TOGGLE_TOOLS_NAME, spoolGroup.transform, display_name:null, description:null);
            
            toolBind.buttonPromptDisplay = null;

            toolBind.transform.SetScale2D(new Vector2(0.75f, 0.75f));
            toolBind.gameObject.SetActive(true);

            toolBind.gameObject.AddComponent<ChangeToolsAction>();
            AddPromptButtons(toolBind.gameObject, display, HeroActionButton.DASH, "Toggle Capacity");
            AddPromptButtons(toolBind.gameObject, display, HeroActionButton.JUMP, "Toggle Damage", null, false);

            //wood witch
            var woodWitch = CreateCursedInventoryItem("Wood Witch Item", "Toggle Curse", "Toggle Curse", "Set cursed mode.", spoolGroup.transform.parent);
            
            woodWitch.buttonPromptDisplay = null;

            woodWitch.gameObject.AddComponent<SetCursedAction>();
            AddPromptButtons(woodWitch.gameObject, display, HeroActionButton.JUMP, "Toggle");

            woodWitch.buttonPromptDisplay = null;
            // Parented to the spool group rather than the radial layout, so the layout does not
            // move it; it takes the old spool's place.
            woodWitch.transform.position = old_spool.position;
            woodWitch.transform.SetScale2D(new Vector2(0.9f, 0.9f));
            woodWitch.gameObject.SetActive(true);


            // Switches the ring to counterclockwise order and re-lays out its children, including
            // the clones added above.
            var radial = spoolGroup.GetComponent<RadialLayoutUI>();
            radial.counterClockwise = true;
            radial.UpdatePositions();

            if(old_spool != null){
                // Destroy is deferred to the end of the frame.
                Destroy(old_spool.gameObject);
            }
        }
        
        PopLogger.Log($"Patched needle shift {NeedleShift}");
        NeedleShift.SetActive(true);

        _actButtonsParent = transform.Find("Act Buttons(Clone)").gameObject;
        for(int i = 0; i < _actButtonsParent.transform.childCount; i++){
            GameObject child = _actButtonsParent.transform.GetChild(i).gameObject;
            child.SetActive(false);
            // Child index i becomes PantheonType i, so the children's order must match the enum's
            // order.
            child.AddComponent<PantheonChallengeAction>().pantheonType = (PantheonType) i;

            AddPromptButtons(child, display, HeroActionButton.JUMP, "Begin");

            PopLogger.Log($"Added component to {child}");
            child.SetActive(true);
        }
        
        GameObject cursor = transform.Find("Cursor").gameObject;
        cursor.SetActive(true);
        // The cursor is activated first, then its InventoryCursor is kept for OnEnable.
        Cursor = cursor.GetComponent<InventoryCursor>();
        
        InventoryProxyFSM = FSMUtility.LocateMyFSM(gameObject, "Inventory Proxy");
        PantheonOfPharloom.PatchInventoryProxy(transform.parent.gameObject.GetComponent<InventoryUIController>(), InventoryProxyFSM);
        return;
    }

    /// <summary>
    /// On first activation OnEnable runs before Start, while Cursor is still null, so the reset
    /// only happens on later re-enables.
    /// </summary>
    private void OnEnable(){
        if (Cursor != null)
        {
            Cursor.ResetClampedPos();
        }
    }
}
