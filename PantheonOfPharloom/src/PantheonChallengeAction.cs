/*
 * Toggle action on a pantheon selector that starts a boss rush: it plays the confirm sound, takes
 * the encounters of the chosen pantheon from BossLists in their void or normal form, and hands
 * them to BossRushController. Its CloseUI is always true. Extra waits a frame and then flips the
 * selector's void flag instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Effects;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PantheonOfPharloom;

internal class PantheonChallengeAction : ToggleAction
{
    public override bool CloseUI
    {
        get { return true; }
    }

    public PantheonType pantheonType;

    public override IEnumerator Toggle()
    {
        AudioUtil.PlayUI(AudioUtil.UIConfirm, transform);
        // The void flag is read once here, so it must already be set before Toggle runs to get the
        // void list.
        var isVoid = gameObject.GetComponent<PantheonSelectable>().IsVoid;
        // A pantheonType with no case here sets up no sequence but still yields once.
        switch (pantheonType)
        {
            case PantheonType.Pharloom:
                BossRushController.SetupNewSequence(BossLists.PharloomEncounters(isVoid).ToList());
                break;
            case PantheonType.Citadel:
                BossRushController.SetupNewSequence(BossLists.CitadelEncounters(isVoid).ToList());
                break;
            case PantheonType.Abyss:
                BossRushController.SetupNewSequence(BossLists.AbyssEncounters(isVoid).ToList());
                break;
            case PantheonType.Silksong:
                BossRushController.SetupNewSequence(BossLists.SilksongEncounters(isVoid).ToList());
                break;
        }
        
        yield return null;
    }

    public override IEnumerator Extra()
    {
        yield return null;
        gameObject.GetComponent<PantheonSelectable>().ToggleVoid();
    }
}
