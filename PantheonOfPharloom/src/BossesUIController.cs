using HutongGames.PlayMaker;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TeamCherry.Localization;
using TMProOld;
using UnityEngine;

namespace PantheonOfPharloom;

// this class does pretty much all of the work in making the UI weird and fun
public class BossesUIController : MonoBehaviour
{
    // dynamic state/runtime-built UI objects
    public JournalEntryItem SelectedBoss { get; private set; } = null;
    public Action<InventoryItemSelectable> BossItemSelected;
    public SelectableButtonList ChallengeButtonList;

    // game object path constants
    private const string TEXT_PATH = "Main Quest/Group/Text Name";

    // level of selection
    private enum UIState
    {
        BossSelection = 0,
        Challenge = 1
    }

    // other variables
    private Dictionary<(string, int), ChallengeMode> _modes = new();
    private Transform _old_target = null;

    // mutable state
    private UIState _state = UIState.BossSelection;

    // unity references
    private InventoryCursor Cursor = null!;
    private PlayMakerFSM InventoryProxyFSM = null!;
    private GameObject _fightButton = null!;
    private GameObject _selectButton = null!;
    private GameObject _cancelButton = null!;
    private GameObject _difficultyButton = null!;
    private JournalItemManager _manager = null!;

    /// <summary>
    /// The old cursor target is saved first so DeactivateChallengeButtons can put the journal
    /// cursor back on the same entry.
    /// </summary>
    private void ActivateChallengeButtons()
    {
        // enter select sub-menu by hiding the journal cursor and activating the cursor from challenge buttons
        _old_target = Cursor.currentTarget;
        ChallengeButtonList.enabled = true;
        ChallengeButtonList.Select();
        // The proxy FSM is disabled so journal input does not move the journal cursor while the
        // challenge list has focus.
        InventoryProxyFSM.enabled = false;

        // enable UI buttons to select from submenu
        _fightButton.SetActive(true);
        _cancelButton.SetActive(true);
        _selectButton.SetActive(false);
        _difficultyButton.SetActive(true);
    }

    private void DeactivateChallengeButtons()
    {
        // exit select sub-menu by restoring the journal cursor and input
        Cursor.SetTarget(_old_target);
        // The FSM is enabled before ACTIVATE is sent, so the event is handled.
        InventoryProxyFSM.enabled = true;
        ChallengeButtonList.enabled = false;
        InventoryProxyFSM.SendEvent("ACTIVATE");

        // enable standard journal input buttons
        _fightButton.SetActive(false);
        _cancelButton.SetActive(false);
        _difficultyButton.SetActive(false);
        _selectButton.SetActive(true);
    }

    private void PlayMoveSound() => _manager.PlayMoveSound();
    private void PlayConfirm() => AudioUtil.PlayUI(AudioUtil.UIConfirm, transform);

    // exploration function to generate documentation of how actions work
    public static void DumpAllFsms(PlayMakerFSM fsm)
    {
        PopLogger.Log("--- FSM: " + fsm.FsmName + " on " + fsm.gameObject.name + " ---");
        foreach (var state in fsm.FsmStates)
        {
            PopLogger.Log("State: " + state.Name);

            // actions
            if (state.Actions != null && state.Actions.Length > 0)
            {
                for (int i = 0; i < state.Actions.Length; i++)
                {
                    var action = state.Actions[i];
                    if (action == null)
                        continue;

                    PopLogger.Log($"  Action {i}: {action.GetType().Name}");

                    // fields
                    foreach (var field in action.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic))
                    {
                        object val;
                        try { val = field.GetValue(action); val = ResolveFsmValue(val); } catch { val = "<error>"; }
                        PopLogger.Log($"    Field: {field.Name} = {val}");
                    }
                    foreach (var prop in action.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic))
                    {
                        if (!prop.CanRead)
                            continue;
                        object val;
                        try { val = prop.GetValue(action); val = ResolveFsmValue(val); } catch { val = "<error>"; }
                        PopLogger.Log($"    Property: {prop.Name} = {val}");
                    }
                }
            }

            // transitions
            if (state.Transitions != null)
            {
                foreach (var trans in state.Transitions)
                {
                    PopLogger.Log($"  Transition -> {trans.ToState} on event {trans.EventName}");
                }
            }
        }
    }

    // exploration function to generate documentation of how actions work
    private static object ResolveFsmValue(object value)
    {
        if (value == null) return "null";
        var fsmGo = value as FsmGameObject;
        if (fsmGo != null) return fsmGo.Value != null ? fsmGo.Value.name : "null (FsmGameObject)";

        var fsmOwner = value as FsmOwnerDefault;
        if (fsmOwner != null)
        {
            if (fsmOwner.GameObject == null) return "null (FsmOwnerDefault)";
            return fsmOwner.GameObject.Value != null ? fsmOwner.GameObject.Value.name : "null (Owner GameObject)";
        }

        return value;
    }

    /// <summary>
    /// The sub-menu opens only from boss selection, and only when the record is visible or there is
    /// no selected boss or record.
    /// </summary>
    private void BossConfirmed()
    {
        if (_state == UIState.BossSelection && (SelectedBoss == null || SelectedBoss.Record == null || SelectedBoss.Record.IsVisible))
        {
            ActivateChallengeButtons();
            _state = UIState.Challenge;
        }
    }

    private void Update()
    {
        // All input is ignored while the rush controller disallows UI.
        if (!BossRushController.Instance.AllowUI)
            return;

        if (GameManager.instance.inputHandler.inputActions.MenuCancel.WasPressed)
        {
            // Cancel reuses the OnDisable path, which leaves the challenge sub-menu if it is open
            // and does nothing otherwise.
            OnDisable();
            return;
        }

        // logic to select difficulty
        if (GameManager.instance.inputHandler.inputActions.Jump.WasPressed)
        {
            // The fight starts only in the challenge state with a button and a boss selected; Jump
            // does nothing otherwise.
            if (_state == UIState.Challenge && ChallengeButtonList.SelectedButton != null && SelectedBoss != null)
            {
                PlayConfirm();
                // get challenge & select boss/challenge handler
                ChallengeMode mode = GetModeFromBossRecord(SelectedBoss, ChallengeButtonList.SelectedIndex);
                // This indexer throws if the journal record name has no entry in BossRegistry.
                var boss = BossRegistry.BossInfoByName[SelectedBoss.Record.name];
                // Started on GameManager so the coroutine keeps running after this UI is disabled.
                GameManager.instance.StartCoroutine(TransitionToChallenge(boss, ChallengeButtonList.SelectedIndex, mode));

                DeactivateChallengeButtons();
                _state = UIState.BossSelection;

                // clear this so it doesnt trigger the confirm action
                GameManager.instance.inputHandler.inputActions.Jump.ClearInputState();
                transform.parent.gameObject.GetComponent<InventoryUIController>().DisableUI();
            }
        }
        // logic to toggle difficulty with left & right
        else if (GameManager.instance.inputHandler.inputActions.Left.WasPressed)
        {
            ToggleDifficulty(right: false);
        }
        else if (GameManager.instance.inputHandler.inputActions.Right.WasPressed)
        {
            ToggleDifficulty(right: true);
        }
    }

    private void ToggleDifficulty(bool right)
    {
        if (_state != UIState.Challenge) return;

        var challenge = ChallengeButtonList.SelectedButton;
        if (challenge != null && SelectedBoss != null)
        {
            AudioUtil.PlayUI(AudioUtil.UISimpleToggle, transform);
            // update implicit difficulty state
            var key = (SelectedBoss.Record.name, ChallengeButtonList.SelectedIndex);
            if (!_modes.TryGetValue(key, out ChallengeMode current_mode))
            {
                current_mode = ChallengeMode.Normal;
                _modes[key] = current_mode;
            }
            _modes[key] = right ? ChallengeButton.NextDifficulty(current_mode) : ChallengeButton.PreviousDifficulty(current_mode);
            // update UI with state
            challenge.GetComponent<ChallengeButton>().SetMode(_modes[key]);
        }
    }

    private IEnumerator TransitionToChallenge(BossInfo info, int encounter, ChallengeMode mode)
    {
        yield return new WaitForEndOfFrame();
        switch (mode)
        {
            case ChallengeMode.Normal:
                BossRushController.SetupNewSequence(new List<Encounter>() { info.Encounters[encounter] });
                break;
            case ChallengeMode.DoubleDamage:    // take double damage
                BossRushController.SetupNewSequence(
                    new List<Encounter>() { info.Encounters[encounter] },
                    beforeEncounter: Hooks.EnableDoubleDamage, cleanup: Hooks.DisableDoubleDamage
                );
                break;
            case ChallengeMode.Hitless:         // take any damage
                BossRushController.SetupNewSequence(new List<Encounter>() { info.Encounters[encounter] },
                    beforeEncounter: Hooks.EnableInfiniteDamage, cleanup: Hooks.DisableInfiniteDamage
                );
                break;
        }
    }

    private void OnEnable() {
        if (Cursor != null)
            Cursor.ResetClampedPos();
    }

    private void OnDisable()
    {
        // Only the challenge state needs undoing; boss selection has nothing to restore.
        switch (_state)
        {
            case UIState.BossSelection:
                break;
            case UIState.Challenge:
                DeactivateChallengeButtons();
                _state = UIState.BossSelection;
                break;
        }
    }

    // cleanup any listeners that dont cleanly cleanup themselves
    private void Destroy()
    {
        BossItemSelected -= OnBossItemSelected;
    }
    // generate a golf cart to move buttons around in
    private GameObject CreateHorizontalButtonGroup(string name)
    {
        GameObject group = new GameObject(name);
        ChildArranger arranger = group.AddComponent<ChildArranger>();
        arranger.spacing = 2f;
        arranger.arrangeOnStart = false;
        return group;
    }
    // button that begins as a template and is molded into further existence
    private GameObject CreateUiButton(GameObject go, GameObject parent, Platform.MenuActions action, string label, Vector3? position = null)
    {
        // create the button
        GameObject button = position != null
        ? UnityEngine.Object.Instantiate(go, position.Value, Quaternion.identity, parent.transform)
        : UnityEngine.Object.Instantiate(go, parent.transform);
        button.SetActive(false);

        // set the button's buttony parts
        button.transform.Find("ActionButtonIcon").GetComponent<MenuButtonIcon>().menuAction = action;
        GameObject textObject = button.transform.Find("Text").gameObject;
        // The localization component would overwrite the custom label, so it is removed before the
        // text is set.
        UnityEngine.Object.Destroy(textObject.GetComponent<SetTextMeshProGameText>());      // need to remove the localization component so that its correct on all languages
        textObject.GetComponent<TextMeshPro>().text = label;

        // return the modified button
        return button;
    }

    private void CustomShow(InventoryItemComboButtonPromptDisplay display, GlobalEnums.HeroActionButton action1, GlobalEnums.HeroActionButton action2, LocalisedString text)
    {
        display.parentWithModifier.SetActive(true);
        display.parentWithModifier.transform.Find("Plus Text").gameObject.SetActive(false);
        display.parentWithoutModifier.SetActive(true);
        display.modifierUp.SetActive(false);
        display.modifierDown.SetActive(false);
        display.actionButtonWithoutModifier.SetAction(action1);
        display.actionButtonWithModifier.SetAction(action2);
        var localText = display.modifierHoldPrompt.GetComponent<SetTextMeshProGameText>();
        if (localText != null)
        {
            localText.Text = text;
        }
        // The hold prompt is moved 0.5 units right each call, so calling this again on the same
        // display shifts it further.
        display.modifierHoldPrompt.transform.position += new Vector3(0.5f, 0, 0);
        display.promptText.gameObject.SetActive(false);
    }

    // this function builds UI elements and listens to events from the other damage UI
    private void Start()
    {
        _manager = gameObject.GetComponent<JournalItemManager>();

        // some UI that needs configuring goes last while some UI gets newly created/copied

        // initial setup mainly for UI
        if (Cursor == null)
        {
            GameObject cursor = transform.Find("Cursor").gameObject;
            cursor.SetActive(true);
            Cursor = cursor.GetComponent<InventoryCursor>();
        }
        if (ChallengeButtonList == null)
        {
            // GameObject.Find needs "Challenge Buttons(Clone)" active in the scene; if it is not
            // found this throws.
            ChallengeButtonList = GameObject.Find("Challenge Buttons(Clone)").gameObject.GetComponent<SelectableButtonList>();
            ChallengeButtonList.InventoryCursor = Cursor;
            // custom buttons for cutsom UI
            foreach (var button in ChallengeButtonList.Buttons)
            {
                button.AddComponent<ChallengeButton>();
            }
            ChallengeButtonList.ButtonSelected += () => PlayMoveSound();
        }
        if (InventoryProxyFSM == null)
        {
            InventoryProxyFSM = FSMUtility.LocateMyFSM(gameObject, "Inventory Proxy");
            // Patching runs before the CONFIRM and Confirm Released states are emptied below, so
            // confirm only reaches BossConfirmed.
            PantheonOfPharloom.PatchInventoryProxy(transform.parent.gameObject.GetComponent<InventoryUIController>(), InventoryProxyFSM);      // stop this from shutting off other UI
            // edit the actions
            var proxy_confirm = FsmUtil.GetState(InventoryProxyFSM, "CONFIRM");
            proxy_confirm.Actions = [];
            FsmUtil.InsertMethod(proxy_confirm, 0, BossConfirmed);
            var proxy_confirm_released = FsmUtil.GetState(InventoryProxyFSM, "Confirm Released");
            proxy_confirm_released.Actions = [];
        }

        // make help buttons horizontal
        GameObject actionPrompt = transform.Find("Next Action").gameObject;
        // Deactivated so this template does not show on its own; the copies made from it are what
        // is displayed.
        actionPrompt.SetActive(false);      // they expect this not to be active at a particular time, ignore that
        GameObject group = CreateHorizontalButtonGroup("Help Buttons");
        GameObject horizontal = UnityEngine.Object.Instantiate(group, actionPrompt.transform.position, Quaternion.identity, transform);
        Destroy(group);

        // build new UI
        _fightButton = CreateUiButton(actionPrompt, horizontal, Platform.MenuActions.Confirm, "Fight");
        _cancelButton = CreateUiButton(actionPrompt, horizontal, Platform.MenuActions.Back, "Back");
        var displayList = Resources.FindObjectsOfTypeAll<InventoryItemButtonPromptDisplayList>().FirstOrDefault();
        if (displayList != null)
        {
            // create a button from the combo prompt template
            _difficultyButton = UnityEngine.Object.Instantiate(displayList.promptTemplateCombo.gameObject, horizontal.transform.parent);
            // move it to where we need it
            _difficultyButton.transform.position = horizontal.transform.position + new Vector3(6f, -9.8f);
            var combo_display = _difficultyButton.GetComponent<InventoryItemComboButtonPromptDisplay>();
            CustomShow(combo_display, GlobalEnums.HeroActionButton.LEFT_MOUSE_BUTTON, GlobalEnums.HeroActionButton.RIGHT_MOUSE_BUTTON, new LocalisedString("Difficulty", "Hacky"));
        }
        _selectButton = CreateUiButton(actionPrompt, gameObject, Platform.MenuActions.Confirm, "Select", actionPrompt.transform.position);

        // make the UI horizontal again
        horizontal.GetComponent<ChildArranger>().ArrangeChildrenHorizontal();

        // these are usually disabled - lets enable them
        _selectButton.SetActive(true);

        BossItemSelected += OnBossItemSelected;
    }

    // get the default challenge difficulty or read if that has been updated
    private ChallengeMode GetModeFromBossRecord(JournalEntryItem item, int index)
    {
        (string, int) key = (item.Record.name, index);
        // Looking up a missing key also stores Normal for it, so later toggles start from a known
        // mode.
        if (!_modes.TryGetValue(key, out ChallengeMode mode))
        {
            mode = ChallengeMode.Normal;
            _modes[key] = mode;
        }
        return mode;
    }


    private void OnBossItemSelected(InventoryItemSelectable selectable)
    {
        if (selectable == null) return;

        // The cast gives null for a non-journal selectable, and the next line would then throw.
        JournalEntryItem item = selectable as JournalEntryItem;
        PopLogger.Log("Selected boss: " + item.name);

        // set as state
        SelectedBoss = item;

        // hide the button if boss is not visible yet
        GameObject button1 = ChallengeButtonList.Buttons[0];
        GameObject button2 = ChallengeButtonList.Buttons[1];
        bool boss_is_unlocked = item.Record.IsVisible;      // includes override from new hidden boss feature

        // Bosses with two encounters show each button as the registry says, whatever the record's
        // visibility.
        if (BossRegistry.HasSecondEncounter(item.Record.name))
        {
            // write the name for the left and right button
            button1.transform.Find(TEXT_PATH).gameObject.GetComponent<TextMeshPro>().SetText($"{item.DisplayName} 1");
            button2.transform.Find(TEXT_PATH).gameObject.GetComponent<TextMeshPro>().SetText($"{item.DisplayName} 2");
            var challenge_state = BossRegistry.GetMultipleEncounterInfo(item.Record.name);
            var show_enc_1 = challenge_state.Item1;
            var show_enc_2 = challenge_state.Item2;
            button1.SetActive(show_enc_1);
            button2.SetActive(show_enc_2);
        }
        else
        {
            button1.transform.Find(TEXT_PATH).gameObject.GetComponent<TextMeshPro>().SetText(item.DisplayName ?? "");
            button1.SetActive(boss_is_unlocked);
            button2.SetActive(false);
        }
        button1.GetComponent<ChallengeButton>().SetMode(GetModeFromBossRecord(SelectedBoss, 0));
        // Button 2 is given a mode even when hidden, which also stores Normal for index 1.
        button2.GetComponent<ChallengeButton>().SetMode(GetModeFromBossRecord(SelectedBoss, 1));
    }
}
